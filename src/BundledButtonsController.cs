/*
 * Opens and closes two groups of menu buttons over a darkened background. Opening moves every
 * child of a bundle into a shared foreground wrapper with staggered tweens: settings buttons fan
 * out along an arc and social buttons stack in a column. It also shows a collapse button and a
 * fader. Closing, which Escape also triggers, moves every child of that wrapper back into the
 * matching stored bundle. Two static flags record which group is open. Each flag turns on only
 * when the fader finishes fading in and turns off when it finishes fading out, so Escape does
 * nothing while a group is still opening.
 */
using PeakyKnives.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;
using PeakyKnives.ScriptableObjects;

public class BundledButtonsController : MonoBehaviour {
    /// <summary>
    /// Static, so every instance shares them. OnCloseForeground reads them to decide which bundle
    /// receives the wrapper's children.
    /// </summary>
    public static bool IsSocialsOpen = false;
    public static bool IsSettingsOpen = false;

    // +++ Background
    [SerializeField] private Image backgroundFader;


    /// <summary>
    /// openingRadius is how far each settings button travels from its start position, in anchored
    /// units.
    /// </summary>
    [Header("Bundled Buttons")]
    [SerializeField] private float openingRadius;
    /// <summary>
    /// Angle in degrees between neighbouring settings buttons on the arc.
    /// </summary>
    [SerializeField, Range(0, 180)] private float marginAngle;
    /// <summary>
    /// Vertical spacing between social buttons in their column.
    /// </summary>
    [SerializeField] private float linearMargin;
    
    // Object storing the buttons before opening them, this way they can be grouped for better organization
    [SerializeField] private Transform settingsBundleTransform;
    /// <summary>
    /// Closing reparents the wrapper's children into one of these two, depending on which flag is
    /// set, not into the bundle passed when opening.
    /// </summary>
    [SerializeField] private Transform socialBundleTransform;

    // Wrapper for the bundle
    [SerializeField] private Transform foregroundBundleWrapper;
    /// <summary>
    /// Placed at the first button's start position and faded in on open, then faded out on close.
    /// </summary>
    [SerializeField] private RectTransform foregroundCollapseBtn;

