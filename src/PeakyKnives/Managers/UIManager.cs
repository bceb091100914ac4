/*
 * Drives the menus and the in-game HUD. Notification handlers and button callbacks show or hide
 * canvases, panels and pop messages, and forward actions to GameManager, AudioManager and the
 * board and background controllers. Most transitions go through fade helpers that tween a
 * CanvasGroup's alpha with DOTween; the fade-in helpers keep the group non-interactive until the
 * fade finishes, and the canvas variants also toggle the Canvas and its GameObject. Awake resolves
 * scene references with FindObjectOfType and sets the initial layout, so Start can read level and
 * audio state afterwards. isSkinsMenuOpen decides whether Escape closes the skins view or opens
 * the exit dialog.
 */
using JalroTra;
using DG.Tweening;
using FantomLib;
using PeakyKnives.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace PeakyKnives.Managers
{
	public class UIManager : MonoBehaviour
	{
		#region editor fields
		// Background:
		[SerializeField] private BackgroundController background;

		// Canvases:
		[Header ("Canvases")]
		[SerializeField] private Canvas skinViewCanvas;
		[SerializeField] private Canvas mainMenuCanvas;
		[SerializeField] private Canvas levelPassedCanvas;
		[SerializeField] private Canvas popupCanvas;

		// PopMessages:
		[Header ("Pop Messages")]
		[SerializeField] private Image noKnivesLeftImage;
		[SerializeField] private Image noTimeLeft;

		// Panels:
		[Header ("Panels")]
		[SerializeField] private RectTransform gameplayTopPanel;
		[SerializeField] private RectTransform skinViewPanel;
		[SerializeField] private RectTransform secondChancePanel;

		// Gameplay stats:
		[Header ("Gameplay Stats")]
		[SerializeField] private Text scoreText;
		[SerializeField] private Text highScoreText;
		[SerializeField] private Text passedLevelNumberText;

		// Level progress:
		[Header ("Level Bar")]
		[SerializeField] private Image levelBar;
		[SerializeField] private Color levelBarHighlightColor;
		[SerializeField] private float levelBarHighlightDuration;
		[SerializeField] private AnimationCurve levelBarHighlightCurve;
		[SerializeField] private Text levelText;

		// Timer bar:
		[Header ("Timer Bar")]
		[SerializeField] private RectTransform timerBarFill;
		[SerializeField] private Color timerBarNormalColor;
		[SerializeField] private Color timerBarColorOnFill;
		[SerializeField] private Color timerBarDangerBlinkColor;
		[SerializeField] private float timerBarDangerBlinkFrequency;

		
		// Transitions:
		[Header ("Transitions")]
		[SerializeField] private Ease smallTransitionEase;
		[SerializeField] private float smallTransitionDuration;
		[SerializeField] private float canvasFadeDuration;

		// Buttons:
        [Header("Buttons")]
		[SerializeField] private CanvasGroup backButton;
        [SerializeField] private GameObject rateUsButtonAndroid;
        [SerializeField] private CanvasGroup tutorialButton;
        [SerializeField] private float buttonPressedScale;
		[SerializeField] private float buttonPressAnimationDuration;
		[SerializeField] private Image audioOnImage;
		[SerializeField] private Image vibrationOnImage;

        //ads and unlock buttons
		[Header("Android | IOS")]
		[SerializeField] private CanvasGroup noAdsButton;
		[SerializeField] private GameObject noAdsFlag;
		[SerializeField] private GameObject UnlockAllSkinsButton;

		// Dialog controllers:
		[Header ("Dialog Controllers")]
		[SerializeField] private YesNoDialogController rateUsDialogController;
        [SerializeField] private YesNoDialogController exitGameDialogController;
		#endregion

		#region constants
		/// <summary>
		/// Format string whose {0} is filled with the stored high score in OnShareButton.
		/// </summary>
		private static readonly string TWITTER_SHARE_TEXT = "twitter://post?text=OMG%21%20I%20scored%20{0}%20points%20in%20%23PeakyKnives%21%20%0D%0ACan%20you%20beat%20my%20score%3F%0D%0Ahttps%3A%2F%2Fapp.example%2Fshare";
        private static readonly string PLAY_STORE_LINK = "https://app.example/share";
		#endregion

		#region private fields
		private GameManager gameManager;
		private ThrowManager throwManager;
		private AudioManager audioManager;
		private LevelManager levelManager;
		private BoardController board;
		private SkinViewController skinViewController;
		private Image timerBarFillImage;
		/// <summary>
		/// Kept so the endless blink loop can be stopped when the danger state ends.
		/// </summary>
		private Tweener timerBarBlinkTween;
		/// <summary>
		/// Set only when the skins panel slide finishes, not when it starts.
		/// </summary>
		private bool isSkinsMenuOpen;
		#endregion

		#region Unity builtin methods
		private void Awake ()
		{
			// Event names match the private handlers below; OnScoreChange and OnNewHighScore take
			// the int value that comes with their event.
			NotificationManager.Subscribe (this, "OnGameStart");
			NotificationManager.Subscribe (this, "OnNoTimeLeft");
			NotificationManager.Subscribe (this, "OnNoKnivesLeft");
			NotificationManager.Subscribe (this, "OnGameOver");
			NotificationManager.Subscribe (this, "OnLevelUp");
			NotificationManager.Subscribe (this, "OnScoreChange");
			NotificationManager.Subscribe (this, "OnNewHighScore");
			NotificationManager.Subscribe (this, "OnSecondChance");
			NotificationManager.Subscribe (this, "OnSecondChanceAccept");
			NotificationManager.Subscribe (this, "OnSecondChanceSkip");
				

			gameManager = FindObjectOfType<GameManager> ();
			throwManager = FindObjectOfType<ThrowManager> ();
			audioManager = FindObjectOfType<AudioManager> ();
			levelManager = FindObjectOfType<LevelManager> ();
			board = FindObjectOfType<BoardController> ();
			skinViewController = FindObjectOfType<SkinViewController> ();
			// timerBarFill must carry an Image, which is tinted for the flash and blink effects.
			timerBarFillImage = timerBarFill.GetComponent<Image> ();
			InitUI ();
		}

		private void Start()
		{
			UpdateLevelText ();
			InitControlButtons ();
		}

		/* Check the user press the back button*/
		private void Update ()
		{
			// Escape is ignored while a popup, settings or socials panel is open; otherwise it
			// closes the skins view, or else shows the exit dialog when one is assigned.
			if (Input.GetKeyUp (KeyCode.Escape))
			{
				if(PopUpManager.IsPopupShown)
				{
					return;
				}

				if(BundledButtonsController.IsSettingsOpen || BundledButtonsController.IsSocialsOpen)
				{
					return;
				}

				if (isSkinsMenuOpen)
				{ 
					OnBackButton ();
				} 
				else if (exitGameDialogController)
				{
					exitGameDialogController.Show ();
				}
			}
		}
		#endregion

		private void InitControlButtons ()
		{
			audioOnImage.gameObject.SetActive (audioManager.IsAudioOn);
			vibrationOnImage.gameObject.SetActive (audioManager.IsVibrationOn);
		}

		private void InitUI ()
		{
			Input.multiTouchEnabled = false;
			timerBarFillImage.color = timerBarNormalColor;

			// Snaps to the main-menu layout without animation: back button hidden and inactive,
			// no-ads button fully visible and clickable.
			SetBackButtonActive (false, false);
			board.MoveToNormalPos (false);

			SetCanvasActive (skinViewCanvas, false);
			SetCanvasActive (popupCanvas, false);
			SetCanvasActive (levelPassedCanvas, false);
			// The top panel starts at anchored y 0, which SetTopPanelVisible treats as hidden.
			SetTopPanelVisible (false, false);

			Destroy (rateUsButtonAndroid);
		}

		/* Set Canvas activity (active or not)*/
		public void SetCanvasActive (Canvas canvas, bool state)
		{
			// Both the Canvas component and its GameObject are switched, so a disabled canvas
			// neither renders nor runs its children.
			canvas.enabled = state;
			canvas.gameObject.SetActive (state);
		}


		public void OnStartButton ()
		{
			gameManager.StartGame ();
		}

		public void OnNextLevelButton ()
		{
			FadeOutCanvas (levelPassedCanvas);
			board.Close (true);
			// OnNextLevel is fired before StartGame is requested, after the level-passed canvas
			// has begun fading and the board has begun closing.
			NotificationManager.FireEvent ("OnNextLevel");
			OnStartButton ();
		}

		private void OnGameStart ()
		{
			UpdateLevelProgressBar (0f);
			FadeOutCanvas (mainMenuCanvas);
            FadeOutCanvasGroup(tutorialButton);
			SetNoAdsButtonVisible (false);
			board.Close (true);
			SetTopPanelVisible (true, true);
		}

		private void OnNoTimeLeft ()
		{
			PopMessage (noTimeLeft);
		}

		private void OnNoKnivesLeft ()
		{
			PopMessage (noKnivesLeftImage);
		}

		private void PopMessage (Image popMessage)
		{
			// Killing running tweens lets a message be re-triggered mid-animation, and the
			// zero-duration fade resets alpha to fully opaque.
			popMessage.DOKill();
			popMessage.gameObject.SetActive (true);
			popMessage.DOFade (1f, 0f);
			
			// The current x scale becomes the target of a uniform pop from zero over 0.2 s, while
			// the message rises 1 unit and fades out over 1 s.
			float scaleX = popMessage.transform.localScale.x;
			float initialPosY = popMessage.transform.position.y;

			popMessage.transform.localScale = Vector3.zero;
			popMessage.transform.DOScale (scaleX, 0.2f).SetEase (Ease.InCirc);

			popMessage.transform.DOMoveY (initialPosY + 1f, 1f).SetEase (Ease.Linear);
			popMessage.DOFade (0f, 1f).SetEase (Ease.InQuint).OnComplete (() =>
			{
				popMessage.gameObject.SetActive (false);
				// Once faded out, the message is hidden and snapped back to its starting height
				// for the next pop.
				popMessage.transform.DOMoveY (initialPosY, 0f);
			});
		}

		private void OnSecondChance ()
		{
			
			// The second-chance panel appears 1 s after the event and becomes clickable only when
			// its fade-in ends.
			DOVirtual.DelayedCall (1f, () => 
			{
				secondChancePanel.gameObject.SetActive(true);
				FadeInCanvasGroup (secondChancePanel.GetComponent<CanvasGroup> ());
			});
		}

		private void OnSecondChanceAccept ()
		{
			FadeOutCanvasGroup (secondChancePanel.GetComponent<CanvasGroup> (), 1, () =>
			{
				secondChancePanel.gameObject.SetActive(false);
			});
		}

		private void OnSecondChanceSkip ()
		{
			FadeOutCanvasGroup (secondChancePanel.GetComponent<CanvasGroup> (), 1, () =>
			{
				secondChancePanel.gameObject.SetActive(false);
			});
		}

		private void OnGameOver ()
		{
			SetNoAdsButtonVisible (true);
			SetTopPanelVisible (false, true);
			UpdateLevelProgressBar (0f);

			// The menu returns after a 1 s delay, while the no-ads button and top panel change at
			// once.
			DOVirtual.DelayedCall (1f, () =>
			{
				board.MoveToNormalPos (true);
				FadeInCanvas (mainMenuCanvas);
				FadeInCanvasGroup (tutorialButton);
			});
		}
			
		public void UpdateLevelProgressBar (float amount)
		{
			// The fill is set at once; DOKill(true) completes any running highlight so the new
			// color tween starts from its end state.
			levelBar.fillAmount = amount;
			levelBar.DOKill (true);
			levelBar.DOColor (levelBarHighlightColor, levelBarHighlightDuration).SetEase (levelBarHighlightCurve);
		}

		public void SetTimerBarFill (float fillAmount)
		{
			// Only the x scale changes, so 0.25 shows a quarter-width bar; the pivot decides which
			// end stays fixed.
			timerBarFill.localScale = new Vector3 (fillAmount, 1f, 1f);
		}

		public void FlashTimerBar ()
		{
			timerBarFillImage.color = timerBarColorOnFill;
			timerBarFillImage.DOColor (timerBarNormalColor, 0.3f);
		}

		public void SetTimerBarBlink (bool blinkState)
		{
			if (blinkState)
			{
				// The color changes over half a period each way and yoyos forever: frequency 2
				// gives 0.25 s per half, i.e. two blinks per second.
				timerBarBlinkTween = timerBarFillImage.DOColor (timerBarDangerBlinkColor, 1f / timerBarDangerBlinkFrequency / 2f).SetLoops (-1, LoopType.Yoyo);
			} else
			{
				// The normal color is restored only if a blink tween was ever created.
				if (timerBarBlinkTween != null)
				{
					timerBarFillImage.color = timerBarNormalColor;
					timerBarBlinkTween.Kill ();
				}
			}
		}

		#region events
		private void OnScoreChange (int score)
		{
			scoreText.text = score.ToString();
		}

		private void OnNewHighScore (int highScore)
		{
			highScoreText.text = highScore.ToString();
		}

		private void OnLevelUp ()
		{
			UpdateLevelText ();
			UpdateLevelProgressBar (0f);
			board.Open (true);
			FadeInCanvas (levelPassedCanvas);
			SetTopPanelVisible (false, true);
		}
		#endregion

		#region canvas transitions
		/// <summary>
		/// speed divides canvasFadeDuration: with duration 0.4, speed 4 fades in 0.1 s.
		/// </summary>
		private void FadeInCanvasGroup (CanvasGroup canvasGroup, float speed = 1f, TweenCallback completeCallback = null)
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			canvasGroup.alpha = 0f;

			canvasGroup.DOFade (1f, canvasFadeDuration / speed).OnComplete (() =>
			{
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;

				if(completeCallback != null)
				{
					completeCallback();
				}
			});
		}

		private void FadeOutCanvasGroup (CanvasGroup canvasGroup, float speed = 1f, TweenCallback completeCallback = null)
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			// Alpha is forced to 1 first, so the fade always covers the full range even from a
			// half-faded state.
			canvasGroup.alpha = 1f;

			canvasGroup.DOFade (0f, canvasFadeDuration / speed).OnComplete (() =>
			{
				if(completeCallback != null)
				{
					completeCallback();
				}
			});
		}

		private void FadeInCanvas (Canvas canvas, float speed = 1f)
		{
			// The canvas must carry a CanvasGroup; it is activated before the fade so the tween
			// has something visible to fade.
			canvas.gameObject.SetActive (true);
			CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup> ();

			canvas.enabled = true;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			canvasGroup.alpha = 0f;

			canvasGroup.DOFade (1f, canvasFadeDuration / speed).OnComplete (() =>
			{
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
			});
		}

		private void FadeOutCanvas (Canvas canvas, float speed = 1f)
		{
			CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup> ();

			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			canvasGroup.alpha = 1f;

			canvas.DOKill (true);
			canvasGroup.DOFade (0f, canvasFadeDuration / speed).OnComplete (() =>
			{
				// Only after the fade does the canvas stop rendering and its GameObject turn off.
				canvas.enabled = false;
				canvas.gameObject.SetActive (false);
			});
		}
		#endregion

		#region misc
		private void SetTopPanelVisible (bool state, bool animate)
		{
			// Shown means slid down by its own height: with height 120 the target is -120, hidden
			// is 0.
			float targetPos = state ? -gameplayTopPanel.sizeDelta.y : 0f;

			if(animate)
			{
				gameplayTopPanel.DOAnchorPosY (targetPos, smallTransitionDuration).SetEase (smallTransitionEase);
			}
			else
			{
				gameplayTopPanel.anchoredPosition = new Vector2 (gameplayTopPanel.anchoredPosition.x, targetPos);
			}
		}

		private void UpdateLevelText ()
		{
			levelText.text = levelManager.CurrentLevelNumber.ToString();
			// The level-passed screen shows the previous number: with current level 5 it reads 4.
			passedLevelNumberText.text = (levelManager.CurrentLevelNumber - 1).ToString();
		}
		#endregion

		#region button events
		public void OnButtonDown (RectTransform target)
		{
			target.DOScale (buttonPressedScale, buttonPressAnimationDuration);
			audioManager.PlayClickSound();
		}

		public void OnPointerUp (RectTransform target)
		{
			target.DOScale (1f, buttonPressAnimationDuration);
		}

		public void ToggleVibration ()
		{
			audioManager.ToggleVibration ();

			// Play a vibration like iOS keyboard tap
			audioManager.Vibrate(Jalrotra.Haptic.ImpactFeedback.LIGHT, audioManager.IsVibrationOn);

			vibrationOnImage.gameObject.SetActive (audioManager.IsVibrationOn);
		}

		public void ToggleAudio ()
		{
			audioManager.ToggleAudio ();
			audioOnImage.gameObject.SetActive (audioManager.IsAudioOn);
		}

		public void OnSkinsButton ()
		{
			// Speed 4 fades the menu and tutorial button out four times faster than the skin view
			// fades in.
			FadeOutCanvas (mainMenuCanvas, 4f);
			FadeOutCanvasGroup (tutorialButton, 4f);
			FadeInCanvas (skinViewCanvas);

			board.Open (true, () =>
			{
				// The skin view is flagged open only when the board finishes opening.
				skinViewController.IsSkinViewOpen = true;
			});

			background.MoveLogoToSecondaryPosition ();
			SetBackButtonActive (true, true);
			// The panel starts 400 units below and slides up; until the slide ends,
			// isSkinsMenuOpen stays false, so Escape during the slide goes to the exit dialog.
			skinViewPanel.anchoredPosition = new Vector2 (skinViewPanel.anchoredPosition.x, -400f);

			skinViewPanel.DOAnchorPosY (0f, smallTransitionDuration).SetEase (Ease.OutCubic).OnComplete (() =>
			{
				isSkinsMenuOpen = true;
			});

			NotificationManager.FireEvent ("OnSkinsMenuOpen");
		}

		private void SetBackButtonActive (bool state, bool animate)
		{
			if(!animate)
			{
				noAdsButton.alpha = state ? 0 : 1;
				backButton.alpha =  state ? 1 : 0;
				// Without animation, the two buttons swap: the back button shows and takes clicks
				// exactly when the no-ads button does not.
				backButton.blocksRaycasts = state;
				noAdsButton.blocksRaycasts = !state;
				backButton.gameObject.SetActive (state);
			}
			else
			{
				// The back button ignores clicks during its fade and gets its final raycast and
				// active state only on completion.
				backButton.blocksRaycasts = false;

				if(state)
				{
					backButton.gameObject.SetActive (true);
				}

				backButton.DOFade (state ? 1 : 0, canvasFadeDuration).OnComplete (() =>
				{
					backButton.blocksRaycasts = state;
					backButton.gameObject.SetActive (state);
				});

				// The no-ads button keeps its raycasts while fading out when state is true, and
				// only regains them after fading in when state is false.
				noAdsButton.blocksRaycasts = state;
				noAdsButton.DOFade (state ? 0 : 1, canvasFadeDuration).OnComplete (() =>
				{
					noAdsButton.blocksRaycasts = !state;
				});
			}
		}

		private void SetNoAdsButtonVisible (bool visible)
		{
			// Killing earlier fades stops rapid show and hide calls from fighting over alpha.
			noAdsButton.DOKill ();
			noAdsButton.blocksRaycasts = visible;
			noAdsButton.DOFade (visible ? 1 : 0, smallTransitionDuration);
		}

		public void OnBackButton ()
		{
			FadeInCanvas (mainMenuCanvas);
			FadeInCanvasGroup (tutorialButton);
			FadeOutCanvas (skinViewCanvas);

			board.MoveToNormalPos (true, () =>
			{
				skinViewController.IsSkinViewOpen = false;
			});

			background.MoveLogoToMainPosition ();
			SetBackButtonActive (false, true);
			// Mirrors OnSkinsButton: the panel slides from 0 down to -400, and the Escape flag
			// clears only when the slide ends.
			skinViewPanel.anchoredPosition = new Vector2 (skinViewPanel.anchoredPosition.x, 0f);
			skinViewPanel.DOAnchorPosY (-400f, smallTransitionDuration).SetEase (Ease.OutCubic).OnComplete (() =>
			{
				isSkinsMenuOpen = false;
			});

			NotificationManager.FireEvent ("OnSkinsMenuClose");
		}
		#endregion

		#region platform specific methods
		public void OnLeaderboardButton ()
		{
			gameManager.ShowLeaderboard ();
		}

		public void OnPurchaseButton ()
		{
			Handheld.StartActivityIndicator ();
		}

		public void OnShareButton ()
		{
			// PlayerPrefs.GetInt returns 0 when no "HighScore" key has been saved yet.
			Application.OpenURL (string.Format (TWITTER_SHARE_TEXT, PlayerPrefs.GetInt ("HighScore")));
		}

		public void OnRateUsButton ()
		{
			print ("OnRateUsButton");
			rateUsDialogController.Show ();
		}

		public void OnRateUsDialogYes()
		{
			Application.OpenURL (PLAY_STORE_LINK);
		}

        public void OnExitGameDialogYes()
        {
            // Application.Quit has no effect in the Unity editor.
            Application.Quit();
        }
		#endregion
	}
}
