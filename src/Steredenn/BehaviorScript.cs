using System;
using UnityEngine;
using Fenrirex.BulletML;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Moves an enemy along its behavior's pattern points and tells when it attacks.
    /// </summary>
    public class BehaviorScript : MonoBehaviour
    {
        /// <summary>
        /// The pattern followed.
        /// </summary>
        public EntityBehavior behavior;

        /// <summary>
        /// Units per second at a point's full speed (speedPercent 1).
        /// </summary>
        public float speed = 1f;

        /// <summary>
        /// Multiplies the pattern speed.
        /// </summary>
        public float speedFactor = 1f;

        /// <summary>
        /// True while the current point allows attacking.
        /// </summary>
        public bool Attack { get; private set; }

        /// <summary>
        /// True once the last point is passed.
        /// </summary>
        public bool IsEnded { get; private set; }

        /// <summary>
        /// Movement of the current frame.
        /// </summary>
        public Vector3 Movement { get; private set; }

        /// <summary>
        /// Pause at the current point, in seconds.
        /// </summary>
        public float PauseTime { get; private set; }

        /// <summary>
        /// Speed on the way to the current point, 0 while waiting at a point.
        /// </summary>
        public float Speed { get; private set; }

        private bool begun;
        private int index;
        private Vector3 target;
        private Vector3 origin;
        private float pauseLeft;
        private bool waiting;

        private GenericEnemyScript enemy;
        private BulletSourceScript[] sources;
        private bool firing;

        void Start()
        {
            enemy = GetComponent<GenericEnemyScript>();
            // Boss parts switch their own bullets on and off.
            sources = Array.FindAll(GetComponentsInChildren<BulletSourceScript>(), s => s.GetComponentInParent<BossPartScript>() == null);
        }

        void Update()
        {
            if (!begun)
            {
                origin = transform.position;
                Begin(origin);
            }

            // Scrolls with the level, as MoveScript does; the points scroll along.
            if (PlayerScript.Scrolling != null)
            {
                transform.position += PlayerScript.Scrolling.ScrollFrameValue;
                target += PlayerScript.Scrolling.ScrollFrameValue;
            }

            Movement = Vector3.zero;
            if (!IsEnded && behavior != null && index < behavior.points.Count)
            {
                FollowPoints();
            }

            UpdateSources();
        }

        private void FollowPoints()
        {
            PatternPoint point = behavior.points[index];
            if (waiting)
            {
                pauseLeft -= Time.deltaTime;
                if (pauseLeft > 0f)
                {
                    return;
                }
                waiting = false;
                NextPoint();
                if (IsEnded)
                {
                    return;
                }
                point = behavior.points[index];
            }

            Speed = speed * point.speedPercent * speedFactor;
            Attack = point.attackWhileMoving;
            PauseTime = 0f;

            // Straight to the point (BezierType.None); the last bit of the way stops on it.
            float step = Speed * Time.deltaTime;
            Vector3 way = target - transform.position;
            if (way.magnitude > step)
            {
                Movement = way.normalized * step;
                transform.position += Movement;
                return;
            }

            Movement = way;
            transform.position = target;
            if (point.pauseDuration > 0f)
            {
                waiting = true;
                pauseLeft = point.pauseDuration;
                Speed = 0f;
                Attack = point.attackOnPause;
                PauseTime = point.pauseDuration;
            }
            else
            {
                NextPoint();
            }
        }

        private void NextPoint()
        {
            index++;
            if (index < behavior.points.Count)
            {
                target += (Vector3)behavior.points[index].relativePosition;
            }
            else
            {
                IsEnded = true;
                Attack = false;
                Speed = 0f;
                PauseTime = 0f;
            }
        }

        private void Begin(Vector3 from)
        {
            begun = true;
            index = 0;
            waiting = false;
            IsEnded = false;
            target = from;
            if (behavior != null && behavior.points.Count > 0)
            {
                target += (Vector3)behavior.points[0].relativePosition;
            }
        }

        /// <summary>
        /// The enemy's bullet sources fire while it attacks, once it has been on screen.
        /// </summary>
        private void UpdateSources()
        {
            bool fire = Attack && enemy != null && enemy.WasOnScreen;
            if (fire != firing)
            {
                firing = fire;
                foreach (var source in sources)
                {
                    if (source != null)
                    {
                        source.enabled = fire;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the pattern again: from the current position when restart is set, else from where
        /// the pattern first began.
        /// </summary>
        public void Reset(bool restart)
        {
            if (restart || !begun)
            {
                origin = transform.position;
            }
            Begin(origin);
            // Until the first point is on its way, nothing attacks.
            Attack = false;
            Speed = 0f;
            PauseTime = 0f;
        }

        public void EnableShield()
        {
            // No damage while the shield is up.
            GetComponent<HealthScript>().allowDamages = false;
        }

        public void DisableShield()
        {
            GetComponent<HealthScript>().allowDamages = true;
        }
    }
}
