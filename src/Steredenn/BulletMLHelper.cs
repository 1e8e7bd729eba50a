/*
 * CreateBullet takes a named bullet from the BulletManagerScript bank and sets it up for plain
 * straight-line motion through MoveScript. It places the bullet, disables off-screen destruction
 * so the lifetime comes from the ttl set on ShotScript, and removes the Rigidbody2D unless
 * keepRigidbody is true. BulletMLLink is the base with empty virtual Fire and Trigger hooks that
 * BulletLinkScript forwards unmatched triggers to.
 */
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn 
{
    public static class BulletMLHelper
    {
        public static BulletScript CreateBullet(string name, Vector3 position, Vector3 direction, float speed, float ttl, bool rotate, bool keepRigidbody = false)
        {
            // The direction is made unit length so that speed alone sets how fast MoveScript moves
            // the bullet; Unity returns a zero vector for a zero direction.
            direction.Normalize();
            BulletScript bulletScript = BulletManagerScript.Instance.CreateBulletFromBank(new BulletObject(BulletManagerScript.Instance, null), name);
            if (!keepRigidbody)
            {
                Rigidbody2D rb = bulletScript.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    GameObject.Destroy(rb);
                }
            }

            bulletScript.transform.position = position;
            // Without off-screen destruction, the bullet's lifetime depends on the ttl given to
            // its ShotScript.
            bulletScript.destroyWhenOutOfScreen = false;

            ShotScript shot = bulletScript.GetComponent<ShotScript>();
            shot.timeToLiveInSeconds = ttl;

            MoveScript moveScript = bulletScript.gameObject.AddOrGetComponent<MoveScript>();
            moveScript.direction = direction;
            moveScript.speed = speed;

            if (rotate)
            {
                // Direction (1,0) gives 180° and (0,1) gives 270°. The movement direction is then
                // replaced by (-1,0), so only the rotation keeps the given direction.
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                angle += 180f;
                bulletScript.transform.rotation = Quaternion.Euler(0, 0, angle);
                moveScript.direction = new Vector2(-1f, 0f);
            }

            return bulletScript;
        }
    }

    /// <summary>
    /// Subclasses override only the hooks they need; the default bodies do nothing.
    /// </summary>
    public abstract class BulletMLLink : MonoBehaviour
    {
        public virtual void Fire(BulletObject bullet) { }
        public virtual void Trigger(GameObject source, string trigger) { }
    }
}
