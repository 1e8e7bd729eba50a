/*
 * Moves the player toward the finger in the StickToFinger mode. A touch that starts inside the
 * world-space active area claims its finger through InputManagerScript. On each move, the
 * direction from Player 1's position to the finger is normalized and blended into a smoothed
 * value. SubmitControlState passes that value on unchanged. Lifting the claimed finger zeroes the
 * value immediately.
 */
using System;
using InControl;
using UInput = UnityEngine.Input;
using UnityEngine;
using Touch = InControl.Touch;

namespace Fenrirex.Steredenn
{
	public class TouchStickToFingerMover: GenericTouchMover
	{
		[Header("Dimensions")]
		public Rect activeArea = new Rect(0, 0, 0.5f, 1);

		[Header("Options")]
		[Range(0.1f, 1f)]
		[Tooltip("0 = max smoothing, 1 = no smoothing at all")]
		public float smoothing = 0.5f;

		private Rect worldActiveArea;

		private Vector2 currentTouchLocation;
		private Vector2 value;
		private Vector2 previousSmoothVelocity;

		public override void CreateControl()
		{
			moveMode = TouchMoveMode.StickToFinger;
			worldActiveArea = TouchManager.ConvertToWorld( activeArea, TouchUnitType.Percent );
			base.CreateControl();
		}

		public override void ModeChanged()
		{
			base.ModeChanged();
			// The component is enabled only when the mode matches and touch is on. All tracking
			// state is reset.
			isModeOn = GameSaveHandler.Settings.touchMoveMode == moveMode && GameSettings.EnableTouch;
			enabled = isModeOn;
			isActive = false;
			value = Vector2.zero;
			previousSmoothVelocity = Vector2.zero;
			currentTouchLocation = Vector2.zero;
		}

		public override void SubmitControlState(ulong updateTick, float deltaTime)
		{
			// The value is a blend of unit vectors with a history of magnitude at most one, so it
			// stays within ±1.
			SubmitAnalogValue( target, value, -1.0f, 1.0f, updateTick, deltaTime );
		}


		public override void CommitControlState(ulong updateTick, float deltaTime)
		{
		}

		public override void TouchBegan( Touch touch )
		{
			if (isActive)
			{
				return;
			}
			if (GameSaveHandler.Settings.touchMoveMode != moveMode)
			{
				return;
			}
			if (!InputManagerScript.IsTouchAvailable(touch)) {
				return;
			}
			// The finger is claimed only when it lands inside the active area.
			Vector3 touchPosition = TouchManager.ScreenToWorldPoint( touch.position );
			bool insideArea = worldActiveArea.Contains( touchPosition );
			if (insideArea)
			{
				isActive = true;
				currentTouch = touch;
				InputManagerScript.RegisterTouch(touch);
				currentTouchLocation = (Vector2)touchPosition;
			}
			base.TouchBegan( touch );
		}


		public override void TouchMoved( Touch touch )
		{
			if (!isActive)
			{
				return;
			}
			if (touch == currentTouch)
			{
				currentTouchLocation = TouchManager.ScreenToWorldPoint( touch.position );
				Vector2 realValue = Vector2.zero;
				// Player 1 is looked up lazily. Without a player, realValue stays zero, so the
				// value decays toward zero.
				if (player == null)
				{
					player = PlayerManagerScript.Player1;
				}
				if (player != null)
				{
					// World-space offset from the player to the finger.
					realValue = currentTouchLocation - (Vector2)player.transform.position;
					// Inside 0.1 units the input and smoothing history are zeroed, so the player
					// stops instead of drifting.
					if (realValue.magnitude <= 0.1f)
					{
						realValue = Vector2.zero;
						previousSmoothVelocity = Vector2.zero;
					}
					// Gives a unit direction. A zero vector stays zero. Example: an offset of
					// (3,4) becomes (0.6,0.8).
					realValue.Normalize();
					// Round up a bit
					if (value.x > 0f && value.x > 0.75)
					{
						value.x = 1f;
					}
					else if (value.x < 0f && value.x < 0.75)
					{
						value.x = -1f;
					}
					if (value.y > 0f && value.y > 0.75)
					{
						value.x = 1f;
					}
					else if (value.y < 0f && value.y < 0.75)
					{
						value.y = -1f;
					}
				}
				// Example: with smoothing 0.5, previous (0,0) and direction (0.6,0.8), the value
				// becomes (0.3,0.4); the same direction next frame gives (0.45,0.6).
				Vector2 current = smoothing * realValue + (1f - smoothing) * previousSmoothVelocity;
				previousSmoothVelocity = current;
				value = current;
			}
			base.TouchMoved( touch );
		}


		public override void TouchEnded( Touch touch )
		{
			if (touch == currentTouch)
			{
				isActive = false;
				value = Vector2.zero;
			}
			base.TouchEnded( touch );
		}

		public override void DestroyControl()
		{

		}

		public override void ConfigureControl()
		{

		}


		public override void DrawGizmos()
		{
			if (GameSaveHandler.Settings.touchMoveMode != moveMode)
			{
				return;
			}
			Utility.DrawRectGizmo( worldActiveArea, Color.blue );
			if (isActive)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawSphere( currentTouchLocation, 0.5f );
			}
		}

	}
}
