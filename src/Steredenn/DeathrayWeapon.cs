/*
 * Ray weapon whose shot stays pinned to the weapon and whose firing briefly stops and slows the
 * player. GetShot remembers the last shot so that Update can move it to the weapon each frame
 * while it is active. Attack slows the player and schedules an explosion effect. If the base
 * attack fired, it then flashes the screen and uses timers to schedule a reload effect and a
 * particle ray trace.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class DeathrayWeapon : LauncherScript
    {
        /// <summary>
        /// Seconds after the attack before the explosion effect appears at the player.
        /// </summary>
        private const float EMP_DELAY = 0.2f;
        private const float FLASH_DURATION = 1 / 24.0f;
        private const float SLOW_MOVEMENT_PERCENT = 0.7f;
        private const float INTERPOLATION_DURATION = 1;

        public ParticleSystem rayTrace;
		
        [Header("Deathray")]
        public Color flashColor = Color.white;
        public float playerStopTime = 0.4f;
        public string reloadSound = "pw_deathRayReload";

        private PlayerScript player;

        private ShotScript lastShot;

        private Vector3 rayBasePosition;

        public DeathrayWeapon()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            rayTrace.gameObject.SetActive(false);
            rayTrace.Stop();
            rayTrace.Clear();

            // Saved so that each new ray trace restarts from the same local spot.
            rayBasePosition = rayTrace.transform.localPosition;
        }

        public override void Start()
        {
            player = PlayerManagerScript.Player1;

            base.Start();
        }

        public override void Update()
        {
            if (lastShot != null && lastShot.gameObject.activeInHierarchy)
            {
                lastShot.transform.position = transform.position;
            }
            base.Update();
        }

        protected override ShotScript GetShot()
        {
            lastShot = base.GetShot();

            return lastShot;
        }

        public override int Attack()
        {
            if (CanAttack && player != null)
            {
                player.StopMovement();

                player.ReduceSpeed(playerStopTime, SLOW_MOVEMENT_PERCENT);

                StartCoroutine(Timer.Start(EMP_DELAY, () => SpecialEffectsBank.Create("ExplosionSmall-DeathRay", player.transform.position, false, transform)));
            }

            int value = base.Attack();
            if (value > 0)
            {
                //ScreenFlash
                ScreenFlashs.Flash(FLASH_DURATION, 0, flashColor);
                
                StartCoroutine(Timer.Start(playerStopTime, () =>
                {
                    Vector3 pos = transform.position;
                    pos.x -= 0.3f;
                    SpecialEffectScript effect = SpecialEffectsBank.Create("ChargementDeathRay", pos, false, transform);
                    // The reload effect is removed shootingRate seconds after the shot; for
                    // example, with shootingRate 2 and playerStopTime 0.4 it appears at 0.4 s and
                    // is removed 1.6 s later.
                    float delayRes = shootingRate - playerStopTime;
                    SoundsBank.PlayOneShot(reloadSound, transform);
                    StartCoroutine(Timer.Start(delayRes, () => { SpecialEffectsBank.Remove(effect); }));
                }));

                //Ray trace
                StartCoroutine(Timer.Start(0.25f, () =>
                {
                    // Awake leaves the trace object inactive, so it has to be switched on before
                    // its first Play.
                    if (!rayTrace.gameObject.activeInHierarchy)
                    {
                        rayTrace.gameObject.SetActive(true);
                    }
                    rayTrace.Play();
                    rayTrace.transform.localPosition = rayBasePosition;
                    StartCoroutine(Timer.Start(0.55f, () => rayTrace.Stop()));
                }));
            }

            return value;
        }
    }
}
