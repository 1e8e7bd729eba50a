/*
 * Base touch control that holds at most one InControl touch. Creating the control or changing mode
 * frees the held touch and clears the mode and active flags. When that same touch ends, it is
 * handed back to the input manager. The move and begin handlers do nothing here.
 */
using InControl;
using UnityEngine;
using Touch = InControl.Touch;

namespace Fenrirex.Steredenn
{
	public abstract class GenericTouchMover : TouchControl
	{
		protected TouchMoveMode moveMode;
        protected bool isModeOn;

        protected Touch currentTouch;

        protected PlayerScript player;

        protected bool isActive;

		protected AnalogTarget target = AnalogTarget.LeftStick;

		public override void CreateControl()
		{
			ModeChanged();
		}

		public virtual void ModeChanged()
		{
			InputManagerScript.FreeTouch(currentTouch);
			currentTouch = null;
            isModeOn = false;
            isActive = false;
		}

		public override void TouchMoved(Touch touch)
		{
		}

		public override void TouchBegan(Touch touch)
		{
		}

		public override void TouchEnded(Touch touch)
		{
			if (touch == currentTouch)
			{
				InputManagerScript.FreeTouch(touch);
				currentTouch = null;
			}
		}
	}
}
