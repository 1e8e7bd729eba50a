/*
 * Base class for objects that act once when their position falls inside the scrolling trigger
 * area. Update runs the UpdateMe hook every frame, then fires Trigger the first time ShouldTrigger
 * holds, and by default then destroys the object.
 */
using UnityEngine;

public abstract class TriggerScript : MonoBehaviour 
{
    /// <summary>
    /// Stays set, so Trigger runs only once even when destroyAfterTrigger is off.
    /// </summary>
    protected bool triggered;

    public bool destroyAfterTrigger = true;

	// Update is called once per frame
	void Update () 
	{
		this.UpdateMe();

		if(this.ShouldTrigger() && !this.triggered)
		{
			// Set before Trigger runs, so a subclass's Trigger already sees the flag set.
			this.triggered = true;

			this.Trigger();

			if( this.destroyAfterTrigger )
				Destroy(this.gameObject);
		}
	}

	protected abstract void Trigger();

    protected bool ShouldTrigger()
    {
        // Without a scrolling object, nothing ever triggers.
        if (PlayerScript.Scrolling == null) return false;

        return PlayerScript.Scrolling.Trigger.Contains( transform.position );
    }

	protected virtual void UpdateMe()
	{}

}
