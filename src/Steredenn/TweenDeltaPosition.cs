/*
 * Adds a position tween that starts the widget offset by deltaX and deltaY and moves it back to
 * where it was placed. It is set up in Awake from the inspector values or through the static
 * Create.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    [RequireComponent(typeof(UIWidget))]
    public class TweenDeltaPosition: MonoBehaviour {

        public float deltaX;
        public float deltaY;

        [Header("Tweener")]
        public AnimationCurve curve;

        public float delay;
        public float duration = 1f;

        [Header("Behavior")]
        public bool enabledByDefault = true;

        public void Awake() {
            Create(GetComponent<UIWidget>(), enabledByDefault, curve, duration, delay, deltaX, deltaY);
        }

        public static Tween Create(UIWidget widget, bool enabled, AnimationCurve curve, float duration, float delay, float deltaX, float deltaY) {
            Tween tween = widget.gameObject.AddComponent<Tween>();
            tween.enabled = enabled;
            tween.SetStartToCurrentValue();
            tween.animationCurve = curve;
            tween.duration = duration;
            tween.delay = delay;
            // Vector3 is a value type, so to keeps the placed position while from is shifted. A
            // widget at (0, 0) with deltaY -50 runs from (0, -50) to (0, 0).
            tween.to = tween.from;
            tween.from.x += deltaX;
            tween.from.y += deltaY;
            return tween;
        }

        /// <summary>
        /// As its own type, it lets GetComponent find this tween and not another TweenPosition on
        /// the same object.
        /// </summary>
        public class Tween: TweenPosition {

        }

    }
}
