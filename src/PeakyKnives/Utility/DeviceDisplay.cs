using UnityEngine;

namespace PeakyKnives.Utility
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// Screen density over the 160 dpi baseline, so 480 dpi gives 3.
        /// </summary>
        public static int scaleFactor
        {
            get { return (int)(Screen.dpi / 160f); }
        }
    }
}
