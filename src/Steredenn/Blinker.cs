/*
 * Pulses a widget's alpha between MinAlpha and 1 by a fixed Increase per Update call, so the speed
 * depends on how often the caller runs it; the default floor is .3.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class Blinker {

        #region Accessors
        public float Increase {
            get;
            set;
        }

        public float MinAlpha {
            get;
            set;
        }
        #endregion

        public Blinker(float increase) : this(increase, .3f) {

        }

        public Blinker(float increase, float minAlpha) {
            Increase = increase;
            MinAlpha = minAlpha;
        }

        private float blinkDirection = 1f;
        private float blinkValue = 1f;

        /// <summary>
        /// Bounds are checked before stepping, so the value can pass a bound by up to one Increase
        /// before turning. Starting at 1, the first call flips downward: with Increase .1 it gives
        /// .9, then .8 and so on. An inactive widget keeps its phase.
        /// </summary>
        public void Update(UIWidget widget) {
            if(widget.gameObject.activeInHierarchy) {
                if(blinkValue >= 1f || blinkValue <= MinAlpha) {
                    blinkDirection = -blinkDirection;
                }
                blinkValue += Increase * blinkDirection;
                widget.alpha = blinkValue;
            }
        }

    }
}
