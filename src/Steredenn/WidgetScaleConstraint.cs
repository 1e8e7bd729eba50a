/*
 * Scales a panel so a referenceWidth by referenceHeight layout fills the screen area inside this
 * widget's anchor margins. It then rewrites the margins divided by those scale factors. The
 * margins are read back from the anchors, so each call starts from the values a previous call
 * left.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class WidgetScaleConstraint : MonoBehaviour {

        public UIPanel panel;

        public float referenceWidth = 1136;
        public float referenceHeight = 640;

        public void Start() {
            ApplyConstraints();
        }

        public void ApplyConstraints() {
            var widget = GetComponent<UIWidget>();

            float width = Screen.width;
            float height = Screen.height;

            // Only magnitudes are used here; on output, top and right are written negative and
            // bottom and left positive.
            int top = Mathf.Abs(widget.topAnchor.absolute);
            int bottom = Mathf.Abs(widget.bottomAnchor.absolute);
            int left = Mathf.Abs(widget.leftAnchor.absolute);
            int right = Mathf.Abs(widget.rightAnchor.absolute);

            width -= left;
            width -= right;

            height -= top;
            height -= bottom;

            // At 1920x1080 with 20-pixel margins, the area is 1880x1040. That gives factors of
            // about 1.65 (1880/1136) and 1.625 (1040/640), and a top margin of 20 becomes -12.
            float ratioWidth = width / referenceWidth;
            float ratioHeight = height / referenceHeight;

            panel.transform.localScale = new Vector3(ratioWidth, ratioHeight, 1);

            widget.topAnchor.absolute = -(int)(top / ratioHeight);
            widget.bottomAnchor.absolute = (int)(bottom / ratioHeight);
            widget.leftAnchor.absolute = (int)(left / ratioWidth);
            widget.rightAnchor.absolute = -(int)(right / ratioWidth);
        }
    }
}
