/*
 * A popover whose table view slides in, with pad buttons shown and hidden alongside it and an
 * overlay behind. AnimateForward claims the overlay, waits 0.1 s, slides the table in, shows the
 * buttons and runs the callback without waiting for the tween. AnimateReverse slides the table
 * out, hides the buttons, dismisses the overlay after 0.4 s and runs the callback 0.4 s later.
 * MasterPanel.Update polls OnAction each frame: submit continues through OnNext, and back leaves
 * through GoBack.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
    public class SlidingPopoverPanel : PopoverPanel
    {
        [Header("Views")]
        public UIWidget tableView;

        [Header("Generic buttons")]
        public ButtonPadWidget continueButton;
        public ButtonPadWidget backButton;

        [Header("Overlays")]
        public OverlayPanel overlayPanel;

        // Internal use only!
        private List<ButtonPadWidget> animatedButtons = new List<ButtonPadWidget>();

        /// <summary>
        /// The generic buttons are registered only here; an override that skips this leaves them
        /// unanimated.
        /// </summary>
        public virtual void Awake()
        {
            this.RegisterButton(this.continueButton);
            this.RegisterButton(this.backButton);
        }


        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Animations
        */
        public override void Show(Action onComplete)
        {
            StartCoroutine(AnimateForward(onComplete));
        }

        public override void Hide(Action onComplete)
        {
            StartCoroutine(AnimateReverse(onComplete));
        }

        // internal usage
        protected void RegisterButton(ButtonPadWidget button)
        {
            // Null buttons are ignored; duplicates are not checked, so a button registered twice
            // plays twice.
            if (button != null)
            {
                this.animatedButtons.Add(button);
            }
        }

        protected virtual void OnNext()
        {
            // pass
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Inputs
        */
        protected override void OnAction()
        {
            // Continue needs the button present, active, visible and submit pressed. Back only
            // needs the button to exist, and both can fire in the same frame.
            if (this.continueButton != null 
                && this.continueButton.gameObject.activeInHierarchy
                && this.continueButton.IsVisible()
                && UIController.SubmitWasPressed())
            {
                this.TriggerContinue();
            }
            if (this.backButton != null && UIController.BackWasPressed())
            {
                this.TriggerBack();
            }
        }

        public void TriggerContinue()
        {
            this.continueButton.Trigger();
            this.OnNext();
        }

        public void TriggerBack()
        {
            this.backButton.Trigger();
            // GoBack raises OnBack, which a HierarchyPanel's ExitSubView uses to hide this panel.
            this.GoBack();
        }
        
        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Internals
        */
        protected IEnumerator AnimateForward(Action onComplete)
        {
            this.RequestOverlay();
            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

            TweenAnimator.ActivateAndPlayForward<TweenPosition>(this.tableView);
            this.DisplayButtons(true);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        protected IEnumerator AnimateReverse(Action onComplete)
        {
            TweenAnimator.PlayReverse<TweenPosition>(this.tableView);
            this.DisplayButtons(false);

            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

            // The overlay starts fading halfway through the roughly 0.8 s hide.
            this.DismissOverlay();

            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

            if (onComplete != null)
            {
                onComplete();
            }
        }

        protected void DisplayButtons(bool forward)
        {
            foreach (ButtonPadWidget button in this.animatedButtons)
            {
                this.PlayButton(button, forward);
            }
        }

        protected void PlayButton(ButtonPadWidget button, bool forward)
        {
            // Buttons a subclass has deactivated stay hidden through show and hide.
            if (!button.gameObject.activeInHierarchy)
            {
                return;
            }
            if (forward) {
                button.Show();
            }
            else {
                button.Hide();
            }
        }
        protected void ForcePlayButton(ButtonPadWidget button, bool forward)
        {
            if (forward) {
                // Activating first lets an inactive button pass PlayButton's check and show.
                button.gameObject.SetActive(true);
            }
            this.PlayButton(button, forward);
        }

        public override OverlayPanel GetOverlay() 
        {
            return this.overlayPanel;
        }
    }
}
