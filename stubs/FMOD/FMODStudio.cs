// Stand-in for the FMOD Studio API (legacy C# wrapper): RESULT, ATTRIBUTES_3D, and FMOD.Studio's System, EventInstance, VCA and UnityUtil; no sound.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
    }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    /// <summary>One playing (or stopped) event: keeps its state, parameters, volume and position. Events never end by themselves.</summary>
    public class EventInstance
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        float volume = 1.0f;
        ATTRIBUTES_3D attributes;

        public RESULT start()
        {
            state = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>There is no fade to wait for, so both modes stop at once.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = this.state;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            this.attributes = attributes;
            return RESULT.OK;
        }

        /// <summary>A released instance plays on until it is stopped.</summary>
        public RESULT release()
        {
            return RESULT.OK;
        }
    }

    /// <summary>A mixer fader; its level starts at 1.</summary>
    public class VCA
    {
        float level = 1.0f;

        public RESULT setFaderLevel(float volume)
        {
            level = volume;
            return RESULT.OK;
        }

        public RESULT getFaderLevel(out float volume)
        {
            volume = level;
            return RESULT.OK;
        }
    }

    public class System
    {
        readonly Dictionary<string, VCA> vcas = new Dictionary<string, VCA>();

        /// <summary>The same VCA object for the same path, so its fader level is kept.</summary>
        public RESULT getVCA(string path, out VCA vca)
        {
            if (!vcas.TryGetValue(path, out vca))
            {
                vca = new VCA();
                vcas[path] = vca;
            }
            return RESULT.OK;
        }
    }

    public static class UnityUtil
    {
        public static ATTRIBUTES_3D to3DAttributes(Vector3 pos)
        {
            return new ATTRIBUTES_3D { position = pos };
        }
    }
}
