/*
 * Ties a turret's firing sound to its attack state. The first "attack" event starts the sound. It
 * is stopped when behavior.Attack turns false or when the object is destroyed.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class TurretScript : EnemyScript
    {
        bool isAttacking;
        FMOD.Studio.EventInstance sound;

        protected override void Update()
        {
            base.Update();

            if (this.isAttacking && !this.behavior.Attack)
            {
                this.isAttacking = false;
                if (this.sound != null)
                {
                    this.sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                }
            }
        }

        public override void Trigger(GameObject source, string eventName)
        {
            switch (eventName)
            {
                case "attack":
                    // The isAttacking flag means repeated attack events do not start extra sound
                    // instances.
                    if (!this.isAttacking)
                    {
                        this.isAttacking = true;
                        this.sound = SoundsBank.Play(SoundsList.Turrets, transform);
                    }
                    break;
            }
            base.Trigger(source, eventName);
        }

        /// <summary>
        /// Without this stop, the sound could keep playing after the turret is destroyed
        /// mid-attack.
        /// </summary>
        void OnDestroy()
        {
            if (this.sound != null)
            {
                this.sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }
    }
}
