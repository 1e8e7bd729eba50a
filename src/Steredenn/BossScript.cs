using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Base for bosses: combat phases, parts, music and the death sequence.
    /// </summary>
    public class BossScript : EnemyScript
    {
        /// <summary>
        /// The boss mark (MK-1, MK-2...).
        /// </summary>
        public int markNumber = 1;

        /// <summary>
        /// Where the health effects are played.
        /// </summary>
        public Transform healthEffectPosition;

        protected PlayerScript player;

        protected List<BossPartScript> parts = new List<BossPartScript>();

        /// <summary>
        /// Raised at the end of the death sequence.
        /// </summary>
        public event Action OnObliteration;

        public virtual string BossName
        {
            get { throw new NotImplementedException(); }
        }

        public virtual string BossMark
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The mark as displayed after "MK-".
        /// </summary>
        public static string ConvertMark(int mark)
        {
            throw new NotImplementedException();
        }

        public static string GetCatchPhrase(ShipEnum ship)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Applies the combat phase with that name to the boss and its parts.
        /// </summary>
        protected virtual void PlayPhase(string phaseName)
        {
            throw new NotImplementedException();
        }

        protected virtual void PlayBossMusic()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Bullet-shield patterns; each takes the loop number, 1 or more.
        /// </summary>
        protected virtual Func<int, IEnumerator>[] GetBlockersPatterns()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fires one bullet-shield bullet from position, angle in degrees.
        /// </summary>
        protected void CreateShieldBullet(float speed, Vector3 position, float angle)
        {
            throw new NotImplementedException();
        }

        protected void PlayBossHealthEffect(string effect, Vector3 position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hands the fight over to a boss spawned by this one.
        /// </summary>
        protected void RaiseNewBossSpawn(BossScript boss)
        {
            throw new NotImplementedException();
        }
    }
}
