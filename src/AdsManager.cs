/*
 * Runs the game's ads from notifications it subscribes to: an AdMob banner at start, an
 * interstitial on every third game over, Unity Ads rewarded videos on request, and a Tapdaq native
 * ad shown as a sliding cross-promo panel. Awake reads the saved no-ads flag and either hides ads
 * or initializes AdMob and loads the first interstitial, while Unity Ads and Tapdaq start in both
 * cases. Tapdaq reports through TDCallbacks handlers registered in OnEnable: a loaded config
 * requests the large native ad, its availability fetches it, and its loaded texture becomes the
 * panel's sprite. Only after that can the panel slide in on game over, level up or skins menu
 * close. The no-ads purchase callback sets the flag, saves it and removes the banner and the
 * no-ads button.
 */
using UnityEngine;
using UnityEngine.UI;

using GoogleMobileAds;
using GoogleMobileAds.Api;
using Tapdaq;
using PeakyKnives.Managers;
using PeakyKnives.Utility;
using UnityEngine.Advertisements;
using DG.Tweening;

public class AdsManager : MonoBehaviour
{
    [SerializeField] private AdMobIds adMobIds;
    [SerializeField] private UnityAdsSettings unityAdsSettings;

    [SerializeField] private string placementTag;
    [SerializeField] private Image smallCrossPromoImage;
    [SerializeField] private RectTransform largeCrossPromoObject;
    [SerializeField] private Image largeCrossPromoImage;
    [SerializeField] private GameObject noAdsButton;

    /// <summary>
    /// Both the load requests and OnAdAvailable compare against these two types, so changing one
    /// changes which ad goes to which slot.
    /// </summary>
    private static readonly TDNativeAdType smallPromoAdType = TDNativeAdType.IN_GAME_SMALL;
    private static readonly TDNativeAdType largePromoAdType = TDNativeAdType.EXIT_SCREEN_LARGE;
    /// <summary>
    /// Viewport applied to the main camera while a banner is shown.
    /// </summary>
    private static readonly Rect cameraRectWithBanner = new Rect(0f, 0f, 1f, 1f);

    private SkinManager skinManager;
    private PopUpManager popupManager;

    /// <summary>
    /// Counts game overs since launch; it is not saved.
    /// </summary>
    private int gameOverCounter = 0;

    private int ScreenHeightDP
    {
        // Converts pixel height to density-independent units at 160 dpi, e.g. 1920 px at 480 dpi
        // gives 1920 * 160 / 480 = 640.
        get { return (int)(Screen.height * 160 / Screen.dpi); }
    }

    private int SmartBannerSize
    {
        get
        {
            if (ScreenHeightDP < 400)
            {
                return 32;
            }

            if (ScreenHeightDP < 720)
            {
                return 50;
            }

            return 90;
        }
    }

    private bool isTapDaqReady = false;
    private bool noAdsEnabled = false;

    private TDNativeAd smallNativeAd;
    private TDNativeAd largeNativeAd;
    private BannerView bannerView;
    private InterstitialAd admobInterstitial;
    private bool isBannerShown = false;
    private int PixelsToDIP(int pixels)
    {
        return pixels / DeviceDisplay.scaleFactor;
    }

    public bool IsRewardedVideoAvailable
    {
        get { return Advertisement.IsReady(); }
    }

    private void Awake()
    {
        // Each string names a private handler method below, so renaming a handler means updating
        // its subscription here.
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnGameStart");
        NotificationManager.Subscribe(this, "OnSkinsMenuClose");
        NotificationManager.Subscribe(this, "OnSkinsMenuOpen");
        NotificationManager.Subscribe(this, "OnLevelUp");

        // Must run before the no-ads branch, because HideAllAds uses popupManager.
        skinManager = FindObjectOfType<SkinManager>();
        popupManager = FindObjectOfType<PopUpManager>();

        // With the saved flag, AdMob is never initialized and admobInterstitial stays unset;
        // ShowInterstitialAd's early return on noAdsEnabled is what keeps it from being used.
        if (PlayerPrefs.GetInt("NoAdsEnabled", 0) > 0 || noAdsEnabled)
        {
            noAdsEnabled = true;

            // Passes false because the flag is already saved.
            HideAllAds(false);
        }
        else
        {
            MobileAds.Initialize(adMobIds.GameId);
            ReloadAdMobInterstitial();
        }

        Advertisement.Initialize(unityAdsSettings.GameId);
        AdManager.Init();
    }

    private void Start()
    {
        ShowBannerAd();
        // Starts with the panel off screen and disabled, with no tween.
        HideCrossPromoObjects(false);
    }

