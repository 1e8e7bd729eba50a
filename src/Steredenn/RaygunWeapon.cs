/*
 * Raygun module that sweeps up and down across the player while firing a laser. Once it ends up
 * more than 0.75 units past the player, it reverses its sweep and holds for two seconds with a
 * small bob. The laser is a chain of start, loop and end effects handled by LoopLaser and
 * StopLaser. OnEnable and OnDisable load and unload the module.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The raygun module
    /// </summary>
    public class RaygunWeapon : PlayerModuleWeapon
    {
        private const float DISTANCE_FROM_PLAYER_Y = 0.75f;
        private const float SPEED_Y = 0.025f;
		#region Inner declarations
		[Header("Raygun")]
		public SimpleAnimator animator;
		public SpriteRenderer spriteRenderer;

		[Header("Raygun: laser")]
		public GameObject laser = null;
		public SimpleAnimator laserAnimator;
		private float direction;
		private float shootDirection;
		private bool loaded;
		private float pauseDuration;
		private float pauseMovementDirection;
		private Vector2 pauseStartPosition;
		private bool attack;
		private SpriteRenderer laserSprite;
		private SpecialEffectScript sfx;
        private int animChecker;
        private FMOD.Studio.EventInstance currentSound;
        #endregion

        #region Unity
        protected override void Awake ()
		{
			base.Awake ();
			this.shootDirection = -1;
		}

		void OnEnable()
		{
			// Stamping the frame means any callback still pending from an earlier OnDisable sees a
			// different value and does nothing.
			this.animChecker = Time.frameCount;
			this.spriteRenderer.enabled = true;
			this.spriteRenderer.sortingOrder = -20;
			if(!loaded) {
				animator.Play("load");
				animator.SetDefault("loaded");
				loaded = true;
			}
		}

		void OnDisable()
		{
			if(SteredennGameScript.IsQuitting) {
				return;
			}
			this.animChecker = Time.frameCount;
			int localChecker = animChecker;
			this.spriteRenderer.sortingOrder = -20;
			if(loaded) {
				this.animator.Play("unload", true, true, a => {
				
						if(animChecker == localChecker) {
							this.spriteRenderer.enabled = false;
						}
					}
				);
				this.animator.SetDefault("default");
				loaded = false;

				// Slowly gravitate towards the player
				Vector3 start = this.transform.position;
				// Eases from the current position to the player's over 0.25 seconds. Each step is
				// dropped if the module was enabled or disabled again in the meantime.
				StartCoroutine(Interpolators.Curve(Interpolators.EaseInOutCurve, 0, 1, .25f, step => {
						if(animChecker == localChecker) {
							this.transform.position = Vector3.Lerp(start, player.transform.position, step);
						}
					}, () => { }
				));
			}
			StopLaser();
			sfx = null;
			this.attack = false;
		}

		public override void Update ()
		{
			bool wasAttacking = attack;

			attack = false;

			// Manage retargeting behavior
			if(pauseDuration > 0) {
				pauseDuration -= Time.deltaTime;
				direction = 0;
				// During the two-second pause, the laser fires only in the last 0.2 seconds.
				if(pauseDuration < 0.2f) {
					attack = true;
				}
				float distanceFromPauseStart = Vector2.Distance(transform.localPosition, pauseStartPosition);
				// Bobs around the pause point at 0.0015 per frame, reversing once it is more than
				// 0.06 units away.
				if(distanceFromPauseStart > 0.06f) {
					pauseMovementDirection = -pauseMovementDirection;
				} 
				transform.localPosition += new Vector3(0, .0015f * pauseMovementDirection, 0);
			} else {
				float distanceFromPlayer = Mathf.Abs(this.transform.position.y - player.transform.position.y);
				// Example: with shootDirection −1 and local y +0.3, the signs differ, so the
				// module moves down 0.025 per frame and fires. Once it is more than 0.75 below the
				// player, it pauses and shootDirection becomes +1.
				if(distanceFromPlayer < DISTANCE_FROM_PLAYER_Y || Mathf.Sign(transform.localPosition.y) != shootDirection) {
					attack = true;
					direction = shootDirection;
				} else {
					// Pause then comeback!
					pauseDuration = 2f;
					pauseMovementDirection = 1f;
					pauseStartPosition = transform.localPosition;
					shootDirection = -shootDirection;
				}
			}

			if(direction != 0) {
				transform.localPosition += new Vector3(0, SPEED_Y * direction, 0);
			}

			// Handle animation and attack
			if(attack) { 
				// The start effect, parented to the laser, and the sound are created only on the
				// first firing frame while no effect is live.
				if(!wasAttacking && sfx == null) {
					sfx = SpecialEffectsBank.Create("ModuleLaser-LaserDebut", laser.transform.position, false, this.laser.transform);
                    currentSound = SoundsBank.Play(SoundsList.RaygunModule, transform);
				}

				LoopLaser();
			} else {
				StopLaser();
			}

			// Make sure bullets appear above the module when coming from below
			if(laserSprite == null && sfx != null) {
				laserSprite = sfx.GetComponent<SpriteRenderer>();
			}

			// While sweeping upward, the module and its laser are drawn behind at order −20 and
			// darkened 20% toward black. While sweeping downward, both are drawn in front at order
			// 20.
			if(shootDirection > 0) {
				this.spriteRenderer.sortingOrder = -20;
				this.spriteRenderer.color = Color.Lerp(Color.white, Color.black, 0.2f);
				if(laserSprite != null) {
					laserSprite.sortingOrder = -20;
				}
			} else {
				this.spriteRenderer.sortingOrder = 20;
				this.spriteRenderer.color = Color.white;
				if(laserSprite != null) {
					laserSprite.sortingOrder = 20;
				}
			}
		}
		
		/// <summary>
		/// Handles especial effect loop after it starts
		/// </summary>
		public void LateUpdate()
		{
			// LoopLaser creates the loop effect only while sfx is null. Calling it again after
			// every Update lets that happen in the same frame instead of the next one.
			if(attack) {
				LoopLaser();
			}
		}

		/// <summary>
		/// Make sure the laser is firing
		/// </summary>
		private void LoopLaser()
		{
			if(sfx == null) {
				animator.Play("attack");
				sfx = SpecialEffectsBank.Create("ModuleLaser-LaserBoucle", laser.transform.position, false, this.transform);
			}
		}

		private void StopLaser() 
		{
			// Disable the laser itself
			if(sfx != null) {
				SpecialEffectsBank.Remove(sfx);
				SpecialEffectsBank.Create("ModuleLaser-LaserFin", laser.transform.position, false, this.transform);
				sfx = null;
			}

            if (currentSound != null)
            {
                currentSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentSound = null;
            }
		}
		#endregion

		#region Attack
		public override int OnAttack ()
		{
			// Reports one shot only on frames where Update set attack.
			return attack ? 1 : 0;
		}
		#endregion

	}
}
