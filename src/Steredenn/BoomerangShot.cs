/*
 * Drives a boomerang shot. It flies out losing energy each frame, and that energy lowers its speed
 * toward 3. When the energy runs out, the shot eases its direction from right to left and flies
 * back. Once the turn is done, holding fire with the boomerang equipped adds a speed boost. If a
 * player touches it on the way back, it folds into the launcher and is destroyed. Reset restores
 * the starting state so the object can be reused.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class BoomerangShot : ShotScript
    {
        MoveScript moveScript;
        RotaterScript rotaterScript;

        /// <summary>
        /// Starts at 1 and drops by 0.015 per frame and by 0.1 per hit while outbound. With no
        /// hits, the shot turns after about 67 frames. It can dip below 0 before the turn is
        /// noticed.
        /// </summary>
        float energy;
        float baseRotationSpeed;
        float baseSpeed;
        float currentSpeed;
        float speedUpSpeed = 0;
        bool returning = false;
        bool folding = false;
        bool canSpeedUp = false;

        [HeaderAttribute("Boomerang")]
        float energyLossPerFrame = 0.015f;

        protected override void Awake()
        {
            this.rotaterScript = this.GetComponent<RotaterScript>();
            this.baseRotationSpeed = this.rotaterScript.speed;
            this.moveScript = this.GetComponent<MoveScript>();
            this.moveScript.interpolateSpeed = false;
            this.baseSpeed = this.moveScript.speed;
            this.energy = 1f;
            base.Awake();
        }

        /// <summary>
        /// Runs on every enable, so a reused shot replays its load animation.
        /// </summary>
        void OnEnable()
        {
            var animator = this.GetComponent<SimpleAnimator>();
            animator.Play("load");
            animator.SetDefault("loaded");
        }

        protected override void UpdateMe()
        {
            base.UpdateMe();

            // After pickup, speed and energy are frozen while the fold animation plays.
            if (this.folding)
            {
                return;
            }

            // CheckComingBack only runs while outbound, and it sets returning at once, so the turn
            // coroutine starts only once.
            if (!this.returning)
            {
                energy -= this.energyLossPerFrame;
                CheckComingBack();
            }
            else if (this.moveScript.direction.x < 0)
            {
                energy = Mathf.Min(1f, energy + this.energyLossPerFrame);
            }

            // On the first held frame, 0.5 is clamped up to 5, so the boost jumps to 5. It then
            // grows by 0.5 per frame and reaches 20 after 30 more frames. Releasing the input
            // resets it to 0. With no Player1, the last value is kept.
            if(canSpeedUp)
            {
                if(PlayerManagerScript.Player1 != null)
                {
                    if(PlayerManagerScript.Player1.CurrentWeapon.weapon == WeaponEnum.Boomerang
                        && (PlayerManagerScript.Player1Device.Action1.IsPressed || PlayerManagerScript.Player1Device.RightTrigger.IsPressed))
                    {
                        this.speedUpSpeed += 0.5f;
                        this.speedUpSpeed = Mathf.Clamp(this.speedUpSpeed, 5, 20);
                    }
                    else
                    {
                        this.speedUpSpeed = 0;
                    }
                }
            }
            else
            {
                this.speedUpSpeed = 0;
            }

            // Lerp clamps its t, so negative energy still gives a speed of 3. For example, energy
            // 0.5 with baseSpeed 9 gives 6.
            this.currentSpeed = Mathf.Lerp(this.baseSpeed, 3, 1f - energy);
            this.moveScript.speed = this.currentSpeed + this.speedUpSpeed;
        }

        void CheckComingBack()
        {
            if (this.energy <= 0)
            {
                this.returning = true;
                StartCoroutine(Interpolators.Curve(Interpolators.EaseInOutCurve, 0, 1, 0.25f, step =>
                {
                    var newX = Mathf.Lerp(1f, -1f, step);
                    this.moveScript.direction = new Vector2(newX, this.moveScript.direction.y);
                }, () =>
                {
                    this.canSpeedUp = true;
                }));
            }
        }

        public override float GetDamages(GameObject damagedGameObject)
        {
            var d = base.GetDamages(damagedGameObject);
            // Hits above 500 skip both the energy cost and the reduction.
            if(d > 500)
            {
                return d;
            }

            if (!this.returning)
            {
                this.energy -= 0.1f;
            }

            // Lowers damage by up to half as energy drains. With d = 40 and energy 0.5 the result
            // is 30. With energy at -0.05 it drops to 19.
            return d - (d / 2 * (1f - this.energy));
        }

        void OnTriggerEnter2D(Collider2D c)
        {
            // The folding check means a second touching collider cannot restart the pickup.
            if(this.returning && !folding)
            {
                PlayerScript playerScript = c.GetComponent<PlayerScript>();
                if(playerScript!= null)
                {
                    folding = true;
                    SoundsBank.Play(SoundsList.BoomerangPick, transform);
                    if(this.launcherParent != null)
                    {
                        this.launcherParent.Cooldown = 0;
                    }
                    this.moveScript.enabled = false;
                    var animator = this.GetComponent<SimpleAnimator>();
                    animator.Play("unload");
                    animator.SetDefault("default");

                    Vector3 start = transform.position;
                    Vector3 dest = Vector3.zero;
                    float s = this.rotaterScript.speed;
                    // The destination is read again at each step, so the shot follows a moving
                    // launcher, or Player1 when there is no launcher. Spin slows to 0 over 0.15 s,
                    // and then the shot is destroyed.
                    StartCoroutine(Interpolators.Curve(Interpolators.EaseInCurve, 0, 1, 0.15f, step =>
                    {
                        if(this.launcherParent != null)
                        {
                            dest = this.launcherParent.transform.position;
                        }
                        else
                        {
                            dest = PlayerManagerScript.Player1.transform.position;
                        }

                        transform.position = Vector3.Lerp(start, dest, step);
                        this.rotaterScript.speed = Mathf.Lerp(s, 0, step);
                    }, () =>
                    {
                        DestroyShotProperly(false);
                    }));
                }
            }
        }

        internal override void Reset()
        {
            base.Reset();
            this.energy = 1;
            this.returning = false;
            this.folding = false;
            this.canSpeedUp = false;
            this.currentSpeed = this.baseSpeed;
            this.rotaterScript.speed = this.baseRotationSpeed;
            this.moveScript.enabled = true;
            this.moveScript.speed = this.baseSpeed;
            // Points the shot right again so the next throw starts outbound.
            this.moveScript.direction = new Vector3(1, 0);
        }
    }
}
