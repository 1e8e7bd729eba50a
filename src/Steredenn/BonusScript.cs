/*
 * Runs a weapon bonus that lives for timeToLive seconds. While player 1 is within
 * attractionDistance and holds no other pickable, the bonus is pulled toward them, and the pull
 * weakens over its life; otherwise it drifts left. In the second half of its life its animation
 * slows, from 70% of its life it blinks, and when time runs out it is destroyed one second later.
 * Start creates a hidden BonusWidget panel that UpdateContent pins below the bonus each frame and
 * that DisplayContent and HideContent show and hide. SetWeapon may run before Start; the weaponSet
 * flag stops Start from overwriting that choice.
 */
using UnityEngine;
using Fenrirex.BulletML;

namespace Fenrirex.Steredenn
{
    public class BonusScript : PickableScript
    {
        [Header("Bonus settings")]
        public float timeToLive = 5f;
        public float attractionDistance = 2f;
        /// <summary>
        /// Applied per frame through Translate scaled by Time.timeScale, not by deltaTime: it is
        /// the full pull at spawn, and half of it is the leftward drift.
        /// </summary>
        public float speed = 0.01f;
        public string weaponName = "Laser";
        public Color weaponColor = Color.white;
        public string effectOnDestroy = "ExplosionMedium-01";
        public float fadingDuration = 0.7f;

        [Header("Display")]
        public BonusWidget panelPrefab;

        /// <summary>
        /// Also what Enabled reports; Rejected clears it until its push-away curve finishes.
        /// </summary>
        public bool attractionEnabled = true;

        [Header("Weapon")]
        public WeaponEnum weaponValue;
        public WeaponClass weaponClass;

        SpriteRenderer spriteRenderer;
        SimpleAnimator animator;
        /// <summary>
        /// Blink state: alphaValue steps by 0.02 per frame in alphaDirection, and the direction
        /// flips at the bounds checked in UpdateAlpha.
        /// </summary>
        float alphaDirection = -1f;
        float alphaValue = 1f;

        float elapsedTime;
        Vector2 savedSpeed;

        bool paused;
        /// <summary>
        /// Set by SetWeapon, even when the bank has no matching weapon, so that Start does not
        /// reapply the inspector weaponValue over a weapon chosen before Start.
        /// </summary>
        bool weaponSet = false;
        PlayerScript player;

        BonusWidget bonusView;
        bool hologramActivated;

        void Start()
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (animator == null)
            {
                // SetWeapon may already have fetched the animator if it ran before Start.
                animator = GetComponent<SimpleAnimator>();
            }

            player = PlayerManagerScript.Player1;
            elapsedTime = 0f;
            paused = false;

            if (!weaponSet)
            {
                SetWeapon(weaponValue);
            }

            // bonus panel
            var go = GameObject.Instantiate(panelPrefab.gameObject) as GameObject;
            // The panel stays inactive until DisplayContent. Its local scale is reset to one after
            // reparenting under the UI widget parent.
            go.SetActive(false);
            go.transform.parent = GameUI.instance.bonusWidgetParent;
            go.transform.localScale = Vector3.one;
            bonusView = go.GetComponent<BonusWidget>();
        }

        public void SetWeapon(WeaponEnum bonusOnDeath)
        {
            // Rejecting None leaves weaponSet false, so a later Start falls back to SetWeapon with
            // the current weaponValue.
            if (bonusOnDeath == WeaponEnum.None)
            {
                Logger.LogError("Can't set 'None' weapon as a bonus!", "red");
                return;
            }

            weaponValue = bonusOnDeath;

            WeaponScript weapon = WeaponBank.GetWeapon(weaponValue);
            // If the bank returns no weapon, weaponValue still changes, but the name, color, class
            // and animation keep their previous values.
            if (weapon != null)
            {
                weaponClass = weapon.weaponClass;
                weaponName = weapon.GetName();
                weaponColor = weapon.weaponClass.GetColor();

                // weapon bonus animation
                string anim = weapon.weaponClass.GetBonusColor();

                // Needed because SetWeapon can be called before Start has fetched the animator.
                if (animator == null)
                {
                    animator = GetComponent<SimpleAnimator>();
                }
                animator.Play(anim);
                animator.SetDefault(anim);
            }

            weaponSet = true;
        }

        /// <summary>
        /// Call each frame
        /// </summary>
        void Update()
        {
            // Pausing stops only the life clock; attraction, drift and blinking keep running.
            if (!paused)
            {
                elapsedTime += Time.deltaTime;
            }

            // lifeLeft falls linearly from 1 at spawn to 0 at timeToLive. For example, with timeToLive
            // 5 at 2.5 s the pull speed is half of speed.
            float lifeLeft = 1f - (elapsedTime / timeToLive); // velocity reduces over time
            float pullSpeed = lifeLeft * speed;

            // last seconds of life
            if (animator != null)
            {
                // Animation speed eases from 1 at half life to 0.25 at death; with timeToLive 5 at
                // 3.75 s, (3.75 - 2.5) / 2.5 = 0.5, which gives 0.625.
                float middle = timeToLive / 2f;
                if (elapsedTime > middle)
                {
                    animator.speed = Mathf.Lerp(1f, 0.25f, (elapsedTime-middle) / middle);                    
                }
            }

            // time is out
            if (elapsedTime >= timeToLive)
            {
                // Explode defers the destruction and the effect by one second, so the bonus stays
                // on screen briefly after time-out.
                Explode(true);
            }
            else if (attractionEnabled && player != null && !(player.Pickable != this && player.Pickable != null))
            {
                // Reached only when the player exists and their current Pickable is null or this
                // bonus. A bonus within 0.25 units of the player holds still, one farther away but
                // inside attractionDistance moves toward the player, and one outside the range
                // drifts left.
                bool move = false;
                bool inTheSpot = false;

                if (Vector2.Distance(player.transform.position, transform.position) <= attractionDistance)
                {
                    if (Vector2.Distance(player.transform.position, transform.position) > 0.25f)
                    {
                        Vector2 dir = (Vector2)Vector3.Normalize(player.transform.position - transform.position);
                        transform.Translate(dir * pullSpeed * Time.timeScale);
                        move = true;
                    }
                    else
                    {
                        inTheSpot = true;
                    }
                }

                // horizontal drift
                if (!move && !inTheSpot)
                {
                    transform.Translate(new Vector2(-(speed / 2f), 0f) * Time.timeScale);
                }
            }


            // Blinking and panel positioning run every frame, even while frozen, rejected or timed
            // out.
            UpdateAlpha();
            UpdateContent();
        }

