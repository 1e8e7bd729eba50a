/*
 * A shot that grows. Its scale is startScale times charge, and its circle colliders start at
 * radius 0 and widen linearly back to their stored radii over duration. It can optionally destroy
 * destructable shots with other tags that enter it, and it spawns effects at start and at
 * destruction. In Start, base.Start calls the overridden Reset, which zeroes elapsedTime, before
 * SetCharge shrinks the colliders.
 */
using UnityEngine;
using Fenrirex;

using System.Collections.Generic;

public class ShockwaveScript : ShotScript
{

	public float charge = 1;
	public Vector3 startScale = Vector3.one;
	public bool destroyShots = false;
	/// <summary>
	/// 0 or less means the animator's default animation length is used, or one second if there is
	/// no animator.
	/// </summary>
	public float growDuration = -1;
	public string startEffect = string.Empty;
	public string endEffect = string.Empty;
    float duration = 1.0f;

	Dictionary<CircleCollider2D, float> circleColliders;
	SimpleAnimator animator;

	float elapsedTime;

    protected override void Start()
    {
		this.animator = GetComponent<SimpleAnimator>();

		// A positive growDuration wins; otherwise the default animation's length is used when an
		// animator exists, else one second.
		if(growDuration > 0)
			this.duration = growDuration;
		if(this.animator != null && growDuration <= 0)
			this.duration = this.animator.defaultAnimation.Duration;

        this.elapsedTime = 0.0f;
        base.Start();
		this.SetCharge(this.charge);
    }

	/// <summary>
	/// Can be called again: the dictionary keeps the first radii, so a later call never records 0
	/// as the full size. Charge 2 with startScale (1,1,1) gives scale 2.
	/// </summary>
	public void SetCharge(float p)
	{
		this.charge = p;

		this.transform.localScale = this.startScale * this.charge;

		// Original radii are stored on the first call and colliders shrunk to 0; UpdateMe grows
		// them back over duration.
		if(this.circleColliders == null)
			this.circleColliders = new Dictionary<CircleCollider2D, float>();

		var allColliders = GetComponents<CircleCollider2D>();
		foreach(CircleCollider2D c in allColliders)
		{
			if(!this.circleColliders.ContainsKey(c))
				this.circleColliders.Add(c, c.radius);
			// elapsedTime is not reset here, so after a later call the colliders jump back to the
			// current fraction of full size on the next frame.
			c.radius = 0;
		}

		if(!string.IsNullOrEmpty(this.startEffect))
			SpecialEffectsBank.Create(this.startEffect, this.transform.position);
	}

	internal override void Reset ()
	{
		if(this.animator != null)
			this.transform.localScale = this.startScale;
		this.elapsedTime = 0 ;
		base.Reset ();
	}

    protected override void UpdateMe()
    {
        this.elapsedTime += Time.deltaTime;

        base.UpdateMe();

		foreach(CircleCollider2D c in this.circleColliders.Keys)
		{
			// Lerp clamps t to 1, so radii stop at full size. Radius 2 with duration 0.5 at
			// elapsed 0.25 gives 1.
			c.radius = Mathf.Lerp(0,this.circleColliders[c], this.elapsedTime/this.duration);
		}
    }

	public override void DestroyShotProperly (bool hit)
	{
		if(!string.IsNullOrEmpty(this.endEffect))
			SpecialEffectsBank.Create(this.endEffect, this.transform.position);

		base.DestroyShotProperly (hit);
	}

	void OnTriggerEnter2D(Collider2D c)
	{
		if(this.destroyShots)
		{
			var s = c.GetComponent<ShotScript>();
			// Only shots with another tag that are marked destructable are removed, and they count
			// as not hit, so they show their vanish effect.
			if(s != null && s.tag != this.tag && s.destructable)
				s.DestroyShotProperly(false);
		}
	}
}
