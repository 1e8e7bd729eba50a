/*
 * Runs the cruiser boss. Health color changes tint all its sprites. The first time the "naked"
 * phase plays, parts that react to it are kept and every other part is disabled and blown up after
 * a random delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class CruiserBossScript : BossScript
    {
        /// <summary>
        /// Makes the naked cleanup run once, even if that phase plays again.
        /// </summary>
        private bool allPartsKilled;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            health.OnColorChanged += (c) => {
                foreach (var s in sprites)
                {
                    if (s != null)
                    {
                        s.color = c;
                    }
                }
            };
        }

        protected override void PlayPhase(string phaseName)
        {
            base.PlayPhase(phaseName);

            if (phaseName == "naked" && !allPartsKilled)
            {
                allPartsKilled = true;

                // Walks a snapshot of the parts list taken before any part is killed.
                var copy = new List<BossPartScript>(this.parts);
                foreach (var part in copy)
                {
                    // Parts that handle "naked" themselves stay (a last part shows); the others
                    // explode at random times between 0 and 2 seconds.
                    if (part.ReactTo(phaseName))
                    {
                        // A last part in this group has its sprites shown.
                        if (part is CruiserLastPartScript)
                        {
                            ((CruiserLastPartScript)part).SetPartStatus(true);
                        }
                    }
                    else
                    {
                        part.enabled = false;
                        StartCoroutine(Timer.Start(Random.Range(0f, 2f), () => {
                            SpecialEffectsBank.Create("ExplosionMedium-02", part.transform.position);
                            part.SpriteRenderer.sprite = part.spriteOnDestroy;
                            part.Health.Kill(null);
                        }));
                    }
                }
            }
        }
    }
}
