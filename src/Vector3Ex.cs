using UnityEngine;

namespace Fenrirex
{
    /// <summary>
    /// Put here all methods related to the Vector3
    /// </summary>
    public static class Vector3Ex
    {
        public static Vector3 CurrentMiddleScreen()
        {
            // Integer halves; an odd width of 1921 gives 960.
            var pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height/2));
            pos.z = 0f;
            return pos;
        }
    }
}
