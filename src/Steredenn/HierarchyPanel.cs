/*
 * Drives a menu of buttons that slide in one after another and slide out before a click's action
 * runs. Subclasses register buttons in OnBindAndPrepare, called from Awake, through BindAction or
 * BindSubView; binding order is the animation order. Each click plays a sound and goes through
 * Execute, which runs Animate to slide the buttons away and only then calls the bound handler. Two
 * flags gate clicks: isInSubView blocks them while a PopoverPanel is open, and isTransitioning
 * blocks them while an animation runs. A popover's OnBack reaches ExitSubView, which hides it and
 * re-shows this panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public abstract class HierarchyPanel : MasterPanel 
    {
        /// <summary>
        /// Starting delay between two buttons' slides. Animate also waits twice this, 0.4 s, after
        /// the clicked button starts to leave.
        /// </summary>
        private const float INTERVAL_BUTTON = 0.2f;
        
        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Fields
        */
        protected List<UIWidget> widgets = new List<UIWidget>();
        /// <summary>
        /// isInSubView blocks Execute while a popover is open; isTransitioning blocks a click
        /// while the slide-in or the slide-out runs. IsAvailable is true only when both are false.
        /// </summary>
        protected bool isInSubView, isTransitioning;
        /// <summary>
        /// Set when a bound button opens a sub-view, so that on exit the selection goes back to
        /// that button. SelectFirstWidget also reads it to skip one selection, then clears it.
        /// </summary>
        private GameObject subViewButtonLauncher;


        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Messages
        */
        public void Awake()
        {
            // Binding runs first so that widgets is filled and DeactivateButtons can hide every
            // registered button until AnimateForward brings it in.
            OnBindAndPrepare();
            DeactivateButtons();
        }

        public void Start()
        {
            NavigationWidget.SelectFirstNavigationItemInScene(this);
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━State machine
        */
        public bool IsAvailable()
        {
            return !this.isInSubView && !this.isTransitioning;
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Behaviour
        */
        protected virtual float GetIntervalMin()
        {
            return 0.05f;
        }
        protected virtual float GetIntervalDecrement()
        {
            return 0.02f;
        }
        protected virtual float GetDefaultInterval()
        {
            return INTERVAL_BUTTON;
        }
        protected virtual float CreateNewInterval(float currentInterval)
        {
            // Shrinks the gap by the decrement until the minimum is reached. With the defaults:
            // 0.2, 0.18, 0.16 … 0.06, then 0.04, then held at 0.05, since the test looks at the
            // value before subtracting.
            return currentInterval <= GetIntervalMin() ? GetIntervalMin() : currentInterval - GetIntervalDecrement();
        }


        /// <summary>
        /// Clicks are ignored while a sub-view is open, and dropped, not queued, while a transition
        /// runs. Otherwise the buttons slide out first and the handler runs after that.
        /// </summary>
        protected void Execute(UIWidget widget, Action handler) 
        {
            if (this.isInSubView)
            {
                return;
            }
            if (this.isTransitioning == false)
            {
                // The flag is set before the coroutine starts, so a second click in the same frame
                // is dropped. The delegate clears the flag before calling the handler, so the
                // handler may call Execute again.
                this.isTransitioning = true;
                this.StartCoroutine(Animate(widget, delegate {
                    this.isTransitioning = false;
                    handler();
                }));
            }
        }

        protected void DeactivateButtons()
        {
            foreach (UIWidget w in this.widgets)
            {
                w.gameObject.SetActive(false);
            }
        }
        
        private void SelectFirstWidget(UIWidget widget)
        {
            // After a sub-view exit, ExitSubView has already selected the launcher button. Only
            // this first call is skipped; clearing the field lets later widgets in the same pass
            // take startSelected.
            if (this.subViewButtonLauncher != null)
            {
                this.subViewButtonLauncher = null; return;
            }
            // Any exception from the lookup or from selecting is swallowed, so the slide-in
            // carries on.
            try 
            {
                NavigationWidget navWidget = widget.GetComponent<NavigationWidget>();
                if (navWidget != null && navWidget.startSelected)
                {
                    navWidget.SetSelected();
                }
            }
            catch {}
        }
        /// <summary>
        /// Slides the buttons in one by one, then turns on navigation for the whole panel and
        /// clears isTransitioning before running the callback. Clicks stay blocked for the whole
        /// sequence.
        /// </summary>
        protected virtual IEnumerator AnimateForward(Action onComplete) 
        {
            // Set some flags to avoid updates: no click runs Execute until the slide-in has ended
            this.isTransitioning = true;

            yield return this.StartCoroutine(OnAnimateForwardStarted());

            float interval = GetDefaultInterval();

            foreach (UIWidget w in this.widgets)
            {
                // A button must be active before its tween plays and before it can be selected.
                w.gameObject.SetActive(true);
                this.SelectFirstWidget(w);

                TweenAnimator.PlayForward<TweenDeltaPosition.Tween>(w);
                yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(interval));
                interval = CreateNewInterval(interval);
                SoundsBank.PlayOneShot(SoundsList.UIButtonAnimation, w.transform);
                // Navigation is enabled button by button as each one arrives, because
                // ToggleNavigation(bool) reaches only active children.
                this.ToggleNavigation(w.gameObject, true);
            }

            yield return this.StartCoroutine(OnAnimateForwardEnded());

            this.ActivateNavigation();
            this.isTransitioning = false;

            // Trigger callback
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Slides out only the buttons that are showing. It does not set isTransitioning;
        /// navigation is turned off first, so the joystick cannot move the selection while the
        /// buttons leave.
        /// </summary>
        protected virtual IEnumerator AnimateReverse(Action onComplete) 
        {
            // Prevent navigation while playing
            this.DeactivateNavigation();

            yield return this.StartCoroutine(OnAnimateReverseStarted());

            float interval = GetDefaultInterval();

            foreach (UIWidget w in this.widgets)
            {
                // A button that has not slid in yet (still inactive) has nothing to slide out.
                if (!w.gameObject.activeSelf)
                {
                    continue;
                }
                TweenAnimator.PlayReverse<TweenDeltaPosition.Tween>(w);
                yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(interval));
                interval = CreateNewInterval(interval);
            }
            
            yield return this.StartCoroutine(OnAnimateReverseEnded());

            // Trigger callback
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Used by Execute. The clicked button leaves first, then after a pause the others leave
        /// with shrinking gaps. Navigation stays off afterwards; it comes back only through
        /// AnimateForward.
        /// </summary>
        protected IEnumerator Animate(UIWidget firstResponder, Action handler)
        {
            // Disable navigation
            this.DeactivateNavigation();

            yield return this.StartCoroutine(OnAnimateStarted());

            // Immediately hide the widget which was clicked
            if (firstResponder != null)
            {
                TweenAnimator.PlayReverse<TweenDeltaPosition.Tween>(firstResponder);
            }
            
            // With the default interval this waits 0.4 s, so the clicked button's exit is seen on
            // its own.
            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(GetDefaultInterval() * 2));

            float interval = GetDefaultInterval();

            foreach (UIWidget widget in this.widgets)
            {
                // Do no animate first responder again
                if (firstResponder != null && widget.gameObject == firstResponder.gameObject)
                {
                    continue;
                }

                TweenAnimator.PlayReverse<TweenDeltaPosition.Tween>(widget);
                yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(interval));
                interval = CreateNewInterval(interval);
                
            }

            yield return this.StartCoroutine(OnAnimateEnded());

            // Trigger callback
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Each default hook only waits one frame. Subclasses override these to add effects, and
        /// AnimateForward and the other animations wait for them to finish.
        /// </summary>
        protected virtual IEnumerator OnAnimateForwardStarted()
        {
            yield return null;
        }
        protected virtual IEnumerator OnAnimateForwardEnded()
        {
            yield return null;
        }
        protected virtual IEnumerator OnAnimateReverseStarted()
        {
            yield return null;
        }
        protected virtual IEnumerator OnAnimateReverseEnded()
        {
            yield return null;
        }
        protected virtual IEnumerator OnAnimateStarted()
        {
            yield return null;
        }
        protected virtual IEnumerator OnAnimateEnded()
        {
            yield return null;
        }


        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Joystick monitoring
        */
        protected void ActivateNavigation()
        {
            this.ToggleNavigation(true);
        }
        protected void DeactivateNavigation()
        {
            this.ToggleNavigation(false);    
        }

        private void ToggleNavigation(bool enabled)
        {
            // GetComponentsInChildren skips inactive objects by default, so buttons not yet slid
            // in keep their current IsUsable.
            NavigationWidget[] navWidgets = GetComponentsInChildren<NavigationWidget>();
            foreach (NavigationWidget nav in navWidgets)
            {
                nav.IsUsable = enabled;
            }
        }
        private void ToggleNavigation(GameObject go, bool enabled) 
        {
            NavigationWidget nav = go.GetComponent<NavigationWidget>();
            if (nav != null)
            {
                nav.IsUsable = enabled;
            }
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Binding
        */
        protected void BindAction(UIWidget trigger, Action handler)
        {
            this.AddTrigger(trigger, handler);
        }

        protected void BindSubView(UIWidget trigger, PopoverPanel panel)
        {
            // The sub-view opens only after the slide-out, because the click goes through Execute
            // like any other.
            this.AddTrigger(trigger, () => {
                ShowSubView(panel, trigger);
            });
            // Each BindSubView call adds one more ExitSubView handler to the panel's OnBack.
            panel.OnBack += ExitSubView;
        }

        private void ShowSubView(PopoverPanel panel, UIWidget trigger) 
        {
            // Set before the panel shows so that clicks reaching this panel's buttons do nothing
            // while the popover is open.
            this.isInSubView = true;
            this.subViewButtonLauncher = trigger != null ? trigger.gameObject : null;
            // Moves NGUI selection into the popover so that joystick input goes there.
            UICamera.selectedObject = panel.gameObject;
            panel.gameObject.SetActive(true);
            panel.Show();
        }

        private void ExitSubView(PopoverPanel panel)
        {
            // The popover's exit animation finishes before this panel unlocks clicks, restores
            // selection and slides its buttons back in through Show.
            panel.Hide(() => {
                this.isInSubView = false;
                if (this.subViewButtonLauncher != null)
                {
                    UICamera.selectedObject = this.subViewButtonLauncher;
                }
                panel.gameObject.SetActive(false);
                this.Show();
            });
        }

        private void AddTrigger(UIWidget widget, Action handler)
        {
            if (widget != null)
            {
                // The click sound plays at the currently selected object's position, not
                // necessarily at the clicked widget's.
                UIEventListener.Get(widget.gameObject).onClick += delegate {
                    SoundsBank.PlayOneShot(SoundsList.UIButtonClick, UICamera.selectedObject.transform);
                    this.Execute(widget, handler);
                };
                // Only non-null widgets join the list that is animated, hidden and shown.
                this.widgets.Add(widget);
            }
            else
            {
                // A null trigger is logged and left unbound, so it takes no part in animations.
                Logger.LogError(this + ": `" + widget + "` is null.", "red");
            }
            
        }

        /*
            This creates a sub-view which can be triggered from anywhere.
        */
        public Action CreateIndependentSubViewTrigger(PopoverPanel panel, bool mustShowInstantly = false)
        {
            // The instant form opens the popover with no slide-out and without checking either
            // flag. The other form goes through Execute with no clicked button, so every button
            // slides out first. Neither form records a launcher, so no button is reselected on
            // exit.
            Action fireSubview;

            if (mustShowInstantly)
            {
                fireSubview = () => {
                    ShowSubView(panel, null);
                };
            }
            else
            {
                fireSubview = () => {
                    Execute(null, () => {
                        ShowSubView(panel, null);
                    });
                };
            }

            // A panel already bound by BindSubView keeps its single back handler.
            panel.OnBack -= ExitSubView;
            panel.OnBack += ExitSubView;

            return fireSubview;
        }

        /// <summary>
        /// Called from Awake; subclasses bind their buttons here before the buttons are
        /// deactivated.
        /// </summary>
        public abstract void OnBindAndPrepare();
    }
}
