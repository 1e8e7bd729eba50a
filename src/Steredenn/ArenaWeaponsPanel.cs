/*
 * Lets the player pick up to two weapons, a first and a second, from the droppable weapons before
 * starting an arena challenge against the boss in Boss. Start builds a list of Weapon entries
 * sorted by weapon order, flags the ones unlocked in the save and assigns the first entry the
 * First role. The list is shown a page at a time through weaponSlotWidgets. The pad moves the
 * selected slot and page, and Action3 or Action4 gives the selected unlocked weapon the first or
 * second role. Every role change is followed by UpdatePage so the widgets match the list, and
 * OnNext raises OnStartChallenge with the chosen weapon types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ArenaWeaponsPanel : SlidingPopoverPanel
	{
		/// <summary>
		/// Raised by OnNext with this panel, Boss and the first and second weapon types; a role
		/// nobody holds is sent as WeaponEnum.None.
		/// </summary>
		public event Action<PopoverPanel, int, WeaponEnum, WeaponEnum> OnStartChallenge;

		/// <summary>
		/// At most one weapon holds First and at most one holds Second, because ChangeWeaponState
		/// clears the previous holder before assigning a role.
		/// </summary>
		public enum WeaponActivationState
		{
			None,
			First,
			Second,
		}

		public class Weapon
		{
			public string Name { get; set; }
			public WeaponEnum Type { get; set; }
			public WeaponClass Class { get; set; }
			public WeaponActivationState State { get; set; }
			public bool IsUnlocked { get; set; }
		}

		[Header("Buttons")]
		public ButtonPadWidget previousButton;
		public ButtonPadWidget nextButton;
		public ButtonPadWidget firstWeaponButton;
		public ButtonPadWidget secondWeaponButton;

		[Header("Views")]
		public UIWidget firstWeaponPreviewView;

		[Header("Labels")]
		public UILabel firstWeaponPreviewLabel;
		public UILabel secondWeaponPreviewLabel;

		[Header("Weapons")]
		public List<ArenaWeaponWidget> weaponSlotWidgets;

		/// <summary>
		/// Every droppable weapon in display order; the widget in slot i of page p shows entry p
		/// times the slot count plus i.
		/// </summary>
		private List<Weapon> weapons = new List<Weapon>();
		/// <summary>
		/// Alpha and its step sign for the blinking empty first-weapon preview driven in Update.
		/// </summary>
		private float blinkDirection = 1f;
		private float blinkValue = 1f;

		private int currentPage;
		private int currentSlot;

		/// <summary>
		/// Set by UpdatePreviews while no weapon holds First; only then does Update animate the
		/// preview alpha.
		/// </summary>
		private bool hasEmptyPreview;

		public int Boss { get; set; }

		public override void Awake()
		{
			base.Awake();

			RegisterButton(previousButton);
			RegisterButton(nextButton);
			RegisterButton(firstWeaponButton);
			RegisterButton(secondWeaponButton);
		}

		public void Start()
		{
			InitWeapons();
		}

		public override void Show(Action onComplete)
		{
			StartCoroutine(AnimateForward(() =>
			{
				UpdateControls();

				if (onComplete != null)
				{ onComplete(); }
			}));
		}

		public override void Update()
		{
			base.Update();

			if (hasEmptyPreview)
			{
				// The sign flips at either bound, so alpha swings between about 1 and 0.3 in steps
				// of 0.02 per frame: starting at 1 it turns downward at once and reaches 0.3 after
				// about 35 frames.
				if (blinkValue >= 1f || blinkValue <= 0.3f)
				{ blinkDirection = -blinkDirection; }

				blinkValue += 0.02f*blinkDirection;

				firstWeaponPreviewView.alpha = blinkValue;
			}
		}

		private void InitWeapons()
		{
			// At least one droppable weapon is expected, since weapons[0] is read below.
			var allWeapons = GetAllWeapons();
			foreach (var weapon in allWeapons)
			{
				weapons.Add(new Weapon
				{
					Name = weapon.GetName(),
					Type = weapon.weapon,
					Class = weapon.weaponClass
				});
			}
			// Pages follow each type's GetOrder value rather than the order the bank returns.
			weapons.Sort((w1, w2) => w1.Type.GetOrder().CompareTo(w2.Type.GetOrder()));

			var unlockedWeapons = GetAllUnlockedWeapons();
			foreach (var unlockedWeapon in unlockedWeapons)
			{
				// Unlock records are matched by weapon type; a record whose type is not in the
				// droppable list finds null and is skipped.
				var weapon = GetWeapon(unlockedWeapon.weapon);
				if (weapon != null)
				{ weapon.IsUnlocked = true; }
			}

			// The first weapon in sorted order starts in the first role, so the continue button
			// can be shown from the start.
			weapons[0].State = WeaponActivationState.First;

			UpdatePage();
			UpdatePreviews();
			SelectWeaponSlot();
		}

		private Weapon GetWeapon(WeaponEnum type)
		{
			foreach (var weapon in weapons)
			{
				if (type == weapon.Type)
				{ return weapon; }
			}

			return null;
		}

		private List<UnlockWeaponResult> GetAllUnlockedWeapons()
		{
			return GameSaveHandler.Save.unlocks.weapons.Where(w => w.IsUnlocked).ToList();
		}

		private List<WeaponScript> GetAllWeapons()
		{
			return WeaponBank.GetDroppableWeapons();
		}

		private void UpdatePage()
		{
			HideWeaponSlotWidgets();

			var n = weaponSlotWidgets.Count;
			// With 4 slots and 10 weapons, page 2 skips 8 and takes weapons 8 and 9, so only slots
			// 0 and 1 are reactivated.
			var s = (currentPage * n);
			var w = weapons.Skip(s).Take(n).ToList();

			for (var i = 0; i < w.Count; i++)
			{
				var weapon = w[i];
				var widget = weaponSlotWidgets[i];
				widget.gameObject.SetActive(true);
				widget.Change(weapon);

				switch (weapon.State)
				{
					case WeaponActivationState.First:
						widget.ActivateAsFirst();
						break;
					case WeaponActivationState.Second:
						widget.ActivateAsSecond();
						break;
					default:
						widget.Deactivate();
						break;
				}
			}

			// currentSlot is kept across pages and may now point at a hidden slot on a short page,
			// so it is moved to the last visible slot first.
			SelectLastActiveWeaponSlot();
			SelectWeaponSlot();
		}

		private void HideWeaponSlotWidgets()
		{
			foreach (var widget in weaponSlotWidgets)
			{
				widget.gameObject.SetActive(false);
			}
		}

		private void SelectLastActiveWeaponSlot()
		{
			// The selection moves only when the current slot is inactive; the scan runs from the
			// end to find the last visible slot.
			var isSelectedCell = weaponSlotWidgets[currentSlot].gameObject.activeInHierarchy;
			if (!isSelectedCell)
			{
				for (var i = weaponSlotWidgets.Count - 1; i >= 0; i--)
				{
					var cell = weaponSlotWidgets[i];
					var isActive = cell.gameObject.activeInHierarchy;

					if (isActive)
					{
						currentSlot = i;
						SelectWeaponSlot();
						break;
					}
				}
			}
		}

		private void SelectWeaponSlot()
		{
			foreach (var widget in weaponSlotWidgets)
			{ widget.Deselect(); }

			var selectedWidget = weaponSlotWidgets[currentSlot];
			selectedWidget.Select();

			// Role buttons appear only for unlocked weapons, and OnAction acts only on visible
			// buttons, so locked weapons cannot be assigned.
			var shouldShowWeaponButtons = selectedWidget.currentWeapon.IsUnlocked;
			if (shouldShowWeaponButtons)
			{
				firstWeaponButton.Show();
				secondWeaponButton.Show();
			}
			else
			{
				firstWeaponButton.Hide();
				secondWeaponButton.Hide();
			}

			ChangeStartArenaVisibility();
		}
		private void ActivateFirstWeapon()
		{
			ChangeWeaponState(WeaponActivationState.First);

			UpdatePage();
		}

		private void ActivateSecondWeapon()
		{
			ChangeWeaponState(WeaponActivationState.Second);

			UpdatePage();
		}

		private void ChangeWeaponState(WeaponActivationState state)
		{
			var isCurrentWeaponAlreadyAssigned = false;
			var selectedCell = weaponSlotWidgets[currentSlot];

			// Clears whichever weapon holds the requested role; if that was the selected weapon it
			// stays cleared, so choosing the same role twice removes it.
			foreach (var weapon in weapons)
			{
				if (state == weapon.State)
				{
					weapon.State = WeaponActivationState.None;

					if (weapon == selectedCell.currentWeapon)
					{ isCurrentWeaponAlreadyAssigned = true; }
				}
			}

			if (!isCurrentWeaponAlreadyAssigned)
			{
				// Otherwise the selected weapon takes the role. A weapon holding the other role
				// moves over: giving First to the current Second leaves no Second.
				selectedCell.currentWeapon.State = state;
				selectedCell.Trigger();
			}

			UpdatePreviews();
		}

		/// <summary>
		/// Continue is shown only while some weapon holds First; a second weapon alone cannot start
		/// the arena.
		/// </summary>
		private void ChangeStartArenaVisibility()
		{
			var hasFirstWeapon = false;

			foreach (var weapon in weapons)
			{
				if (weapon.State == WeaponActivationState.First)
				{ hasFirstWeapon = true; }
			}

			if (hasFirstWeapon)
			{ continueButton.Show(); }
			else
			{ continueButton.Hide(); }
		}

		protected override void OnNext()
		{
			if (OnStartChallenge != null)
			{
				var w1 = WeaponEnum.None;
				var w2 = WeaponEnum.None;

				// Scans every weapon, not just the visible page, so roles chosen on other pages
				// are still sent.
				foreach (var weapon in weapons)
				{
					if (weapon.State == WeaponActivationState.First)
					{ w1 = weapon.Type; }
					if (weapon.State == WeaponActivationState.Second)
					{ w2 = weapon.Type; }
				}

				OnStartChallenge(this, Boss, w1, w2);
			}
		}

		protected override void OnAction()
		{
			base.OnAction();

			// Action3 assigns the first role and Action4 the second.
			if (firstWeaponButton != null && firstWeaponButton.IsVisible() && UIController.Action3WasPressed())
			{
				firstWeaponButton.Trigger();

				ActivateFirstWeapon();
			}
			if (secondWeaponButton != null && secondWeaponButton.IsVisible() && UIController.Action4WasPressed())
			{
				secondWeaponButton.Trigger();

				ActivateSecondWeapon();
			}
		}

		protected override void OnTop()
		{
			ChangeSlot(UIVerticalDirection.Top);
		}

		protected override void OnBottom()
		{
			ChangeSlot(UIVerticalDirection.Bottom);
		}

		protected override void OnLeft()
		{
			ChangePage(UIHorizontalDirection.Left);
		}

		protected override void OnRight()
		{
			ChangePage(UIHorizontalDirection.Right);
		}

		private void ChangeSlot(UIVerticalDirection direction)
		{
			// Bottom moves down one slot and Top up one.
			currentSlot += (direction == UIVerticalDirection.Bottom) ? 1 : -1;
			// Clamps to the slot range; on a short last page a hidden slot falls back to the last
			// visible one, as UpdatePage does.
			if (currentSlot <= 0)
			{ currentSlot = 0; }
			if (currentSlot >= weaponSlotWidgets.Count)
			{ currentSlot = weaponSlotWidgets.Count - 1; }

			SelectLastActiveWeaponSlot();
			SelectWeaponSlot();
		}

		private void ChangePage(UIHorizontalDirection direction)
		{
			// Moves past either end are clamped and trigger no button: on page 0, Left gives -1,
			// which is reset to 0 without triggering previousButton.
			currentPage += (direction == UIHorizontalDirection.Right) ? 1 : -1;
			if (currentPage < 0)
			{ currentPage = 0; }
			else if (direction == UIHorizontalDirection.Left)
			{ previousButton.Trigger(); }

			if (currentPage >= GetNumberOfPages())
			{ currentPage = GetNumberOfPages() - 1; }
			else if (direction == UIHorizontalDirection.Right)
			{nextButton.Trigger(); }

			UpdatePage();
			UpdateControls();
		}

		private int GetNumberOfPages()
		{
			// A partial last page counts as a page: 10 weapons over 4 slots gives ceil(2.5) = 3.
			return Mathf.CeilToInt(weapons.Count/(float)weaponSlotWidgets.Count);
		}

		private void UpdatePreviews()
		{
			var hasFirstWeapon = false;
			var hasSecondWeapon = false;

			foreach (var weapon in weapons)
			{
				if (weapon.State == WeaponActivationState.First)
				{
					firstWeaponPreviewLabel.text = weapon.Name.ToUpper();
					hasFirstWeapon = true;
				}

				if (weapon.State == WeaponActivationState.Second)
				{
					secondWeaponPreviewLabel.text = weapon.Name.ToUpper();
					hasSecondWeapon = true;
				}
			}

			// An empty first role starts the blink; once it is filled the alpha is set back to 1.
			hasEmptyPreview = !hasFirstWeapon;

			if (!hasFirstWeapon)
			{
				firstWeaponPreviewLabel.text = I18n.GetString("Arena_Weapons_FirstEmpty").ToUpper();
			}
			else
			{
				firstWeaponPreviewView.alpha = 1f;
			}
			if (!hasSecondWeapon)
			{
				secondWeaponPreviewLabel.text = I18n.GetString("Arena_Weapons_SecondEmpty").ToUpper();
			}
		}

		/// <summary>
		/// Previous is hidden on the first page and next on the last; with a single page both are
		/// hidden.
		/// </summary>
		private void UpdateControls()
		{
			if (currentPage <= 0)
			{
				previousButton.Hide();
			}
			else
			{
				previousButton.Show();
			}

			if (currentPage >= GetNumberOfPages() - 1)
			{
				nextButton.Hide();
			}
			else
			{
				nextButton.Show();
			}
		}
	}
}
