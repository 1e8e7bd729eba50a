/*
 * Turns finger drags into an analog move value for the SmartJoystick mode. A touch that begins
 * inside the world-space active area claims its finger, shared with other controls through
 * InputManagerScript. Each move blends the finger's frame delta into an exponentially smoothed
 * value. Each frame, SubmitControlState divides that value by a magnitude-based divisor, shapes
 * each axis through the sensibility curve, and submits it. Only one finger drives it at a time,
 * and lifting that finger zeroes the value.
 */
using System;
using InControl;
using UInput = UnityEngine.Input;
using UnityEngine;
using Touch = InControl.Touch;

namespace Fenrirex.Steredenn
{
	public class TouchSmartMover: GenericTouchMover
	{
		[Header("Dimensions")]
		public Rect activeArea = new Rect(0, 0, 0.5f, 1);

		[Header("Options")]
		[Range(0.1f, 1f)]
		[Tooltip("0 = max smoothing, 1 = no smoothing at all")]
		public float smoothing = 0.5f;

        /// <summary>
        /// Maps each axis's scaled absolute value to an output magnitude; the sign is reapplied
        /// afterwards.
        /// </summary>
        public AnimationCurve sensibility;

		private Rect worldActiveArea;
        
		private Vector2 currentTouchLocation;
		private Vector2 value;
		private Vector2 previousSmoothVelocity;

		public override void CreateControl()
		{
			moveMode = TouchMoveMode.SmartJoystick;
			worldActiveArea = TouchManager.ConvertToWorld( activeArea, TouchUnitType.Percent );
			base.CreateControl();
		}

		public override void ModeChanged()
		{
			base.ModeChanged();
			isModeOn = GameSaveHandler.Settings.touchMoveMode == moveMode;
			// The component is enabled only when the mode matches and touch is on. Every smoothing
			// state is reset.
			enabled = isModeOn && GameSettings.EnableTouch;
			isActive = false;
			value = Vector2.zero;
			previousSmoothVelocity = Vector2.zero;
			currentTouchLocation = Vector2.zero;
		}

		public override void SubmitControlState(ulong updateTick, float deltaTime)
		{
			Vector2 analog = Vector2.zero;
			if (value.magnitude != 0)
			{
                // Divisor bands on magnitude: below 7 divides by 14, below 13 by 10, below 20 by
                // 7, otherwise by 1. Example: (6,0) becomes 0.43 and (15,0) becomes 2.14. Across a
                // boundary the input jumps, e.g. 6.9 gives 0.49 but 7.0 gives 0.7.
                float divisor = 1;
                if (value.magnitude < 7 )
                {
                    divisor = 14;
                }
                else if (value.magnitude < 13 )
                {
                    divisor = 10;
                }
                else if (value.magnitude < 20)
                {
                    divisor = 7;
                }
                else
                {
                    divisor = 1;
                }
                Vector2 smoothVal = value / divisor;
                analog = new Vector2(Mathf.Sign(smoothVal.x) * sensibility.Evaluate(Mathf.Abs(smoothVal.x)), Mathf.Sign(smoothVal.y) * sensibility.Evaluate(Mathf.Abs(smoothVal.y)));
            }
			// Submits within the range -1.5 to 1.5, which is wider than the StickToFinger mover's
			// ±1.
			SubmitAnalogValue( target, analog, -1.5f, 1.5f, updateTick, deltaTime );			
		}


		public override void CommitControlState(ulong updateTick, float deltaTime)
		{

		}


		public override void TouchBegan( Touch touch )
		{
			// A second finger is ignored while one is already claimed.
			if (isActive)
			{
				return;
			}
			if (GameSaveHandler.Settings.touchMoveMode != moveMode)
			{
				return;
			}
			// Fingers already claimed by another touch control are skipped.
			if (!InputManagerScript.IsTouchAvailable(touch)) {
				return;
			}
			Vector3 touchPosition = TouchManager.ScreenToWorldPoint( touch.position );
			bool insideArea = worldActiveArea.Contains( touchPosition );
			if (insideArea)
			{
				isActive = true;
				currentTouch = touch;
				InputManagerScript.RegisterTouch(touch);
				currentTouchLocation = (Vector2)touchPosition;
			}
			// The base handler runs whether or not the finger was claimed.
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
				Vector2 data = Vector2.zero;
				if (moveMode == TouchMoveMode.SmartJoystick)
				{
					data = touch.deltaPosition;
				}
				// Exponential smoothing. Example: with smoothing 0.5, previous (0,0) and a delta
				// of (10,0), the value becomes (5,0); a second (10,0) gives (7.5,0).
				Vector2 current = smoothing * data + (1f - smoothing) * previousSmoothVelocity;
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
				// previousSmoothVelocity is kept, so the next finger's first move blends with the
				// last smoothed value.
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
			// Gizmos are drawn only for the currently selected mode.
			if (GameSaveHandler.Settings.touchMoveMode != moveMode)
			{
				return;
			}
			Utility.DrawRectGizmo( worldActiveArea, Color.yellow );
			if (isActive)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawSphere( currentTouchLocation, 0.5f );
			}
		}

	}
}
