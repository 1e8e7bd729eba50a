/*
 * Positions four band sprites so the screen area left between them matches widthRatio:heightRatio,
 * once in Start or again through ApplyConstraints. A screen narrower than the target gets top and
 * bottom bands, and any other gets left and right ones. If the needed anchors are not set, a
 * warning is logged and nothing moves.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class BoxingBands: MonoBehaviour {

        public UISprite topBand;
        public UISprite rightBand;
        public UISprite bottomBand;
        public UISprite leftBand;

        public float widthRatio = 16;
        public float heightRatio = 9;

        public void Start() {
            ApplyConstraints();
        }

        public void ApplyConstraints() {
            float aspect = widthRatio / heightRatio;
            float actual = (float)Screen.width / (float)Screen.height;

            // Below 1 means the screen is narrower than the target aspect. Exactly 1 takes the
            // pillarbox branch, where the margin works out to zero.
            float ratio = actual / aspect;

            // letterboxing
            if(ratio < 1) {
                if(!topBand.isAnchoredVertically || !bottomBand.isAnchoredVertically) {
                    Logger.LogWarning("View - LETTERBOXING impossible for `" + this+"`. No vertical anchors.", "#ff5000ff");
                    return;
                }

                // This is the extra height beyond what the target aspect needs at this width. At
                // 1024x768 and 16:9, the aspect needs 576, leaving 192. The top band's bottom edge
                // therefore sits at -96 and the bottom band's top edge at +96.
                float max = (Screen.height - (Screen.width / aspect));

                topBand.bottomAnchor.absolute = (int)(-1f * max/2);
                bottomBand.topAnchor.absolute = (int)(1f * max/2);
            }
            // pillarboxing
            else {
                if(!leftBand.isAnchoredHorizontally || !rightBand.isAnchoredHorizontally) {
                    Logger.LogWarning("View - PILLARBOXING impossible for `" + this+"`. No horizontal anchors.", "#ff5000ff");
                    return;
                }
                // This works out to Screen.width divided by ratio, the width the target aspect
                // allows at the current height; for example 2560x1080 at 16:9 gives 1920, leaving
                // 640, so 320 per side, each band reaching inwards from its edge.
                float widthymagic = 1f / ratio;
                float result = Screen.width * widthymagic;

                int max = Screen.width - (int)result;

                leftBand.rightAnchor.absolute = 1 * max / 2;
                rightBand.leftAnchor.absolute = -1 * max / 2;
            }
        }
        
    }
}
