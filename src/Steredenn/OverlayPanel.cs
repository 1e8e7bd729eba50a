/*
 * Fades three overlay layers, black, golden and grid, in and out together behind other panels.
 * MasterPanel.RequestOverlay activates it and calls Show, which reaches OnShow and plays all three
 * tweens forward. DismissOverlay calls Hide, which plays them in reverse and runs the callback
 * after the longest tween's duration. That duration is measured again each time the object is
 * enabled.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class OverlayPanel : MasterPanel 
    {
        public GameObject blackOverlay;
        public GameObject goldenOverlay;
        public GameObject gridOverlay;

        public UITweener blackOverlayTween;
        public UITweener goldenOverlayTween;
        public UITweener gridOverlayTween;

        private float maxDuration;

        public void Awake()
        {
            this.SetOverlaysActive(false);
        }

        public void OnEnable()
        {
            // OnEnable runs on every activation, so changed tween durations are picked up each
            // time the overlay is requested.
            this.SetMaxDuration();
        }


        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Transitions
        */
        public override void OnShow()
        {
            // Cancels a pending fade-out, so its callback, which deactivates the overlay, cannot
            // fire after a re-show.
            StopAllCoroutines();
            this.SetOverlaysActive(true);

            this.blackOverlayTween.PlayForward();
            this.goldenOverlayTween.PlayForward();
            this.gridOverlayTween.PlayForward();
        }

        /// <summary>
        /// Overrides the base Hide, so OnHide is not called, and the callback is delayed until the
        /// fade ends.
        /// </summary>
        public override void Hide(Action onComplete)
        {
            StopAllCoroutines();
            StartCoroutine(AnimateReverse(onComplete));
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Transitions
        */
        private IEnumerator AnimateReverse(Action onComplete)
        {
            this.blackOverlayTween.PlayReverse();
            this.goldenOverlayTween.PlayReverse();
            this.gridOverlayTween.PlayReverse();
            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(this.maxDuration));

            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void SetOverlaysActive(bool show)
        {
            this.blackOverlay.SetActive(show);
            this.goldenOverlay.SetActive(show);
            this.gridOverlay.SetActive(show);
        }

        private void SetMaxDuration()
        {
            // Takes the largest of the three durations. For example, 0.3, 0.5 and 0.4 give 0.5.
            this.maxDuration = this.blackOverlayTween.duration;
            var goldenOverlayDuration = this.goldenOverlayTween.duration;
            var gridOverlayDuration = this.gridOverlayTween.duration;

            if (goldenOverlayDuration > this.maxDuration)
            {
                this.maxDuration = goldenOverlayDuration;
            }
            if (gridOverlayDuration > this.maxDuration)
            {
                this.maxDuration = gridOverlayDuration;
            }
        }
    }
}
