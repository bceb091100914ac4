using Tapdaq;
using UnityEngine;

namespace PeakyKnives.Utility
{
    public static class NativeAdTypeExtensions
    {
        /// <summary>
        /// The promo image size, in UI units, for each native ad type the game loads.
        /// </summary>
        public static Vector2 ToVector2(this TDNativeAdType nativeAdType)
        {
            switch (nativeAdType)
            {
                case TDNativeAdType.IN_GAME_SMALL:
                    return new Vector2(300f, 150f);
                case TDNativeAdType.EXIT_SCREEN_LARGE:
                    return new Vector2(600f, 500f);
            }
            return Vector2.zero;
        }
    }
}
