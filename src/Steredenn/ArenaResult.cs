/*
 * Holds one arena's outcome for the save data: an id, whether it was cleared with one weapon and
 * with two, and a time. GetObjectData writes the four fields under fixed string keys, and the
 * protected constructor reads the same keys back. A key renamed on one side must be renamed on the
 * other.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Resume of results in the Arena mode
    /// </summary>
    [Serializable]
    public class ArenaResult : ISerializable
    {
        public string arenaId;
        public bool completedOneWeapon;
        public bool completedTwoWeapons;
        public float time;

        #region Constructors and serializers

        public ArenaResult()
        {

        }

        // For deserialization
        protected ArenaResult(SerializationInfo info, StreamingContext context)
        {
            this.arenaId = info.GetString("arenaId");
            this.completedOneWeapon = info.GetBoolean("completedOneWeapon");
            this.completedTwoWeapons = info.GetBoolean("completedTwoWeapons");
            // time is stored as a float but read with GetDouble, which converts it. The cast then
            // narrows it back to a float without loss.
            this.time = (float)info.GetDouble("time");
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("arenaId", this.arenaId);
            info.AddValue("completedOneWeapon", this.completedOneWeapon);
            info.AddValue("completedTwoWeapons", this.completedTwoWeapons);
            info.AddValue("time", this.time);
        }
        #endregion
    }
}
