/*
 * Owns level progression and scoring. At start it loads the high score and the reached level, and
 * it turns each level's fixed or incremental settings into absolute targets. Target hits add
 * points; the progress bar fills until the score reaches the level's target, and then the level
 * advances, the score resets and progress is saved to PlayerPrefs. A second-chance check compares
 * the score to the target and fires either OnGameOver or OnSecondChance. Other components get
 * score, high-score and level-up changes as NotificationManager events.
 */
using System;
using PeakyKnives.Objects;
using PeakyKnives.ScriptableObjects;
using UnityEngine;

namespace PeakyKnives.Managers
{
    /// <summary>
    /// Manager that controls everything level and score related.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        public LevelConfig CurrentLevel { get; private set; }
        /// <summary>
        /// currentLevelId is zero-based, so this gives a one-based number for display and
        /// analytics.
        /// </summary>
        public int CurrentLevelNumber => currentLevelId + 1;
        public float TimeForCurrentLevel { get; private set; }
        public CommonAssets CommonAssets => commonAssets;

        [SerializeField] private GameManager gameManager = default;
        [SerializeField] private UIManager uiManager = default;
        [SerializeField] private CommonAssets commonAssets = default;
        [SerializeField] private LevelConfig[] levels = default;
        [SerializeField] private BackgroundController background = default;

        private int currentLevelId;
        private int scoreToPassCurrentLevel;
        private int score;
        private int highScore;

        private float timeForCurrentLevel;

        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnTargetHit");
            NotificationManager.Subscribe(this, "OnGameOver");
            NotificationManager.Subscribe(this, "OnGameStart");
            NotificationManager.Subscribe(this, "OnNextLevel");
            NotificationManager.Subscribe(this, "OnSecondChanceCheck");
        }

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            highScore = PlayerPrefs.GetInt("HighScore",0);
            // Sends the stored high score once at start, before any play, so listeners such as
            // GameManager get it.
            NotificationManager.FireEvent("OnNewHighScore", highScore);
            CalculateLevelData();
            SetLevel(GetReachedLevelId(), true);
        }

        /// <summary>
        /// Overwrites scoreToPass and time in each entry with running totals. Example: Fixed 10,
        /// Incremental +5, Fixed 30, Incremental +5 gives targets 10, 15, 30, 35.
        /// </summary>
        private void CalculateLevelData()
        {
            float tempTime = 0;
            int tempScore = 0;

            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].scoreType == LevelConfig.ValueType.Fixed)
                {
                    tempScore = levels[i].scoreToPass;
                }
                else
                {
                    tempScore += levels[i].incrementalScore;
                }

                if (levels[i].timerType == LevelConfig.ValueType.Fixed)
                {
                    tempTime = levels[i].time;
                }
                else
                {
                    tempTime += levels[i].incrementalTime;
                }

                levels[i].scoreToPass = tempScore;
                levels[i].time = tempTime;
            }
        }

        private void AddLevelProgress(int value)
        {
            AddToScore(value);
            NotificationManager.FireEvent("OnScoreChange", score);
            // Example: with a target of 10, three centre hits (9) fill the bar to 0.9, and one
            // more side hit reaches 10 and levels up.
            if (score < scoreToPassCurrentLevel)
            {
                uiManager.UpdateLevelProgressBar((float) score / scoreToPassCurrentLevel);
            }
            else
            {
                LevelUp();
            }
        }

        private void AddToScore(int addScore)
        {
            SetScore(score + addScore);
        }

        private void SetScore(int score)
        {
            this.score = score;

            // The best score is saved the moment it is beaten, not at game over.
            if (score > highScore)
            {
                highScore = score;
                PlayerPrefs.SetInt("HighScore", highScore);
                NotificationManager.FireEvent("OnNewHighScore", highScore);
            }

            NotificationManager.FireEvent("OnScoreChange", score);
        }

        private void ResetScore()
        {
            SetScore(0);
        }

        private void SetLevel(int targetLevelId, bool initial = false)
        {
            // The index is clamped only for reading the config, so after the last level that
            // config is reused while currentLevelId keeps rising.
            LevelConfig level = levels[Mathf.Clamp(targetLevelId, 0, levels.Length - 1)];

            if (initial)
            {
                // On the first call the background is set without a transition; later changes come
                // from OnNextLevel.
                background.SetBackground(targetLevelId, false);
            }

            scoreToPassCurrentLevel = level.scoreToPass;
            TimeForCurrentLevel = level.time;

            CurrentLevel = level;
            currentLevelId = targetLevelId;
        }

        #region Event Handlers
        private void OnNextLevel()
        {
            background.SetBackground(currentLevelId, true);
        }

        private void OnSecondChanceCheck()
        {
            // Example: with a target of 10, a score of 7 gives 0.7, which is not below 0.7, so a
            // second chance is offered, while a score of 6 ends the game.
            if (SecondChanceController.IsSecondChanceUsed || (float) score/scoreToPassCurrentLevel < 0.7f)
            {
                NotificationManager.FireEvent("OnGameOver");
            }
            else
            {
                NotificationManager.FireEvent("OnSecondChance");
            }
        }

        private void OnGameOver()
        {
            ResetScore();
            uiManager.UpdateLevelProgressBar(0);
        }

        private void OnGameStart()
        {
            Analytics.instance.LevelStart(CurrentLevelNumber);
        }

        private void LevelUp()
        {
            // Advances the level before reporting, so the analytics event gets the number before
            // the new one, the level just completed.
            SetLevel(++currentLevelId);
            
            //We already reached current level
            Analytics.instance.LevelComplete(CurrentLevelNumber - 1, score);
            
            // Runs after the analytics call, which must report the score before it is reset to 0.
            ResetScore();
            
            //Update saved level progress
            PlayerPrefs.SetInt("ReachedLevelId", currentLevelId);
            // Saves both the zero-based id read at start and the one-based level number.
            PlayerPrefs.SetInt("ReachedLevel", currentLevelId + 1);
            
            NotificationManager.FireEvent("OnLevelUp", CurrentLevelNumber);

            // Fires once, when the player first reaches level 6.
            if (CurrentLevelNumber == 6)
                uiManager.OnRateUsButton();
        }

        private void OnTargetHit(TargetPart.PartType partType)
        {
            if (partType.Equals(TargetPart.PartType.Center))
            {
                // A centre hit is worth 3 points and any other part 1.
                AddLevelProgress(3);
            }
            else
            {
                AddLevelProgress(1);
            }
        }
        #endregion

        private int GetReachedLevelId()
        {
            // Returns 0 when nothing is saved, so a new player starts at the first level.
            return PlayerPrefs.GetInt("ReachedLevelId");
        }
    }
}
