/*
 * Makes a shot that deals area damage when it is destroyed. DestroyShotProperly first explodes and
 * then runs the base destruction. Explode acts only when the shot's position is inside the
 * scrolling trigger area; it then plays the effect and sound and damages every collider in the
 * circle whose tag differs from the shot's. The hitObjects list records what one explosion has hit
 * and is cleared afterwards and on Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fenrirex;
using Fenrirex.Steredenn;

public class ExplodableShotScript : ShotScript
{
	[Header("Explodable settings")]
	public float radius = 1.5f;
	public string explosionEffect = "ExplosionBig02";
    public string explosionSound = "explosion_big";

	/// <summary>
	/// Filled during one explosion and emptied right after it, so oneHitPerEnemy applies per
	/// explosion and not across the shot's life.
	/// </summary>
	List<GameObject> hitObjects = new List<GameObject>();

	public override void DestroyShotProperly(bool hit)
	{
		// Runs before the base call, which may return the shot to a pool or destroy it.
		this.Explode();

		base.DestroyShotProperly(hit);
	}

	protected virtual void Explode()
	{
        // With no scrolling object, or outside its trigger area, nothing happens here: no effect,
        // no sound and no damage.
        if (PlayerScript.Scrolling != null)
        {
            if (PlayerScript.Scrolling.Trigger.Contains(transform.position))
            {
                if (!String.IsNullOrEmpty(explosionEffect))
                {
                    SpecialEffectsBank.Create(explosionEffect, transform.position);
                }

                if (!String.IsNullOrEmpty(explosionSound))
                {
                    SoundsBank.PlayOneShot(explosionSound, transform);
                }

                ExecuteExplosions();

                if (hitObjects != null)
                {
                    hitObjects.Clear();
                }
            }
        }
	}

	protected virtual void ExecuteExplosions()
	{
		float radiusFactor = 1.0f;
		// Only player-tagged heavy shots with the upgrade grow: a radius of 1.5 becomes 1.5 × 1.5
		// = 2.25.
		if (weaponClass == WeaponClass.Heavy && tag == "Player")
		{
			if(UpgradesListScript.HasUpgrade(UpgradeType.WeaponHeavyBonus))
				radiusFactor += 0.5f;
		}
		Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, radius * radiusFactor);
		
        ExecuteExplosion(hitColliders, damage, false, 0);
	}

    protected void ExecuteExplosion(Collider2D[] colliders, float damageAmount, bool shouldDelay ,float delay)
    {
        foreach (Collider2D col in colliders)
        {
            // Colliders with the shot's own tag are skipped, so an explosion never damages its own
            // side.
            if (col.tag != tag)
            {
                // With oneHitPerEnemy, an object with several colliders in range is damaged once.
                // Without it, each of its colliders leads to one more Damage call.
                if (!oneHitPerEnemy || (oneHitPerEnemy && !hitObjects.Contains(col.gameObject)))
                {
                    // if has health, remove hp!
                    hitObjects.Add(col.gameObject);
                    HealthScript healthScript = col.gameObject.GetComponent<HealthScript>();
                    if (healthScript != null)
                    {
						// ExecuteExplosions always passes false. Only callers that pass true
						// schedule the damage through DamageDelay.
						if(shouldDelay)
							healthScript.DamageDelay(delay, damageAmount, this.gameObject, this.damageType);
						else
							healthScript.Damage(damageAmount, this.gameObject, this.damageType);
                    }
                }
            }
        }
    }

	internal override void Reset(GameObject prefabModel)
    {
        // The base call restores damage, lifetime and scale. Radius and effect name are then
        // copied from this prefab's own component.
        base.Reset(prefabModel);
        hitObjects.Clear();

        if (prefabModel != null)
        {
            ExplodableShotScript shot = prefabModel.GetComponent<ExplodableShotScript>();
            if (shot != null)
            {
                radius = shot.radius;
                explosionEffect = shot.explosionEffect;
            }
        }
    }
}
