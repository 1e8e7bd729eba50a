using System.Collections;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// The component of a bullet's object: moves it as its BulletObject says.
    /// </summary>
    public class BulletScript : MonoBehaviour
    {
        // Seconds that a removed bullet takes to fade out
        const float FadeDuration = 0.2f;

        /// <summary>
        /// A pattern bullet that was on screen and leaves it is removed.
        /// </summary>
        public bool destroyWhenOutOfScreen = true;

        SpriteRenderer sprite;
        bool fade;
        bool seen;
        bool removing;

        /// <summary>
        /// The runtime bullet, null when the bullet does not follow a pattern.
        /// </summary>
        public BulletObject Bullet { get; set; }

        void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// With fade on, the bullet fades out when it is removed instead of vanishing at once.
        /// </summary>
        public void FadeEffect(bool fade)
        {
            this.fade = fade;
        }

        void Update()
        {
            if (Bullet == null)
            {
                return;
            }

            transform.position += (Vector3)Bullet.Update();

            if (destroyWhenOutOfScreen && sprite != null)
            {
                if (sprite.isVisible)
                {
                    seen = true;
                }
                else if (seen)
                {
                    Bullet.MyBulletManager.RemoveBullet(Bullet);
                }
            }
        }

        internal void Remove()
        {
            if (removing)
            {
                return;
            }
            removing = true;

            if (fade && sprite != null)
            {
                StartCoroutine(FadeOut());
            }
            else
            {
                Destroy(gameObject);
            }
        }

        IEnumerator FadeOut()
        {
            Collider2D col = GetComponent<Collider2D>();
            if (col != null)
            {
                col.enabled = false;
            }

            Color color = sprite.color;
            for (float t = 0f; t < FadeDuration; t += Time.deltaTime)
            {
                sprite.color = new Color(color.r, color.g, color.b, color.a * (1f - t / FadeDuration));
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
