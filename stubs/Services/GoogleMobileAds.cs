// Stand-in for AdMob (GoogleMobileAds, GoogleMobileAds.Api), the banner and interstitial ad service.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enum here; the real AdSize is a class with static sizes.
    /// </summary>
    public enum AdSize
    {
        Banner,
        SmartBanner
    }

    public enum AdPosition
    {
        Bottom
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("[ad] AdMob started");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly AdSize adSize;
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adSize = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[ad] banner requested (" + adSize + ", " + position + ")");
        }

        public void Hide()
        {
            Console.WriteLine("[ad] banner hidden");
        }

        public void Destroy()
        {
            Console.WriteLine("[ad] banner destroyed");
        }
    }

    /// <summary>Single use: Show uses up the loaded ad.</summary>
    public class InterstitialAd
    {
        private bool isLoaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // Loads at once; the real SDK loads over the network and signals later.
            isLoaded = true;
        }

        public bool IsLoaded()
        {
            return isLoaded;
        }

        public void Show()
        {
            if (!isLoaded)
            {
                return;
            }
            isLoaded = false;
            Console.WriteLine("[ad] interstitial shown");
        }
    }
}
