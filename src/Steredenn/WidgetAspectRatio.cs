/*
 * Pulls this widget's own anchors inward so its area matches widthRatio:heightRatio, once in Awake
 * or again through ApplyRatio. A screen narrower than the target shrinks it from top and bottom,
 * and any other shrinks it from left and right. Without anchors on that axis, a warning is logged
 * and nothing changes.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class WidgetAspectRatio : MonoBehaviour {

        public float widthRatio = 16;
        public float heightRatio = 9;

        private void Awake() {
            ApplyRatio();
        }

        public void ApplyRatio() {
            var widget = GetComponent<UIWidget>();
            float aspect = widthRatio / heightRatio;
            float actual = (float)Screen.width / (float)Screen.height;
            float ratio = actual / aspect;

            // letterboxing
            if(ratio < 1) {
                if(!widget.isAnchoredVertically) {
                    Logger.LogWarning("View - LETTERBOXING impossible for `" + this + "`. No vertical anchors.", "#ff5000ff");
                    return;
                }

                // 1024x768 at 16:9 leaves 192 spare pixels of height, so the top anchor goes to
                // -96 and the bottom to +96.
                float max = (Screen.height - (Screen.width / aspect));

                widget.topAnchor.absolute = (int)(-1f * max / 2);
                widget.bottomAnchor.absolute = (int)(1f * max / 2);
            }
            // pillarboxing
            else {
                if(!widget.isAnchoredHorizontally) {
                    Logger.LogWarning("View - PILLARBOXING impossible for `" + this + "`. No horizontal anchors.", "#ff5000ff");
                    return;
                }
                // Result equals Screen.width divided by ratio; at 2560x1080 and 16:9 it is 1920,
                // so each side moves in by 320.
                float widthymagic = 1 / ratio;
                float result = Screen.width * widthymagic;

                int max = Screen.width - (int)result;

                widget.leftAnchor.absolute = 1 * max / 2;
                widget.rightAnchor.absolute = -1 * max / 2;
            }
        }
    }
}
