/*
 * A cruiser part whose sprites start hidden on awake and are shown or hidden through
 * SetPartStatus, which CruiserBossScript calls with true in the naked phase.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class CruiserLastPartScript : CruiserPartScript
    {
        private bool lastPartActive;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            SetPartStatus(false);
        }

        public void SetPartStatus(bool enable)
        {
            this.lastPartActive = enable;

            foreach (var s in this.sprites)
            {
                if (s != null)
                {
                    s.enabled = lastPartActive;
                }
            }
        }
    }
}
