/*
 * Gives a widget a one-shot pop animation. Awake adds a new tween component of type T with a curve
 * that rises and falls back, and lets the subclass set its values in PrepareTween. The tween
 * starts disabled so it does not play by itself. Trigger replays it from the start and ignores
 * calls while a play is in progress; the finished callback clears that flag. OnTriggered is a hook
 * that runs after each accepted trigger.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    [RequireComponent(typeof(UIWidget))]
    public abstract class PopWidget <T>: MonoBehaviour where T : UITweener {

        private T tween;
        private bool isPlaying;

        public virtual void Awake() {
            tween = GetComponent<UIWidget>().gameObject.AddComponent<T>();
            tween.SetOnFinished(() => {
                isPlaying = false;
            });
            tween.enabled = false;
            tween.animationCurve = CreateRepeatableCurve();

            PrepareTween(tween);
        }

        protected abstract void PrepareTween(T tween);

        public void Trigger() {
            if(isPlaying) {
                return;
            }

            isPlaying = true;
            tween.enabled = true;
            tween.ResetToBeginning();

            tween.PlayForward();
            OnTriggered();
        }

        protected virtual void OnTriggered() {
            
        }

        /// <summary>
        /// Keys at 0, .5 and 1 have values 0, 1 and 0 with flat tangents. A .4 s tween therefore
        /// reaches its full target at .2 s and ends back at its start.
        /// </summary>
        public static AnimationCurve CreateRepeatableCurve() {
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0, 0) { inTangent = 0, outTangent = 0, tangentMode = 0 });
            curve.AddKey(new Keyframe(0.5f, 1) { inTangent = 0, outTangent = 0, tangentMode = 0 });
            curve.AddKey(new Keyframe(1, 0) { inTangent = 0, outTangent = 0, tangentMode = 0 });

            return curve;
        }
    }
}
