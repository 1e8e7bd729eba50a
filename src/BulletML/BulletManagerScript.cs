using System;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// The scene's BulletML runtime: creates, runs and removes bullets, and raises pattern triggers.
    /// </summary>
    public class BulletManagerScript : MonoBehaviour
    {
        public static BulletManagerScript Instance { get; private set; }

        /// <summary>
        /// Raised by a pattern's trigger element with the source object and the trigger name.
        /// </summary>
        public event Action<GameObject, string> OnTrigger;

        /// <summary>
        /// Creates the bank bullet with that name, bound to bullet.
        /// </summary>
        public BulletScript CreateBulletFromBank(BulletObject bullet, string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the bullet back.
        /// </summary>
        public void RemoveBullet(BulletObject bullet)
        {
            throw new NotImplementedException();
        }
    }
}