    private void OnGameOver()
    {
        ShowCrossPromoObjects();

        // Pre-increment makes the 3rd, 6th, 9th game over try an interstitial.
        if (++gameOverCounter % 3 == 0)
        {
            ShowInterstitialAd();
        }
    }

    private void OnLevelUp()
    {
        ShowCrossPromoObjects();
    }

    private void OnGameStart()
    {
        HideCrossPromoObjects(true);

        // Before the config has loaded, OnTapdaqConfigLoaded makes the first request instead.
        if (isTapDaqReady)
        {
            // Requests a fresh large ad each round so the next promo shows a new one.
            LoadTapDaqAds(true);
        }
    }

    private void OnSkinsMenuOpen()
    {
        HideCrossPromoObjects(false);
    }

    private void OnSkinsMenuClose()
    {
        ShowCrossPromoObjects();
    }

    private void HideCrossPromoObjects(bool animate = false)
    {
        // Target x is the panel's scaled width to the left, e.g. width 400 at scale 0.8 gives
        // -320, putting it fully off its anchor.
        Vector2 endPosition = new Vector2(-largeCrossPromoObject.rect.width * largeCrossPromoObject.localScale.x, largeCrossPromoObject.anchoredPosition.y);
        if (animate)
        {
            // The panel is disabled only when the 0.5 s slide finishes.
            largeCrossPromoObject.DOAnchorPos(endPosition, 0.5f, false).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                largeCrossPromoObject.gameObject.SetActive(false);
            });
        }
        else
        {
            // Without animation it disappears at once and jumps to the hidden spot.
            largeCrossPromoObject.gameObject.SetActive(false);
            largeCrossPromoObject.anchoredPosition = endPosition;
        }
    }

    private void ShowCrossPromoObjects()
    {
        // Stays false until DisplayNativeAd has set a large ad's sprite, so an empty panel never
        // slides in.
        if (!isTapdaqAdLoaded)
        {
            return;
        }

        largeCrossPromoObject.gameObject.SetActive(true);

        // Kills any running hide without completing it, so its OnComplete cannot disable the panel
        // after this show.
        largeCrossPromoObject.DOKill();
        largeCrossPromoObject.DOAnchorPosX(0f, 0.5f, false).SetEase(Ease.OutExpo);
    }

    private void ShowBannerAd()
    {
        if (noAdsEnabled) { return; }

        // Screens taller than 720 dp get the fixed banner size and others the smart banner, e.g.
        // 640 dp gets SmartBanner.
        bannerView = new BannerView(adMobIds.BannerAdId, ScreenHeightDP > 720 ? AdSize.Banner : AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        isBannerShown = true;
        RearrangeForBannerAd(true);
    }

    private void HideBannerAd(bool destroy = false)
    {
        // Makes repeat calls, and calls when no banner was made, do nothing, as in the no-ads path
        // of Awake.
        if (!isBannerShown) { return; }

        RearrangeForBannerAd(false);
        bannerView.Hide();

        if (destroy)
        {
            bannerView.Destroy();
        }

        isBannerShown = false;

    }

    private void ShowInterstitialAd()
    {
        if (noAdsEnabled) { return; }

        // AdMob is tried only when the saved play count is even and its ad has loaded; otherwise
        // Unity Ads is used if ready, else nothing shows.
        if (PlayerPrefs.GetInt("TimesPlayed", 0) % 2 == 0 && admobInterstitial.IsLoaded())
        {
            admobInterstitial.Show();
            // A shown AdMob interstitial is not reused, so a new one is created and loaded for the
            // next turn.
            ReloadAdMobInterstitial();
        }
        else if (Advertisement.IsReady())
        {
            Advertisement.Show(unityAdsSettings.InterstitialPlacementId);
        }
    }

    private void ReloadAdMobInterstitial()
    {
        admobInterstitial = new InterstitialAd(adMobIds.InterstitialAdId);
        AdRequest request = new AdRequest.Builder().Build();
        admobInterstitial.LoadAd(request);
    }

    private void RearrangeForBannerAd(bool bannerShown)
    {
        if (bannerShown)
        {
            Camera.main.rect = cameraRectWithBanner;
        }
        else
        {
            Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    public void ShowRewardedVideoAd(System.Action onFinish)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            // Skipped or failed videos don't invoke onFinish; if no ad is ready, nothing is shown
            // and onFinish never runs.
            if (result == ShowResult.Finished)
            {
                onFinish.Invoke();
            }
        };

        if (Advertisement.IsReady())
        {
            Advertisement.Show(unityAdsSettings.IncentivizedPlacementId, options);
        }
    }

    private void OnEnable()
    {
        // Paired with OnDisable so a disabled manager gets no Tapdaq events.
        TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad += OnTapdaqConfigFailToLoad;
        TDCallbacks.AdAvailable += OnAdAvailable;
    }

    private void OnDisable()
    {
        TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad -= OnTapdaqConfigFailToLoad;
        TDCallbacks.AdAvailable -= OnAdAvailable;
    }

    private void OnTapdaqConfigLoaded()
    {
        LoadTapDaqAds(true);
        // The flag is set after the first request, so OnGameStart adds its own reloads only once
        // the config is loaded.
        isTapDaqReady = true;
    }

    private void OnTapdaqConfigFailToLoad(TDAdError error)
    {
    }

    /// <summary>
    /// null loads both ad types, true only the large one, false only the small one.
    /// </summary>
    private void LoadTapDaqAds(bool? large)
    {
        if (large == null)
        {
            AdManager.LoadNativeAdvertForTag(placementTag, smallPromoAdType);
            AdManager.LoadNativeAdvertForTag(placementTag, largePromoAdType);
        }
        else if (large == true)
        {
            AdManager.LoadNativeAdvertForTag(placementTag, largePromoAdType);
        }
        else
        {
            AdManager.LoadNativeAdvertForTag(placementTag, smallPromoAdType);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Forwards pause and resume to Tapdaq.
        AdManager.OnApplicationPause(pauseStatus);
    }

    private void OnAdAvailable(TDAdEvent e)
    {
        // Ignores ads for other types or tags.
        if (e.adType == "NATIVE_AD" && e.tag == placementTag)
        {
            if (e.GetNativeEventType() == smallPromoAdType)
            {
                smallNativeAd = AdManager.GetNativeAd(smallPromoAdType, placementTag);
                ShowNativeAd(smallPromoAdType);
            }
            else if (e.GetNativeEventType() == largePromoAdType)
            {
                largeNativeAd = AdManager.GetNativeAd(largePromoAdType, placementTag);
				ShowNativeAd(largePromoAdType);
            }
        }
    }

    bool isTapdaqAdLoaded = false;

    private void DisplayNativeAd(TDNativeAd nativeAd, RectTransform imageWrapper, Image image, TDNativeAdType nativeAdType)
    {
        // Called from the texture-load callback, so the texture should already be present.
        Texture2D promoTexture = nativeAd.texture;
        if (promoTexture == null)
        {
            Debug.LogError("Texture not loaded");
            return;
        }

        // Sizes the image from the ad type before giving it the texture as its sprite.
        image.rectTransform.sizeDelta = nativeAdType.ToVector2();
        image.sprite = Sprite.Create(promoTexture, new Rect(0f, 0f, promoTexture.width, promoTexture.height), new Vector2(0.5f, 0.5f));

        // Lets ShowCrossPromoObjects slide the panel in from now on.
        isTapdaqAdLoaded = true;
    }

    public void ShowNativeAd(TDNativeAdType adType)
    {
        if (adType == smallPromoAdType)
        {
            // The small ad's texture only triggers an impression; it is not put into any image.
            smallNativeAd.LoadTexture((obj) =>
            {
                AdManager.SendNativeImpression(smallNativeAd);
            });
        }
        else if (adType == largePromoAdType)
        {
			// Frees assets left unused, such as sprites from earlier promos, before loading
			// another texture.
			Resources.UnloadUnusedAssets ();
            largeNativeAd.LoadTexture((obj) =>
            {
                DisplayNativeAd(obj, largeCrossPromoObject, largeCrossPromoImage, adType);
                AdManager.SendNativeImpression(largeNativeAd);
            });
        }
    }

    /// <summary>
    /// Reports a click on the large or the small promo to Tapdaq.
    /// </summary>
    public void OnPromoClick(bool isLarge)
    {
        if (isLarge)
        {
            AdManager.SendNativeClick(largeNativeAd);
        }
        else
        {
            AdManager.SendNativeClick(smallNativeAd);
        }
    }
    public void OnNoAdsPurchaseCompleted()
    {
        // Stops the spinner on both success and failure.
        Handheld.StopActivityIndicator();

        noAdsEnabled = true;
        // Passes true so the no-ads state lasts across launches.
        HideAllAds(true);
    }

    public void OnNoAdsPurchaseFailed()
    {
        Handheld.StopActivityIndicator();
    }

    private void HideAllAds(bool save)
    {
        popupManager.HidePurchasePopup();

        if (save)
        {
            PlayerPrefs.SetInt("NoAdsEnabled", 1);
        }

        // Hides without destroying the banner.
        HideBannerAd();
        noAdsButton.SetActive(false);
    }
}
