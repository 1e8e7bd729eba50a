/*
 * When it receives an "attack" event, the enemy plays a loading sound, then 0.45 s later an attack
 * sound and a small shockwave effect attached to its transform. Every event, including "attack",
 * is still passed to the base Trigger.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class ShockerScript : EnemyScript
    {
        public override void Trigger(GameObject source, string eventName)
        {
            switch (eventName)
            {
                case "attack":
                    SoundsBank.PlayOneShot(SoundsList.ShockerLoad, transform);
                    StartCoroutine(Timer.Start(0.45f, () =>
                        {
                            SoundsBank.PlayOneShot(SoundsList.ShockerAttack, transform);
                            SpecialEffectsBank.Create("Shockwave Small", transform.position, false, transform);
                        }));
                    break;
            }
            base.Trigger(source, eventName);
        }
    }
}
