// Stand-in for Tapdaq, the native cross-promo ad service: config and ads arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public enum TDNativeAdType
    {
        IN_GAME_SMALL,
        EXIT_SCREEN_LARGE
    }

    public class TDAdError
    {
    }

    public class TDAdEvent
    {
        public string adType;
        public string tag;
        private readonly TDNativeAdType nativeAdType;

        public TDAdEvent(string adType, string tag, TDNativeAdType nativeAdType)
        {
            this.adType = adType;
            this.tag = tag;
            this.nativeAdType = nativeAdType;
        }

        public TDNativeAdType GetNativeEventType()
        {
            return nativeAdType;
        }
    }

    public class TDNativeAd
    {
        public Texture2D texture;
        public readonly TDNativeAdType adType;

        public TDNativeAd(TDNativeAdType adType)
        {
            this.adType = adType;
        }

        /// <summary>Gives the ad a blank promo image and calls back with the ad.</summary>
        public void LoadTexture(Action<TDNativeAd> callback)
        {
            texture = new Texture2D(512, 512);
            callback(this);
        }
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        /// <summary>The config never fails to load, so no handler is kept.</summary>
        public static event Action<TDAdError> TapdaqConfigFailedToLoad
        {
            add { }
            remove { }
        }

        public static event Action<TDAdEvent> AdAvailable;

        internal static void RaiseConfigLoaded()
        {
            TapdaqConfigLoaded?.Invoke();
        }

        internal static void RaiseAdAvailable(TDAdEvent e)
        {
            AdAvailable?.Invoke(e);
        }
    }

    public static class AdManager
    {
        private static readonly Dictionary<(TDNativeAdType, string), TDNativeAd> loadedAds = new Dictionary<(TDNativeAdType, string), TDNativeAd>();

        public static void Init()
        {
            Console.WriteLine("[ad] Tapdaq started");
            // Here the config always loads one frame later; the real service fetches it over the
            // network, where it can fail.
            Engine.NextFrame(TDCallbacks.RaiseConfigLoaded);
        }

        public static void LoadNativeAdvertForTag(string tag, TDNativeAdType adType)
        {
            // Each request succeeds one frame later and replaces any ad kept for the same type and
            // tag; the real service loads ads over the network, where they may fail.
            Engine.NextFrame(() =>
            {
                loadedAds[(adType, tag)] = new TDNativeAd(adType);
                TDCallbacks.RaiseAdAvailable(new TDAdEvent("NATIVE_AD", tag, adType));
            });
        }

        public static TDNativeAd GetNativeAd(TDNativeAdType adType, string tag)
        {
            loadedAds.TryGetValue((adType, tag), out TDNativeAd ad);
            return ad;
        }

        public static void SendNativeImpression(TDNativeAd ad)
        {
            if (ad == null)
            {
                return;
            }
            Console.WriteLine("[ad] promo " + ad.adType + " seen");
        }

        public static void SendNativeClick(TDNativeAd ad)
        {
            if (ad == null)
            {
                return;
            }
            Console.WriteLine("[ad] promo " + ad.adType + " clicked, its store page opens");
        }

        public static void OnApplicationPause(bool pauseStatus)
        {
        }
    }
}
