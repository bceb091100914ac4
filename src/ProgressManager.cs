/*
 * Keeps lifetime player statistics in PlayerPrefs under keys named after the unlock condition
 * values, so the stored counters line up with skin unlock conditions. Per-game shot, perfect-shot
 * and knife counts are gathered in memory from hit events. They are added to the stored totals
 * once per game over, along with the games-played count. Awake seeds the reached level and updates
 * the daily streak and day count from the last stored play time.
 */
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using System;
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
	/// <summary>
	/// Each key is the enum member's name, so renaming a member changes where its value is stored.
	/// </summary>
	private string highScorePlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.HighScore);
	private string reachedLevelPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.ReachedLevel);
	private string timesPlayedPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.TimesPlayed);
	private string numberOfSkinsUnlockedPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.SkinsUnlocked);
	private string numberOfKnivesThrownPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfKnivesThrown);
	private string numberOfTargetsShotPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfTargetsShot);
	private string numberOfPerfectShotsPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfPerfectShots);
	private string numberOfDaysPlayedInARowPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfDaysPlayedInARow);
	private string nThDayPlayed = Enum.GetName(typeof(UnlockConditions), UnlockConditions.N_thDayPlayed);
	
	private int cachedShots;
    private int cachedPerfectShots;
    private int cachedThrownKnives;

	private void Awake()
	{
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnTargetHit");
		NotificationManager.Subscribe(this, "OnKnifeHit");
        NotificationManager.Subscribe(this, "OnSkinUnlocked");

		// Writing back the stored value, or 1 if none exists, ensures the level key is present and
		// starts at 1 on first run.
		PlayerPrefs.SetInt(reachedLevelPlayerPref, 
			PlayerPrefs.GetInt(reachedLevelPlayerPref, 1));

        HandleDateTimeProgress();
	}

	private void HandleDateTimeProgress()
	{
		string lastRegisteredDay = PlayerPrefs.GetString("LastDayPlayed", string.Empty);
		DateTime lastDay;
		DateTime now = DateTime.Now;

		// Example: a last stored play 30 hours ago adds one to the streak (default 1, so 2 on the
		// first increase) and to the day count, then stores now. At 50 hours, the streak resets to
		// 1 and a new day is still counted. At 10 hours, nothing changes and the old time is kept,
		// so the next 24 hours are measured from it. A missing or unparsable value just stores
		// now.
		if (DateTime.TryParse(lastRegisteredDay, out lastDay))
		{
			TimeSpan daysSinceLastDay = now - lastDay;

			if (daysSinceLastDay.TotalHours >= 24 && daysSinceLastDay.TotalHours < 48)
			{
				PlayerPrefs.SetInt(numberOfDaysPlayedInARowPlayerPref,
					PlayerPrefs.GetInt(numberOfDaysPlayedInARowPlayerPref, 1) + 1);
			}
			else if (daysSinceLastDay.TotalHours >= 48)
			{
				PlayerPrefs.SetInt(numberOfDaysPlayedInARowPlayerPref, 1);
			}

			if (daysSinceLastDay.TotalHours >= 24)
			{
				PlayerPrefs.SetInt(nThDayPlayed,
					PlayerPrefs.GetInt(nThDayPlayed, 1) + 1);

				PlayerPrefs.SetString("LastDayPlayed", now.ToString());
			}
		}
		else
			PlayerPrefs.SetString("LastDayPlayed", now.ToString());
	}


	public void AddTargetsShot(int targetCount)
	{
		PlayerPrefs.SetInt(numberOfTargetsShotPlayerPref,
			PlayerPrefs.GetInt(numberOfTargetsShotPlayerPref, 0) + targetCount);
	}

	public void AddPerfectShots(int perfectShotCount)
	{
		PlayerPrefs.SetInt(numberOfPerfectShotsPlayerPref,
			PlayerPrefs.GetInt(numberOfPerfectShotsPlayerPref, 0) + perfectShotCount);
	}

	public void AddKnivesThrown(int knifeCount)
	{
		PlayerPrefs.SetInt(numberOfKnivesThrownPlayerPref,
			PlayerPrefs.GetInt(numberOfKnivesThrownPlayerPref, 0) + knifeCount);
	}

    private void OnTargetHit(TargetPart.PartType partType)
    {
        // Every hit counts as a shot; only center hits also count as perfect.
        cachedShots++;
        if(partType == TargetPart.PartType.Center)
            cachedPerfectShots++;
    }

    private void OnKnifeHit()
    {
        cachedThrownKnives++;
    }

	private void OnSkinUnlocked(int skinId)
	{
		int skinsUnlocked = PlayerPrefs.GetInt(numberOfSkinsUnlockedPlayerPref);
		PlayerPrefs.SetInt(numberOfSkinsUnlockedPlayerPref, skinsUnlocked + 1);
        print("skinUnlocked: " + skinId);
	}

	private void OnGameOver()
	{
		int timesPlayed = PlayerPrefs.GetInt(timesPlayedPlayerPref, 0);
		PlayerPrefs.SetInt(timesPlayedPlayerPref, ++timesPlayed);

		AddTargetsShot(cachedShots);
		AddPerfectShots(cachedPerfectShots);
		AddKnivesThrown(cachedThrownKnives);

        // Resetting the caches makes the next game's totals start from zero, so they are not added
        // twice.
        cachedShots = 0;
        cachedPerfectShots = 0;
        cachedThrownKnives = 0;
	}
}
