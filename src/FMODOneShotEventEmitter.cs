/*
 * Drives one FMOD Studio event instance from a component: it starts the instance in Start, moves
 * its 3D position with the transform each frame while it plays, and once FMOD reports STOPPED it
 * raises OnDestruction and destroys itself. OnDestroy stops and releases the instance, so the
 * component owns evt, and evt must be set before Start runs.
 */
using UnityEngine;
using System;

namespace Fenrirex
{
    public class FMODOneShotEventEmitter : MonoBehaviour
    {

        public string eventName;

        public FMOD.Studio.EventInstance evt;

        public event System.Action OnDestruction;

        void Start()
        {
            if (evt != null)
            {
                evt.start();
                // The position is set once right after start; Update keeps it in step with the
                // transform from then on.
                evt.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position));
            }
            else
            {
                // eventName is read only here, to name the sound in this error.
                Logger.LogError("FMOD - Event instance without any sound... probably because the sound is missing or unknow! " + eventName, "red");
            }
        }

        void Update()
        {
            FMOD.Studio.PLAYBACK_STATE playbackState;

            if (evt != null)
            {
                evt.getPlaybackState(out playbackState);

                if (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                {
                    if (OnDestruction != null)
                    {
                        OnDestruction();
                    }

                    // Subscribers run before the component goes, and this removes only the
                    // component, not its GameObject; OnDestroy then stops and releases evt.
                    Destroy(this);
                }
                else
                {
                    evt.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position));
                }
            }
        }
        
        /// <summary>
        /// OnDestruction is raised only from Update, so destroying the component any other way
        /// skips the callbacks but still frees the instance here.
        /// </summary>
        void OnDestroy()
        {
            if (evt != null)
            {
                // As Unity is closing, each object is trying to destroyed even if the sound are still plaing... do the job for them.
                evt.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                evt.release();
            }
        }
       
    }
}
