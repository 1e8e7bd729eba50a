/*
 * A carrier enemy that ties its child launchers to its attack state. Launchers are found and
 * disabled on awake. When Behaviour.Attack turns on, they are enabled. When Attack turns off, each
 * launcher releases whatever it holds and is disabled again. spawnFighters remembers the last
 * state, so each switch happens only once per change.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class CarrierScript : EnemyScript
    {
        private CarrierLauncherScript[] launchers;
        private bool spawnFighters = false;

        protected override void AwakeMe()
        {
            base.AwakeMe();
            // Launchers are searched among children, so each hardpoint is a child object carrying
            // its own CarrierLauncherScript.
            this.launchers = GetComponentsInChildren<CarrierLauncherScript>();
            foreach (var launcher in this.launchers)
            {
                if (launcher != null)
                {
                    launcher.enabled = false;
                }
            }
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            if (this.Behaviour.Attack && this.spawnFighters == false)
            {
                this.spawnFighters = true;
                foreach (var launcher in this.launchers)
                {
                    if (launcher != null)
                    {
                        launcher.enabled = this.spawnFighters;
                    }
                }
            }

            if (this.Behaviour.Attack == false && this.spawnFighters == true)
            {
                this.spawnFighters = false;
                foreach (var launcher in this.launchers)
                {
                    if (launcher != null)
                    {
                        // Launching before disabling releases any docked ship instead of leaving
                        // it stuck on an idle launcher.
                        launcher.Launch();
                        launcher.enabled = this.spawnFighters;
                    }
                }
            }
        }
    }
}
