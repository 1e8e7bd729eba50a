/*
 * Pools shot instances cloned from one prefab. Create makes each instance inactive under the root
 * and subscribes ShotRemoved, so destroying a shot recycles it instead. Assign resets the shot,
 * places it at the origin, activates it and moves it from the free slots to the busy ones. Recycle
 * deactivates it again through the base pool.
 */
using System.Collections.Generic;
using Fenrirex.BulletML;
using UnityEngine;

public class ShotsPool : Pool<ShotScript>
{
    private GameObject prefab;
    private GameObject bulletRoot;
    private string name;
	
	public ShotsPool( string name, int capacity, GameObject prefab, GameObject root, bool preload ) : base(capacity)
	{
		this.name = name;
		this.prefab = prefab;
        
		this.autoAdjust = true;
		this.objectWarmup = preload;
        bulletRoot = root;
		
	}

	protected override ShotScript Create()
    {
        var o = (GameObject)GameObject.Instantiate(prefab);
        o.name = prefab.name;
        o.transform.parent = bulletRoot.transform;
        var shot = o.GetComponent<ShotScript>();
		// Ensures that every pooled object carries a ShotScript, so the Removed hookup always
		// works.
		if(shot == null)
			shot = o.AddComponent<ShotScript>();
        shot.Removed += ShotRemoved;
        o.SetActive(false);
        return shot;
    }

    bool ShotRemoved( ShotScript shotScript, bool hit, bool wasVisible )
    {
        Recycle( shotScript );
        // Returning true tells DestroyShotProperly that the shot is handled, so it is neither sent
        // to its launcher nor destroyed.
        return true;
    }

    public override void Assign( ShotScript shotScript )
    {
		// A shot that is still active when handed out again is logged, but it is assigned anyway.
		if (shotScript != null && shotScript.gameObject.activeInHierarchy)
		{
			Debug.LogError("Hello, it's me, the ghost bullet bug, right under your nose! See ya!", shotScript.gameObject);
		}
		// Resets the lifetime before activation, so the shot's next Update counts down from a full
		// life.
		shotScript.Reset();
		
        shotScript.transform.position = Vector3.zero;
        shotScript.transform.rotation = Quaternion.identity;
        shotScript.gameObject.SetActive(true);
        busySlots.Add(shotScript);
        freeSlots.Remove(shotScript);
    }

    public override void Recycle( ShotScript shotScript )
    {
        base.Recycle( shotScript );
        // Deactivated after the base bookkeeping, so the object stops updating while it waits in
        // the pool.
        shotScript.gameObject.SetActive(false);
    }

    public override void Delete( ShotScript shotScript )
    {
        if (shotScript != null && shotScript.gameObject != null)
        {
            Object.Destroy(shotScript.gameObject);
        }
    }

    public override string Name
    {
        get
        {
            return name;
        }
    }
}
