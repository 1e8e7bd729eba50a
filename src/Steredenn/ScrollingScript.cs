/*
 * Moves its object each frame by the working speed times the time scale along direction. The total
 * travelled builds up in ScrollValue and the last step is kept in ScrollFrameValue. Subclasses get
 * hooks after Awake, Start and each frame that moves. Stop, Restart and SetSpeed change only the
 * working speed, and Restart goes back to the configured speed.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	// Script for a scrolling gameobject (clouds, trees...)
	public abstract class ScrollingScript : MonoBehaviour {
	
		public float speed = 0.05f;
		public Vector2 direction = new Vector2(-1,0);
		
		public Vector3 ScrollValue { get; protected set; }
		public Vector3 ScrollFrameValue { get; protected set; }
		#region Implementation
		
		protected float frameSpeed;
		protected float currentSpeed;
		
		void Awake()
		{
			ScrollValue = Vector2.zero;
			currentSpeed = speed;
			AwakeMe();
		}
		
		// Use this for initialization
		void Start () {
			ScrollValue = Vector2.zero;
			currentSpeed = speed;
			StartMe();
		}
		
		// Update is called once per frame
		void Update () {
			// A time scale of 0 sends the frame down the zero branch. With speed 0.05, direction
			// (-1,0) and a time scale of 1, the step is (-0.05, 0, 0).
			frameSpeed = currentSpeed * Time.timeScale;
			
			if (frameSpeed == 0)
			{
				ScrollFrameValue = Vector2.zero;
			}
			else
			{
				var movement = GetMovement();
				
				ScrollFrameValue = movement;
				ScrollValue += movement;
				transform.Translate(movement);
				
				// UpdateMe runs only on frames that moved, so subclasses get no update while
				// stopped or paused.
				UpdateMe();
			}
		}
		
		protected virtual Vector3 GetMovement()
		{
			return new Vector3(frameSpeed * direction.x, frameSpeed * direction.y,0);
		}
		
		protected abstract void AwakeMe();
		protected abstract void StartMe();
		protected abstract void UpdateMe();
	
		#endregion
		
		public void Stop()
		{
			// With the working speed at zero, every later frame takes the no-movement branch until
			// Restart or SetSpeed is called.
			currentSpeed = 0;
			ScrollFrameValue = Vector2.zero;
			ScrollValue = Vector2.zero;
		}
		
		public void Restart()
		{
			currentSpeed = speed;
		}
		
		public void SetSpeed(float customSpeed)
		{
			currentSpeed = customSpeed;
		}
	}
}
