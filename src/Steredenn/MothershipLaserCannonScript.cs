/*
 * Runs a boss part's laser as three spawned effects (start, loop, end), driven by the event names
 * passed to Trigger, with matching animations and a delayed sound. The current beam effect, its
 * source object and the sound instance are kept in fields that ShutdownLaser reads and clears.
 * ShutdownLaser is the common teardown, called on "laserend", on a phase change, on destruction,
 * on OnDestroy and when the boss stops attacking.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class MothershipLaserCannonScript : MothershipPartScript
    {
        private SpecialEffectScript laserEffect;
        private GameObject laserSource;
        private FMOD.Studio.EventInstance sound;

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();
            // Closes a beam left active once the boss's attack flag is off.
            if (!Boss.Behaviour.Attack && laserEffect != null)
            {
                ShutdownLaser();
            }
        }

        public override void Trigger(GameObject source, string eventName)
        {
            switch (eventName)
            {
                case "laserstart":
                    // Stored with the beam so the closing effect in ShutdownLaser spawns on the
                    // same source.
                    laserSource = source;
                    laserEffect = this.PlayEffect(
                        source,
                        Vector3.zero,
                        "Laser02-Debut");
                    // The check is on linkedAnimator but the call uses animator, which AwakeMe in
                    // the base part sets to linkedAnimator when one is assigned.
                    if (linkedAnimator != null)
                    {
                        animator.Play("laserstart");
                    }
                    // delay the audio a bit to match the visual
                    StartCoroutine(Timer.Start(
                                       0.35f,
                                       () =>
                                       {
                                           // Stored so ShutdownLaser can stop it.
                                           sound = SoundsBank.Play(SoundsList.MotherShipLaser, transform);
                                       }));
                    break;
                case "laser":
                    laserSource = source;
                    laserEffect = this.PlayEffect(
                        source,
                        Vector3.zero,
                        "Laser02-Boucle");
                    if (linkedAnimator != null)
                    {
                        animator.Play("laser");
                    }
                    break;
                case "laserend":
                    ShutdownLaser();
                    break;
                default:
                    // Events this class does not handle go to the base part.
                    base.Trigger(source, eventName);
                    break;
            }
        }

        public override bool PhasePlayed(CombatPhase phase)
        {
            // The beam is closed before the base part processes the new phase.
            ShutdownLaser();
            return base.PhasePlayed(phase);
        }

        void OnDestroy()
        {
            // While the game is quitting, the shutdown, and the end effect it would spawn, is
            // skipped.
            if (!SteredennGameScript.IsQuitting)
                ShutdownLaser();
        }

        protected override void Destroyed(HealthScript health, GameObject source)
        {
            ShutdownLaser();
            base.Destroyed(health, source);
        }

        private void ShutdownLaser()
        {
            if (sound != null)
            {
                // Stopped at once, with no fade-out.
                sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            // Because the field is nulled at the end, a second call skips the visual teardown and
            // plays no second end effect.
            if (this.laserEffect != null)
            {
                if (linkedAnimator != null)
                {
                    animator.Play("laserend");
                }
                SpecialEffectsBank.Remove(this.laserEffect);
                // The closing effect uses the source saved by the last "laserstart" or "laser"
                // event.
                this.PlayEffect(
                    laserSource,
                    Vector3.zero,
                    "Laser02-Fin");
                this.laserEffect = null;
            }
        }
    }
}
