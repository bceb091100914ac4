/*
 * Runs a first-play tutorial on game start. It dims the screen, disables aiming and pauses the
 * timer, then repeatedly animates a hand and reticle from the throw position toward a target
 * supplied by TargetManager, for a set number of phases. Each phase waits for a persistent target
 * and replays the demonstration until that target is destroyed. Completion resumes the timer,
 * clears the static isInTutorial flag and stores "TutorialPassed" in PlayerPrefs, so later starts
 * skip the tutorial unless OnTutorialButton clears the in-memory flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PeakyKnives.Utility;

namespace PeakyKnives.Managers
{
    public class TutorialManager : MonoBehaviour
    {
        //variables
        public static bool isInTutorial = false;
        [SerializeField] private Transform handTransform = null;
        [SerializeField] private Transform reticleTranform = null;
        [SerializeField] private Transform throwPositionTransform = null;
        [SerializeField] private SpriteRenderer fadeImage = null;
        [SerializeField] private int tutorialPhases = 0;
        [SerializeField][Range(0,1)]private float fadeOpacity = 0;
        [SerializeField] private float handMoveAnimDuration = 0;
        [SerializeField] private float holdAnimDuration = 0;
        [SerializeField] private float startDelay = 0;
        [SerializeField] private float cicleDelay = 0;

        //cached references
        private AimController aimController;
        private TargetManager targetManager;
        private TimeManager timeManager;
        private Animator handAnimator;

        //hash reference
        private int holdAnimParamId;
        private float cicleDuration;
        private bool hasPassedTutorial;

        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnGameStart");
            holdAnimParamId = Animator.StringToHash("Hold");
            aimController = FindObjectOfType<AimController>();
            targetManager = FindObjectOfType<TargetManager>();
            timeManager = FindObjectOfType<TimeManager>();
            handAnimator = handTransform.GetComponentInChildren<Animator>();
            // Length of one demonstration loop: the hold delay counted twice, plus the move and
            // cicleDelay. For example, hold 0.5, move 1 and delay 0.5 give 2.5 s.
            cicleDuration = holdAnimDuration + holdAnimDuration + handMoveAnimDuration + cicleDelay;
            // Any nonzero stored value counts as passed.
            if (PlayerPrefs.GetInt("TutorialPassed", 0) == 0)
            {
                hasPassedTutorial = false;
            }
            else
            {
                hasPassedTutorial = true;
            }
        }


        #region Event Reactions
        private void OnGameStart()
        {
            if (hasPassedTutorial) return;
            StartCoroutine(StartTutorial());
        }

        /// <summary>
        /// Only resets the in-memory flag; PlayerPrefs keeps 1, so after a reload Awake reads the
        /// tutorial as passed again.
        /// </summary>
        public void OnTutorialButton()
        {
            hasPassedTutorial = false;
        }
        #endregion

        #region Behaviour Code
        private IEnumerator StartTutorial()
        {
            isInTutorial = true;
            SetFadeActive(true);
            aimController.SetAimActive(false);
            // Waiting one frame lets TimeManager's own OnGameStart, which unpauses the timer, run
            // first during the same notification, so the pause below is not undone.
            yield return null;
            timeManager.SetTimerPaused(true);
            yield return new WaitForSeconds(startDelay);
            for (int i = 0; i < tutorialPhases; i++)
            {
                Transform targetTransform = null;
                // Polls once per frame until TargetManager returns a live target.
                while (!targetTransform)
                {
                    targetTransform = targetManager.GetPersistentTarget();
                    yield return null;
                }
                // A destroyed Unity object compares as false, so this loop ends once the player
                // destroys the target.
                while (targetTransform)
                {
                    float t = 0;
                    handTransform.position = throwPositionTransform.position;
                    reticleTranform.position = throwPositionTransform.position;
                    handTransform.gameObject.SetActive(true);
                    reticleTranform.gameObject.SetActive(true);

                    SetHoldState(true);

                    //set reticle position to target
                    reticleTranform.DOMove(targetTransform.position, handMoveAnimDuration).SetDelay(holdAnimDuration);

                    //set hand transform to throw position
                    Vector3 handTargetPosition = throwPositionTransform.position + (targetTransform.position - throwPositionTransform.position) * 0.8f;
                    handTransform.DOMove
                        (
                            handTargetPosition,
                            handMoveAnimDuration
                        ).SetDelay(holdAnimDuration).OnComplete
                        (
                            () =>
                            {
                                SetHoldState(false);
                            }
                        );
                    //wait
                    while (t < cicleDuration)
                    {
                        //if target gone, break the cicle and continue
                        if (!targetTransform)
                        {
                            break;
                        }
                        t += Time.deltaTime;
                        yield return null;
                    }
                    //player passed this part of tutorial
                    SetFadeActive(false);
                    aimController.SetAimActive(true);
                }
            }
            //after all phases are completed
            timeManager.SetTimerPaused(false);
            handTransform.gameObject.SetActive(false);
            reticleTranform.gameObject.SetActive(false);
            isInTutorial = false;
            hasPassedTutorial = true;
            PlayerPrefs.SetInt("TutorialPassed", 1);
        }

        /// <summary>
        /// The object is activated before a fade-in so the 0.25 s tween is visible, and deactivated
        /// only when a fade-out completes.
        /// </summary>
        private void SetFadeActive(bool state)
        {
            if (state)
            {
                fadeImage.gameObject.SetActive(state);
            }
            fadeImage.DOFade(state ? fadeOpacity : 0, 0.25f).OnComplete
                (
                    () =>
                    {
                        fadeImage.gameObject.SetActive(state);
                    }
                );
        }

        private void SetHoldState(bool holdState)
        {
            handAnimator.SetBool(holdAnimParamId, holdState);
        }
        #endregion
    }
}
