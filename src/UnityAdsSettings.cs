using UnityEngine;

/// <summary>
/// Inspector settings for Unity Ads; as with AdMobIds, only the Android values are returned.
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
        // Android id on every platform, so an iOS build would initialize with the Android game id.
        get { return gameIdAndroid; }
    }

    public string InterstitialPlacementId
    {
        get { return interstitialPlacementIdAndroid; }
    }

    public string IncentivizedPlacementId
    {
        get { return incentivizedPlacementIdAndroid; }
    }
}
