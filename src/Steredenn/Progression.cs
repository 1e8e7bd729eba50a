using UnityEngine;
using System.Collections.Generic;
using System;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// One boss per ship type and mark, recording whether it was ever defeated.
    /// </summary>
    [Serializable]
    public class ProgressionPart
    {
        public ShipEnum type;
        public int mk;
        public bool defeated;
    }

    [Serializable]
    public class Progression
    {
        public List<ProgressionPart> bosses = new List<ProgressionPart>();

        /// <summary>
        /// Called when the player achieves the first victory against a boss.
        /// </summary>
        public void BossKilled(ShipEnum shipEnum, int mk)
        {
            var boss = this.AddOrGet(shipEnum, mk);
            boss.defeated = true;
        }

        /// <summary>
        /// Called when the player encounters the boss; a victory already recorded stays.
        /// </summary>
        public void BossEncountered(ShipEnum shipEnum, int mk)
        {
            this.AddOrGet(shipEnum, mk);
        }

        /// <summary>
        /// Find a boss from the list.
        /// </summary>
        /// <param name="shipEnum">Ship type of the boss</param>
        /// <param name="mk">Mark of the boss</param>
        /// <returns>The boss result in the list, or null.</returns>
        public ProgressionPart Get(ShipEnum shipEnum, int mk)
        {
            ProgressionPart boss = null;
            foreach (var b in this.bosses)
            {
                // same order and same mark number
                if (b.mk == mk && b.type == shipEnum)
                {
                    boss = b;
                    break;
                }
            }
            return boss;
        }

        /// <summary>
        /// Ensures exactly one entry per ship type and mark pair.
        /// </summary>
        private ProgressionPart AddOrGet(ShipEnum shipEnum, int mk)
        {
            var boss = this.Get(shipEnum, mk);

            // if it does not exist, create it
            if(boss == null)
            {
                boss = new ProgressionPart()
                {
                    type = shipEnum,
                    mk = mk
                };
                this.bosses.Add(boss);
            }

            return boss;
        }
    }
}
