using UnityEngine;

/// <summary>
/// Serialized so the ids can be filled in the inspector; only the Android fields are read by the
/// getters.
/// </summary>
[System.Serializable]
public class AdMobIds
{
    [SerializeField] private string gameIdIOS;
    [SerializeField] private string bannerAdIdIOS;
    [SerializeField] private string interstitialAdIdIOS;
    [SerializeField] private string gameIdAndroid;
    [SerializeField] private string bannerAdIdAndroid;
    [SerializeField] private string interstitialAdIdAndroid;

    public string GameId
    {
        // Returns the Android id on every platform; the iOS fields are stored but never read.
        get { return gameIdAndroid; }
    }

    public string BannerAdId
    {
        get { return bannerAdIdAndroid; }
    }

    public string InterstitialAdId
    {
        get { return interstitialAdIdAndroid; } 
    }
}
