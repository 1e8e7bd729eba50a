/*
 * Switches this battleship enemy between its bullet weapon and a laser, driven by the behavior's
 * PauseTime and Attack values that UpdateSpawn reads each update. Entering laser mode hides the
 * weapon and plays a start effect, sound and animation, then swaps to a looping effect after one
 * second. Leaving it plays the end animation, stops the loop sound, spawns an end effect and
 * brings the weapon back after 1.25 seconds. The laserMode flag makes each switch run once per
 * change, and laserEffect holds the current effect so EndLaser can remove it on exit, on death or
 * when the object is destroyed.
 */
namespace Fenrirex.Steredenn
{
    using Fenrirex.BulletML;
    using UnityEngine;

    public sealed class BattleshipScript : EnemyScript
    {
        #region Fields

        [Header("Battleship")]
        public BulletSourceScript weapon;
        public GameObject weaponPlace1;
        public GameObject weaponPlace2;
        public GameObject laser;
        private SpecialEffectScript laserEffect;
        /// <summary>
        /// True from the update that starts the laser until the update that ends it; both branches
        /// of UpdateSpawn test it so their one-off steps are not repeated every frame.
        /// </summary>
        private bool laserMode = false;
        /// <summary>
        /// Prefix for effect names: "-Debut", "-Boucle" and "-Fin" are appended to it for the
        /// start, loop and end effects.
        /// </summary>
        public string laserType = "Laser02";
        #endregion

        #region Unity methods

        protected override void StartMe()
        {
            base.StartMe();
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            // The laser runs only while the pause has lasted over half a second and the behavior
            // is attacking; once either fails, the else branch ends it.
            if (behavior.PauseTime > 0.5f && behavior.Attack)
            {
                if (!laserMode)
                {
                    laserMode = true;
                    weapon.gameObject.SetActive(false);
                    this.laserEffect = SpecialEffectsBank.Create(laserType + "-Debut", laser.transform.position , false, laser.transform);
                    SoundsBank.PlayOneShot(SoundsList.BattleShipLaserStart,transform);

					animator.Play("laser_start");
					animator.SetDefault ("laser");
                    this.StartCoroutine(Timer.Start(1f, () =>
                    {
                        // Checked again because the laser may have ended during the one-second
                        // wait; otherwise a loop effect and loop sound would start after the laser
                        // was shut down.
                        if (this.laserMode)
                        {
                            // The start effect is removed before the loop effect replaces it in
                            // laserEffect, so only one laser effect is attached at a time.
                            if (laserEffect != null)
                            {
                                SpecialEffectsBank.Remove(this.laserEffect);
                            }
                            this.laserEffect = SpecialEffectsBank.Create(laserType + "-Boucle", laser.transform.position, false, laser.transform);
                            SoundsBank.Play(SoundsList.BattleShipLaserLoop, transform);
                        }
                    }));
                }
            }
            else
            {
                if (laserMode)
                {
                    laserMode = false;
					animator.Play ("laser_end");
					animator.RestoreDefault ();
                    SoundsBank.Stop(SoundsList.BattleShipLaserLoop);
                    this.EndLaser();

                    // The weapon comes back only after the end animation has had 1.25 seconds to
                    // play, and it is reset rather than left in its previous state.
                    this.StartCoroutine(Timer.Start(1.25f, () =>
                    {
                        if (weapon != null)
                        {
                            weapon.gameObject.SetActive(true);
                            weapon.Reset();
                        }
                    }));
                }
            }
        }

        
        /// <summary>
        /// Handles the events "pos1" and "pos2" by moving the weapon to one of the two mount
        /// objects; any other event name goes to the base enemy.
        /// </summary>
        public override void Trigger(GameObject source, string eventName)
        {           
            if (eventName == "pos1")
            {
                this.weapon.transform.position = this.weaponPlace1.transform.position;
            }
            else if (eventName == "pos2")
            {
                this.weapon.transform.position = this.weaponPlace2.transform.position;
            }
            else
            {
                base.Trigger(source, eventName);
            }

        }

        /// <summary>
        /// Called when the enemy dies or goes off screen.
        /// </summary>
        /// <param name="health">Health component.</param>
        /// <param name="source">object that hit.</param>
        protected override void Destroyed(HealthScript health, GameObject source)
        {
            // The laser effect and loop sound are stopped before the base class handles the death.
            this.EndLaser();
            SoundsBank.Stop(SoundsList.BattleShipLaserLoop);
            base.Destroyed(health, source);
        }
        private void OnDestroy()
        {
            this.EndLaser();
        }

        /// <summary>
        /// Does nothing when no laser effect exists; otherwise it removes the current effect and
        /// spawns the end effect at the laser's position.
        /// </summary>
        private void EndLaser() {
            if (this.laserEffect != null)
            {
                SpecialEffectsBank.Remove(this.laserEffect);
                SpecialEffectsBank.Create(laserType + "-Fin", laser.transform.position, false, laser.transform);
            }
        }
    }

    #endregion
}
