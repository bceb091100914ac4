/*
 * Handles the continue offer that starts on the second-chance event: it pulses the play button and
 * drains a timer ring. If the ring empties first, the sequence's completion runs the skip path,
 * which fires the skip and game-over events. Accepting requires a rewarded video to be available;
 * it stops the countdown and fires the accept event only from the ad's callback. The static flag
 * marks the offer as spent until a game over or level up clears it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PeakyKnives.Managers
{
public class SecondChanceController : MonoBehaviour
{
    public  static bool               IsSecondChanceUsed { get; private set; }

    [SerializeField] private Transform          playButtonTransform;
    [SerializeField] private Image              playTimerImage;
    
    [SerializeField, Range(1, 2)] 
    private float               playButtonMaxScale;
    [SerializeField] private float              startDelay;
    [SerializeField] private float              animDuration;
    [SerializeField] private int                scaleAnimationCycles;

    private          Sequence                   secondChanceSequence;
    private          AdsManager                 adsManager;

    private void Awake()
    {
        NotificationManager.Subscribe(this, "OnSecondChance");
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnLevelUp");
        adsManager = FindObjectOfType<AdsManager>();
    }

    private void OnSecondChance()
    {
        IsSecondChanceUsed = true;

        playButtonTransform.localScale = Vector3.one;
        playTimerImage.fillAmount      = 1f;

        // Each scale leg lasts animDuration / scaleAnimationCycles / 2 and runs
        // scaleAnimationCycles * 2 yoyo legs, so both tracks end together. For example, with
        // animDuration 4 and 2 cycles, four 1-second legs match the 4-second fill drain.
        secondChanceSequence = DOTween.Sequence();
        secondChanceSequence
            .Insert(0f, playButtonTransform
                          .DOScale(playButtonMaxScale, animDuration/scaleAnimationCycles / 2)
                          .SetLoops(scaleAnimationCycles * 2, LoopType.Yoyo)
                          .SetEase(Ease.InOutSine))
            .Insert(0f, playTimerImage.DOFillAmount(0f, animDuration).SetEase(Ease.Linear))
            .SetDelay(startDelay)
            .OnComplete(OnSecondChanceSkipButton);
    }

    private void OnGameOver()
    {
        IsSecondChanceUsed = false;
    }

    private void OnLevelUp()
    {
        IsSecondChanceUsed = false;
    }

    public void OnSecondChanceAcceptButton()
    {
        // With no ad ready, the press does nothing and the countdown keeps running toward skip.
        if(!adsManager.IsRewardedVideoAvailable)
        {
            return;
        }
        secondChanceSequence.Kill();
        adsManager.ShowRewardedVideoAd(() => { NotificationManager.FireEvent("OnSecondChanceAccept"); });
    }

    public void OnSecondChanceSkipButton()
    {
        secondChanceSequence.Kill();
        NotificationManager.FireEvent("OnSecondChanceSkip");
        NotificationManager.FireEvent("OnGameOver");
    }
}
}
