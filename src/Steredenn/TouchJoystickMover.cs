/*
 * Shows or hides the on-screen virtual stick and attack button for the VirtualJoystick move mode.
 * ModeChanged looks up Player 1 lazily, subscribes to its pause and control-lock events once, and
 * enables the controls only when the mode is selected, touch is on and the player is neither
 * paused nor locked. DestroyControl removes those subscriptions. This class submits no control
 * state itself.
 */
using InControl;
using UInput = UnityEngine.Input;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class TouchJoystickMover : GenericTouchMover
	{
		public TouchVirtualStickControl moveStick;
		public TouchButtonControl attackButton;

		public override void CreateControl()
		{
			// moveMode must be set before base.CreateControl runs.
			moveMode = TouchMoveMode.VirtualJoystick;
			base.CreateControl();
		}

		public override void DestroyControl()
		{
			// Undoes the subscriptions made in ModeChanged.
			if (player != null) {
				player.OnPause -= OnPauseOrLock;
				player.OnControlLock -= OnPauseOrLock;
			}
		}

		public override void ModeChanged()
		{
			base.ModeChanged();

			// Subscribes only when a player is first found, so repeated ModeChanged calls do not
			// add duplicate handlers.
			if (player == null) {
				player = PlayerManagerScript.Player1;
				if (player != null) {
					player.OnPause += OnPauseOrLock;
					player.OnControlLock += OnPauseOrLock;
				}
			}

			// The mode counts as on only when the saved setting matches and touch is enabled.
			isModeOn = GameSaveHandler.Settings.touchMoveMode == moveMode && GameSettings.EnableTouch;
			// True only when the player is neither paused nor locked.
			bool isControlUnlocked = player != null && !player.IsPaused && !player.ControlsLocked;
			SetControlActive(isModeOn && isControlUnlocked);
		}

		void SetControlActive(bool active)
		{
			isActive = active;
			if (moveStick != null) {
				moveStick.gameObject.SetActive(active);
			}
			if (attackButton != null) {
				attackButton.gameObject.SetActive(active);
			}
		}

		void OnPauseOrLock(bool paused)
		{
			// Pause and lock events share this handler; true hides the controls. While the mode is
			// off, the events are ignored.
			if (isModeOn) {
				SetControlActive(!paused);
			}
		}

		public override void ConfigureControl()
		{

		}

		public override void SubmitControlState(ulong updateTick, float deltaTime)
		{
		}

		public override void CommitControlState(ulong updateTick, float deltaTime)
		{

		}

		public override void DrawGizmos()
		{

		}
	}

}
