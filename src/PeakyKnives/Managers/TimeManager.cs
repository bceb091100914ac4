/*
 * Runs a per-level countdown that drains each frame in a coroutine, gains time on target hits and
 * fires out-of-time notifications when it reaches zero. Total time is the level's base time scaled
 * up by a mitigation percentage that grows after repeated losses on the same level, and hit
 * bonuses also grow with each loss. Game start and second-chance accept recompute the total and
 * refill the timer. Second chance, level up and game over pause it, and level up also clears the
 * per-level loss counters. The UI timer bar receives the remaining fraction and a blink flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeakyKnives.Objects;

namespace PeakyKnives.Managers
{
    public class TimeManager : MonoBehaviour
    {
        //references
        private LevelManager levelManager;
        private UIManager uiManager;
        //variables
        [SerializeField]float startTimerBlinkFrom = 0;
        /// <summary>
        /// With 2, the first loss adds no time and every later loss adds
        /// additionalTimePercentForEachLoss; with 0, every loss including the first adds it.
        /// </summary>
        [SerializeField]int applyMitigationsAfterNthLoss = 0;
        [SerializeField][Range(0, 1)]float additionalTimePercentForEachLoss = 0f;
        /// <summary>
        /// Grows from the first loss onward, regardless of applyMitigationsAfterNthLoss.
        /// </summary>
        [SerializeField][Range(0, 1)]float additionalTimeBonusPercentForEachLoss = 0f;
        private float timer;
        private float totalTime;
        private float additionalTimePercent = 0;
        private float additionalTimeBonusPercent = 0;
        private bool isTimerPaused;
        private int numberOfLossesOnCurrentLevel = 0;

        #region Main Events
        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnGameOver");
            NotificationManager.Subscribe(this, "OnGameStart");
            NotificationManager.Subscribe(this, "OnTargetHit");
            NotificationManager.Subscribe(this, "OnLevelUp");
            NotificationManager.Subscribe(this, "OnSecondChance");
            NotificationManager.Subscribe(this, "OnSecondChanceAccept");

            levelManager = FindObjectOfType<LevelManager>();
            uiManager = FindObjectOfType<UIManager>();
            StartCoroutine(TimerCoroutine());
        }
        #endregion

        #region Execution
        private void OnGameStart()
        {
            UpdateTotalTime();
            ResetTimer();
            uiManager.SetTimerBarFill(0);
            SetTimerPaused(false);
        }

        private void OnSecondChance()
        {
            SetTimerPaused(true);
        }

        private void OnSecondChanceAccept()
        {
            UpdateTotalTime();
            ResetTimer();
            uiManager.SetTimerBarFill(0);
            SetTimerPaused(false);
        }
        #endregion

        #region Timer
        /// <summary>
        /// Center uses the perfect-hit bonus and Side uses the normal one; any other part adds only
        /// the accumulated loss bonus. The bonus is a fraction of totalTime: with a total of 20 s,
        /// a bonus of 0.1 and a loss bonus of 0.05, 3 s are added, clamped at 20.
        /// </summary>
        private void AddTime(TargetPart.PartType part)
        {
            float add = 0;
            switch (part)
            {
                case TargetPart.PartType.Center:
                    add = levelManager.CurrentLevel.timeBonusForPerfectHit;
                    break;
                case TargetPart.PartType.Side:
                    add = levelManager.CurrentLevel.timeBonusForHit;
                    break;
            }
            timer += totalTime * (add + additionalTimeBonusPercent);
            timer = timer > totalTime ? totalTime : timer;
            uiManager.FlashTimerBar();
        }

        private void OnTargetHit(TargetPart.PartType partType)
        {
            AddTime(partType);
        }

        /// <summary>
        /// Mitigation is reset before UpdateTotalTime so the new level's total carries no
        /// extension; the timer then stays paused until the next OnGameStart.
        /// </summary>
        public void OnLevelUp()
        {
            numberOfLossesOnCurrentLevel = 0;
            additionalTimeBonusPercent = 0;
            ResetMitigation();
            UpdateTotalTime();
            ResetTimer();
            SetTimerPaused(true);
        }

        public void SetTimerPaused(bool paused)
        {
            isTimerPaused = paused;
        }

        private void OnTimerComplete()
        {
            NotificationManager.FireEvent("OnNoTimeLeft", null);
            NotificationManager.FireEvent("OnSecondChanceCheck", null);
        }

        /// <summary>
        /// A base of 30 s with additionalTimePercent 0.4 (two applied losses at 0.2) gives 42 s.
        /// </summary>
        private void UpdateTotalTime()
        {
            totalTime = levelManager.TimeForCurrentLevel * (1 + additionalTimePercent);
        }

        private void ResetTimer()
        {
            timer = totalTime;
        }

        private void ResetMitigation()
        {
            additionalTimePercent = 0;
        }

        private void ApplyMitigation()
        {
            additionalTimePercent += additionalTimePercentForEachLoss;
        }

        /// <summary>
        /// The extended total takes effect only at the next UpdateTotalTime (game start);
        /// ResetTimer here still refills with the previous total.
        /// </summary>
        private void OnGameOver()
        {
            numberOfLossesOnCurrentLevel++;
            additionalTimeBonusPercent += additionalTimeBonusPercentForEachLoss;
            if(numberOfLossesOnCurrentLevel >= applyMitigationsAfterNthLoss)
            {
                ApplyMitigation();
            }
            ResetTimer();
            SetTimerPaused(true);
		}
        #endregion

        #region Coroutings
        /// <summary>
        /// Started once in Awake and never ends. The inner loop drains time only while time remains
        /// and the timer is unpaused; otherwise it idles a frame at a time. The local isBlinking
        /// flag makes SetTimerBarBlink fire only when the state changes.
        /// </summary>
        private IEnumerator TimerCoroutine()
        {
            bool isBlinking = false;
            while (true)
            {
                while (timer > 0 && !isTimerPaused)
                {
                    timer -= Time.deltaTime;
                    // timer starts at 0, so this loop cannot run until a ResetTimer has copied the
                    // total set by UpdateTotalTime, which keeps the division meaningful.
                    uiManager.SetTimerBarFill(timer / totalTime);
                    if (timer < startTimerBlinkFrom)
                    {
                        if(isBlinking == false)
                        {
                            uiManager.SetTimerBarBlink(true);
                            isBlinking = true;
                        }
                    }
                    else if (isBlinking == true)
                    {
                        isBlinking = false;
                        uiManager.SetTimerBarBlink(false);
                    }
                    // Fires once per expiry: after this frame the loop condition fails with timer
                    // at or just below 0, and it stays idle until ResetTimer refills it.
                    if (timer <= 0)
                    {
                        OnTimerComplete();
                        uiManager.SetTimerBarBlink(false);
                    }
                    yield return null;
                }
                yield return null;
            }
        }
        #endregion
    }
}
