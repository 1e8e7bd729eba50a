/*
 * Makes an enemy harder on later runs. Awake takes loop as LevelGenerator.Instance.Run minus one
 * and, when loop is above zero, adds loop times each bonus to health, movement speed, behaviour
 * speed factor and score. It also hooks the enemy's death. On death, HandleDestroyed aims at the
 * nearest player and starts a coroutine that spawns suicideBulletsCount times loop bullets: a
 * single aimed bullet, or a ring of evenly spaced bullets.
 */
using Fenrirex.BulletML;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Apply bonus for loops
    /// </summary>
    public class LoopScript : MonoBehaviour
    {
        [Header("Bonus for loops")]
        public float healthBonus = 10.0f;
        /// <summary>
        /// Added, times loop, to both MoveScript.speed and BehaviorScript.speedFactor.
        /// </summary>
        public float movementSpeedBonus = 0.2f;
        public int scoreBonus = 50;

        [Header("Suicide bullets")]
        [FormerlySerializedAs("suicideBullet")]
        public int suicideBulletsCount = 2;
        public string suicideBulletsForHoming = "bullet_suicide";
        public string suicideBulletsForCircle = "bullet_suicide";

        /// <summary>
        /// If true, first bullet will always target the player
        /// </summary>
        public bool alwaysTargetPlayer;

        /// <summary>
        /// Stays 0 when there is no LevelGenerator, which means no bonuses and no suicide bullets.
        /// </summary>
        private int loop = 0;

        private void Awake()
        {
            if (LevelGenerator.Instance != null)
            {
                // Run 1 gives loop 0 (no bonus); Run 3 gives loop 2.
                loop = LevelGenerator.Instance.Run - 1;
            }

            if (loop > 0)
            {
                ApplyBonuses();
            }
        }

        private void ApplyBonuses()
        {
            var health = GetComponent<HealthScript>();
            var move = GetComponent<MoveScript>();
            var behavior = GetComponent<BehaviorScript>();
            var score = GetComponent<ScoreValues>();

            if (health != null)
            {
                // For loop 2 with the defaults: hp +20, speed and speedFactor +0.4, points +100.
                health.hp += healthBonus * loop;
                // Hooked only on looped runs with a HealthScript present; otherwise death spawns
                // nothing.
                health.Destroyed += HandleDestroyed;
            }

            if (move != null)
            {
                move.speed += movementSpeedBonus * loop;
            }

            if (behavior != null)
            {
                behavior.speedFactor += movementSpeedBonus * loop;
            }

            if (score != null)
            {
                score.points += scoreBonus * loop;
            }
        }

        private void HandleDestroyed(HealthScript h, GameObject src)
        {
            // With no player, bullets aim left from the enemy's position.
            var direction = new Vector2(-1, 0);
            var myBounds = new Bounds(transform.position, Vector3.one * 0.1f);
            var player = PlayerManagerScript.NearestPlayer;
            if (player != null)
            {
                direction = player.transform.position - transform.position;
                // The box takes the player's sprite size and is moved onto this enemy; the
                // coroutine reads only its center.
                myBounds = player.GetComponent<SpriteRenderer>().bounds;
                myBounds.center = transform.position;
            }

            var count = this.suicideBulletsCount * loop;
            // A count of 1 uses the homing bullet name; more than 1 uses the circle name.
            var name = count > 1 ? suicideBulletsForCircle : suicideBulletsForHoming;
            if (count > 0)
            {
                Loom.RunCoroutine(
                    CreateSuicideBullets(loop, count, name, myBounds, direction, alwaysTargetPlayer)
                );
            }
        }

        /// <summary>
        /// Static, and takes every value as an argument, so it reads nothing from the enemy once
        /// started.
        /// </summary>
        private static IEnumerator CreateSuicideBullets(int loop, int count, string bulletName, Bounds b, Vector3 direction, bool firstBulletTargetPlayer)
        {
            if (count == 0)
            {
                // Next time
                yield return null;
            }

            // Spreads the ring over a full turn: a count of 4 gives 90 degrees between bullets.
            var angleStep = 360.0f / count;
            var angleStart = 0.0f;

            if (firstBulletTargetPlayer)
            {
                // Vector3.Angle is unsigned (0 to 180); the sign of y turns it towards a player
                // above (clockwise) or below (anticlockwise) the enemy.
                angleStart = -Mathf.Sign(direction.y) * Vector3.Angle(new Vector3(-1, 0), direction);
            }
            else
            {
                angleStart = Random.Range(0.0f, angleStep);
            }

            for (var i = 0; i < count; i++)
            {
                var position = b.center;
                var d = (Vector2)direction;
                // Grows with loop: loop 2 gives 0.065.
                var speed = 0.035f + 0.015f * loop;
                var wait = 0.01f;

                if (count > 1)
                {
                    var angle = angleStart + (angleStep * i);
                    // Rotates (-1,0) about z. With the player straight above, direction (0,1)
                    // gives angleStart -90, so the first bullet points up at the player.
                    d = (Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * new Vector3(-1, 0));
                    // Ring bullets all spawn in the same frame; only a single aimed bullet waits
                    // 0.01 s.
                    wait = 0;
                }

                BulletMLHelper.CreateBullet(bulletName, position, d, speed: speed, ttl: 10, rotate: true);

                if (wait > 0)
                {
                    yield return new WaitForSeconds(wait);
                }
            }

            // Next time
            yield return null;
        }
    }
}
