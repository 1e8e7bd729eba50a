using System;
using UnityEngine;
using Fenrirex.BulletML;

namespace Fenrirex.Steredenn
{
  

    /// <summary>
	/// A change that occurs between two combat phases 
	/// </summary>
    [Serializable]
    public class CombatPhaseChange
    {

        /// <summary>
        /// How the switch to nextPhaseName is decided; for the random mode, changeProbability also
        /// applies.
        /// </summary>
        public CombatPhaseChangeMode changeMode;

        /// <summary>
        /// The name of the next combat phase to switch to.
        /// </summary>
        public string nextPhaseName = string.Empty;

        /// <summary>
        /// For "random" change mode, the probability of this change happening
        /// </summary>
        [Range(0,1)]
        public float changeProbability = 1;

        /// <summary>
        /// The change will occur after this duration (seconds). 
        /// </summary>
        public float duration = 5;
        
    }

    /// <summary>
    /// A combat phase is everything that happen when an enemy shoot
    /// </summary>
    [Serializable]
    public class CombatPhase
    {
        /// <summary>
        /// Exposed only through TemporaryPhase; being private, it is not serialized with the phase.
        /// </summary>
        private bool temporaryPhase = false;
        public bool TemporaryPhase
        {
            get { return temporaryPhase; }
            set { temporaryPhase = value; }
        }
        public string phaseName = "default";
        public bool Disabled { get; set; }
        /// <summary>
        /// The position the entity heads for when moveBeforeChange is set, at
        /// moveSpeedDuringChange.
        /// </summary>
        public Vector2 positionExpected = Vector2.zero;

        public float moveSpeedDuringChange = 1f;

        /// <summary>
        /// Move towards the expected position
        /// </summary>
        [Header("Before")]
        public bool moveBeforeChange = false;

        /// <summary>
        /// Delete any present bullets.
        /// </summary>
        public bool killAllBullets = false;

        /// <summary>
        /// Allow child elements to mirror this phase elements when mirroring is requested.
        /// </summary>
        public bool allowMirror = false;


        public EntityBehavior behavior = null;
        public TextAsset bulletmlPattern;


        [Header("Behavior")]
        public bool colliderEnabled = true;


        [Header("Changes")]
        public bool randomChangeIfMultipleMatch = true;

        

        //Phase changing 
        public CombatPhaseChange[] changes;

        /// <summary>
        /// Guarantees changes is never null for phases built in code, so callers can iterate
        /// without a null check.
        /// </summary>
        public CombatPhase() {
            if (changes == null)
            {
                changes = new CombatPhaseChange[0];
            }
        }
        
    }

}
