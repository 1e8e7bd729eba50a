/*
 * Runs a destroyer boss whose weapon object moves between laser, loaded and unloaded anchor points
 * as trigger events arrive. A machine gun unload sound is started and stopped by its own events
 * and is stopped on every phase change. The laser keeps one loop sound and one tracked effect per
 * firing. Clean stops both sounds and removes the laser effect, playing an end effect and
 * animation if the laser was on. It runs on death, on removal and when a non-laser event follows a
 * firing laser.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class DestroyerBossScript : BossScript
    {
        [Header("Weapon position")]
        public GameObject weapon;

        public Transform laserPosition;

        public Transform loadedWeaponPosition;

        public Transform unloadedWeaponPosition;

        [Header("SOUNDS")]
        public string soundLaserLoop = "destroyerMKI_D_Lp";

        public string soundUnloadMachingun = "destroyerMKI_E";

        /// <summary>
        /// The effect the base trigger created for the "laser" event that began the current firing.
        /// </summary>
        protected SpecialEffectScript laserEffect;

        /// <summary>
        /// The last event handled past the sound events, used to tell whether a laser is still
        /// firing.
        /// </summary>
        protected string previousTrigger;

        protected bool laser;

        protected override void StartMe()
        {
            base.StartMe();
        }

        protected override void PlayPhase(string phaseName)
        {
            base.PlayPhase(phaseName);

            StopUnloadSound();
        }

        public override void Trigger(GameObject source, string eventName)
		{
            if (eventName == "unload_sound_loop_start")
            {
                SoundsBank.Play(soundUnloadMachingun, transform);
            }
            else if (eventName == "unload_sound_loop_stop")
            {
                StopUnloadSound();
            }
            else
            {
                // While a laser fires, further laserstart or laser events return without reaching
                // the base trigger, so the effect and loop sound aren't doubled. Any other event
                // ends the laser first.
                if (previousTrigger == "laser" && laserEffect != null)
                {
                    if (eventName == "laserstart" || eventName == "laser")
                    {
                        return;
                    }

                    Clean();
                    laser = false;
                }

                // Any event name containing "laser" moves the weapon to the laser anchor before
                // the base trigger runs.
                if (eventName.Contains("laser"))
                {
                    weapon.transform.position = laserPosition.position;
                }

                base.Trigger(source, eventName);

                // After the base trigger, lastEffect holds the new beam effect. The laser flag
                // stops it from being taken twice.
                if (eventName == "laser" && !laser)
                {
                    laser = true;
                    SoundsBank.Play(soundLaserLoop, transform);
                    laserEffect = lastEffect;
                }
                else if (eventName == "load_trigger")
                {
                    weapon.transform.position = loadedWeaponPosition.position;
                }
                else if (eventName == "unload_trigger")
                {
                    weapon.transform.position = unloadedWeaponPosition.position;
                }

                // Updated after the base trigger; the ignored laser events return before this
                // line.
                previousTrigger = eventName;
            }
		}

		protected override void Destroyed(HealthScript h, GameObject source)
		{
            Clean();

            base.Destroyed(h, source);
		}

        private void OnDestroy()
        {
            this.laser = false;

            if (!SteredennGameScript.IsQuitting)
            {
                Clean();
            }
        }

        private void StopUnloadSound()
        {
            SoundsBank.Stop(this.soundUnloadMachingun);
        }

        /// <summary>
        /// The end effect and "laserend" animation play only while the effect exists and the laser
        /// flag is set. OnDestroy clears the flag first, so removal cleans up without them.
        /// </summary>
        protected virtual void Clean()
        {
            SoundsBank.Stop(soundLaserLoop);
            SoundsBank.Stop(soundUnloadMachingun);

            if (laserEffect != null)
            {
                SpecialEffectsBank.Remove(laserEffect);

                if (laser)
                {
                    SpecialEffectsBank.Create("BigLaser-Fin", laserPosition.position);
                    animator.Play("laserend");
                }
            }
        }
    }
}
