/*
 * Records one challenge attempt for one level and one weapon: completion, time, score, remaining
 * hp and a star count. Serialization pairs GetObjectData with the protected constructor through
 * matching string keys, and ToString gives a one-line summary.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Resume of results in the Challenge mode for one level and one weapon
    /// </summary>
    [Serializable]
    public class ChallengeResult : ISerializable
    {
        public string challengeId;
        public bool completed;
        public float time;
        public int score;
        public float hp;
        public int stars;

        #region Constructors and serializers

        public ChallengeResult()
        {

        }

        // For deserialization
        protected ChallengeResult(SerializationInfo info, StreamingContext context)
        {
            this.challengeId = info.GetString("challengeId");
            this.completed = info.GetBoolean("completed");
            // Floats are written as float, read back through GetDouble and then narrowed. hp uses
            // the same round trip.
            this.time = (float)info.GetDouble("time");
            this.score = info.GetInt32("score");
            this.hp = (float)info.GetDouble("hp");
            this.stars = info.GetInt32("stars");
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("challengeId", this.challengeId);
            info.AddValue("completed", this.completed);
            info.AddValue("time", this.time);
            info.AddValue("score", this.score);
            info.AddValue("hp", this.hp);
            info.AddValue("stars", this.stars);
        }

        /// <summary>
        /// String resume
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Stars are shown only when completed. For example, id "3", completed with 2 stars
            // gives "Challenge 3 OK 2 stars", and an uncompleted attempt gives "Challenge 3 Not
            // completed".
            return "Challenge " + this.challengeId + " " + (this.completed ? "OK " + this.stars + " stars" : "Not completed");
        }
        #endregion
    }
}
