/*
 * Drives the popup canvas shared by three overlays: a sliding mini notice for newly unlocked
 * skins, a locked-skin detail popup with progress and a rewarded-video button, and a purchase
 * popup that shows one of two purchase buttons. Mini notices that arrive while one is on screen
 * wait in a queue and play in order once the current one slides out. Any show call switches the
 * canvas on. The mini notice and detail popup each switch it off on hide only when the other is
 * not also showing. Awake puts every panel into its hidden, non-interactive state.
 */
using DG.Tweening;
using PeakyKnives.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpManager : MonoBehaviour
{
    /// <summary>
    /// Set true at the start of ShowPopUp but cleared only after the hide fade finishes, so it
    /// stays true during the fade-out.
    /// </summary>
    public static bool IsPopupShown  { get; private set; }

    [SerializeField] private float               popupTransitionDuration     = .5f;
    [SerializeField] private float               popUpNormalScale            =  1f;
    [SerializeField] private float               miniPopupTransitionDuration = .25f;
    [SerializeField] private float               miniPopupDuration           = 2f;

    [SerializeField] private float               popUpInitialScale           = 0.2f;

    [SerializeField] private Ease                miniPopupShowEase;
    [SerializeField] private Ease                miniPopupHideEase;
    [SerializeField] private Ease                popupShowEase;
    [SerializeField] private Ease                popupHideEase;

    [Header("Purchase Popup")]
    [SerializeField] private GameObject          noAdsPurchaseButton;
    [SerializeField] private GameObject          unlockAllSkinsPurchaseButton;

    private     SkinManager              skinManager;
    private     UIManager                uiManager;
    private     AdsManager               adsManager; 

    [SerializeField] private Canvas              popupCanvas;
    [SerializeField] private RectTransform       miniPopup;
    [SerializeField] private CanvasGroup         popupPanel;
    [SerializeField] private CanvasGroup         purchasePanel;
    [SerializeField] private RectTransform       purchasePopup;
    [SerializeField] private RectTransform       popup;
    [SerializeField] private Image               knifeImage;
    [SerializeField] private Image               miniPopupKnifeImage;
    [SerializeField] private Text                popUpChallengeText;
    [SerializeField] private GameObject          progressIndicator;
    [SerializeField] private GameObject          conditionsWrapper;
    [SerializeField] private Text                progressText;
    [SerializeField] private Image               progressBar;
    [SerializeField] private Text                numberOfVideosLeftText;
    [SerializeField] private Button              watchVideoButton;

    /// <summary>
    /// Guards the single mini notice slot; newSkinQueue holds skins waiting for it.
    /// </summary>
    private          bool                     isMiniPopupShown;
    private          bool                     isUnsupportedDevice;
    private          Queue<SkinData>          newSkinQueue = new Queue<SkinData>();

    void Update()
    {
        // Escape closes the detail popup only; the purchase popup ignores it.
        if (Input.GetKeyUp(KeyCode.Escape) && IsPopupShown)
            HidePopUp();
    }

    public void ShowMiniPopup(SkinData skin, bool force = false)
    {
        // With force set, a notice shows even while another is running, bypassing the queue.
        if (!force && isMiniPopupShown)
        {
            newSkinQueue.Enqueue(skin);
            return;
        }
        
        uiManager.SetCanvasActive(popupCanvas, true);
        miniPopup.gameObject.SetActive(true);
        isMiniPopupShown = true;

        miniPopupKnifeImage.sprite = skin.KnifeSprite;

        miniPopup
            .DOAnchorPosX(0f, miniPopupTransitionDuration)
            .SetEase(miniPopupShowEase)
            .OnComplete(() =>
            {
                // Once slid in, the notice waits miniPopupDuration, then slides left by its own
                // width so it sits fully off-screen. With the defaults, it takes 0.25 s in, stays
                // 2 s, and takes 0.25 s out.
                miniPopup
                    .DOAnchorPosX(-miniPopup.rect.width, miniPopupTransitionDuration)
                    .SetEase(miniPopupHideEase)
                    .SetDelay(miniPopupDuration)
                    .OnComplete(() =>
                    {
                        isMiniPopupShown = false;
                        miniPopup.gameObject.SetActive(false);
                        if (!IsPopupShown) uiManager.SetCanvasActive(popupCanvas, false);

                        // Each finished notice starts the next queued one, so a burst of unlocks
                        // plays back one after another.
                        DequeueMiniPopUps();
                    });
            });
    }

    private void DequeueMiniPopUps()
    {
        if (newSkinQueue.Count > 0)
            ShowMiniPopup(newSkinQueue.Dequeue());
    }

    public void ShowPopUp(SkinData skin, int skinId, bool unlocked = false)
    {
        uiManager.SetCanvasActive(popupCanvas, true);
        IsPopupShown = true;
        popupPanel.gameObject.SetActive(true);
        // Resetting to the small scale before tweening to normal scale gives the grow-in effect on
        // every show.
        popup.localScale = Vector3.one * popUpInitialScale;

        popupPanel
            .DOFade(1f, popupTransitionDuration)
            .OnComplete(() => 
            { 
                // The panel accepts input only once the fade-in completes, so taps during the
                // transition are not received.
                popupPanel.blocksRaycasts = true;
                popupPanel.interactable = true;
            })
            .SetEase(popupShowEase);

        popup
            .DOScale(popUpNormalScale, popupTransitionDuration)
            .SetEase(popupShowEase);

        knifeImage.sprite                = skin.KnifeSprite;
        // The image copies the knife prefab's x scale uniformly, and demoRotated skins are tilted
        // 30 degrees about z.
        knifeImage.transform.localScale  = Vector3.one * skin.knifePrefab.transform.localScale.x;
        knifeImage.transform.eulerAngles = new Vector3(0, 0, skin.demoRotated ? 30 : 0);

        popUpChallengeText.text = skin.conditionText;

        // The progress bar only appears for greater-than style conditions, filled from the skin's
        // own progress values.
        if (skin.IsConditionTypeGreater)
        {
            progressIndicator.SetActive(true);
            progressText.text = skin.GetProgressString();
            progressBar.fillAmount = skin.GetUnlockedProgress();
        }

        else
            progressIndicator.SetActive(false);

        numberOfVideosLeftText.text = skinManager.GetRemainingNumberOfAdVideosToUnlock(skinId).ToString();

        // Clearing old listeners keeps the button tied to only the skin on display. Without it,
        // each showing would add another reward callback for an earlier skin id.
        watchVideoButton.onClick.RemoveAllListeners();
        watchVideoButton.onClick.AddListener(() =>
        {
            adsManager.ShowRewardedVideoAd(() => { skinManager.RecordVideoAdWatched(skinId); });
        });
    }

    public void ShowNoAdsPopUp()
    {
        unlockAllSkinsPurchaseButton.SetActive(false);
        noAdsPurchaseButton.SetActive(true);
        ShowPurchasePopup();
    }

    public void ShowUnlockAllSkinsPopUp()
    {
        unlockAllSkinsPurchaseButton.SetActive(true);
        noAdsPurchaseButton.SetActive(false);
        ShowPurchasePopup();
    }

    private void ShowPurchasePopup()
    {
        uiManager.SetCanvasActive(popupCanvas, true);
        purchasePopup.localScale = Vector3.one * popUpInitialScale;
        purchasePanel.gameObject.SetActive(true);
        purchasePopup.DOScale(popUpNormalScale, popupTransitionDuration).SetEase(popupShowEase);
        
        purchasePanel.DOFade(1, popupTransitionDuration)
        .OnComplete(() => {
            purchasePanel.blocksRaycasts = true;
            purchasePanel.interactable = true;
        })
        .SetEase(popupShowEase);
    }

    public void HidePurchasePopup()
    {
        purchasePopup.DOScale(popUpInitialScale, popupTransitionDuration).SetEase(popupHideEase);

        purchasePanel.blocksRaycasts = false;
        purchasePanel.interactable = false;

        purchasePanel.DOFade(0, popupTransitionDuration)
        .OnComplete(() => 
        { 
            purchasePanel.gameObject.SetActive(false); 
        }).SetEase(popupHideEase);
    }

    public void UpdateRewardedVideoButton(int skinId)
    {
        int numberOfVideosLeft = skinManager.GetRemainingNumberOfAdVideosToUnlock(skinId);
        // When no videos remain, the text keeps its previous value instead of showing zero or a
        // negative count.
        if(numberOfVideosLeft <= 0) 
        {
            return;
        }

        numberOfVideosLeftText.text = numberOfVideosLeft.ToString();
    }

    public void HidePopUp(bool animate = true)
    {
        // With animate false, both tweens run with zero duration, so the popup hides at once.
        float duration = animate ? popupTransitionDuration : 0f;
        popup.DOScale(popUpInitialScale, duration).SetEase(popupHideEase);

        // Input is cut off before the fade starts, so the closing popup cannot be pressed again.
        popupPanel.blocksRaycasts = false;
        popupPanel.interactable = false;
        popupPanel
            .DOFade(0f, duration)
            .SetEase(popupHideEase)
            .OnComplete(() =>
            {
                IsPopupShown = false;
                if (!isMiniPopupShown) uiManager.SetCanvasActive(popupCanvas, false);
            });
    }

    private void OnSkinUnlocked()
	{
		HidePopUp();
	}

    private void Awake()
    {
        NotificationManager.Subscribe(this, "OnSkinUnlocked");
        skinManager = FindObjectOfType<SkinManager>();
        uiManager   = FindObjectOfType<UIManager>();
        adsManager = FindObjectOfType<AdsManager>();

        uiManager.SetCanvasActive(popupCanvas, false);
        
        popupPanel.alpha               = 0f;
        popupPanel.blocksRaycasts      = false;
        popupPanel.interactable        = false;
        popupPanel.gameObject.SetActive(false);

        miniPopup.gameObject.SetActive(false);

        popup.localScale = Vector3.one * popUpInitialScale;

        // The purchase panel is reset to hidden only when it is assigned.
        if (purchasePanel)
        {
            purchasePanel.alpha            = 0f;
            purchasePanel.blocksRaycasts   = false;
            purchasePanel.interactable     = false;
            purchasePanel.gameObject.SetActive(false);
        }     
    }
}
