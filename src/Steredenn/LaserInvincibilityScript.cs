/*
 * Gives the player a laser shield with a pool of protection time. A call to IsProtected starts
 * draining that pool each frame while the shield shrinks. Once the pool is empty a reload
 * countdown runs, after which the pool refills and the shield reappears. Between hits the sprite
 * pulses in opacity and scale. Enable, Disable and UpgradePicked switch both the component and its
 * sprite.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Shield protecting the player from lasers for a limited time
	/// </summary>
	public class LaserInvincibilityScript : MonoBehaviour
	{
		private const float LASER_INVINCIBILITY_RELOAD = 2f;
		private const float PULSE_FREQUENCY = 1.5f;
		private const float PULSE_ALPHA_IDLE = 0.2f;
		private const float PULSE_ALPHA_BONUS = 0.7f;
		private const float PULSE_SCALE_BONUS = 0.25f;
		private const float BASE_SCALE = 1.25f;

		#region Inner declarations
		public SpriteRenderer laserShieldSprite;
		public SimpleAnimator laserShieldAnimator;

		/// <summary>
		/// Remaining protection time
		/// </summary>
		private float laserInvincibility;
		/// <summary>
		/// How much remains until the protection is regenerated
		/// </summary>
		private float laserInvincibilityReloadCooldown;
		private float laserInvincibilityFullValue;
		private bool isActive;
		private float pulse;
		private float pulseTime;
		private bool idle;
		#endregion

		#region Unity
		void Awake()
		{
			laserShieldSprite.enabled = false;
			pulse = 1f;
			pulseTime = PULSE_FREQUENCY;
			transform.localScale = Vector3.one * BASE_SCALE;
		}

		void Update()
		{
			if(isActive) {
				// Shrink while protecting
				laserInvincibility -= Time.deltaTime;
				if(laserInvincibility <= 0) {
					isActive = false;
				}
				if(laserShieldSprite != null) {
					// Scale follows the remaining share of the pool: with a full value of 2 and
					// 0.5 left, the scale is 1.25 × 0.25 = 0.3125.
					transform.localScale = Vector3.one * BASE_SCALE * (laserInvincibility / laserInvincibilityFullValue);
				}
			} else if(laserInvincibilityReloadCooldown > 0) {
				// This branch is reached only after the pool has drained, so the reload delay
				// starts when the protection runs out, not at the hit.
				laserInvincibilityReloadCooldown -= Time.deltaTime;
				if(laserInvincibilityReloadCooldown <= 0) {
					laserInvincibilityReloadCooldown = 0;
					laserInvincibility = laserInvincibilityFullValue;
					DisplayShield(true);
				}
			} else if(!idle) {
				// Lowers the alpha one step from the white set in DisplayShield, then hands over
				// to the pulsing branch.
				if(laserShieldSprite.color.a > PULSE_ALPHA_IDLE) {
					laserShieldSprite.color = new Color(1f, 1f, 1f, laserShieldSprite.color.a - 0.01f);
					idle = true;
				}
			} else {
				pulseTime += Time.deltaTime * pulse;
				if(pulseTime <= 0 || pulseTime > PULSE_FREQUENCY) {
					pulse = -pulse;
				}
				// pulseTime bounces between 0 and PULSE_FREQUENCY. At 0.75, p is 0.5, which gives
				// an alpha of 0.55 and an x/y scale of 1.375, while z stays at BASE_SCALE.
				float p = 1f - (pulseTime / PULSE_FREQUENCY);
				laserShieldSprite.color = new Color(1f, 1f, 1f, PULSE_ALPHA_IDLE + PULSE_ALPHA_BONUS * (1f - p));
				transform.localScale = new Vector3(BASE_SCALE + PULSE_SCALE_BONUS * p, BASE_SCALE + PULSE_SCALE_BONUS * p, BASE_SCALE);
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Consume the protection; tells whether the player is still protected
		/// </summary>
		public bool IsProtected()
		{
			bool isProtected = laserInvincibility > 0;
			// An untouched shield only has its scale and color reset, without replaying the load
			// animation.
			if(laserInvincibility == laserInvincibilityFullValue) {
				DisplayShield(false);
			}
			laserShieldAnimator.Play("hit", false, true);
			isActive = true;
			idle = false;
			// Every call restarts the reload delay. With a WeaponShieldBonus cumulated value of
			// 0.25, the delay is 2 − 0.5 = 1.5 seconds.
			laserInvincibilityReloadCooldown = LASER_INVINCIBILITY_RELOAD;
			laserInvincibilityReloadCooldown -= LASER_INVINCIBILITY_RELOAD * UpgradesListScript.GetCumulatedValue(UpgradeType.WeaponShieldBonus, false);
			return isProtected;
		}

		/// <summary>
		/// Enable the module and display the shield
		/// </summary>
		public void UpgradePicked()
		{
			this.enabled = true;
			laserInvincibilityFullValue = UpgradesListScript.GetCumulatedValue(UpgradeType.InvincibilityLaser, false);
			laserInvincibility = laserInvincibilityFullValue;
			DisplayShield(true);
			laserShieldSprite.enabled = true;
		}

		/// <summary>
		/// Disable the shield module
		/// </summary>
		public void Disable()
		{
			this.enabled = false;
			laserShieldSprite.enabled = false;
		}

		/// <summary>
		/// Enable the shield, if the player has the upgrade
		/// </summary>
		public void Enable()
		{
			if(UpgradesListScript.HasUpgrade(UpgradeType.InvincibilityLaser)) {
				DisplayShield(true);
				laserShieldSprite.enabled = true;
				this.enabled = true;
			}
		}
		#endregion

		#region Private methods
		private void DisplayShield(bool playAnim)
		{
			if(playAnim) {
				laserShieldAnimator.Play("load");
				// Starts the pulse mid-cycle, so pulsing resumes from alpha 0.55 rather than from
				// either end.
				pulseTime = 0.75f;
			}
			transform.localScale = Vector3.one * BASE_SCALE;
			laserShieldSprite.color = Color.white;
			idle = false;
		}
		#endregion
	}
}
