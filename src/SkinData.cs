using UnityEngine;

[System.Serializable]
public class SkinData
{
	[SerializeField] public GameObject knifePrefab;
	[SerializeField] public bool demoRotated = false;
	[Multiline] public string conditionText;
	/// <summary>
	/// Its enum name is used as the PlayerPrefs key that holds the progress.
	/// </summary>
	[SerializeField] private UnlockConditions unlockCondition;
    [SerializeField] private ConditionType conditionType;
    [SerializeField] private int conditionValue;

	/// <summary>
	/// -1 means no ads can unlock the skin; 0 unlocks it at once.
	/// </summary>
	[SerializeField] public int numberOfVideoAdsToUnlock = -1;

    public Sprite KnifeSprite => knifePrefab.GetComponentInChildren<SpriteRenderer>().sprite;

    public bool IsConditionTypeGreater => conditionType == ConditionType.Greater;

    public enum ConditionType
    {
        Greater = 0,
        Equals = 1
    }

    /// <summary>
    /// Returns if skin is unlocked and saves state.
    /// </summary>
    /// <param name="skinId">Id of the skin</param>
    /// <returns></returns>
    public bool CheckUnlocked(int skinId)
    {
        // Checks run in order. A stored unlock returns before the progress and ad checks.
        if (SkinManager.IS_DEV_MODE) return true;
		if (conditionValue == -1) return true;

		// Skin no video ads necesary
		if (numberOfVideoAdsToUnlock == 0) return true;
	

		// Check if already unlocked in past reviews
		string skinName = string.Format(SkinManager.SKIN_NAME_FORMAT, skinId);
		if (PlayerPrefs.GetInt(skinName, 0) > 0) return true;

		bool isUnlocked = false;
        // A missing key reads as -1, so a Greater condition of 0 stays locked until progress is
        // saved.
        var currentProgress = PlayerPrefs.GetInt(System.Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);

		// Var new video ad unlock
		if (AllVideoAdsWatched(skinId)) isUnlocked = true;
		else 
		{
			switch (conditionType)
			{
				case ConditionType.Greater: if (currentProgress >= this.conditionValue) isUnlocked = true; break;
				case ConditionType.Equals: if(currentProgress == this.conditionValue) isUnlocked = true; break;
			}
		}

        // Save it as unlocked to save process
        if (isUnlocked)
        {
            // The unlock is stored once, so losing progress later does not lock the skin again.
            PlayerPrefs.SetInt(skinName, 1);

			// Let everyone know it unlocked
			PeakyKnives.Managers.NotificationManager.FireEvent("OnSkinUnlocked", skinId);
        }

        return isUnlocked;
    }

    public float GetUnlockedProgress()
    {
        if (SkinManager.IS_DEV_MODE) return 1;
        if (conditionValue == -1) return 1;
        
        var currentProgress = (float)PlayerPrefs.GetInt(System.Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);

        switch (conditionType)
        {
            // The fraction is clamped to 0 to 1. Example: progress 3 of 10 gives 0.3. A missing
            // key gives a negative value, which is clamped to 0.
            case ConditionType.Greater: return Mathf.Clamp01(currentProgress / conditionValue);
            case ConditionType.Equals: return currentProgress == conditionValue ? 1 : 0;
        }

        return 0;
    }

    private int GetCurrentProgress()
    {
        // Defaults to 0 rather than -1, so the progress text shows 0 when nothing is saved.
        return PlayerPrefs.GetInt(System.Enum.GetName(typeof(UnlockConditions), unlockCondition), 0);
    }

	public bool AllVideoAdsWatched(int skinId) {
        // Check if any video is needed
        if (numberOfVideoAdsToUnlock < 0) return false;

		// Video ads are being watched... Don't show popup, just number
		int currentVideoAdsWatched = PlayerPrefs.GetInt(string.Format(SkinManager.VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId), 0);
        if (currentVideoAdsWatched >= numberOfVideoAdsToUnlock)
        {
			// Skin is unlocked as it reached the videos number :)
			return true;
        }

		return false;
	}

    public string GetProgressString()
    {
        return $"{GetCurrentProgress()}/{conditionValue}";
    }
}
