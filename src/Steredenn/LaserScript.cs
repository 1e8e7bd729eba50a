/*
 * Draws a continuous horizontal beam from the weapon out of three effect pieces: a start, a middle
 * stretched along x, and an end. Each OnAttack spawns any missing piece, casts rays along +x to
 * find the nearest blocking collider, and pushes shutdownFrame two frames ahead. Update shuts the
 * beam down when that frame comes, so the beam lasts only while attacks keep arriving. UpdateLaser
 * then grows the middle toward laserSize or the hit point and keeps the end piece on its tip.
 * ShutdownLaser destroys the pieces and clears the hit state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
	public class LaserScript : WeaponScript
	{
		/// <summary>
		/// Added to the ray length, so rays reach a quarter unit short of the drawn beam plus end
		/// sprite.
		/// </summary>
		private const float laserSizeExtensionReduction = -0.25f; //distance traveled offscreen

		[Tooltip("<= 0 for infinite")]
		public float distance; //n <= 0, infinite distance
		[Header("Laser")]
		public float laserSpeed = 0.75f;

		[Header("Laser effects")]
		public string laserStartEffect = "LaserJoueur-Debut";
		public string laserMidEffect = "LaserJoueur-Centre";
		public string laserEndEffect = "LaserJoueur-Bout";
		public string laserStopEffect = string.Empty;

		[Header("Hit effects")]
		public string[] hitEffects;

		public Vector2 midRelativePositionToStart = Vector2.zero;

		private GameObject laserHitObject;
		private Vector2 laserHitPosition;
		private SpecialEffectScript laserStart;
		private SpecialEffectScript laserMiddle;
		private SpecialEffectScript laserEnd;
		private SpecialEffectScript laserStop;

		/// <summary>
		/// Spacing between the top and bottom rays; taken from the middle piece's BoxCollider2D
		/// height minus 0.1 once that piece spawns.
		/// </summary>
		private float laserHeight = 1f;
		private float currentLaserSize;
		private float laserSize;
		/// <summary>
		/// Equals the current frame only when no OnAttack has moved it forward during the two
		/// frames after the last one.
		/// </summary>
		private int shutdownFrame;

		int bulletLayer;

		/// <summary>
		/// Summed fraction from UpgradeDamages, applied to a middle piece's ShotScript when it
		/// spawns: 0.2 turns damage 10 into 12.
		/// </summary>
		private float damageBonus;

		#region Monobehaviour

		public override void Start()
		{
			base.Start();

			currentLaserSize = 0f;
			bulletLayer = LayerMask.NameToLayer("Bullets");
		}

		public override void Update()
		{
			base.Update();

			if (shutdownFrame == Time.frameCount)
			{
				ShutdownLaser(true);
			}

			UpdateLaser();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Passes false, so the looping sound is not stopped from here.
			ShutdownLaser(false);
		}

		#endregion

		#region Weapon

		public override void OnStartAttack()
		{
		}

		public override int OnAttack()
		{
			shutdownFrame = Time.frameCount + 2;
			ShootLaser();
			return 1;
		}

		public override void OnStopAttack()
		{
			ShutdownLaser(true);
		}

		#endregion

		#region Laser

		void ShootLaser()
		{
			// The start piece marks a live beam, so beam length and sounds are set only for a
			// fresh shot.
			if (laserStart == null)
			{
				//backup calculation of distance if user didn't specify it, 1.5f screens
				if (distance <= 0f)
				{
					Vector3 screenTopLeft = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
					Vector3 screenBottomRight = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 0f));
					// Viewport x from 0 to 1 spans the screen width in world units; a 20-unit-wide
					// view gives laserSize 30.
					laserSize = (screenBottomRight.x - screenTopLeft.x) * 1.5f;
				}
				else
				{
					laserSize = distance;
				}

				//spawn new laser
				laserStart = SpecialEffectsBank.Create(laserStartEffect, transform.position);
				SoundsBank.PlayOneShot(activationSound, transform);
				SoundsBank.Play(startOrLoopingSound, transform);
			}

			if (laserMiddle == null)
			{
				laserMiddle = SpecialEffectsBank.Create(laserMidEffect, transform.position);

				// bonus de damages
				ShotScript shot = laserMiddle.GetComponent<ShotScript>();
				if (shot != null)
				{
					shot.damage += shot.damage * damageBonus;
				}

				if (laserMiddle.Collider2D != null && laserMiddle.Collider2D is BoxCollider2D)
				{
					laserHeight = (laserMiddle.Collider2D as BoxCollider2D).size.y - 0.1f;
				}
				else
				{
					Logger.LogError("PLAYER - Laser middle doesn' have a proper BoxCollider2D?!", "red");
				}
			}

			if (laserEnd == null)
			{
				//spawn end
				if (laserHitPosition == Vector2.zero)
				{
					// A zero position means no hit is stored since the last shutdown, so the end
					// piece starts at the middle piece.
					laserHitPosition = laserMiddle.transform.position;
				}
				laserEnd = SpecialEffectsBank.Create(laserEndEffect, laserHitPosition);
			}

			laserHitObject = null;

			//cast, run and shoot!
			List<RaycastHit2D> allHits = new List<RaycastHit2D>();
			// The rays follow the drawn length, so they grow with the beam instead of reaching
			// laserSize at once.
			float totalSize = currentLaserSize;

			if (laserEnd != null)
			{
				totalSize = currentLaserSize + laserEnd.SpriteRenderer.bounds.size.x;
				totalSize += laserSizeExtensionReduction;
			}

			// Subtracting a negative offset puts this ray above the weapon; the three parallel
			// rays cover the beam's height.
			Vector3 rayStartPositionTop = transform.position - new Vector3(0f, -laserHeight / 2f, 0f);
			Vector3 rayStartPositionMid = transform.position;
			Vector3 rayStartPositionBottom = transform.position - new Vector3(0f, laserHeight / 2f, 0f);

			Vector3 rayDirection = new Vector3(1f, 0f, 0f);

			RaycastHit2D[] hitsTop = Physics2D.RaycastAll(rayStartPositionTop, rayDirection, totalSize);
			RaycastHit2D[] hitsMid = Physics2D.RaycastAll(rayStartPositionMid, rayDirection, totalSize);
			RaycastHit2D[] hitsBottom = Physics2D.RaycastAll(rayStartPositionBottom, rayDirection, totalSize);

			allHits.AddRange(hitsTop);
			allHits.AddRange(hitsMid);
			allHits.AddRange(hitsBottom);

			GameObject oCandidate = null;
			RaycastHit2D hCandidate = new RaycastHit2D();
			foreach (var hit in allHits)
			{
				//make sure we don't hit self and aren't a trigger
				if (!hit.collider.isTrigger || hit.collider.isTrigger && hit.collider.gameObject.layer != bulletLayer)
				{
					// Colliders sharing this weapon's tag are ignored.
					if (hit.collider.tag != transform.tag)
					{
						//keep closest hit if many
						if (oCandidate == null || hit.collider.gameObject.transform.position.x < oCandidate.transform.position.x)
						{
							oCandidate = hit.collider.gameObject;
							hCandidate = hit;
						}
					}
				}
			}

			laserHitObject = oCandidate;
			// With no hit, hCandidate stays default, so the stored hit position becomes zero.
			laserHitPosition = hCandidate.point;

			SoundsBank.PlayOneShot(attackSound, transform);

			if (laserHitObject != null && hitEffects.Length > 0)
			{
				//effet de "hit"
				Vector3 effectPosition = new Vector3(laserHitPosition.x + Random.Range(0.1f, 0.3f), laserMiddle.transform.position.y + Random.Range(-0.2f, 0.2f));
				SpecialEffectsBank.Create(hitEffects[Random.Range(0, hitEffects.Length)], effectPosition);
			}
		}

		private void UpdateLaser()
		{
			//update laser position
			if (laserStart != null)
			{
				laserStart.transform.position = transform.position;
			}

			if (laserMiddle != null && laserEnd != null)
			{
				float targetSize = laserSize;
				// Half the end sprite width, used to keep the end piece inside the beam tip.
				float adaptedEndWidth = laserEnd.SpriteRenderer.bounds.size.x / 2;

				//blocked?
				if (laserHitObject != null)
				{
					//computing end coordinates
					targetSize = laserHitPosition.x - transform.position.x - adaptedEndWidth;
				}

				//updating total distance
				if (targetSize < currentLaserSize)
				{
					currentLaserSize = targetSize;
				}
				else
				{
					currentLaserSize = currentLaserSize + laserSpeed;
				}
				//make sure that there is no overshooting
				currentLaserSize = Mathf.Clamp(currentLaserSize, 0f, targetSize);

				//update position
				laserMiddle.transform.position = new Vector2(laserStart.SpriteRenderer.bounds.max.x, transform.position.y) - midRelativePositionToStart;
				// A minimum x scale of 0.1 keeps the middle from collapsing at zero length.
				laserMiddle.transform.localScale = new Vector3(Mathf.Max(0.1f, currentLaserSize), laserMiddle.transform.localScale.y, laserMiddle.transform.localScale.z);

				//move helper effect with the end of the line
				laserEnd.transform.position = new Vector3(laserMiddle.SpriteRenderer.bounds.max.x - adaptedEndWidth, laserMiddle.transform.position.y, laserMiddle.transform.position.z);
			}

			if (laserStop != null)
			{
				laserStop.transform.position = transform.position;
			}
		}

		void ShutdownLaser(bool sound)
		{
			currentLaserSize = 0f;

			// Destroyed objects compare equal to null, so the next ShootLaser respawns these
			// pieces.
			if (laserStart != null)
			{
				Destroy(laserStart.gameObject);
			}
			if (laserMiddle != null)
			{
				Destroy(laserMiddle.gameObject);
			}
			if (laserEnd != null)
			{
				Destroy(laserEnd.gameObject);
			}

			if (!string.IsNullOrEmpty(laserStopEffect))
			{
				laserStop = SpecialEffectsBank.Create(laserStopEffect, transform.position);
			}

			if (sound)
			{
				SoundsBank.Stop(startOrLoopingSound);
			}

			laserHitObject = null;
			// Cleared so the next end piece spawns at the middle piece.
			laserHitPosition = Vector2.zero;
		}

		void OnDrawGizmos()
		{
			if (enabled)
			{
				// Marks the last hit point in the editor view.
				Gizmos.DrawSphere(laserHitPosition, 0.15f);
			}
		}

		public override void UpgradeDamages(float percent)
		{
			damageBonus += percent;
		}

		/// <summary>
		/// Shooting-rate upgrades have no effect on the beam.
		/// </summary>
		public override void UpgradeShootingRate(float percent)
		{
		}

		public override bool CanAttack
		{
			get
			{
				// The beam is never held back by a cooldown check here.
				return true;
			}
		}

		public override float CooldownUI
		{
			get
			{
				return 1f;
			}
		}

		#endregion
	}
}
