/*
 * Runs the final boss. Each killed module part makes the remaining modules renumber and spread out
 * again. Once none remain, health is capped at 85 and phase p4 plays, only once. Each phase adds
 * one shared random change of up to 0.02 either way to every module's speed. Boss music is
 * replaced by white noise, which death and removal switch off.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class FinalBossScript : BossScript
    {
        private bool taunt;

        private FinalBossModuleScript[] modules;

        private bool p4;

        public override string BossName
        {
            get { return "???"; }
        }

        public override string BossMark
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void StartMe()
        {
            base.StartMe();

            this.modules = GetComponentsInChildren<FinalBossModuleScript>();
        }

        protected override void Update()
        {
            // Set by a "taunt" event and cleared by any other event except a part kill. The taunt
            // clip is replayed every frame while it is set.
            if (taunt)
            {
                animator.Play("taunt");
            }

            base.Update();
        }

        protected override void PlayPhase(string phaseName) {
            base.PlayPhase(phaseName);

            // create a gap between all consecutive phase for rotation speed
            float adjustSpeed = UnityEngine.Random.Range(-0.020f, 0.020f);

            foreach (var m in this.modules)
            {
                m.speed += adjustSpeed;
            }
        }

        public override void Trigger(GameObject source, string eventName)
        {
            if (eventName == BossPartScript.PartKilledTrigger)
            {
                // Re-reads the child modules so indices and count match those found now.
                this.modules = GetComponentsInChildren<FinalBossModuleScript>();
                if (this.modules.Length > 0)
                {
                    PlayBossHealthEffect("VieBoss_1", this.healthEffectPosition.position);

                    int i = 0;
                    foreach (var m in this.modules)
                    {
                        m.index = i;
                        m.Reorganize(this.modules.Length);
                        i++;
                    }
                }
                else if (!this.p4)
                {
                    this.p4 = true;

                    // Removes any hp above 85. For example, 120 hp drops to 85 and 60 hp stays at
                    // 60.
                    var value = Mathf.Max(0f, this.health.hp - 85);
                    this.health.hp -= value;

                    PlayPhase("p4");
                }

                base.Trigger(source, eventName);
            }
            else if (eventName == "taunt")
            {
                this.taunt = true;
            }
            else
            {
                this.taunt = false;
                base.Trigger(source, eventName);
            }
        }

        protected override void PlayBossMusic()
        {
            MusicPlayer.Stop();
            MusicPlayer.SetWhiteNoise(true);
        }

        protected override void Destroyed(HealthScript h, GameObject source)
        {
            base.Destroyed(h, source);
            MusicPlayer.SetWhiteNoise(false);
        }

        private void OnDestroy()
        {
            MusicPlayer.SetWhiteNoise(false);
        }
    }
}
