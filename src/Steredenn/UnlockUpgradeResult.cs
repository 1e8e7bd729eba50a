/*
 * Stores how many times an upgrade type has been counted and treats it as unlocked once that count
 * is above zero. The type is saved as its integer value, so loaded data depends on UpgradeType
 * keeping its numbering.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Information about upgrade unlocking
    /// </summary>
    [Serializable]
    public class UnlockUpgradeResult : ISerializable
    {
        public UpgradeType upgrade;
        public int count;

        #region Constructors and serializers
        public UnlockUpgradeResult()
        {

        }

        // For deserialization
        protected UnlockUpgradeResult(SerializationInfo info, StreamingContext context)
        {
            this.upgrade = (UpgradeType)info.GetInt32("upgrade");
            this.count = info.GetInt32("count");
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("upgrade", (int)this.upgrade);
            info.AddValue("count", this.count);
        }
        #endregion

        #region Methods

        public bool IsUnlocked
        {
            get
            {
                // A count of 0 or below means locked, and 1 or more unlocks.
                return this.count > 0;
            }
        }
        #endregion
    }
}
