/*
 * Relays the named triggers raised by the scene's BulletManagerScript. Start subscribes once, and
 * OnTrigger reads the prefix of each trigger string: sound prefixes play, loop, stop or release a
 * sound, and effect prefixes spawn a special effect at the source. Any other string is forwarded
 * to the BulletMLLink on the source object or one of its parents.
 */
using UnityEngine;
using System;
using Fenrirex.BulletML;

namespace Fenrirex.Steredenn
{
    public class BulletLinkScript : MonoBehaviour
    {
        BulletManagerScript bulletManager;

        void Start()
        {
            // With no manager in the scene, nothing subscribes and this object never sees a
            // trigger.
            bulletManager = FindObjectOfType<BulletManagerScript>();
            if (bulletManager != null)
            {
                bulletManager.OnTrigger += OnTrigger;
            }
        }

        void OnTrigger(GameObject source, string trigger)
        {
            // Prefixes are checked in order. "effectp=" does not match "effect=" because the
            // seventh character differs, so each branch stays distinct. For example, "sound=Shot"
            // plays "Shot" at the source's position.
            if (trigger.StartsWith("sound="))
            {
                string s = trigger.Replace("sound=", string.Empty);
                SoundsBank.PlayOneShotAtPosition(s, source.transform.position);
            }
            else if (trigger.StartsWith("soundloop="))
            {
                string s = trigger.Replace("soundloop=", string.Empty);
                SoundsBank.Play(s, source.transform);
            }
            else if (trigger.StartsWith("soundstop="))
            {
                string s = trigger.Replace("soundstop=", string.Empty);
                SoundsBank.Stop(s);
            }
            else if (trigger.StartsWith("soundrelease="))
            {
                string s = trigger.Replace("soundrelease=", string.Empty);
                SoundsBank.Release(s);
            }
            else if (trigger.StartsWith("effect="))
            {
                string s = trigger.Replace("effect=", string.Empty);
                SpecialEffectsBank.Create(s, source.transform.position);
            }
            else if (trigger.StartsWith("effectp="))
            {
                string s = trigger.Replace("effectp=", string.Empty);
                // Unlike "effect=", this form also passes the source's transform to the effect
                // bank.
                SpecialEffectsBank.Create(s, source.transform.position, false, source.transform);
            }
            else
            {
                BulletMLLink link = source.GetComponent<BulletMLLink>();
                if (link == null)
                {
                    // Triggers on child objects such as bullets still reach a link higher in the
                    // hierarchy; with no link found, the trigger is dropped.
                    link = source.GetComponentInParent<BulletMLLink>();
                }

                if (link != null)
                {
                    link.Trigger(source, trigger);
                }
            }
        }
    }
}
