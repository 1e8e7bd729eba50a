/*
 * Drives the background music through one shared MusicPlayer instance. The static Play calls only
 * queue a request (an asset plus a list of FMOD parameters), and the next Update applies it. A
 * different asset stops the running event and starts a new one, while the same asset keeps playing
 * and only receives the new parameters. Transition and speed changes go straight to the running
 * event, but only while the game music is the current track. Static fields remember the last kept
 * transition and speed so that leaving pause can restore them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
    public class MusicPlayer : MonoBehaviour {
        public FMODAsset menuMusicAsset;
        public FMODAsset tutorialMusicAsset;
        public FMODAsset gameMusicAsset;
        private FMODAsset currentAsset;
        private FMODAsset assetToPlay;
        private FMOD.Studio.EventInstance music;
        /// <summary>
        /// transitionStatus and speedStatus hold the last values set with keepTrack. SetPauseEffect
        /// reads them to restore the music after a pause.
        /// </summary>
        private static bool transitionStatus;
        private static float speedStatus = 1f;
        /// <summary>
        /// Tracks whether the boss transition sound is playing, so SetWhiteNoise starts or stops it
        /// only on a real change.
        /// </summary>
        private static bool whiteNoise;

        /// <summary>
        /// Parameters queued with the pending asset. Each request clears the list first, so only
        /// the latest request's values are applied.
        /// </summary>
        private List<KeyValuePair<string, float>> parameters = new List<KeyValuePair<string, float>>();

        public static MusicPlayer instance;

        void Awake()
        {
            // The first instance to wake becomes the shared one, and later ones leave it in place.
            if (instance == null)
            {
                instance = this;
            }
        }


        /// <summary>
        /// Called every frame. Triggers music change if needed.
        /// </summary>
        void Update()
        {
            if (this.assetToPlay != null)
            {
                // Comparing with currentAsset means GameMusic followed by BossMusic, which both
                // use gameMusicAsset, keeps the track running and only changes its parameters.
                if (this.assetToPlay != this.currentAsset)
                {
                    if (this.music != null)
                    {
                        // stop current music
                        StopProperly();
                    }
                    this.music = SoundsBank.PlayFMOD(this.assetToPlay, transform);
                    this.currentAsset = this.assetToPlay;
                }

                // set parameters
                foreach(var kv in this.parameters)
                {
                    this.music.setParameterValue(kv.Key, kv.Value);
                    Logger.Log("MUSIC - " + this.assetToPlay.name + " " + kv.Key + "=" + kv.Value, "magenta");
                }

                // Clearing the request makes this work run once per call rather than every frame.
                this.assetToPlay = null;
            }
        }

        void OnDestroy()
        {
            // While quitting, the event is not stopped and the static reference is left as it is.
            if (!SteredennGameScript.IsQuitting)
            {
                this.StopProperly();

                // if the current instance is destroyed, remove it
                if (instance == this)
                {
                    instance = null;
                }
            }
        }

        private void StopProperly()
        {
            if (this.music != null)
            {
                Logger.Log("MUSIC - STOP", "magenta");
                this.music.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                this.music = null;
                // Resetting currentAsset makes a later request for the same asset start it again
                // instead of only setting parameters.
                this.currentAsset = null;
            }
        }

        private void MenuMusic()
        {
            this.assetToPlay = this.menuMusicAsset;
            this.parameters.Clear();
            Logger.Log("MUSIC - Play Menu", "magenta");
        }
        private void TutorialMusic()
        {
            this.assetToPlay = this.tutorialMusicAsset;
            this.parameters.Clear();
            Logger.Log("MUSIC - Play Tutorial", "magenta");
        }
        private void GameMusic(int level)
        {
            this.assetToPlay = this.gameMusicAsset;
            this.parameters.Clear();
            this.parameters.Add(new KeyValuePair<string, float>("state", 0));
            this.parameters.Add(new KeyValuePair<string, float>("speed", 1f));
            this.parameters.Add(new KeyValuePair<string, float>("boss", 42));
            this.parameters.Add(new KeyValuePair<string, float>("level", level));
            Logger.Log("MUSIC - Play Game (level " + level + ")", "magenta");
        }
        private void BossMusic(int number)
        {
            this.assetToPlay = this.gameMusicAsset;
            this.parameters.Clear();
            this.parameters.Add(new KeyValuePair<string, float>("state", 1f));
            // boss
            this.parameters.Add(new KeyValuePair<string, float>("speed", 1f));
            this.parameters.Add(new KeyValuePair<string, float>("boss", number));
            Logger.Log("MUSIC - Play Boss " + number, "magenta");
        }

        public static void PlayMenuMusic()
        {
            if (instance != null)
            {
                instance.MenuMusic();
            }
            else
            {
                Logger.LogError("MUSIC - Missing instance!", "red");
            }
        }

        public static void PlayTutorialMusic()
        {
            if (instance != null)
            {
                instance.TutorialMusic();
            }
            else
            {
                Logger.LogError("MUSIC - Missing instance!", "red");
            }
        }

        public static void PlayGameMusic(int level)
        {
            // Level is clamped to 1..7 before queuing. For example, 9 becomes 7 and 0 becomes 1.
            level = Mathf.Clamp(level, 1, 7);
            if (MusicPlayer.instance != null)
            {
                instance.GameMusic(level);
            }
            else
            {
                Logger.LogError("MUSIC - Missing instance!", "red");
            }

        }

        public static void PlayBossMusic(int number)
        {
            if (instance != null)
            {
                // Boss numbers are passed one lower. For example, boss 3 sets the boss parameter
                // to 2.
                instance.BossMusic(number - 1);
            }
            else
            {
                Logger.LogError("MUSIC - Missing instance!", "red");
            }
        }

        public static void Stop()
        {
            if (instance != null)
            {
                instance.StopProperly();
            }
        }

        public static void SetTransition(bool on, bool keepTrack = true)
        {
            // Without a running game track nothing is sent and nothing is remembered, even with
            // keepTrack.
            if (instance != null && instance.music != null && instance.currentAsset == instance.gameMusicAsset)
            {
                instance.music.setParameterValue("transition", on ? 1 : 0);
                Logger.Log("MUSIC - transition: " + on, "magenta");

                // keep the track for later
                if (keepTrack)
                {
                    transitionStatus = on;
                }
            }
        }

        public static void PlayRadioEffect(bool on = true)
        {
            if (instance != null)
            {
                Logger.Log("MUSIC - radio effect: " + on, "magenta");
                if (on)
                {
                    SoundsBank.Play("i_radioEffect", instance.transform);
                }
                else
                {
                    SoundsBank.Stop("i_radioEffect");
                }
            }
        }


        public static void SetPauseEffect(bool on)
        {
            if (instance != null)
            {
                // play pause sound fx
                if (on)
                {
                    SoundsBank.Play("pause", instance.transform);
                }
                else
                {
                    SoundsBank.Stop("pause");
                }

                // stop sound immediately when pausing
                if(on)
                {
                    // Pausing sends speed 0 without remembering it, so unpausing restores
                    // speedStatus, the last kept speed.
                    SetMusicSpeed(0, false);
                }
                else
                {
                    SetMusicSpeed(speedStatus, true);
                }

                // update music if not in transfer mode (else no music at all)
                if (on || !transitionStatus)
                {
                    // Pausing always turns the transition on, while unpausing turns it off only if
                    // no kept transition was active, so a transition set before the pause stays.
                    // keepTrack is false so the pause does not overwrite transitionStatus.
                    SetTransition(on, false);
                }

                Logger.Log("MUSIC - Set pause effect: " + on, "magenta");
            }
        }

        public static void PlayBossDeathEffect(bool on)
        {
            if (instance != null)
            {
                // Both the transition and the speed are kept. A pause during the effect therefore
                // returns to speed 2 afterwards.
                SetTransition(on);
                if(on)
                {
                    SetMusicSpeed(2f);
                }
                else
                {
                    SetMusicSpeed(1f);
                }
            }
        }

        public static void SetMusicSpeed(float speed, bool keepTrack = true)
        {
            if (instance != null && instance.music != null && instance.currentAsset == instance.gameMusicAsset)
            {
                // The sent value is clamped to 0..2, but the unclamped speed is stored. For
                // example, 3 sends 2 and keeps 3, which is clamped again when restored.
                instance.music.setParameterValue("speed", Mathf.Clamp(speed, 0f, 2f));
                Logger.Log("MUSIC - speed: " + speed, "magenta");

                // keep the track for later
                if (keepTrack)
                {
                    speedStatus = speed;
                }
            }
        }

        public static void SetWhiteNoise(bool on)
        {
            if (MusicPlayer.instance != null)
            {
                // Repeated calls with the same value do nothing, so the sound is neither started
                // twice nor stopped when already off.
                if (on && !whiteNoise)
                {
                    whiteNoise = true;
                    SoundsBank.Play("i_bossTransition", instance.transform);
                    Logger.Log("MUSIC - i_bossTransition ON", "magenta");
                }
                else if (!on && whiteNoise)
                {
                    whiteNoise = false;
                    SoundsBank.Stop("i_bossTransition");
                    Logger.Log("MUSIC - i_bossTransition OFF", "magenta");
                }
            }
        }
    }
}
