/*
 * A shield that orbits the player at distanceFromPlayer and turns to face the player's movement,
 * on top of the base drain and refill. When the drain reaches zero the shield is marked emptied,
 * and CanAttack stays false until duration refills to maxDuration. While started, the sprite's
 * alpha pulses once duration falls to a third of maxDuration.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ReflectorShieldWeapon : GenericShieldWeapon
	{
		[Header("Reflector")]
		public float distanceFromPlayer = 3;
		public string emptiedEffect = "ExplosionSmall-EMP";

		float theta;
		float currentTheta;
		bool emptied;
		float blinkDirection = -1;
		float blinkAlpha = 1;

		protected override void Awake ()
		{
			base.Awake ();

			this.emptied = false;
			this.theta = 0;
		}

		public override void Update ()
		{
			base.Update ();

			if (this.weaponStarted)
			{	
				Blink();
			}

			if (this.emptied && this.duration >= this.maxDuration)
			{
				this.emptied = false;
			}

			// Position around player
			if (this.player != null)
			{
				if (this.shieldSprite.enabled)
				{		
				    // While visible, the target angle follows movement above 0.25, and the shown
				    // angle eases toward it in degrees, so LerpAngle takes the shorter way round.
				    if (player.Movement.magnitude > 0.25)
					{
						this.theta = GetAngle();
					}
					currentTheta = Mathf.LerpAngle((currentTheta) * Mathf.Rad2Deg, (theta) * Mathf.Rad2Deg, 7.5f * Time.deltaTime) * Mathf.Deg2Rad;
					float newX = Mathf.Cos(currentTheta) * this.distanceFromPlayer;
					float newY = Mathf.Sin(currentTheta) * this.distanceFromPlayer;
					this.shieldEffect.transform.localPosition = new Vector3(newX, newY, 0);
					this.SetShieldRotation(currentTheta);
				}
				else 
				{
					// While hidden, the angle snaps at once (threshold 0.5), so the shield appears
					// already facing the movement.
					if (player.Movement.magnitude > 0.5f)
					{
						theta = GetAngle();
						currentTheta = theta;
						this.SetShieldRotation(currentTheta);
					}
				}
			}
		}

		public override void OnStartAttack ()
		{
			base.OnStartAttack ();
			if (this.duration < this.maxDuration)
			{
				// Raising again before a full refill costs a tenth of maxDuration, which is 1 with
				// the default 10.
				this.duration -= this.maxDuration / 10;
			}
			SetSpriteAlpha(shieldSprite, 1);
		}

		protected override void CooldownOver ()
		{
			base.CooldownOver ();
			this.emptied = true;

			SpecialEffectsBank.Create(emptiedEffect, transform.position, false, transform);
		}

		void Blink ()
		{
			if (duration <= maxDuration / 3)
			{
				// Alpha moves 0.25 per frame and reverses only once it is past 1 or below 0.25, so
				// it swings from 0 to 1.25.
				if (blinkAlpha > 1 || blinkAlpha < 0.25f)
				{
					blinkDirection = -blinkDirection;
				}
				blinkAlpha += (duration <= maxDuration / 3 ? 0.25f : 0.1f) * blinkDirection;
				SetSpriteAlpha(shieldSprite, blinkAlpha);
			} 
			else
			{
				SetSpriteAlpha(shieldSprite, 1);
			}
		}

		void SetSpriteAlpha(SpriteRenderer sprite, float alpha)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}

		float GetAngle()
		{
			Vector2 vect = Vector3.Normalize(player.Movement);
			return Mathf.Atan2(vect.y, vect.x);
		}

		void SetShieldRotation(float th)
		{
			float rotation = th * Mathf.Rad2Deg;
			shieldEffect.transform.rotation = Quaternion.Euler(0, 0, rotation);
		}
		
		public override bool CanAttack
		{
			get {
				return base.CanAttack && !this.emptied;
			}
		}

		public Vector2 Direction 
		{ 
			get {
				return new Vector2(Mathf.Cos(currentTheta), Mathf.Sin(currentTheta));
			}
		}

		public float Angle
		{
			get {
				return theta * Mathf.Rad2Deg;
			}
		}
	}
}
