/*
 * Shows a row of control hints. ShowControls fades the panel in and fills a fixed pool of grid
 * sprites with the given action buttons. Hide fades it out and turns the container off after a
 * delay. The pool is the set of UISprite children found in Awake, which caps how many hints can
 * show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Tutorial control panel.
	/// </summary>
	public class TutorialControlPanel : MonoBehaviour  
	{
		[Header("Data")]
		public UIGrid controlGrid;
		
		[Header("Container")]
		public UIWidget container;
		
		[Header("Control")]
		public UI2DSprite leftSprite;
		public UI2DSprite rigthSprite;
		public UIWidget panelWidget;
		
		private List<UISprite> gridChildren;
		private TweenScale leftScale;
		private TweenScale rightScale;
		private TweenAlpha alpha;
		
		public void Awake ()
		{
			leftScale = leftSprite.GetComponent <TweenScale>();	
			rightScale = rigthSprite.GetComponent <TweenScale>();	
			alpha = panelWidget.GetComponent <TweenAlpha>();	
			// GetComponentsInChildren without includeInactive skips sprites that are inactive at
			// Awake, and this list is the only pool SetControls draws from.
			gridChildren = new List<UISprite>(controlGrid.GetComponentsInChildren<UISprite>());
			container.gameObject.SetActive (false);
		}
		
		public void ShowControls(List<DynamicButton.ActionButton> sprites)
		{
			if (sprites == null)
			{
				return;
			}
			
			// Cancels a pending hide timer so it cannot switch the container off after this show.
			StopAllCoroutines();
			
			container.gameObject.SetActive (true);
			
			leftScale.PlayForward();
			rightScale.PlayForward();
			alpha.PlayForward();
			
			SetControls (sprites);
		}
		
		public void Hide()
		{
			StopAllCoroutines();
			
			leftScale.PlayReverse();
			rightScale.PlayReverse();
			alpha.PlayReverse();
			
			RemoveControls();
			
			// The container is turned off after the 0.5s reverse tweens.
			StartCoroutine (Timer.Start (0.5F, delegate {
				container.gameObject.SetActive (false);
			}));
		}
		
		/// <summary>
		/// Hides every slot, then fills one slot per action in order; with six actions and four
		/// slots only the first four show. Reposition then lays out the active slots.
		/// </summary>
		public void SetControls(List<DynamicButton.ActionButton> sprites)
		{
			RemoveControls();
			
			// Write right
			for (int i = 0; i < sprites.Count; i++)
			{
				if (i >= gridChildren.Count)
				{ 
					// Don't write already existing, but up to #max for layout
					continue;
				}
				
				ChangeDynamicButton(gridChildren [i].gameObject, sprites [i]);
				
				// Activate
				gridChildren [i].gameObject.SetActive (true);
				gridChildren [i].MakePixelPerfect(); // Scale original while gridded
			}
			
			// Re-adapt
			controlGrid.Reposition();
		}
		
		public void RemoveControls()
		{
			// Hide all of them
			foreach (var grid in gridChildren)
			{
				grid.gameObject.SetActive (false);
			}
		}
		
		/// <summary>
		/// A slot without a DynamicButton component is only activated and keeps its current sprite.
		/// </summary>
		private void ChangeDynamicButton(GameObject o, DynamicButton.ActionButton action)
		{
			var button = o.GetComponent<DynamicButton>();
			
			if (button != null)
			{
				button.action = action;
				button.ApplySprite();
			}
		}
	}
}
