using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Move this object if it has a rigid body
    /// </summary>
    public class MoveScript : MonoBehaviour
    {
        public float speed = .5f;
        public float speedFactor = 1;
        public Vector2 direction = new Vector2(-1, 0);
        public bool interpolateSpeed = false;
        public bool randomDirection = false;
        public bool ApplyScrolling = true;

        protected Rigidbody2D rbody;
        protected Vector2 movement;
        protected float currentSpeed;

        void Awake()
        {
            this.rbody = GetComponent<Rigidbody2D>();
            // The interpolation starts from the speed set in the inspector, before any changes
            // from LoopScript.
            currentSpeed = speed;
        }

        // Use this for initialization
        void Start()
        {
            if (randomDirection)
            {
                // Each component lies in the range -1 to 1, so the vector is not normalised and
                // its length changes how fast the object moves.
                direction = RandomEx.GetVector2(Vector2.left.x, Vector2.right.x, Vector2.down.y, Vector2.up.y);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (interpolateSpeed)
            {
                // Lerp by deltaTime moves currentSpeed toward speed, and the movement below uses
                // currentSpeed.
                currentSpeed = Mathf.Lerp(currentSpeed, speed, Time.deltaTime);
            }
            else
            {
                currentSpeed = speed;
            }

            if (ApplyScrolling && PlayerScript.Scrolling != null)
            {
                // Scrolling is applied through the transform even when there is a Rigidbody2D, so
                // it adds to the velocity set in FixedUpdate.
                transform.Translate(PlayerScript.Scrolling.ScrollFrameValue);
            }

            if (direction == Vector2.zero)
            {
                this.movement = Vector2.zero;
            }
            else
            {
                // Uses timeScale rather than deltaTime, so the movement per frame is fixed and
                // depends on the frame rate; a timeScale of 0 stops it.
                this.movement = direction * (currentSpeed * speedFactor) * Time.timeScale;
            }

            // With a Rigidbody2D the movement is applied as velocity in FixedUpdate, so it is not
            // translated here.
            if (rbody == null)
            {
                // Move here
                transform.Translate(this.movement);
            }
        }

        /// <summary>
        /// Called when the objects need to be updated (fixed speed)
        /// </summary>
        void FixedUpdate()
        {
            if (rbody != null)
            {
                // Move the object
                this.rbody.velocity = this.movement;
            }
        }

        /// <summary>
        /// Changes speed after a delay; if the object is disabled before then, the coroutine stops
        /// and the change never happens.
        /// </summary>
        internal void DelaySetSpeed(float delay, float newSpeed)
        {
            StartCoroutine(Timer.Start(delay, () =>
            {
                this.speed = newSpeed;
            }));
        }
    }
}
