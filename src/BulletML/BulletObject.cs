using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// A bullet's state in the BulletML runtime; the top of a source's pattern is one too, with no object of
    /// its own.
    /// </summary>
    public class BulletObject : BulletMLLib.Bullet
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
        /// The bullet's object, bound by CreateBulletFromBank; null for the top of a pattern.
        /// </summary>
        internal BulletScript Script { get; set; }

        protected override Vector2 Position
        {
            get { return Script != null ? Script.transform.position : Source.transform.position; }
        }

        protected override Vector2? Target
        {
            get
            {
                Transform player = MyBulletManager.Player;
                return player != null ? (Vector2)player.position : (Vector2?)null;
            }
        }

        protected override BulletMLLib.Bullet CreateBullet(string label, float direction, float speed)
        {
            var bullet = new BulletObject(MyBulletManager, Source) { Direction = direction, Speed = speed };
            BulletScript script = MyBulletManager.CreateBulletFromBank(bullet, label);
            script.transform.position = Position;

            // The source may be gone while its bullets still run.
            if (Source != null)
            {
                BulletMLLink link = Source.GetComponentInParent<BulletMLLink>();
                if (link != null)
                {
                    link.Fire(bullet);
                }
            }
            return bullet;
        }

        protected override void Trigger(string name)
        {
            if (Source != null)
            {
                MyBulletManager.RaiseTrigger(Source, name);
            }
        }

        protected override void Vanish()
        {
            if (Script != null)
            {
                MyBulletManager.RemoveBullet(this);
            }
        }
    }
}
