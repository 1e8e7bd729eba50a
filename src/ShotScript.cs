/*
 * Base class for projectiles. Each frame it counts down the lifetime and destroys the shot when
 * that runs out, then runs the subclass hook UpdateMe. GetDamages decides what a hit deals to a
 * given target. DestroyShotProperly spawns the impact or vanish effect, then hands the shot back
 * to the first owner that handles it: a Removed subscriber such as a pool, the BulletML manager,
 * the launcher, or finally Destroy. Start calls the virtual Reset, so each subclass resets its own
 * state there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrirex;
using Fenrirex.BulletML;
using Fenrirex.Steredenn;
using UnityEngine;

[SelectionBase]
public class ShotScript : MonoBehaviour
{
	[Header("Weapon infos")]
	public LauncherScript launcherParent;
    public WeaponClass weaponClass;
    public WeaponEnum weapon;
	public DamageTypes damageType;
	public bool canBeReflected;

	[Header("Shot settings")]
	public float damage = 1f;

    public float timeToLiveInSeconds = 10.0f;

	public bool destroyOnHit = true;

    public bool destructable = true;

    public bool destroyedOnBoss = true;

	[Header("Piercing")]
	public bool oneHitPerEnemy = false;

    /// <summary>
    /// Created in Awake only when oneHitPerEnemy is set, and GetDamages uses it only in that case.
    /// </summary>
    protected Dictionary<GameObject, int> hitsPerEnemy;

	[Header("Impact effect")]
	public string impactEffect;

    public string vanishEffect;

    protected BulletScript bulletScript;
	protected float timeToLive;
    private SpriteRenderer _spriteRenderer; 
	private Collider2D _col2d;

    protected SpriteRenderer SpriteRenderer {
        get
        {
            if (this._spriteRenderer == null)
            {
                this._spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return this._spriteRenderer;
        }
    }

    protected Collider2D Collider2d {
        get
        {
            if (this._col2d == null)
            {
                this._col2d = GetComponent<Collider2D>();
            }
            return this._col2d;
        }
    }

    // Removed called when the shot is destroyed, so it can be logged in the global shotPools
    public event Func<ShotScript, bool, bool,bool> Removed;

    public float BaseDamage { get; set; }

    public float DamagesBonusPercent{ get; set; }

    protected virtual void Awake ()
	{
        // Records the inspector damage before any Reset(prefab) copies another value into damage.
        BaseDamage = damage;

		if(oneHitPerEnemy)
			hitsPerEnemy = new Dictionary<GameObject, int>();
	}

	protected virtual void Start ()
	{
        bulletScript = GetComponent<BulletScript>();
		
		Reset();
	}
	
	void Update()
	{
        // Handle life time remaining
		if (timeToLiveInSeconds > 0f)
        {
            timeToLive -= Time.deltaTime;
            if (timeToLive <= 0f)
            {
				// StartDestroy lets subclasses react before the shared destruction runs.
				StartDestroy();
				DestroyShotProperly(false);
            }
        }

        UpdateMe();
	}

	protected virtual void UpdateMe()
	{
	}

	public virtual void StartDestroy()
	{
	}

    public virtual void DestroyShotProperly(bool hit)
    {
		if (hit)
		{
            if (!String.IsNullOrEmpty(impactEffect))
            {
                SpecialEffectsBank.Create(impactEffect, transform.position);
            }
		}
        else
        {
            if (!String.IsNullOrEmpty(vanishEffect))
            {
                SpecialEffectsBank.Create(vanishEffect, transform.position);
            }
        }

        if (!destructable)
        {
            Logger.LogError("SHOT - " + this + " is not supposed to be destroyed!!!", "red");
        }
			
        // register!

        var removed = false;
        if (this.Removed != null)
        {
            // A subscriber returns true when it has taken the shot, for example by recycling it.
            // With several subscribers, only the last return value is kept.
            removed = Removed(this, hit, SpriteRenderer.isVisible);
        }
			
		if (bulletScript != null && bulletScript.Bullet != null)
		{
			bulletScript.Bullet.MyBulletManager.RemoveBullet(bulletScript.Bullet);
			// Bullets driven by BulletML are handed back to their manager and count as handled.
			removed = true;
		}

        // Only unhandled shots reach the launcher or Destroy, so a pooled shot is never destroyed
        // here.
        if (!removed)
        {
            if (launcherParent != null)
            {
                launcherParent.DestroyShot(this); 
				
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    internal virtual void Reset(GameObject prefabModel)
    {
        if (prefabModel != null)
        {
            // Only scale, damage and lifetime come from the prefab. The remaining countdown is
            // reset only by the parameterless Reset.
            transform.localScale = prefabModel.transform.localScale;
            ShotScript shot = prefabModel.GetComponent<ShotScript>();
            if (shot != null)
            {
                damage = shot.damage;
                timeToLiveInSeconds = shot.timeToLiveInSeconds;
            }
        }
        if (hitsPerEnemy != null)
        {
            hitsPerEnemy.Clear();
        }
    }

    internal virtual void Reset()
    {
        if (hitsPerEnemy != null)
        {
            hitsPerEnemy.Clear();
        }

        // Restarts the countdown from the full lifetime.
        timeToLive = timeToLiveInSeconds;
    }

    public virtual float GetDamages(GameObject damagedGameObject)
    {
        if( this.oneHitPerEnemy )
        {
    		if(this.hitsPerEnemy.ContainsKey(damagedGameObject))
    		{
    			// The count is read before it is increased. The first hit adds 1 and deals full
    			// damage, and every later hit on the same object returns 0.
    			if(this.hitsPerEnemy[damagedGameObject]++ > 0)
    				return 0;
    		}
    		else
    		{
    			this.hitsPerEnemy.Add(damagedGameObject,1);
    		}
        }

		//special case for laser: destruct debris, not bosses...
        bool isDebris = damagedGameObject.layer == LayerMask.NameToLayer("Elements");

        bool isEnemy = damagedGameObject.tag == "Enemy";

        bool isBullet = damagedGameObject.GetComponent<BulletScript>() != null;

		// Debris means the "Elements" layer without a BulletScript. Energy shots that can't
		// destroy it, and other classes hitting debris not tagged "Enemy", fall through to plain
		// damage.
		if(isDebris && !isBullet)
		{
			if(weaponClass == WeaponClass.Energy)
			{
                var canDestroyElement = tag != "Player";
                if (!canDestroyElement)
                {
                    // player can only destroy asteroïds that way with upgrade
                    canDestroyElement = UpgradesListScript.HasUpgrade(UpgradeType.WeaponEnergyBonus);
                }

                if (canDestroyElement)
                {
                    var pos = damagedGameObject.transform.position;
                    // The position is captured now so the effect 0.05 s later appears where the
                    // debris was.
                    Loom.Current.StartCoroutine(Timer.Start(0.05f, () => SpecialEffectsBank.Create("DebrisLaser", pos )));

                    var ed = damagedGameObject.GetComponent<EffectsOnDeath>();
                    // Destroy waits for the end of the frame, so the effects are turned off now
                    // and the death this hit causes plays none of them.
                    if (ed != null && !ed.protectedFromLaserDestruction)
                    {
                        ed.enabled = false;
                        Destroy(ed);
                    }

					// remove points
					var score = damagedGameObject.GetComponent<ScoreValues>();
					// Points are removed only when the shot itself is tagged "Enemy", so debris
					// that enemy lasers destroy gives the player no score.
					if(score != null && tag == "Enemy")
						score.enabled = false;

                    // A damage of 2 becomes 2000.
                    return damage * 1000;
                }
			}else if ( isEnemy )
			{
				// Other weapon classes deal at least 10 to enemy debris: damage 0.5 gives 10, and
				// damage 3 gives 30.
				return Mathf.Max(1f,damage) * 10f;
			}
		}
        return damage;
    }
}