    /// <summary>
    /// Has an effect only after a fade-in has completed and set one of the flags.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (IsSocialsOpen || IsSettingsOpen)
                OnCloseForeground();
        }
    }
    
    public void OnSettingsButton(Transform bundleTransform) {
        // Disable background button
        backgroundFader.GetComponent<Button>().interactable = false;

        // Move settings buttons to foreground
        Transform[] settingsBtnsInBundleTransform = new Transform[bundleTransform.childCount];
        // Centres the fan on straight up. With 3 buttons and marginAngle 30, the start is 30° +
        // 90° = 120°, so the buttons land at 120°, 90° and 60°.
        float foregroundStartingAngle = ((settingsBtnsInBundleTransform.Length - 1) * marginAngle / 2f) * Mathf.Deg2Rad + Mathf.PI / 2f;
        for (int i = 0; i < settingsBtnsInBundleTransform.Length; i++) {
            // Always index 0, because SetParent removes the child from the bundle and the next one
            // shifts into index 0.
            settingsBtnsInBundleTransform[i] = bundleTransform.GetChild(0);
            settingsBtnsInBundleTransform[i].SetParent(foregroundBundleWrapper);
            settingsBtnsInBundleTransform[i].localScale = Vector3.one;
            RectTransform rectTrans = settingsBtnsInBundleTransform[i].GetComponent<RectTransform>();
            rectTrans.gameObject.SetActive(true);

            // Set pos
            CanvasGroup group = settingsBtnsInBundleTransform[i].GetComponent<CanvasGroup>();
            // Hidden and not clickable until its own fade completes, so a button cannot be pressed
            // while it is still moving.
            group.alpha = 0;
            group.interactable = false;
            float angle = foregroundStartingAngle - i * marginAngle * Mathf.Deg2Rad;
            // Offset from wherever the button sits after reparenting, openingRadius away along the
            // angle.
            Vector2 position = rectTrans.anchoredPosition + new Vector2(Mathf.Cos(angle) * openingRadius, Mathf.Sin(angle) * openingRadius);

            // Set anim position
            rectTrans.DOAnchorPos(position, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f);
            // Each button starts 0.1 s after the previous one.
            group.DOFade(1, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f).OnComplete(() => { group.interactable = true; });
        }

        // Show back
        foregroundCollapseBtn.anchoredPosition = settingsBtnsInBundleTransform[0] ? settingsBtnsInBundleTransform[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;
        foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

        // Show background fader
        backgroundFader.gameObject.SetActive(true);
        // The fader's button stays disabled until this fade completes, which blocks a close during
        // opening.
        backgroundFader.DOFade(0.8f, 0.25f).OnComplete(() => {
            IsSettingsOpen = true;
            backgroundFader.GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Same flow as OnSettingsButton, but it stacks the buttons vertically with an InOutQuint ease
    /// and sets IsSocialsOpen.
    /// </summary>
    public void OnSocialButton(Transform bundleTransform) {
        // Disable background button
        backgroundFader.GetComponent<Button>().interactable = false;

        // Move social buttons to foreground
        Transform[] socialBtnsInBundleTransform = new Transform[bundleTransform.childCount];
        for (int i = 0; i < socialBtnsInBundleTransform.Length; i++) {
            socialBtnsInBundleTransform[i] = bundleTransform.GetChild(0);
            socialBtnsInBundleTransform[i].SetParent(foregroundBundleWrapper);
            socialBtnsInBundleTransform[i].localScale = Vector3.one;
            RectTransform rectTrans = socialBtnsInBundleTransform[i].GetComponent<RectTransform>();
            rectTrans.gameObject.SetActive(true);

            // Set pos
            CanvasGroup group = socialBtnsInBundleTransform[i].GetComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = false;
            // With 3 buttons and linearMargin 100, the offsets are 350, 250 and 150, so the first
            // child ends highest.
            Vector2 position = rectTrans.anchoredPosition + new Vector2(0, (((socialBtnsInBundleTransform.Length - i) + 0.5f) * linearMargin));

            // Set anim position
            rectTrans.DOAnchorPos(position, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f);
            group.DOFade(1, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f).OnComplete(() => { group.interactable = true; });
        }

        // Show back
        foregroundCollapseBtn.anchoredPosition = socialBtnsInBundleTransform[0] ? socialBtnsInBundleTransform[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;
        foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

        // Show background fader
        backgroundFader.gameObject.SetActive(true);
        backgroundFader.DOFade(0.8f, 0.25f).OnComplete(() => {
            IsSocialsOpen = true;
            backgroundFader.GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Settings is checked first if both flags are set.
    /// </summary>
    public void OnCloseForeground() {
        if (IsSettingsOpen) {
            // Disable background button
            backgroundFader.GetComponent<Button>().interactable = false;

            // Move settings buttons to stored bundle
            int childCount = foregroundBundleWrapper.childCount;
            // The count is captured up front because each reparent shrinks the wrapper. Every
            // child of the wrapper is moved, whatever it is.
            for (int i = 0; i < childCount; i++) {
                Transform settingsBtn = foregroundBundleWrapper.GetChild(0);
                settingsBtn.SetParent(settingsBundleTransform);
                settingsBtn.localScale = Vector3.one;
                CanvasGroup group = settingsBtn.GetComponent<CanvasGroup>();
                RectTransform rectTrans = settingsBtn.GetComponent<RectTransform>();
                // Tweens back to the origin of the bundle it was just parented to.
                rectTrans.DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay(i * 0.1f);
                group.DOFade(0, 0.3f).SetDelay(i * 0.1f).OnComplete(() => { group.interactable = false; });
            }

            // Fade out background
            foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
            // Each button delays 0.1 s more than the one before, so the fader starts fading 0.1 s
            // after the last button begins retracting. The flag stays set until this fade ends.
            backgroundFader.DOFade(0, 0.25f).SetDelay(childCount * 0.1f).OnComplete(() => {
                backgroundFader.gameObject.SetActive(false);
                IsSettingsOpen = false;
            });
        }
        else if (IsSocialsOpen) {
            // Disable background button
            backgroundFader.GetComponent<Button>().interactable = false;

            // Move social buttons to stored bundle
            int childCount = foregroundBundleWrapper.childCount;
            for (int i = 0; i < childCount; i++) {
                Transform socialBtn = foregroundBundleWrapper.GetChild(0);
                socialBtn.SetParent(socialBundleTransform);
                socialBtn.localScale = Vector3.one;
                CanvasGroup group = socialBtn.GetComponent<CanvasGroup>();
                RectTransform rectTrans = socialBtn.GetComponent<RectTransform>();
                // Delays run in reverse. With 3 buttons, wrapper child 0 waits 0.2 s and the last
                // child waits 0 s, so the lowest button of the column retracts first.
                rectTrans.DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay((childCount - i - 1) * 0.1f);
                group.DOFade(0, 0.3f).SetDelay((childCount - i - 1) * 0.1f).OnComplete(() => { group.interactable = false; });
            }

            // Fade out background
            foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
            backgroundFader.DOFade(0, 0.25f).SetDelay(childCount * 0.1f).OnComplete(() => {
                backgroundFader.gameObject.SetActive(false);
                IsSocialsOpen = false;
            });
        }
    }
}
