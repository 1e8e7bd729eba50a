/*
 * Acts as a virtual button that reads as pressed while enough fingers rest inside a screen area.
 * Touches beginning inside the area are claimed through InputManagerScript's shared finger
 * registry and kept in a list. They are released when they end. Each frame, the list size is
 * compared with fingersCount to submit the button state.
 */
using System;
using System.Collections.Generic;
using InControl;
using UInput = UnityEngine.Input;
using UnityEngine;
using Touch = InControl.Touch;

namespace Fenrirex.Steredenn
{
	public class TouchStayControl : TouchControl
	{
		[Header("Dimensions")]
		public Rect activeArea = new Rect(0, 0, 0.5f, 1);
		[Header("Options")]
		[Tooltip("Fingers to trigger the action")]
		public int fingersCount = 2;
		public bool exactCountRequired = false;
		public ButtonTarget target = ButtonTarget.Action1;

		private Rect worldActiveArea;
		/// <summary>
		/// Only touches this control claimed; TouchEnded frees only these.
		/// </summary>
		private List<Touch> currentTouchs = new List<Touch>();

		public override void CreateControl()
		{
			worldActiveArea = TouchManager.ConvertToWorld( activeArea, TouchUnitType.Percent );
		}

		public override void SubmitControlState( ulong updateTick, float deltaTime )
		{
			bool pressed = false;
			if ((exactCountRequired && currentTouchs.Count == fingersCount) ||
				(!exactCountRequired && currentTouchs.Count >= fingersCount))
			{
				pressed = true;
			}
			// Submitted every frame, so the button releases as soon as the count no longer
			// qualifies.
			SubmitButtonState( target, pressed, updateTick, deltaTime );
		}


		public override void CommitControlState( ulong updateTick, float deltaTime )
		{

		}


		public override void TouchBegan( Touch touch )
		{
			// Unlike the movers, there is no move-mode check and no limit on how many fingers it
			// claims.
			if (InputManagerScript.IsTouchAvailable(touch)) {
				Vector3 touchPosition = TouchManager.ScreenToWorldPoint( touch.position );
				bool insideArea = worldActiveArea.Contains( touchPosition );
				if (insideArea) {
					InputManagerScript.RegisterTouch(touch);
					currentTouchs.Add(touch);
				}
			}
		}


		public override void TouchEnded( Touch touch )
		{
			if (currentTouchs.Contains(touch))
			{
				InputManagerScript.FreeTouch(touch);
				currentTouchs.Remove(touch);
			}
		}

		public override void DestroyControl()
		{

		}

		public override void ConfigureControl()
		{

		}

		public override void TouchMoved( Touch touch )
		{
		}


		public override void DrawGizmos()
		{
			Utility.DrawRectGizmo( worldActiveArea, Color.yellow );
		}

	}
}
