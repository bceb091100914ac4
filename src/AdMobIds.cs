using UnityEngine;

/// <summary>
/// Serialized so the ids can be filled in the inspector; the getters read the iOS fields on an
/// iPhone and the Android fields elsewhere.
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
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? gameIdIOS : gameIdAndroid; }
    }

    public string BannerAdId
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? bannerAdIdIOS : bannerAdIdAndroid; }
    }

    public string InterstitialAdId
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? interstitialAdIdIOS : interstitialAdIdAndroid; } 
    }
}
