/*
 * Moves keyboard focus between menu buttons with the arrow keys. Each widget names neighbours for
 * four directions. An arrow key on the selected, usable widget finds the next enabled neighbour in
 * that direction, puts this widget back in the normal button state, and selects the target with a
 * sound. Selecting puts the button in the hover state and makes it UICamera.selectedObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	[RequireComponent (typeof(UIButton))]
	public class NavigationWidget : MonoBehaviour
	{
		public bool startSelected;

		[Header ("Navigation")]
		public NavigationWidget leftButton;
		public NavigationWidget rightButton;
		public NavigationWidget topButton;
        public NavigationWidget bottomButton;

		[Header ("Navigation Lists (higher priority)")]
		public List<NavigationWidget> leftButtons;
		public List<NavigationWidget> rightButtons;
		public List<NavigationWidget> topButtons;
		public List<NavigationWidget> bottomButtons;

		public bool Selected { get; set; }
		/// <summary>
		/// Starts true in Awake; while false the widget keeps its selection but ignores arrow keys.
		/// </summary>
		public bool IsUsable { get; set; }

		/// <summary>
		/// These callbacks run just before the button switches to the hover or normal state.
		/// </summary>
		[HideInInspector] public Action OnHover;
		[HideInInspector] public Action OnNormal;

		private UIButton self;

		public void Awake ()
		{
			self = GetComponent<UIButton> ();
			IsUsable = true;
		}

		public void Start ()
		{
			// Awake on this object has already cached the button that SetSelected uses.
			if (startSelected) {
				SetSelected ();
                UICamera.selectedObject = gameObject;
            }
		}

        protected virtual void OnKey(KeyCode key)
        {
            if (Selected && IsUsable) {
				switch (key) {
                    case KeyCode.LeftArrow: Change(UIDirection.Left); break;
                    case KeyCode.RightArrow: Change(UIDirection.Right); break;
                    case KeyCode.UpArrow: Change(UIDirection.Top); break;
                    case KeyCode.DownArrow: Change(UIDirection.Bottom); break;
				}
            }
        }

        /// <summary>
        /// Without a UIButton the widget counts as disabled, so navigation steps past it.
        /// </summary>
        public bool IsDisabled()
        {
            if (self == null)
                return true;
            return (!self.isEnabled);
        }

		public void SetNormal ()
		{
			if (OnNormal != null) {
				OnNormal ();
			}

			self.SetState(UIButtonColor.State.Normal, true);

			Selected = false;
		}

		public void SetSelected ()
		{
			if (OnHover != null) {
				OnHover ();
			}

			self.SetState(UIButtonColor.State.Hover, true);

			Selected = true;

            UICamera.selectedObject = gameObject;
        }

		public void SetSelectedWithSound() {
			SetSelected();
			// The sound plays at UICamera.selectedObject, which SetSelected has just set to this
			// widget.
			SoundsBank.PlayOneShot(SoundsList.UIButtonSelection, UICamera.selectedObject.transform);
		}

        public void Change(UIDirection direction)
        {
            NavigationWidget target = MoveNext(direction);
            // With no reachable target the current selection stays as it is.
            if (target != null) {
				SetNormal();

				target.SetSelectedWithSound();
            }
        }

        public NavigationWidget MoveNext(UIDirection direction)
        {
            var list = GetList(direction);
            var item = GetItem(direction);
            
            // A non-empty list replaces the single neighbour entirely: if no entry leads anywhere,
            // the result is null and the single field is not tried.
            if (list != null && list.Count > 0)
                return MoveNextList(list, direction);
            return MoveNextItem(item, direction);
        }

        public NavigationWidget MoveNextList(List<NavigationWidget> list, UIDirection direction)
        {
            foreach (var element in list) {
                var item = MoveNextItem(element, direction);
                if (item != null)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// A disabled target passes the search on in the same direction from itself, so moving
        /// right over A, disabled B, then C lands on C.
        /// </summary>
        public NavigationWidget MoveNextItem(NavigationWidget target, UIDirection direction)
        {
            if (target != null) {
                if (!target.IsDisabled())
                    return target;
                return target.MoveNext(direction);
            }
            return null;
        }

        private List<NavigationWidget> GetList(UIDirection dir)
        {
            switch (dir) {
                case UIDirection.Left: return leftButtons;
                case UIDirection.Right: return rightButtons;
                case UIDirection.Top: return topButtons;
                case UIDirection.Bottom: return bottomButtons;
				default : return null;
            }
        }

        private NavigationWidget GetItem(UIDirection dir)
        {
            switch (dir) {
                case UIDirection.Left: return leftButton;
                case UIDirection.Right: return rightButton;
                case UIDirection.Top: return topButton;
                case UIDirection.Bottom: return bottomButton;
				default : return null;
            }
        }

		/// <summary>
		/// Every child flagged startSelected gets the hover state and Selected; if several are
		/// flagged, the last one processed ends up as UICamera.selectedObject.
		/// </summary>
		public static void SelectFirstNavigationItemInScene(MasterPanel panel) {
			NavigationWidget[] buttons = panel.GetComponentsInChildren<NavigationWidget>();
			foreach (NavigationWidget navButton in buttons) {
				// Select panel items with selection activated
				if (navButton.startSelected) {
					navButton.SetSelected();
				}
			}
		}

	}
}
