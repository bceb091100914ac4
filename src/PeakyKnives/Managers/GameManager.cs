/*
 * Runs top-level game flow and reports results to two Google Play Games leaderboards, one for the
 * high score and one for the total hit count. Start activates the Play Games platform and requests
 * sign-in, and it resubmits saved values whose PlayerPrefs "registered" flags are still 0.
 * OnNewHighScore stores the score to report, and game over or level up sends it along with the hit
 * count. Losses are counted as well, and each loss on the current level raises KnifeCount up to
 * maxKnifeCount.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PeakyKnives.ScriptableObjects;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

namespace PeakyKnives.Managers
{
	/// <summary>
	/// Manager that controls the main process of the game.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		public LevelConfig CurrentLevel { get; private set; }
		public int         NumberOfLosses { get; private set; }
		public int         NumberOfLossesOnCurrentLevel { get; private set; }
		/// <summary>
		/// Example: with initialKnifeCount 3 and maxKnifeCount 5, one loss gives 4 knives and four
		/// losses give 5.
		/// </summary>
		public int         KnifeCount => Mathf.Min(initialKnifeCount + NumberOfLossesOnCurrentLevel, maxKnifeCount);

		[Header("Game Center Leaderboard Ids"), SerializeField]
		private string leaderboardId;

		[SerializeField] private string hitCountLeaderboardId;

		[Header("Managers")] [SerializeField] private TimeManager   timeManager;
		[SerializeField]                      private ThrowManager  throwManager;
		[SerializeField]                      private AimController aimManager;
		[SerializeField]                      private TargetManager targetManager;
		[SerializeField]                      private UIManager     menuManager;

		[Header("Configs")] [SerializeField] private int initialKnifeCount;
		[SerializeField]                    private int maxKnifeCount;

		private int  hitCount;
		private bool isGameCenterAuthenticated;
		private int  highScore;
		/// <summary>
		/// Starts true, so a report happens only after an OnNewHighScore event clears it.
		/// </summary>
		private bool isHighScoreRegistered = true;

		private void Awake()
		{
			Application.targetFrameRate = 60;
			NotificationManager.Subscribe(this, "OnLevelUp");
			NotificationManager.Subscribe(this, "OnGameOver");
			NotificationManager.Subscribe(this, "OnNewHighScore");
			// Both ids are overwritten here, so any values set in the inspector are not used.
			leaderboardId = "YOUR_LEADERBOARD_ID";
			hitCountLeaderboardId = "YOUR_HIT_COUNT_LEADERBOARD_ID";
		}

		private void Start()
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();

			// Authenticate using the PlayGamesPlatform social API:
			// this will result in the OS sign-in popup being displayed
			Social.localUser.Authenticate((bool success) => { ProcessAuthentication(success); });

			// Uses the flag as it stands when this line runs; the callback above sets it through
			// ProcessAuthentication.
			if (!isGameCenterAuthenticated)
				return;

			//Register
			if(PlayerPrefs.GetInt("IsHighScoreRegistered", 0) == 0)
				ReportScore(PlayerPrefs.GetInt("HighScore", 0));

			hitCount = PlayerPrefs.GetInt("NumberOfTargetsShot");
			if (PlayerPrefs.GetInt("IsHitCountRegistered", 0) == 0)
			{
				ReportHitCount(hitCount);
			}
		}

		private void ProcessAuthentication(bool success)
		{
			if (success)
			{
				isGameCenterAuthenticated = true;
				Debug.Log("GameCenter Authenticated");
			}
			else
			{
				isGameCenterAuthenticated = false;
				Debug.Log("GameCenter Failed to authenticate");
			}
		}

		public void StartGame()
		{
			NotificationManager.FireEvent("OnGameStart");
		}

		private void OnGameOver()
		{
			NumberOfLosses++;
			NumberOfLossesOnCurrentLevel++;

			//Report hit count
			ReportHitCount(PlayerPrefs.GetInt("NumberOfTargetsShot"));

			//Register current high score
			if (!isHighScoreRegistered)
			{
				// The flag is cleared before reporting so that, unless the callback marks success,
				// the next Start submits the saved high score again.
				PlayerPrefs.SetInt("IsHighScoreRegistered", 0);
				ReportScore(highScore);
			}
		}

		private void OnLevelUp()
		{
			// Resetting the per-level loss count sets KnifeCount back to initialKnifeCount for the
			// new level.
			NumberOfLossesOnCurrentLevel = 0;
			
			//Report hit count
			ReportHitCount(PlayerPrefs.GetInt("NumberOfTargetsShot"));

			//Register current high score
			if (!isHighScoreRegistered) {
				PlayerPrefs.SetInt("IsHighScoreRegistered", 0);
				ReportScore(highScore);
			}	
		}

		public void ShowLeaderboard()
		{
			if (isGameCenterAuthenticated)
			{
				PlayGamesPlatform.Instance.ShowLeaderboardUI();
			}
			else
			{
				Social.localUser.Authenticate((bool success) => { ProcessAuthentication(success); });
			}
		}

		private void ReportScore(long score)
		{
			// If not signed in, this starts a sign-in attempt but still sends the report straight
			// away.
			if (!isGameCenterAuthenticated)
				Social.localUser.Authenticate((bool success) => { ProcessAuthentication(success); });

			Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardId);
			Social.ReportScore(score, leaderboardId, (bool success) =>
			{
				Debug.Log(success ? "Reported score successfully" : "Failed to report score");
				// The callback alone decides the saved flag: 1 after success and 0 after failure.
				PlayerPrefs.SetInt("IsHighScoreRegistered", success ? 1 : 0);
			});
		}

		private void ReportHitCount(long hitCount)
		{
			if (!isGameCenterAuthenticated)
				Social.localUser.Authenticate((bool success) => { ProcessAuthentication(success); });

			Debug.Log("Reporting hit count " + hitCount + " on leaderboard " + hitCountLeaderboardId);
			Social.ReportScore(hitCount, hitCountLeaderboardId, (bool success) =>
			{
				Debug.Log(success ? "Reported hit count successfully" : "Failed to report score");
				PlayerPrefs.SetInt("IsHitCountRegistered", success ? 1 : 0);
			});
		}

		private void OnNewHighScore(int highScore)
		{
			isHighScoreRegistered = false;
			this.highScore = highScore;
		}
	}
}
