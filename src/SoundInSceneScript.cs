using UnityEngine;

namespace Fenrirex
{
    /// <summary>
    /// This script is just here to lauch a sound
    /// </summary>
    public class SoundInSceneScript : MonoBehaviour 
    {
        public string eventName;
        public bool loop;

        FMOD.Studio.EventInstance e;

	    // Use this for initialization
	    void Start () 
        {
            // Looping sounds are tracked and stoppable; one-shots return null, so e stays null and
            // Update never destroys this.
            if (loop)
            {
                e = SoundsBank.Play(eventName, this.transform);
            }
            else
            {
                e = SoundsBank.PlayOneShot(eventName, this.transform);
            }
	    }
	
	    // Update is called once per frame
	    void Update () 
        {
            FMOD.Studio.PLAYBACK_STATE playbackState;

            if (e != null)
            {
                e.getPlaybackState(out playbackState);

                if (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                {
                    // Removes only this component; OnDestroy then stops a looping sound.
                    Destroy(this);
                }
            }
	    }

        void OnDestroy()
        {
            if (loop)
            {
                if (e != null)
                {
                    // Stops only this sound; its emitter then sees STOPPED and removes itself.
                    e.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                }
            }
        }
    }
}
