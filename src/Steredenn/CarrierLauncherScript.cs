/*
 * Spawns ships from a carrier hardpoint and releases them on a cycle driven by cooldown. After
 * fighterWaitTime plus startDelay, it instantiates the enemyType prefab at spawnRelativePosition,
 * disables it, draws it on the back layer and slides it to the launcher over animationTime. After
 * another fighterWaitTime, Launch frees it, re-enables it, moves it to the front layer and raises
 * OnLaunch. It then waits fighterReloadTime before spawning again. CarrierFighterScript and
 * PirateDestroyerScript ships get extra setup at both steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class CarrierLauncherScript : MonoBehaviour
    {
        public ShipEnum enemyType = ShipEnum.CarrierFighter;
        public float fighterWaitTime = 1f;
        public float animationTime = 0.75f;
        public float fighterReloadTime = 2f;
        /// <summary>
        /// Divides the launched fighter's timeBeforeLoad: with 2, a 1 s load delay becomes 0.5 s.
        /// </summary>
        public float reduceLoadTimeFactor = 1f;
        public float animationEjectDelay = 0.05f;
        public float startDelay = 0;
        
        public string sound = "carrierMKI_E01";

		public bool ejectOnlyIfVisible = false;

        public Vector3 spawnRelativePosition = new Vector3(0.3f, 0, 0);

        public event Action<GenericEnemyScript> OnLaunch;

        /// <summary>
        /// Held ships are drawn on the back layer behind the carrier and moved to the front layer
        /// once released.
        /// </summary>
        static string shipBackSpriteLayer = "Ships_back";
        static string shipFrontSpriteLayer = "Ships_front";

        private float cooldown;
        private bool isWaiting;
        /// <summary>
        /// Set when the slide-in finishes; from then on, Update pins the held ship to the launcher
        /// each frame.
        /// </summary>
        private bool animationCompleted;
        private GenericEnemyScript currentEnemy;

        void Awake() 
        {
            Reset();
        }

        public void Reset()
        {
            this.isWaiting = false;
            this.animationCompleted = false;
            // With fighterWaitTime 1 and startDelay 0.5, the first spawn comes after 1.5 s.
            this.cooldown = fighterWaitTime + this.startDelay;
        }

        void Update()
        {
            this.cooldown -= Time.deltaTime;
            // With the defaults, the ship spawns at 1 s and launches at 2 s. Launch sets the
            // cooldown to fighterReloadTime 2, so the next spawn comes at 4 s and that launch at 5
            // s.
            if (this.cooldown < 0)
            {
                if (!this.isWaiting)
                {
                    // A ship still held from an earlier cycle is not replaced.
                    if (this.currentEnemy == null)
                    {
                        this.SpawnFighter();
                    }
                    this.cooldown = this.fighterWaitTime;
                    this.isWaiting = true;
                }
                else
                {
                    // If Launch returns early, cooldown stays below zero, so Launch is retried
                    // every frame until it succeeds.
                    this.Launch();
                }
            }

            if (this.currentEnemy != null && this.animationCompleted)
            {
                // Keeps the held ship following the carrier as it moves.
                this.currentEnemy.transform.position = transform.position;
            }
        }

        private void SpawnFighter()
        {
            var prefabs = EnemiesPrefabsBank.GetPrefabs(this.enemyType);
            var fighter = UnityEngine.Object.Instantiate(prefabs);
            // Parenting to the launcher keeps the held ship moving with the carrier during the
            // slide.
            fighter.transform.parent = transform;
            fighter.transform.position = transform.position + this.spawnRelativePosition;
            this.currentEnemy = fighter.GetComponent<GenericEnemyScript>();
            if (this.currentEnemy is CarrierFighterScript)
            {
                (this.currentEnemy as CarrierFighterScript).ForceDisable();
            }
            else if (this.currentEnemy is PirateDestroyerScript)
            {
                var pirate = this.currentEnemy as PirateDestroyerScript;
                // Both the ship and its Behaviour are disabled, so neither runs while held.
                pirate.enabled = false;
                pirate.Behaviour.enabled = false;
            }

            this.currentEnemy.SpriteRenderer.sortingLayerName = shipBackSpriteLayer;
            this.currentEnemy.enabled = false;
            this.currentEnemy.EnableTrails(false);

            this.animationCompleted = false;

            StartCoroutine(Interpolators.Linear(0, 1, animationTime,
            (step) =>
            {
                // The ship may be destroyed during the slide, so each step checks it first.
                if (fighter != null)
                {
                    // The endpoints are recomputed at each step from the launcher's current
                    // position, so the slide stays attached to a moving carrier.
                    Vector3 from = this.transform.position + this.spawnRelativePosition;
                    Vector3 to = this.transform.position;
                    fighter.transform.position = Vector3.Lerp(from, to, step);
                }
            },
            () =>
            {
                this.animationCompleted = true;
            }
           ));
        }

        public void Launch()
        {
            if (currentEnemy != null)
            {
				if(ejectOnlyIfVisible)
				{
					// Below y = -2.5 the launch is skipped and nothing is reset, so the held ship
					// stays in place until a later call launches it.
					if(transform.position.y <= -2.5f)
					{
						return; // ne spawn plus un vaisseau si ce dernier arrive en dehors de l'écran
					}
				}
                currentEnemy.transform.parent = null;
                currentEnemy.enabled = true;
                currentEnemy.EnableTrails(true);

                // Captured because currentEnemy is cleared at the end of Launch, before the
                // delayed callback runs.
                GenericEnemyScript localCopy = currentEnemy;

                StartCoroutine(Timer.Start(animationEjectDelay, () =>
                {
                    if (localCopy != null)
                    {
                        localCopy.SpriteRenderer.sortingLayerName = shipFrontSpriteLayer;
                    }
                }));

                if (this.currentEnemy is CarrierFighterScript)
                {
                    var fighter = this.currentEnemy as CarrierFighterScript;
                    // The fighter leaves opposite its spawn offset; the default (0.3, 0, 0) gives
                    // (−1, 0).
                    fighter.launchDirection = -this.spawnRelativePosition;
                    fighter.launchDirection.Normalize();
                    fighter.timeBeforeLoad /= this.reduceLoadTimeFactor;
                    // launchDirection and timeBeforeLoad are set before ForceEnable, which starts
                    // the load timer with the reduced delay.
                    fighter.ForceEnable();

                    StartCoroutine(Timer.Start(animationEjectDelay, () =>
                     {
                         if (fighter != null)
                         {
                             SpecialEffectsBank.Create("VapeurEjection", this.transform.position, false, this.transform);
                             SoundsBank.PlayOneShot(this.sound, this.transform);
                         }
                     }
                    ));

                }
                if (this.currentEnemy is PirateDestroyerScript)
                {
                    var ship = this.currentEnemy as PirateDestroyerScript;
                    ship.enabled = true;
                    ship.Behaviour.enabled = true;

                    // right/left
                    var player = PlayerManagerScript.Player1;
                    if (player != null)
                    {
                        Rect rect = CameraEx.GetRect(Camera.main);
                        // The ship heads toward the player's side of the launcher. Mathf.Sign
                        // returns 1 for 0, so at equal height it picks the top.
                        float dirY = Mathf.Sign(player.transform.position.y - transform.position.y);

                        // screen/top bottom
                        float secondPointY = 0;
                        if (dirY > 0)
                        {
                            // The second point is an offset to 1.75 units inside the screen edge:
                            // with yMax 5 and launcher y 1, it is 5 − 1 − 1.75 = 2.25.
                            secondPointY = rect.yMax - transform.position.y - 1.75f;
                        }
                        else
                        {
                            secondPointY = rect.yMin - transform.position.y + 1.75f;
                        }

                        EntityBehavior behavior = ship.Behaviour.behavior;
                        behavior.points = new List<PatternPoint>() { 
						new PatternPoint() {relativePosition = new Vector2(2, 0), bezier = BezierType.None, speedPercent = 1f, attackWhileMoving = true , pauseDuration = 0, attackOnPause = true }, 
						new PatternPoint() {relativePosition = new Vector2(-1, secondPointY), bezier = BezierType.None, speedPercent = 1f, attackWhileMoving = true , pauseDuration = 0, attackOnPause = true }, 
						new PatternPoint() {relativePosition = new Vector2(-20, 0), bezier = BezierType.None, speedPercent = 1f, attackWhileMoving = true , pauseDuration = 0, attackOnPause = true }, 
					};
                    }

                    // Without a player, the route is not replaced, and the behaviour restarts on
                    // its existing points.
                    ship.Behaviour.Reset(true);
                    SoundsBank.PlayOneShot(this.sound, this.transform);
                }

                // Raised after the type-specific setup, so listeners receive an already enabled
                // ship.
                this.OnLaunch.Raise(this.currentEnemy);
            }

            // These run even when nothing was held, so calling Launch on an empty launcher just
            // restarts the reload wait.
            this.cooldown = fighterReloadTime;
            this.isWaiting = false;
            this.currentEnemy = null;
        }
    }
}
