using System;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// The component of a bullet's object.
    /// </summary>
    public class BulletScript : MonoBehaviour
    {
        public bool destroyWhenOutOfScreen = true;

        /// <summary>
        /// The runtime bullet, null when the bullet does not follow a pattern.
        /// </summary>
        public BulletObject Bullet { get; set; }

        public void FadeEffect(bool fade)
        {
            throw new NotImplementedException();
        }
    }
}
