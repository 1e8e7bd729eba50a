/*
 * Records a weapon, its class and a count, saved as integers under fixed keys. The weapon counts
 * as unlocked once the count is above zero. Loaded data depends on WeaponEnum and WeaponClass
 * keeping their numbering.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Information about weapon unlocking
    /// </summary>
    [Serializable]
    public class UnlockWeaponResult : ISerializable
    {
        public WeaponEnum weapon;
        public WeaponClass weaponClass;
        public int count;

        #region Constructors and serializers
        public UnlockWeaponResult()
        {

        }

        // For deserialization
        protected UnlockWeaponResult(SerializationInfo info, StreamingContext context)
        {
            this.weapon = (WeaponEnum)info.GetInt32("weapon");
            // The class is saved and read back together with the weapon, not looked up from it.
            this.weaponClass = (WeaponClass)info.GetInt32("weaponClass");
            this.count = info.GetInt32("count");
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("weapon", (int)this.weapon);
            info.AddValue("weaponClass", (int)this.weaponClass);
            info.AddValue("count", this.count);
        }
        #endregion

        #region Methods

        public bool IsUnlocked
        {
            get
            {
                // Zero, the default of a new instance, means locked.
                return this.count > 0;
            }
        }
        #endregion
    }
}
