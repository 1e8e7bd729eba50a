using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// A bullet's state in the BulletML runtime.
    /// </summary>
    public class BulletObject
    {
        /// <summary>
        /// The source object is the one whose pattern fires the bullet, null for bullets made outside a
        /// pattern.
        /// </summary>
        public BulletObject(BulletManagerScript manager, GameObject source)
        {
            MyBulletManager = manager;
            Source = source;
        }

        public BulletManagerScript MyBulletManager { get; private set; }

        public GameObject Source { get; private set; }

        /// <summary>
        /// Direction in radians.
        /// </summary>
        public float Direction { get; set; }
    }
}
