using UnityEngine;

/// <summary>
/// Inspector settings for Unity Ads; as with AdMobIds, an iPhone gets the iOS values and any other
/// platform the Android ones.
/// </summary>
[System.Serializable]
public class UnityAdsSettings
{
    [SerializeField] private string gameIdIOS;
    [SerializeField] private string interstitialPlacementIdIOS;
    [SerializeField] private string incentivizedPlacementIdIOS;
    [SerializeField] private string gameIdAndroid;
    [SerializeField] private string interstitialPlacementIdAndroid;
    [SerializeField] private string incentivizedPlacementIdAndroid;

    public string GameId
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? gameIdIOS : gameIdAndroid; }
    }

    public string InterstitialPlacementId
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? interstitialPlacementIdIOS : interstitialPlacementIdAndroid; }
    }

    public string IncentivizedPlacementId
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? incentivizedPlacementIdIOS : incentivizedPlacementIdAndroid; }
    }
}
