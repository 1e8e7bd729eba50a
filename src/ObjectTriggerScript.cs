/*
 * When the scrolling trigger area reaches this object, sends the named message once to the
 * receiver object.
 */
using UnityEngine;

using Fenrirex;

public class ObjectTriggerScript : TriggerScript
{
	public GameObject receiver;

	public string message;

	void Start()
	{
		// Only warns. A trigger without a receiver still fires, but it does nothing.
		if(this.receiver == null || message == null)
			Logger.LogWarning("Trigger with no receiver and/or not message won't do anything!","#ff5000ff");
	}



	protected override void Trigger()
	{
		if(this.receiver != null)
		{
			// DontRequireReceiver keeps Unity silent if no script on the receiver has a method by
			// that name.
			this.receiver.SendMessage(message,SendMessageOptions.DontRequireReceiver);
		}
	}
}
