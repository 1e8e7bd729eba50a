using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Class that allows to move background faster than foreground,
	/// to give an optical illusion of depth, while programmaticaly
	/// spawning objects only in front of the background.
	/// </summary>
	public class LogicalScrollingScript : ScrollingScript
	{
		/// <summary>
		/// Gets the logical scrolling rect.
		/// This is the area in which entities can spawn.
		/// </summary>
		public Rect Trigger
		{
			get { return triggerRect; }
		}
		
		/// <summary>
		/// Horizontal margin to spawn objects before this layer
		/// </summary>
		public float horizontalMargin = 2f;
		/// <summary>
		/// Vertical margin to spawn objects before this layer
		/// </summary>
		public float verticalMargin = 5f;
		
		/// <summary>
		/// Logical scrolling rect.
		/// Areas to spawn obstacles/enemies.
		/// </summary>
		private Rect triggerRect;
		/// <summary>
		/// Both start at zero in AwakeMe, so the first UpdateRect always builds the rect.
		/// </summary>
		private float width;
		private float height;
		
		#region Implementation
		
		protected override void AwakeMe()
		{
			width = 0;
			height = 0;
			UpdateRect();
		}
		
		protected override void StartMe()
		{
		}
		
		protected override void UpdateMe()
		{
			// Moves the camera by the same amount this layer just moved, so the camera follows
			// this layer.
			Camera.main.transform.Translate(ScrollFrameValue);
			
			// Recomputes the rect after the camera has moved, so its center matches this frame's
			// camera position.
			UpdateRect();
		}
		
		private void UpdateRect()
		{
			// calculates logical rect in real coordinates
			float distance = (transform.position - Camera.main.transform.position).z;
			float leftBorder = Camera.main.ViewportToWorldPoint( new Vector3(0, 0, distance) ).x;
			float rightBorder = Camera.main.ViewportToWorldPoint( new Vector3(1, 0, distance) ).x;
			float bottomBorder = Camera.main.ViewportToWorldPoint( new Vector3(0, 0, distance) ).y;
			float topBorder = Camera.main.ViewportToWorldPoint( new Vector3(0, 1, distance) ).y;
			
			Vector3 min = new Vector3(leftBorder, bottomBorder, 0);
			Vector3 max = new Vector3(rightBorder, topBorder, 0);
			
			// Sizes are rounded to whole units so tiny float changes do not rebuild the rect every
			// frame.
			float newWidth = Mathf.Round(max.x - min.x);
			float newHeight = Mathf.Round(max.y - min.y);
			
			// The rect is rebuilt only when the rounded view size changes; the margins are added
			// once to each side's total, e.g. a 18 by 10 view gives a 20 by 15 rect.
			if (newWidth != width || newHeight != height)
			{
				width = newWidth;
				height = newHeight;
				triggerRect = new Rect(0, 0, width + horizontalMargin, height + verticalMargin);
			}
			
			// Setting the center keeps the size and moves the rect to the camera every frame.
			triggerRect.center = Camera.main.transform.position;
		}
		
		#endregion
	}
}
