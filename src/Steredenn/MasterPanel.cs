/*
 * Base for menu panels. Update calls the OnAction hook every frame unless MustIgnoreUIEvents is
 * set, and OnKey maps the arrow keys to four direction hooks. The base Show and Hide call OnShow
 * or OnHide and then the callback at once; subclasses override them to animate. The static
 * OverlayLock lets one panel at a time own its overlay: RequestOverlay claims it, and
 * DismissOverlay releases it only for the owner or when nothing holds it.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
    public abstract class MasterPanel : MonoBehaviour
    {
        protected bool MustIgnoreUIEvents { get; set; }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Default panel management and Overlay management
        */
        public static MasterPanel OverlayLock { get; set; }      // Container of overlay showing right before.

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Messages
        */
        public virtual void Update()
        {
            if (MustIgnoreUIEvents)
            {
                return;
            }

            this.OnAction();
        }
        /// <summary>
        /// Keys other than the four arrows are ignored.
        /// </summary>
        protected virtual void OnKey(KeyCode key) {

            if (this.MustIgnoreUIEvents)
            {
                return;
            }

            switch (key)
            {
                case KeyCode.UpArrow: 
                    this.OnTop();
                    break;

                case KeyCode.DownArrow:
                    this.OnBottom();
                    break;

                case KeyCode.LeftArrow:
                    this.OnLeft();
                    break;
                
                case KeyCode.RightArrow:
                    this.OnRight();
                    break;
            }
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Joystick monitoring
        */
        protected virtual void OnAction(){}
        protected virtual void OnTop() {}
        protected virtual void OnBottom() {}
        protected virtual void OnLeft() {}
        protected virtual void OnRight() {}

        


        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Transitions abstraction
        */

        // -- API

        // Convenient to use, when you don't need a callback.
        public void Show() { this.Show(null); }
        public void Hide() { this.Hide(null); }

        /// <summary>
        /// The callback runs in the same frame as OnShow; nothing here waits.
        /// </summary>
        public virtual void Show(Action onComplete)
        {
            this.OnShow();
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public virtual void Hide(Action onComplete)
        {
            this.OnHide();
            if (onComplete != null)
            {
                onComplete();
            }
        }

        // -- MONO API (override when needed)

        public virtual void OnShow() {}
        public virtual void OnHide() {}
        public virtual OverlayPanel GetOverlay() { return null; }

        // -- OVERLAYS (dismiss / request)
        public void RequestOverlay()
        {
            // Any held lock blocks the request, even one held by this same panel.
            if (MasterPanel.OverlayLock != null)
            {
                return;
            }

            OverlayPanel overlayPanel = this.GetOverlay();

            // A panel without an overlay never takes the lock.
            if (overlayPanel != null)
            {
                MasterPanel.OverlayLock = this;

                // Activating first triggers OverlayPanel.OnEnable, which measures the tween
                // durations before Show plays them.
                overlayPanel.gameObject.SetActive(true);
                overlayPanel.Show(); // show overlay
            }
        }

        public void DismissOverlay()
        {
            // Hack: only the panel which triggered the lock can dismiss the overlay
            if (MasterPanel.OverlayLock != null && MasterPanel.OverlayLock != this)
            {
                return;
            }



            OverlayPanel overlayPanel = this.GetOverlay();

            if (overlayPanel != null)
            {
                // The lock is freed before the fade-out ends, so another panel can request an
                // overlay meanwhile. OverlayPanel.OnShow then stops the pending fade-out, and this
                // callback never deactivates the overlay.
                MasterPanel.OverlayLock = null;
                overlayPanel.Hide(() => {
                    overlayPanel.gameObject.SetActive(false);
                });
            }
        }
    }
}
