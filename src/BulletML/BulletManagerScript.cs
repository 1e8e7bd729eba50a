using System;
using System.Collections.Generic;
using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// The scene's BulletML runtime: creates and removes bullets from its bank of prefabs, raises pattern
    /// triggers and gives $rank.
    /// </summary>
    public class BulletManagerScript : MonoBehaviour
    {
        public static BulletManagerScript Instance { get; private set; }

        /// <summary>
        /// The bullet prefabs, by object name (case ignored); a bullet without a label takes the first.
        /// </summary>
        public List<BulletScript> bullets = new List<BulletScript>();

        /// <summary>
        /// What patterns read as $rank, from 0 to 1.
        /// </summary>
        public float difficulty = 0.5f;

        /// <summary>
        /// Raised by a pattern's trigger element with the source object and the trigger name.
        /// </summary>
        public event Action<GameObject, string> OnTrigger;

        /// <summary>
        /// Player 1's ship, which aimed shots aim at.
        /// </summary>
        internal Transform Player
        {
            get
            {
                PlayerScript player = PlayerManagerScript.Player1;
                return player != null ? player.transform : null;
            }
        }

        void Awake()
        {
            Instance = this;
            BulletMLLib.GameManager.GameDifficulty = () => difficulty;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Creates the bank bullet with that name, bound to bullet. An unknown name is logged and takes the
        /// first prefab.
        /// </summary>
        public BulletScript CreateBulletFromBank(BulletObject bullet, string name)
        {
            BulletScript prefab = bullets.Find(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
            if (prefab == null)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    Logger.LogWarning("BULLETML - Missing bullet " + name, "#ff5000ff");
                }
                prefab = bullets[0];
            }

            BulletScript script = Instantiate(prefab);
            script.Bullet = bullet;
            bullet.Script = script;
            return script;
        }

        /// <summary>
        /// Takes the bullet back: its object goes, after fading out if its FadeEffect is on.
        /// </summary>
        public void RemoveBullet(BulletObject bullet)
        {
            if (bullet.Script != null)
            {
                bullet.Script.Remove();
            }
        }

        internal void RaiseTrigger(GameObject source, string trigger)
        {
            if (OnTrigger != null)
            {
                OnTrigger(source, trigger);
            }
        }
    }
}
