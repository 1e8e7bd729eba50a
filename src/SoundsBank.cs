/*
 * Holds FMODAsset sounds found by name through the base Bank's Get, and the SFX and music VCA
 * faders. The static Play overloads send one-shots to FMOD_StudioSystem.PlayOneShot with no handle
 * returned, and send stoppable sounds to PlayFMOD. PlayFMOD adds an FMODOneShotEventEmitter to the
 * target object and registers it under the sound name, so Stop and Release can later reach each
 * live emitter of that name. Every static entry point goes through the shared instance, and the
 * volume members fall back to defaults while a VCA handle is null.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using Fenrirex.Steredenn;

namespace Fenrirex
{
    public class SoundsBank : Bank<FMODAsset, FMODAsset, SoundsBank>
    {
        /// <summary>
        /// Each handle is looked up by path in Start; while it is null, its volume property reads
        /// 0.5 and ignores writes.
        /// </summary>
        FMOD.Studio.VCA sfxVolume;
        FMOD.Studio.VCA musicVolume;

        #region Bank<FMODAsset, FMODAsset, SoundsBank> implementation

        /// <summary>
        /// Maps a sound name, ignoring case, to the emitters PlayFMOD started under it. An entry
        /// leaves its list when its emitter raises OnDestruction, or when Stop clears the whole
        /// list.
        /// </summary>
        Dictionary<string, List<FMODOneShotEventEmitter>> eventInstanceRefs;

        protected override void Awake()
        {
            base.Awake();
            // The dictionary exists only from Awake on, and PlayFMOD reaches it through instance
            // to register emitters.
            eventInstanceRefs = new Dictionary<string, List<FMODOneShotEventEmitter>>(StringComparer.InvariantCultureIgnoreCase);
        }

        // Use this for initialization
        void Start()
        {
            sfxVolume = null;
            // A failed lookup is only logged, and the bank keeps working without that fader.
            var response = FMOD_StudioSystem.instance.System.getVCA("vca:/Sound Effects", out sfxVolume);

            if (response != FMOD.RESULT.OK)
            {
                Logger.LogError("FMOD - Sound VCA " + response, "red");
            }

            musicVolume = null;
            response = FMOD_StudioSystem.instance.System.getVCA("vca:/Music", out musicVolume);

            if (response != FMOD.RESULT.OK)
            {
                Logger.LogError("FMOD - Music VCA " + response, "red");
            }
        }

        /// <summary>
        /// The asset itself is stored, so source and stored value are the same object.
        /// </summary>
        protected override FMODAsset ExtractFrom(FMODAsset source)
        {
            return source;
        }

        protected override string NameFor(FMODAsset source)
        {
            // Entries are keyed by the asset's Unity object name, which PlayFMOD also uses as the
            // registration key.
            return source.name;
        }

        #endregion

        #region static methods

        public float SfxVolume
        {
            get
            {
                if (sfxVolume == null)
                {
                    return 0.5f;
                }

                float result = 0.0f;
                // The FMOD result code is ignored, and result is returned as written by the call.
                sfxVolume.getFaderLevel(out result);
                return result;
            }
            set
            {
                if (sfxVolume != null)
                {
                    // Out-of-range input is clamped rather than rejected, e.g. 1.3 becomes 1.0 and
                    // -0.2 becomes 0.0.
                    float fVolume = Mathf.Clamp(value, 0.0f, 1.0f);
                    sfxVolume.setFaderLevel(fVolume);
                }
            }
        }

        public float MusicVolume
        {
            get
            {
                if (musicVolume == null)
                {
                    return 0.5f;
                }

                float result = 0.0f;
                musicVolume.getFaderLevel(out result);
                return result;
            }
            set
            {
                if (musicVolume != null)
                {
                    // Same clamping as the SFX fader: the value is kept within 0 to 1.
                    float fVolume = Mathf.Clamp(value, 0.0f, 1.0f);
                    musicVolume.setFaderLevel(fVolume);
                }
            }
        }


        public static void PlayOneShotFMOD(FMODAsset sound, Vector3 position)
        {
            if (sound == null)
            {
                return;
            }

            // Fire-and-forget at a fixed position; the current SFX fader level is read through the
            // singleton and passed as the third argument.
            FMOD_StudioSystem.instance.PlayOneShot(sound.path, position, instance.SfxVolume);
        }

        public static FMOD.Studio.EventInstance PlayFMOD(FMODAsset sound, Transform transform, System.Action destructionCallback = null)
        {
            if (sound == null)
            {
                return null;
            }

            // The emitter is added before the event is known. If GetEvent returns null, the
            // emitter keeps no event: its Start logs an error and its Update does nothing.
            var emitter = transform.gameObject.AddComponent<FMODOneShotEventEmitter>();

            var fmodEventInstance = FMOD_StudioSystem.instance.GetEvent(sound);
            
            emitter.eventName = sound.name;

            if (fmodEventInstance != null)
            {
                // Unity calls the emitter's Start later than AddComponent, so evt is set in time
                // to be started there.
                emitter.evt = fmodEventInstance;

                if (destructionCallback != null)
                {
                    // The caller's callback is subscribed first, so it runs before the
                    // deregistration below.
                    emitter.OnDestruction += destructionCallback;
                }

                if (instance != null)
                {
                    // Register Sound instance internally
                    if (!instance.eventInstanceRefs.ContainsKey(sound.name))
                    {
                        // A list is created the first time a name is played; names that differ
                        // only in case share it.
                        instance.eventInstanceRefs[sound.name] = new List<FMODOneShotEventEmitter>();

                    }
                    instance.eventInstanceRefs[sound.name].Add(emitter);

                    // Deregister when complete
                    emitter.OnDestruction += () => {
                        // If Stop has already cleared the list, this Remove finds nothing and
                        // leaves the list as it is.
                        instance.eventInstanceRefs[sound.name].Remove(emitter);
                    };
                }
            }
            else
            {
                Logger.LogWarning("SOUNDS - Unknow path " + sound.path, "#ff5000ff");
            }

            // The emitter stops and releases this same instance in its OnDestroy, so the caller
            // should not expect it to stay valid after that.
            return fmodEventInstance;
        }

        public static void SetSoundVolume(float volume)
        {
            // With no bank in the scene, the request is logged and ignored rather than throwing.
            if (instance == null)
            {
                Logger.LogWarning("SOUNDS - missing bank in the scene! ", "#ff5000ff");
                return;
            }

            if (instance.sfxVolume != null)
            {
                instance.SfxVolume = volume;
            }
        }

        public static void SetMusicVolume(float volume)
        {
            if (instance == null)
            {
                Logger.LogWarning("SOUNDS - missing bank in the scene! ", "#ff5000ff");
                return;
            }

            if (instance.musicVolume != null)
            {
                instance.MusicVolume = volume;
            }
        }

        public static void PlayOneShotAtPosition(string name, Vector3 position)
        {
            if (instance == null)
            {
                Logger.LogWarning("SOUNDS - Cannot find sound " + name + " - missing bank in the scene! ", "#ff5000ff");
                return;
            }
            // The name is resolved through the base Bank; a miss here returns silently, without
            // the warning that Play logs.
            var sound = instance.Get(name);
            if (sound != null)
            {
                SoundsBank.PlayOneShotFMOD(sound, position);
            }
        }

        /// <summary>
        /// Plays the sound one-shot at the specified transform.
        /// This sound cannot be stopped.
        /// </summary>
        /// <param name='name'>
        /// Name of the sound to play.
        /// </param>
        /// <param name='transform'>
        /// Transform where the sound will be played
        /// </param>
        public static FMOD.Studio.EventInstance PlayOneShot(string name, Transform transform)
        {
            // Every path of Play with oneShot set returns null, so this never hands back a handle.
            return Play(name, transform, true, null);
        }

        /// <summary>
        /// Plays a sound that can be stopped
        /// </summary>
        /// <param name='name'>
        /// Sound name
        /// </param>
        /// <param name='transform'>
        /// Transform
        /// </param>
        public static FMOD.Studio.EventInstance Play(string name, Transform transform)
        {
            // Returns PlayFMOD's handle, or null when the bank, name or sound is missing.
            return Play(name, transform, false, null);
        }

        public static FMOD.Studio.EventInstance Play(string name, Transform transform, bool oneShot)
        {
            return Play(name, transform, oneShot, null);
        }

        public static FMOD.Studio.EventInstance Play(string name, Transform transform, bool oneShot, System.Action destructionCallback)
        {
            if (instance == null)
            {
                Logger.LogWarning("SOUNDS - Cannot find sound " + name + " - missing bank in the scene! ", "#ff5000ff");
                return null;
            }

            // An empty or null name returns null without any log.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var sound = instance.Get(name);

            if (sound != null)
            {
                if (oneShot)
                {
                    if (destructionCallback != null)
                    {
                        // One-shots get no emitter, so there is nothing for the callback to attach
                        // to.
                        Logger.LogWarning("FMOD - " + name + ": destructionCallback set but will never be called! ", "#ff5000ff");
                    }

                    // The transform's position is taken once; the one-shot does not follow it
                    // afterwards.
                    PlayOneShotFMOD(sound, transform.position);
                    return null;
                }
                else
                {
                    return PlayFMOD(sound, transform, destructionCallback);
                }
            }
            else
            {
                Logger.LogWarning("SOUNDS - MISSING SOUND [" + name + "]", "#ff5000ff");
                return null;
            }
        }

        /// <summary>
        /// Destroys each emitter registered under the name, matched ignoring case; each emitter's
        /// OnDestroy then stops and releases its instance. The emitters' OnDestruction callbacks
        /// are not raised.
        /// </summary>
        public static void Stop(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (instance != null)
            {
                // Verify if sound with name exists and stop it if it's playing
                if (instance.eventInstanceRefs.ContainsKey(name))
                {
                    foreach (var eventRef in instance.eventInstanceRefs[name])
                    {
                        // Assure that it has not already been destroyed
                        // (FMODOneShotEventEmitter isn't always destroyed in the case where we have to manually manageg it's destruction)
                        if (eventRef != null)
                        {
                            // Unity destroys the component at the end of the frame, not at this
                            // call.
                            GameObject.Destroy(eventRef);
                        }
                    }
                    // The list is emptied at once, so a later Stop or Release with this name finds
                    // no emitters.
                    instance.eventInstanceRefs[name].Clear();
                }
            }
        }

        public static void Release(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (instance != null)
            {
                // Verify if sound with name exists and release it
                if (instance.eventInstanceRefs.ContainsKey(name))
                {
                    foreach (var eventRef in instance.eventInstanceRefs[name])
                    {
                        // The instance is released but neither stopped nor taken off the list;
                        // FMOD frees a released instance only once it has stopped, so a playing
                        // sound carries on.
                        eventRef.evt.release();
                    }
                }
            }
        }

		#endregion
    }
}
