namespace Fenrirex.Steredenn
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Linq;

    /// <summary>
    /// Game save containing all gameplay data and settings.
    /// </summary>
    [System.Serializable]
    public class GameSave : ISerializable
    {
        #region Fields

        /// <summary>
        /// Root object written to storage; every field here must survive a round trip through
        /// GetObjectData and the serialization constructor.
        /// </summary>
        public GameResult game;
        public List<ArenaResult> arenas;
        public List<ChallengeResult> challenges;
        public GameSettings settings;
        public InputBindings bindings;
        public UnlockResult unlocks;

        #endregion

        #region Constructors

        /// <summary>
        /// settings and bindings stay null here; the GameSaveHandler accessors create them on first
        /// use.
        /// </summary>
        public GameSave()
        {
            game = new GameResult();
            arenas = new List<ArenaResult>();
            challenges = new List<ChallengeResult>();
            unlocks = new UnlockResult();
        }

        /// <summary>
        /// Each single-object field falls back to a new default when the stored value is null, so a
        /// partial save still loads into a usable object.
        /// </summary>
        protected GameSave(SerializationInfo info, StreamingContext context)
        {
            game = (GameResult)info.GetValue("game", typeof(GameResult));
            if (game == null)
            {
                game = new GameResult();
            }

            // Arenas and challenges use the same "<name>.Count" plus "<name>[i]" layout as the
            // unlock lists.
            var arenasCount = info.GetInt32("arenas.Count");
            arenas = new List<ArenaResult>(arenasCount);
            for (int i = 0; i < arenasCount; i++)
            {
                // get the object with the name containing the indexator i
                // then cast the returned object to the recorded saved type
                // (expected type should be type of [object i] on save side)
                var sr = (ArenaResult)info.GetValue("arenas[" + i + "]", typeof(ArenaResult));
                arenas.Add(sr);
            }

            var challengesCount = info.GetInt32("challenges.Count");
            challenges = new List<ChallengeResult>(challengesCount);
            for (int i = 0; i < challengesCount; i++)
            {
                // get the object with the name containing the indexator i
                // then cast the returned object to the recorded saved type
                // (expected type should be type of [object i] on save side)
                var sr = (ChallengeResult)info.GetValue("challenges[" + i + "]", typeof(ChallengeResult));
                challenges.Add(sr);
            }

            settings = (GameSettings)info.GetValue("settings", typeof(GameSettings));
            if (settings == null)
            {
                settings = new GameSettings();
            }

            bindings = (InputBindings)info.GetValue("bindings", typeof(InputBindings));
            if (bindings == null)
            {
                bindings = new InputBindings();
            }

            unlocks = (UnlockResult)info.GetValue("unlocks", typeof(UnlockResult));
            if (unlocks == null)
            {
                unlocks = new UnlockResult();
            }
        }

        #endregion

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("game", game);

            // Key names written here must stay identical to those read in the serialization
            // constructor.
            info.AddValue("arenas.Count", arenas.Count);
            for (int i = 0; i < arenas.Count; i++)
            {
                info.AddValue("arenas[" + i + "]", arenas[i]);
            }

            info.AddValue("challenges.Count", challenges.Count);
            for (int i = 0; i < challenges.Count; i++)
            {
                info.AddValue("challenges[" + i + "]", challenges[i]);
            }

            info.AddValue("settings", settings);
            info.AddValue("bindings", bindings);
            info.AddValue("unlocks", unlocks);
        }

        #endregion

        #region MainGame

        /// <summary>
        /// Get data object for global game result.
        /// </summary>
        /// <returns>GameResult object for global game result.</returns>
        public GameResult GetGameResult()
        {
            if (game == null)
            {
                game = new GameResult();
            }

            return game;
        }

        /// <summary>
        /// Called when level ends.
        /// </summary>
        public void SetGameResult(int run, int level, float elapsedTime)
        {
            GameResult result = GetGameResult();

            // Best level and best run only ever rise; play time accumulates across every call.
            result.bestLevel = Mathf.Max(level, result.bestLevel);
            result.bestRun = Mathf.Max(run, result.bestRun);
            result.totalPlayTime += elapsedTime;
        }

        #endregion

        #region Arenas

        /// <summary>
        /// Get data object for a arena.
        /// </summary>
        /// <returns>ArenaResult object for the arena, created if unknown.</returns>
        public ArenaResult GetArenaResult(Challenge arena)
        {
            if (arenas == null)
            {
                arenas = new List<ArenaResult>();
            }

            // Arenas are matched by title, which ChallengeBanks gives them the same in every session.
            ArenaResult result = arenas.Where(c => c.arenaId == arena.title).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            Logger.Log("SAVE - Arena not found: " + arena.title, "#000080");
            // A time of -1 marks an arena with no recorded time yet.
            result = new ArenaResult() { arenaId = arena.title, completedOneWeapon = false, completedTwoWeapons=false, time = -1.0f };

            arenas.Add(result);
            return result;
        }

        /// <summary>
        /// Called when level ends.
        /// </summary>
        public void SetArenaResult(Challenge arena, bool completed, float time, int weaponCount)
        {
            if (arenas == null)
            {
                arenas = new List<ArenaResult>();
            }

            ArenaResult result = GetArenaResult(arena);

            bool mustOverwrite = false;

            // The first call for a given weapon count always overwrites the completion, even when
            // the run failed. After that, only a faster completed run does.
            if ((weaponCount == 1 && !result.completedOneWeapon) || (weaponCount == 2 && !result.completedTwoWeapons))
            {
                mustOverwrite = true;
            }
            else if (completed)
            {
                // A stored time of zero or below means no time yet, so any completed time is
                // accepted.
                if (result.time <= 0.0f || result.time > time)
                {
                    mustOverwrite = true;
                }
            }

            if (mustOverwrite)
            {
                Logger.Log("SAVE - Arena data overriden with better results!", "#000080");{
                // Any weaponCount other than 1 updates the two-weapon flag.
                if(weaponCount == 1 )result.completedOneWeapon = completed;
                else result.completedTwoWeapons = completed;
                }
                // Only a completed run sets or lowers the time: with no stored time the new time is
                // taken as is; otherwise the faster of the two is kept. For example, 42.0 stored and
                // 38.5 new keeps 38.5.
                if (completed && result.time <= 0.0f)
                {
                    result.time = time;
                }
                else if (completed)
                {
                    result.time = Mathf.Min(result.time, time);
                }
            }
        }

        #endregion

        #region Challenges

        /// <summary>
        /// Get data object for a challenge.
        /// </summary>
        /// <returns>ChallengeResult object for the challenge, created if unknown.</returns>
        public ChallengeResult GetChallengeResult(Challenge challenge)
        {
            if (challenges == null)
            {
                challenges = new List<ChallengeResult>();
            }

            // Challenges are matched by title, like arenas.
            ChallengeResult result = challenges.Where(c => c.challengeId == challenge.title).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            Logger.Log("SAVE - Challenge not found: " + challenge.title, "#000080");
            result = new ChallengeResult() { challengeId = challenge.title, completed = false };

            challenges.Add(result);
            return result;
        }

        /// <summary>
        /// Called when level ends.
        /// </summary>
        public void SetChallengeResult(Challenge challenge, bool completed, float time, int score, float hp, int stars)
        {
            if (challenges == null)
            {
                challenges = new List<ChallengeResult>();
            }

            ChallengeResult result = GetChallengeResult(challenge);

            bool mustOverwrite = false;

            // Until a challenge is marked completed, every result overwrites it, including failed
            // runs.
            if (!result.completed)
            {
                mustOverwrite = true;
            }
            else if (completed && result.stars < stars)
            {
                // Once completed, only a completed run with strictly more stars replaces it. Time,
                // score and hp are replaced together with the stars, never on their own.
                mustOverwrite = true;
            }

            if (mustOverwrite)
            {
                Logger.Log("SAVE - Challenge data overriden with better results!", "#000080");
                result.completed = completed;
                result.time = time;
                result.score = score;
                result.hp = hp;
                result.stars = stars;
            }
        }

        #endregion
    }
}
