/*
 * Describes a challenge as a ScriptableObject that holds its content, start loadout and a list of
 * win conditions, and starts it in the "Challenge" scene. Each end condition compares a measured
 * float with its threshold. LaunchChallenge first records the active scene as the one to return to
 * after success. It then hands the challenge to a new ChallengeParameter object and loads the
 * challenge scene. IsUnlocked gates access on the saved best level.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    [Serializable]
    public class ChallengeEndCondition
    {
        public ChallengeEndConditionType type;

        public ChallengeEndConditionOperator op;

        public float value;

        public bool optional;

        // If true, the condition is only checked when the player has reached the end of the level (with success or not)
        public bool checkOnlyAtTheEnd;
        
        /// <summary>
        /// The measured value is the left operand and the stored threshold the right, so with op
        /// Less and value 5, a currentValue of 3 gives true and 5 gives false. An operator outside
        /// the six handled cases yields false.
        /// </summary>
        public bool GetResult(float currentValue)
        {
            switch (op)
            {
                case ChallengeEndConditionOperator.Equal:
                    // Exact float equality with no tolerance, so a value that differs by rounding
                    // alone does not match.
                    return currentValue == value;
                case ChallengeEndConditionOperator.Different:
                    return currentValue != value;
                case ChallengeEndConditionOperator.Less:
                    return currentValue < value;
                case ChallengeEndConditionOperator.LessOrEqual:
                    return currentValue <= value;
                case ChallengeEndConditionOperator.Greater:
                    return currentValue > value;
                case ChallengeEndConditionOperator.GreaterOrEqual:
                    return currentValue >= value;
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            // Enum fields print as their member names, then the threshold, separated by single
            // spaces.
            return String.Format("{0} {1} {2}", type, op, value);
        }
    }
        
    [Serializable]
    public class WaveFormat
    {
        public Wave waveFromUnity;
        public TextAsset waveFromEditor;
    }

    public class Challenge : ScriptableObject
    {
        #region Editor unlock & behavior

        [Header("Unlock")]
        public int level = 1;

        [Header("Debug")]
        public bool disableSave = false;

        #endregion

        #region Content

        public ChallengeType type;
        [Header("Content")]
        public string title = "Challenge XYZ";
        public string description = "Another great challenge awaits!";
        public string instructions = "Kill 5 enemies in 1 sec! Impossible? Yes!";
        public string previewSpriteName = string.Empty;
        public Sprite previewSprite;

        // Filename of the background
        public string background = string.Empty;

        public WaveFormat[] waves;

        public WeaponEnum startWeapon1;
        public WeaponEnum startWeapon2;

        public bool allowPlayerCustom;
        public int startHp;

        /// <summary>
        /// Range only shapes the inspector slider and does not clamp values set from code.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float bulletML;

        // Which scene should be played after success
        public string sceneAfterSuccess = string.Empty;
        #endregion

        #region Input

        [Header("Input")]
        public Vector2 startPosition = new Vector2(-3, 0);

        #endregion

        #region Victory

        [Header("Victory")]
        public List<ChallengeEndCondition> winConditions = new List<ChallengeEndCondition>();

        /// <summary>
        /// Returns the first condition of the given type, so any later duplicates of that type are
        /// ignored; returns null when the list has none.
        /// </summary>
        public ChallengeEndCondition GetCondition(ChallengeEndConditionType challengeEndConditionType)
        {
            return winConditions.Where(c => c.type == challengeEndConditionType).FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// The order matters: the active scene name must be read before LoadScene, because
        /// afterwards the active scene is the challenge scene. The assignment writes into the
        /// Challenge object itself, so any value set in the inspector is replaced on each launch.
        /// </summary>
        public static void LaunchChallenge(Challenge c)
        {
            string sceneName = "Challenge";
            
            // Store the current scene
            c.sceneAfterSuccess = SceneManager.GetActiveScene().name;

            // Create a kind of temporary data store to keep the information between scenes
            GameObject go = new GameObject("Challenge To Load");
            // The component carries the challenge into the loaded scene and keeps its object alive
            // across the load.
            ChallengeParameter cp = go.AddComponent<ChallengeParameter>();
            cp.challenge = c;
            cp.challengeScene = sceneName;

            Logger.Log("----------------------------");
            Logger.Log("Launching challenge " + c.GetInstanceID() + " - " + c.title);
            Logger.Log("----------------------------");

            // Loads in the default single mode, which unloads the current scene.
            SceneManager.LoadScene(sceneName);
        }

        // The challenge is unlocked only if the level before was reached
        public bool IsUnlocked
        {
            get
            {
                // IsLoaded is tested first, and the && short-circuit keeps Save from being read
                // before a save exists. The comparison is strictly greater.
                return GameSaveHandler.IsLoaded && GameSaveHandler.Save.game.bestLevel > level;
            }
        }
    }
}
