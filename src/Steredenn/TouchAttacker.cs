using UnityEngine;
using InControl;
using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// CUSTOM - This class recreates an invisible touch control that will be used to manage touch on the game
	/// Note: This is used to enable multitouch and reserve some zone to the attack input.
	/// </summary>
	public class TouchAttacker : InControl.TouchControl
	{
		//	Attributes --------------------------- PRIVATE / HIDDEN
		
		private InControl.Touch currentTouch;
		
		/// <summary>
		/// Flag used to know if the 'swipe/attack' input is pressed
		/// </summary>
		private bool attack;
		
		/// <summary>
		/// Flag used to know if the 'swipe/action' input is pressed
		/// </summary>
		private bool action;
		
		/// <summary>
		/// Position of touch when pressed
		/// </summary>
		private Vector2 startPosition;
		
		
		/// <summary>
		/// Set when a touch begins and counted down each frame in Update; together they time tap
		/// against swipe.
		/// </summary>
		private float attackCooldown, swipeCooldown;
		private bool swipeReady;

		public TouchAttacker()
		{

		}

		#region Overrides
		public override void CreateControl()
		{
		}


		public override void ConfigureControl()
		{
		}


		public override void DestroyControl()
		{
		}


		void Update()
		{
			if(swipeCooldown > 0.0f){
				swipeCooldown -= Time.deltaTime;
			}

			if(attackCooldown > 0.0f){
				attackCooldown -= Time.deltaTime;
			}
		}


		public override void SubmitControlState(ulong updateTick, float deltaTime)
		{
			// Flags are cleared after submitting, so each one lasts one submitted state. A swipe
			// raises Action3 and Action4 together.
			SubmitButtonState( TouchControl.ButtonTarget.Action1, attack, updateTick, deltaTime );
			SubmitButtonState( TouchControl.ButtonTarget.Action3, action, updateTick, deltaTime );
			SubmitButtonState( TouchControl.ButtonTarget.Action4, action, updateTick, deltaTime );
			
			// Reset attributes
			attack = false;
			action = false;
		}


		public override void CommitControlState(ulong updateTick, float deltaTime)
		{
		}


		public override void TouchBegan(InControl.Touch touch)
		{
			// Only touches no other control has claimed; the claim is released in TouchEnded.
			if(InputManagerScript.IsTouchAvailable(touch))
			{
				currentTouch = touch;
				InputManagerScript.RegisterTouch(currentTouch);
				startPosition	= touch.position;
				attackCooldown 	= 0.15f;
				swipeCooldown 	= 0.25f;
			}
		}


		public override void TouchMoved(InControl.Touch touch)
		{
			// Ensure touch is the selected touch
			if(currentTouch == touch)
			{
				// Check difference with start position
				Vector2 diff = touch.position - startPosition;
				
				// Swipe detection
				if(diff.magnitude > 42 && swipeCooldown > 0.0f)
				{
					// A move over 42 units within 0.25 s of the press arms a swipe; the action
					// fires on release.
					swipeReady = true; // Just wait for touch end
				}
				else if(!swipeReady && attackCooldown <= 0.0f)
				{
					// Before 0.25 s only a nearly still touch, under 15 units, shoots; afterwards
					// any held, moving touch shoots.
					if(swipeCooldown > 0.0f && diff.magnitude < 15)
					{
						attack = true;
					}
					else if(swipeCooldown < 0.0f)
					{
						attack = true;
					}
				}
			}
		}


		public override void TouchEnded(InControl.Touch touch)
		{
			// Ensure touch is the selected touch
			if(currentTouch == touch)
			{
				InputManagerScript.FreeTouch(currentTouch);
				
				startPosition = Vector2.zero;
				
				// Is a swipe
				if(swipeReady)
				{
					swipeReady = false;
					action = true;
				}
				
				// Releasing never shoots, so a touch ended within 0.15 s fires no attack.
				attack = false;
			}
		}


		public override void DrawGizmos()
		{
		}
		#endregion
	}

}
