/*
 * Fades the alpha of a sprite, TextMesh or GUIText linearly after a warm-up delay, with Fader
 * holding the timing and each subclass writing the value through ApplyAlpha. Start calls Reset,
 * which sets the starting alpha from the mode. Update counts down the warm-up, then moves alpha by
 * deltaTime/duration toward 0 or 1. At the goal it either removes the fader or flips the mode if
 * looping. A separate timer removes the whole object after warm-up plus duration when
 * destroyGameObjectWhenComplete is set, even while looping.
 */
using UnityEngine;

namespace Fenrirex
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class FadeSprite : Fader
	{
		private SpriteRenderer sprite;
        private SpecialEffectScript sfx;
        
		private void Awake()
		{
			sprite = GetComponent<SpriteRenderer>();
            sfx = GetComponent<SpecialEffectScript>();
			if (sprite == null)
			{
				Logger.LogError(this + " - Missing SpriteRenderer!", "red");
                Destroy(this);
			}
		}

		protected override void ApplyAlpha(float alpha)
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
        
        protected override void Remove()
        {
            // An effect that is due to lose its whole object goes back through SpecialEffectsBank
            // instead of being destroyed.
            if (this.sfx != null && this.destroyGameObjectWhenComplete)
            {
                SpecialEffectsBank.Remove(this.sfx);
            }
            else
            {
                base.Remove();
            }
        }
	} 
	
	public class FadeTextMesh : Fader
	{
		private TextMesh textMesh;
        private GUIText textGUI;
		
		private void Awake()
		{
			textMesh = GetComponent<TextMesh>();
            textGUI = GetComponent<GUIText>();
			if (textMesh == null && textGUI == null)
			{
                Logger.LogError(this + " - Missing TextMesh or GUIText!", "red");
				Destroy(this);
			}
		}

		protected override void ApplyAlpha(float alpha)
		{
			Color color;
            // When both components are present, TextMesh takes priority.
            if (textMesh != null)
                color = textMesh.color;
            else
                color = textGUI.color;
			color.a = alpha;
            if (textMesh != null)
			    textMesh.color = color;
            else
                textGUI.color = color;
		}
	}
	
	public abstract class Fader : MonoBehaviour
	{
		public float warmUpTimeInSeconds = 0f;
		public float duration = 1f;
		public FadeMode mode;
		public bool isLooping = false;
        public bool destroyGameObjectWhenComplete = false;
		
		protected float cooldown;
        protected float destroyCooldown;
		protected float alpha;
		
		protected abstract void ApplyAlpha(float alpha);
		
		void Start()
		{
			this.Reset();
		}
		
		public void Reset()
		{
			cooldown = warmUpTimeInSeconds;
			switch(mode)
			{
			case FadeMode.FadeIn: alpha = 0f; break;
			default: alpha = 1f; break;
			}
			ApplyAlpha(alpha);
            
            // For example, a warm-up of 0.5 and a duration of 1 give removal after 1.5 seconds.
            destroyCooldown = duration + warmUpTimeInSeconds;
            if (!this.destroyGameObjectWhenComplete)
            {
                // A value of -1 turns the timer off, because Update only counts while it is above
                // zero.
                destroyCooldown = -1;
            }
		}
		
		private void Update()
		{
            if (this.destroyCooldown > 0)
            {
                this.destroyCooldown -= Time.deltaTime;
                if (this.destroyCooldown <= 0)
                {
                    this.Remove();
                }
            }

            float goal = 0f;
            float dir = 0f;
			switch (mode)
			{
			case FadeMode.FadeIn: goal = 1; dir = 1; break;
			default: goal = 0f; dir = -1f; break;
			}

			if (cooldown > 0f)
			{
				cooldown -= Time.deltaTime;
			}
			else
			{
				// With a duration of 2 and a deltaTime of 0.02, alpha changes by 0.01 per frame,
				// so a full fade takes about 100 frames.
				alpha += dir * (Time.deltaTime/duration);
				// Clamping lets the exact equality check below be met.
				alpha = Mathf.Clamp(alpha, 0f, 1f);
				ApplyAlpha(alpha);

				// Reached goal
				if (alpha == goal)
				{
					if (!isLooping)
					{
						Remove();
					}
					else
					{
						// Alpha is not reset, so the next pass fades back from the end it just
						// reached.
						if (mode == FadeMode.FadeOut) mode = FadeMode.FadeIn;
						else mode = FadeMode.FadeOut;
					}
				}
			}
		}

        protected virtual void Remove()
        {
            if (this.destroyGameObjectWhenComplete)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this);
            }
        }
	}

	public enum FadeMode
	{
		FadeIn, FadeOut
	}
}
