/*
 * Counts how often a boss ship of a given mark was met and beaten, and decides from that whether
 * it is unlocked. Unlocking needs one victory or a per-ship number of encounters given by
 * EncountersToUnlock. The ship enum is saved as its integer value.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Information about boss unlocking
    /// </summary>
    [Serializable]
    public class UnlockBossResult : ISerializable
    {
        public ShipEnum ship;

        public int mark;
        public int encounters;
        public int victories;

        #region Constructors and serializers

        public UnlockBossResult()
        {

        }

        // For deserialization
        protected UnlockBossResult(SerializationInfo info, StreamingContext context)
        {
            // The ship is read back by number, so reordering or renumbering ShipEnum would change
            // which ship loaded data refers to.
            this.ship = (ShipEnum)info.GetInt32("ship");
            this.mark = info.GetInt32("mark");
            this.encounters = info.GetInt32("encounters");
            this.victories = info.GetInt32("victories");
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ship", (int)this.ship);
            info.AddValue("mark", mark);
            info.AddValue("encounters", this.encounters);
            info.AddValue("victories", this.victories);
        }
        #endregion

        #region Methods

        public bool IsUnlocked
        {
            get
            {
                // For example, a Frigate with 8 encounters and no victory is unlocked because 8 >=
                // 8. With 7 encounters it stays locked until one victory is recorded.
                return this.victories > 0 || (this.encounters >= this.EncountersToUnlock);
            }
        }

        /// <summary>
        /// Number of encounters a player needs to unlock a boss before facing him on the hangar, instead of fighting him in the arena
        /// </summary>
        public int EncountersToUnlock
        {
            get
            {
                switch (this.ship)
                {
                    case ShipEnum.Bomber:
                        return 10;
                    case ShipEnum.Frigate:
                        return 8;
                    case ShipEnum.Destroyer:
                        return 6;
                    case ShipEnum.Cruiser:
                        return 5;
                    case ShipEnum.Carrier:
                        return 4;
                    case ShipEnum.Battleship:
                        return 3;
                    case ShipEnum.Mothership:
                        return 2;
                    // we pretent that Athos cannot be unlocked normally
                    case ShipEnum.MiniMother:
                        // This threshold is out of reach by encounters in practice, so this ship
                        // unlocks through a victory.
                        return 99999;
                    default:
                        // Any other ship needs 5 encounters.
                        return 5;
                }
            }
        }
        #endregion
    }
}