        public void Freeze()
        {
            paused = true;
        }

        public void Unfreeze()
        {
            paused = false;
        }

        public void Rejected()
        {
            attractionEnabled = false;
            // elapsedTime is not reset, so a bonus already older than 4 seconds times out on the
            // next frame.
            timeToLive = 4f;

            Vector2 viewportPosition = Camera.main.WorldToViewportPoint(transform.position);
            // Each direction component is blocked near the matching screen edge; at viewport x 0.2
            // the x bounds passed are 0 and 1, so nothing pushes further left.
            float xNeg = (viewportPosition.x) > 0.3f ? -1 : 0;
            float xPos = (viewportPosition.x) < 0.7f ? 1 : 0;
            float yNeg = (viewportPosition.y) > 0.3f ? -1 : 0;
            float yPos = (viewportPosition.y) < 0.7f ? 1 : 0;

            Vector2 v = RandomEx.GetVector2(xNeg, xPos, yNeg, yPos);
            v.Normalize();

            Vector2 start = transform.position;
            // The push covers 0.66 of attractionDistance, 1.32 units with the default of 2, eased
            // over 1 second, and attraction resumes only when the curve completes.
            Vector2 end = (Vector2)transform.position + v * (attractionDistance * 0.66f);
            StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, 0, 1, 1f, (step) => {
                transform.position = Vector3.Lerp(start, end, step);
            }, () => {
                attractionEnabled = true;
            }));
        }


        public override void Picked(PlayerScript player)
        {
            // picked is set first so that the HideContent call reached from OnDestroy leaves the
            // panel alone; OnDestroy removes the panel itself.
            picked = true;

            SoundsBank.PlayOneShot(SoundsList.BonusPicked, player.transform);
            Destroy(gameObject);
        }

        void Explode(bool effect)
        {
            StartCoroutine(Timer.Start(1f, () => {

                // Unity's overloaded null check catches a bonus already destroyed, for example by
                // Picked, during the one-second wait.
                if (this != null)
                {
                    if (!string.IsNullOrEmpty(effectOnDestroy))
                    {
                        SpecialEffectsBank.Create(effectOnDestroy, transform.position);
                    }
                    Destroy(gameObject);
                }
            }));
        }

        protected override void OnDestroy()
        {
            if (bonusView != null)
            {
                // The reference is cleared before base.OnDestroy calls HideContent, so HideContent
                // finds no panel and does nothing.
                Destroy(bonusView.gameObject);
                bonusView = null;
            }

            base.OnDestroy();
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(transform.position, attractionDistance);
        }

        void UpdateAlpha()
        {
            // Starting from 1 and going down, alpha reaches 0.25 after about 38 frames, then
            // climbs back to 1, and repeats until destruction.
            if (elapsedTime >= timeToLive * 0.7)
            {
                alphaValue += 0.02f * alphaDirection;
                if (alphaValue <= 0.25f || alphaValue >= 1f)
                {
                    alphaDirection = -alphaDirection;
                }

                ChangeAlpha(alphaValue);
            }
        }

        void ChangeAlpha(float alpha)
        {
            if (bonusView != null)
            {
                bonusView.SetAlpha(alpha);
            }

            // Only alpha changes; the sprite's RGB tint is kept.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }

        void UpdateContent()
        {
            if (bonusView != null)
            {
                GameObject go = bonusView.gameObject;
                // The world position is mapped through the main camera to the screen and back
                // through the UI camera, so the panel tracks the bonus; it is then nudged 0.019
                // down and flattened to z 0.
                go.transform.position = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position));

                Vector3 pos = go.transform.position;
                pos.y -= 0.019f;
                pos.z = 0f;
                go.transform.position = pos;
            }
        }

        public override void DisplayContent()
        {
            // HideContent acts only while this flag is set, so it cannot hide a panel that was
            // never shown.
            hologramActivated = true;

            bonusView.gameObject.SetActive(true);
            bonusView.Prepare(weaponName, weaponColor);
            bonusView.Show();

            SoundsBank.PlayOneShot(SoundsList.BonusHalo, transform);
        }

        public override void HideContent()
        {
            if (bonusView != null && !picked && hologramActivated)
            {
                hologramActivated = false;

                bonusView.Hide();
                // Deactivation waits one frame after Hide is called.
                StartCoroutine(Timer.NextFrame(() => {
                    bonusView.gameObject.SetActive(false);
                }));
            }
        }

        public override bool Enabled { get { return attractionEnabled; } }
    }
}
