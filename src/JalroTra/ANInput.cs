/*
 * Treats the first touch as a single pointer, giving whether one is down, its position scaled by
 * the shorter screen side, and its phase.
 */
using UnityEngine;

namespace JalroTra
{
    public static class ANInput
    {
        public static bool GetPointer
        {
            get { return UnityEngine.Input.touchCount > 0; }
        }

        public static Vector2 NormalizedPointerPos
        {
            // Dividing by the shorter side keeps both axes in one unit, e.g. touch (540, 960) on
            // 1080x1920 gives (0.5, 0.889).
            get { return UnityEngine.Input.GetTouch(0).position / Mathf.Min(Screen.width, Screen.height); }
        }

        public static TouchPhase PointerPhase
        {
            get
            {
                if (UnityEngine.Input.touchCount > 0)
                {
                    return UnityEngine.Input.GetTouch(0).phase;
                }
                else
                {    
                    // With no touch, reports Canceled.
                    return TouchPhase.Canceled;
                }
            }
        }
    }
}
