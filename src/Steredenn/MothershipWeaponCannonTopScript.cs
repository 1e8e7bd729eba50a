using UnityEngine;
using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Top cannon with two firing modes; the first bullet source is reparented to the weapon object
    /// of the active mode.
    /// </summary>
    public class MothershipWeaponCannonTopScript : MothershipLaserCannonScript
    {
        [Header("Mothership: Cannon top")]
        public GameObject weaponMode1;
        public GameObject weaponMode2;

        private bool mode2;

        protected override void AwakeMe()
        {
            // Set before base.AwakeMe so the mode is known during base initialisation.
            mode2 = false;
            base.AwakeMe();
            // move the bullet source to correct parent by default
            bulletSources[0].transform.parent = weaponMode1.transform;
            bulletSources[0].transform.localPosition = Vector3.zero;
        }


        // Mothership: Cannon_top
        public override void Trigger(GameObject source, string eventName)
        {
            if (eventName == "load")
            {
                // Repeated "load" cues are ignored while already loaded, so the animation is not
                // restarted.
                if (!mode2)
                {
                    mode2 = true;

                    // move the bullet source to correct parent
                    bulletSources[0].transform.parent = weaponMode2.transform;
                    bulletSources[0].transform.localPosition = Vector3.zero;

                    animator.Play("load");
                    // The loaded pose becomes the animator's idle until "unload" restores the
                    // default.
                    animator.SetDefault("loaded");
                }
            }
            else if (eventName == "unload")
            {
                if (mode2)
                {
                    mode2 = false;

                    // move the bullet source to correct parent
                    bulletSources[0].transform.parent = weaponMode1.transform;
                    bulletSources[0].transform.localPosition = Vector3.zero;

                    animator.Play("unload");
                    animator.RestoreDefault();
                }
            }
            else
            {
                // In case of a normal attack while the cannon is in loaded state => we play a specific animation
                if (eventName.StartsWith("attack"))
                {
                    if (mode2)
                    {
                        animator.Play("attack_loaded");
                    }
                    else
                    {
                        animator.Play("attack");
                    }
                }

                base.Trigger(source, eventName);
            }
        }
    }
}
