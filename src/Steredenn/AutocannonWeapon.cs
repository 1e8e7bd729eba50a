using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Automatic cannon module
    /// </summary>
    public class AutocannonWeapon : PlayerModuleWeapon
    {
        #region Private declarations
		/// <summary>
		/// Time during which no targeting occurs after the module targeted a foe
		/// </summary>
		private const float RETARGET_COOLDOWN = 1f;
        #endregion
        #region Inner declarations
		/// <summary>
		/// The animator used to load/fire/unload the double canons
		/// </summary>
        [Header("Autocannon")]
        public SimpleAnimator animator;
		public SpriteRenderer spriteRenderer;

		/// <summary>
		/// Script retained to identify foes
		/// </summary>
		private EnemyTargeter targeter;
		/// <summary>
		/// Foe currently retained for targeting
		/// </summary>
		private HealthScript target;

		/// <summary>
		/// Sprite's movement direction
		/// </summary>
		private float direction;

		/// <summary>
		/// Whether the double module sprite is loaded (i.e. a target was found)
		/// </summary>
		private bool loaded;
		private float retargetCooldown = 0f;
        #endregion

        #region Unity
		void OnEnable()
		{
			this.spriteRenderer.enabled = true;
		}

		void OnDisable()
		{
			this.spriteRenderer.enabled = false;
			this.loaded = false;
			// Returns to the vertical center line so re-enabling starts from a known position.
			this.transform.localPosition = new Vector2(this.transform.localPosition.x, 0f);
			this.direction = 0f;
		}

		protected override void Awake ()
		{
			base.Awake ();
			this.spriteRenderer.enabled = false;
			// May find nothing; Update then never acquires a target.
			targeter = FindObjectOfType<EnemyTargeter>();
		}

		public override void Update ()
		{
			base.Update ();

			// Lock target for a while
			if(retargetCooldown > 0) {
				retargetCooldown -= Time.deltaTime;
				if(retargetCooldown <= 0) {
					// The target found again below, while still loaded, gets its own lock time.
					target = null;
					retargetCooldown = RETARGET_COOLDOWN;
				}
			}

			// How far past the center line the module travels while engaged; zero when idle, so it
			// returns to the line.
			float aheadMax = .42f;
            if (target == null && targeter != null)
            {
                this.target = targeter.AcquireTarget(gameObject);
            }

			// if the target is no longer valid, stop pursuing it
            if (target != null && !target.IsValidTarget)
            {
				target = null;
			}

			// Follow the player; Make sure the module has crossed the player's center line
			if (target != null)
			{
				if(!loaded) {
					animator.Play("load");
					animator.SetDefault("loaded");
					// Lock timer starts only on the load transition, not every frame.
					loaded = true;
					retargetCooldown = RETARGET_COOLDOWN;
				}
				// Drawn in front of the ship while engaged, behind it when idle.
				spriteRenderer.sortingOrder = 20;

				Vector3 direction = (target.transform.position - transform.position).normalized;
				float angleRadians = Mathf.Atan2(direction.y, direction.x);		// Angle between current direction and X axis positive
				float angle = angleRadians * Mathf.Rad2Deg;
				
				transform.rotation = Quaternion.Euler(0, 0, angle);

				// Shoot !
				if(this.enabled && CanAttack) {
					this.Attack();
					this.animator.Play("attack", false, true);
				}
				
				// The module slides toward the side the target is on.
				this.direction = Mathf.Sign(direction.y);
			} else {
				if(loaded) {
					// Order the module to unload
					this.loaded = false;
					this.animator.Play("unload");
					this.animator.SetDefault("default");
				}

				// Heads back toward y = 0 from whichever side it is on.
				direction = -Mathf.Sign(transform.localPosition.y);
				aheadMax = 0;
				spriteRenderer.sortingOrder = -20;
			}
				
			// Moves 0.04 units per frame until it reaches the bound on its side, without passing it.
			if(direction > 0 && transform.localPosition.y < aheadMax 
			|| direction < 0 && transform.localPosition.y > -aheadMax) 
			{
				float y = transform.localPosition.y + 0.04f * direction;
				y = direction > 0 ? Mathf.Min(y, aheadMax) : Mathf.Max(y, -aheadMax);
				transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
			}
		} 
        #endregion
    }
}
