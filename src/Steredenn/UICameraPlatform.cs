/*
 * At Awake, limits the UICamera on this object to keyboard and controller input, turning touch and
 * mouse handling off.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    [RequireComponent(typeof(UICamera))]
    public class UICameraPlatform: MonoBehaviour {

        public void Awake() {
            UICamera uiCam = GetComponent<UICamera>();
            if(uiCam != null) {
                uiCam.useTouch = false;
                uiCam.useMouse = false;
                uiCam.useKeyboard = true;
                uiCam.useController = true;
            }
        }
    }
}
