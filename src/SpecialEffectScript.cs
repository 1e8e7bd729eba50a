/*
 * A visual effect instance configured in the inspector. Reset, called by the pool's Assign,
 * restores default transform and attachment and arms firstFrame. The next Update then plays the
 * sound and applies a random flip once. LateUpdate makes the effect follow an attached transform,
 * and pooled effects send themselves back to SpecialEffectsBank instead of being destroyed.
 */
using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex
{
    public class SpecialEffectScript : MonoBehaviour
    {
        [Header("Special Effect")]
        public bool allowHorizontalFlip;
        public bool allowVerticalFlip;
        public string sound;
        public bool dontDestroyOnLevelChange;

        [Header("Pooling")]
        public bool enablePooling;
        public int poolCapacity = 1;

        [Header("Attach")]
        public Transform attachedTo;
        public Vector3 attachedRelativePosition;
        public float attachedRelativeRotation;

        private SimpleAnimator animator;
        private Vector3 defaultPosition;
        private Quaternion defaultRotation;
        private Vector3 defaultScale;
        /// <summary>
        /// Set true only by Reset, so a freshly instantiated non-pooled copy skips the first-frame
        /// sound and flip.
        /// </summary>
        private bool firstFrame;

        private SpriteRenderer _spriteRenderer;
        private Collider2D _col2d;

        protected virtual void Awake()
        {
            animator = GetComponent<SimpleAnimator>();
            // A pooled effect returns to the bank when its animator raises OnDestruction.
            if (enablePooling) animator.OnDestruction += (a) => SpecialEffectsBank.Remove(this);
            // Captured once in Awake. For pooled copies this is the prefab's transform at
            // Instantiate time.
            defaultPosition = transform.position;
            defaultRotation = transform.rotation;
            defaultScale = transform.localScale;
        }

        private void Start()
        {
        }

        private void Update()
        {
            if (firstFrame)
            {
                firstFrame = false;

                if (!string.IsNullOrEmpty(sound))
                    SoundsBank.PlayOneShot(sound, transform);

                var flip = Vector2.one;

                // Each allowed axis is flipped with roughly even odds.
                if (allowHorizontalFlip && UnityEngine.Random.Range(0f, 1f) > 0.5f)
                    flip.x = -1;

                if (allowVerticalFlip && UnityEngine.Random.Range(0f, 1f) > 0.5f)
                    flip.y = -1;

                // The flip multiplies the current scale. Reset restores the default scale first,
                // so flips do not pile up across reuses.
                transform.localScale = new Vector3(transform.localScale.x * flip.x, transform.localScale.y * flip.y,
                    transform.localScale.z);
            }
        }

        private void LateUpdate()
        {
            if (attachedTo != null)
            {
                // The offset is the one SpecialEffectsBank.Create stored as spawn position minus
                // parent position.
                transform.position = attachedTo.transform.position + attachedRelativePosition;
                if (attachedRelativeRotation != 0)
                    transform.rotation = attachedTo.transform.rotation *
                                         Quaternion.Euler(0, 0, attachedRelativeRotation);
                else
                    transform.rotation = attachedTo.transform.rotation;
                // Runs after Update, so while attached the target's scale replaces any random
                // flip.
                transform.localScale = attachedTo.transform.localScale;
            }
        }

        public virtual void Reset()
        {
            // Called before the object is reactivated by the pool, so the restored state is in
            // place for the first Update.
            animator.Reset();
            transform.localScale = defaultScale;
            transform.rotation = defaultRotation;
            transform.position = defaultPosition;
            attachedTo = null;
            attachedRelativePosition = Vector3.zero;
            attachedRelativeRotation = 0f;
            firstFrame = true;
        }

        private void OnDestroy()
        {
            // A pooled effect should go back through the bank. Destruction only counts as expected
            // while the game is quitting.
            if (enablePooling && !SteredennGameScript.IsQuitting)
                Logger.LogWarning("[" + gameObject +
                                  "]: pool effect destroyed incorrectly! Use SpecialEffectsBank.Remove instead! ");
        }

        private void OnLevelWadLoaded()
        {
            if (!dontDestroyOnLevelChange)
                SpecialEffectsBank.Remove(this);
        }

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                // Cached on first use. If the component is missing, the lookup repeats on each
                // access.
                if (_spriteRenderer == null)
                    _spriteRenderer = GetComponent<SpriteRenderer>();
                return _spriteRenderer;
            }
        }

        public Collider2D Collider2D
        {
            get
            {
                if (_col2d == null)
                    _col2d = GetComponent<Collider2D>();
                return _col2d;
            }
        }

        /// <summary>
        /// Set true by SpecialEffectPool only while it creates, assigns or recycles this object.
        /// </summary>
        public bool HandledByPool { get; set; }
    }
}
