/*
 * Fires mini-rockets while anything with another tag sits in a thin strip ahead of the cannon and
 * player controls are unlocked. Each frame it scans that strip, and a hit sets a half-second
 * firing window. Attacks go out whenever the cooldown allows until that window runs out.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Mini-rockets module, firing when something stands in front of it
	/// </summary>
	public class MiniRocketWeapon : PlayerModuleWeapon
	{
		#region Inner declarations
		[Header("MiniRockets")]
		public Transform cannon;
		public SimpleAnimator animator;
		public SpriteRenderer spriteRenderer;

		private bool loaded;
		private float attackDuration;
		private Vector2 p1;
		private Vector2 p2;
		#endregion

		#region Unity
		void OnEnable()
		{
			this.spriteRenderer.enabled = true;
			animator.Play("load");
			animator.SetDefault("default");
		}

		void OnDisable()
		{
			animator.Play("unload", true, true, s => {
				this.spriteRenderer.enabled = false;
			});
		}

		protected override void Awake ()
		{
			base.Awake ();
			this.spriteRenderer.enabled = false;
		}

		public override void Update ()
		{
			base.Update ();

			if(this.enabled && !player.ControlsLocked) {
				// Look for anything ahead of the cannon
				p1 = (Vector2) cannon.position - new Vector2(0f, 0.125f);
				p2 = (Vector2) cannon.position + new Vector2(20f, 0.125f);
				// The box reaches 20 units forward and spans 0.25 units of height. For example, a
				// cannon at (1, 2) gives corners (1, 1.875) and (21, 2.125).
				Collider2D[] colliders = Physics2D.OverlapAreaAll(p1, p2);
				foreach(Collider2D c in colliders) {
					// This skips only trigger colliders on the Bullets layer and any collider that
					// shares this module's tag.
					if(!c.isTrigger || c.gameObject.layer != LayerMask.NameToLayer("Bullets")) {
						if(c.tag != transform.tag) {
							attackDuration = 0.5f;
						}
					}
				}

				if(attackDuration > 0) {
					attackDuration -= Time.deltaTime;
					if(CanAttack) {
						this.Attack();
						this.animator.Play("attack", false, true);
					}
				}
			}
		}
		#endregion
	}
}
