/*
 * Runs a carrier boss. It releases fighter ships from child launchers, a destroyer from one more
 * launcher and a shockwave from a child charger, all switched by event names sent to Trigger and
 * by phase changes. StartMe sorts the launchers by enemy type and counts launched fighters up and
 * down through their health events. It then starts a half-second loop that turns fighters on only
 * while the count is under the cap and no "stopspawn" is in force. PlayPhase unloads, stops the
 * destroyer and moves the shared bullet source between two anchor points. On death, every other
 * tagged enemy with health is killed.
 */
using System;
using System.Collections;
using System.Linq;
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class CarrierBossScript : BossScript
    {
        /// <summary>
        /// The cap on live fighters, checked both by the half-second loop and by SetFighters before
        /// a launcher is enabled.
        /// </summary>
        [Header("Carrier data")]

        public int maxFighters = 25;

        [Header("Weapon hack")]

        public BulletSourceScript weapon;

        public GameObject weaponLocation1;

        public GameObject weaponLocation2;

        /// <summary>
        /// Launchers whose enemy type is CarrierFighter. If none match, fighter switching has
        /// nothing to act on.
        /// </summary>
        private CarrierLauncherScript[] fightersLauncher;

        private CarrierLauncherScript destroyerLauncher;

        /// <summary>
        /// Live fighters. It rises when a launched object has a HealthScript and falls from that
        /// object's Destroyed event, so objects without one are never counted.
        /// </summary>
        private int fightersCount;

        private CarrierBossShocker shocker;

        /// <summary>
        /// True between Load and Unload. It picks the unload step and the loaded variant of the
        /// shockwave animation.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Keeps the shockwave charge sound from overlapping itself; the sound's completion
        /// callback clears it.
        /// </summary>
        private bool shockwaveLoadSound;

        /// <summary>
        /// The last state applied by SetFighters, so a repeated call with the same value returns at
        /// once.
        /// </summary>
        private bool fightersActivated;

        /// <summary>
        /// Set by "stopspawn" and cleared by "spawnfighters": the half-second check keeps the
        /// fighters off meanwhile.
        /// </summary>
        private bool fightersStopped;

        protected override void StartMe()
        {
            CarrierLauncherScript[] launchers = GetComponentsInChildren<CarrierLauncherScript>();

            // Filtering by enemy type splits one set of child launchers into the fighter group and
            // the destroyer.
            this.fightersLauncher = launchers.Where(l => l.enemyType == ShipEnum.CarrierFighter).ToArray();

            foreach (var fighterLauncher in fightersLauncher)
            {
                fighterLauncher.OnLaunch += (e) => {
                    var h = e.GetComponent<HealthScript>();
                    if (h != null)
                    {
                        fightersCount++;
                        h.Destroyed += (o, src) => {
                            fightersCount--;
                        };
                    }
                };
            }

            // Single throws unless exactly one child launcher has the Destroyer type.
            destroyerLauncher = launchers.Where(l => l.enemyType == ShipEnum.Destroyer).Single();

            shocker = GetComponentInChildren<CarrierBossShocker>();
            shocker.Initialize(null);

            // The destroyer launcher and the shocker start off; only trigger events turn them on.
            SetDestroyers(false);
            shocker.enabled = false;

            base.StartMe();

            // Started after base setup. The loop ends by itself once destroyed is set.
            StartCoroutine(UpdateFightersCount());
        }

        /// <summary>
        /// Every half second, fighters are enabled only while under maxFighters and not stopped by
        /// "stopspawn", e.g. with 25 alive and a cap of 25 they stay off until one dies.
        /// </summary>
        private IEnumerator UpdateFightersCount()
        {
            while (!destroyed)
            {
                yield return new WaitForSeconds(0.5f);
                SetFighters(fightersCount < maxFighters && !destroyed && !fightersStopped);
            }
        }

        /// <summary>
        /// Switches off fighters, the destroyer and the shocker before killing the other enemies
        /// and running the base handler.
        /// </summary>
        protected override void Destroyed(HealthScript h, GameObject source)
        {
			SetFighters(false);
			SetDestroyers(false);
            shocker.enabled = false;

            // The boss object itself is skipped, and enemies without a HealthScript are left
            // alone.
            foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                if (enemy != gameObject)
                {
                    HealthScript health = enemy.GetComponent<HealthScript>();
                    if (health != null)
                    {
                        health.KillSelf();
                    }
                }
            }

            base.Destroyed(h, source);
        }

        public override void Trigger(GameObject source, string eventName)
        {
            if (eventName == "spawnfighters")
            {
                fightersStopped = false;
            }
            else if (eventName == "spawndestroyer")
            {
                SetDestroyers(true);
            }
            else if (eventName == "stopspawn")
            {
                if (loaded)
                {
                    animator.Play("unload", true, true);
                    animator.RestoreDefault();
                    loaded = false;
                }

                fightersStopped = true;
                SetFighters(false);
                SetDestroyers(false);
            }
            else if (eventName == "shockwave_disable")
            {
                // Also stops auto-charging, which CarrierBossShocker otherwise does whenever the
                // player is in range.
                shocker.enabled = false;
                shocker.autochargeWhenPlayerIsNear = false;
            }
            else if (eventName == "shockwave_anim")
            {
                ShockwaveAnim(true);
            }
            else if (eventName == "shockwave_fire")
            {
                // Enabling comes first so the shocker runs. Force then releases at full charge at
                // once, and proximity charging resumes afterwards.
                this.shocker.enabled = true;
                this.shocker.Force();
                this.shocker.autochargeWhenPlayerIsNear = true;
            }
            else if (eventName == "load")
            {
                Load();
            }
            else
            {
                base.Trigger(source, eventName);
            }
        }

        protected override void PlayPhase(string phaseName)
        {
            // Each phase starts unloaded, with no destroyer launcher running.
            Unload();
            SetDestroyers(false);

            // These three phases put the bullet source at weaponLocation2; every other phase uses
            // weaponLocation1.
            if (phaseName == "bulletwall" || phaseName == "circles" || phaseName == "fighters")
            {
                weapon.transform.position = weaponLocation2.transform.position;
            }
            else
            {
                weapon.transform.position = weaponLocation1.transform.position;
            }

            base.PlayPhase(phaseName);
        }

        private void Unload()
        {
            if (loaded)
            {
                animator.Play("unload", true, true);
                animator.RestoreDefault();
                loaded = false;
            }
        }

        private void Load()
        {
            animator.Play("load", true, true);
            // Makes "loaded" the animator default so the pose persists; Unload restores the normal
            // default.
            animator.SetDefault("loaded");
            loaded = true;
        }

        /// <summary>
        /// Plays the shockwave clip that matches the loaded state. The charge sound starts only
        /// when asked for and not already playing, so the shocker's per-frame calls do not stack
        /// it.
        /// </summary>
        public void ShockwaveAnim(bool sound)
        {
            if (!shockwaveLoadSound && sound)
            {
                this.shockwaveLoadSound = true;
                SoundsBank.Play(SoundsList.CarrierBossShockwaveLoad, this.transform, false, () => {
                    this.shockwaveLoadSound = false;
                });
            }

            if (loaded)
            {
                animator.Play("shockwaveloaded", false, true);
            }
            else
            {
                animator.Play("shockwave", false, true);
            }
        }

        /// <summary>
        /// When activating, each launcher is enabled only if a player exists and the cap isn't
        /// reached. Otherwise, including on deactivation, each launcher is made to launch, reset
        /// and disable. The flag is stored even if no launcher was enabled, so another true call
        /// does nothing until a false call comes.
        /// </summary>
        private void SetFighters(bool activation)
        {
            if (this.fightersActivated == activation)
            {
                return;
            }

            this.fightersActivated = activation;

            foreach (var fighterLauncher in fightersLauncher)
            {
                if (activation && player != null && fightersCount < maxFighters)
                {
                    fighterLauncher.enabled = activation;
                }
                else
                {
                    fighterLauncher.Launch();
                    fighterLauncher.Reset();
                    fighterLauncher.enabled = false;
                }
            }
        }

        /// <summary>
        /// Enabling fires the destroyer launcher once and disabling resets it. There is no change
        /// check here, so every call acts.
        /// </summary>
        private void SetDestroyers(bool activation)
        {
            if (activation)
            {
                destroyerLauncher.Launch();
            }
            else
            {
                destroyerLauncher.Reset();
            }

            destroyerLauncher.enabled = activation;
        }
    }
}
