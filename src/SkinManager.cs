/*
 * Manages the skin list. Each SkinData decides its locked state from stored values, and this class
 * refreshes the lock icons on game over, level up, new high score and unlock events. Selecting a
 * locked skin opens its detail popup; selecting an unlocked one stores the choice and fires the
 * select event. Rewarded videos are counted per skin in PlayerPrefs, and a completed all-skins
 * purchase writes every skin as unlocked.
 */
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using UnityEngine;
using UnityEngine.Advertisements;

public class SkinManager : MonoBehaviour
{
	public static readonly string SKIN_NAME_FORMAT = "Skin_{0}";
	public static readonly string VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT = "VideoAdsWatchedFor_Skin_{0}";
	public static readonly string NEW_SKIN_FLAG_FORMAT = "Skin_{0}_new";
	public static readonly bool IS_DEV_MODE = false;

	private ProgressManager progressManager;
	private PopUpManager popupManager;
	private SkinViewController skinView;

	[SerializeField] public SkinData[] skins;

	private void Awake()
	{
		NotificationManager.Subscribe(this, "OnSkinUnlocked");
		NotificationManager.Subscribe(this, "OnGameOver");
		NotificationManager.Subscribe(this, "OnLevelUp");
		NotificationManager.Subscribe(this, "OnNewHighScore");

		popupManager = FindObjectOfType<PopUpManager>();
		progressManager = FindObjectOfType<ProgressManager>();
		skinView = FindObjectOfType<SkinViewController>();

		// Skin 0 is written as unlocked on every launch, and it is also the fallback selection
		// when no skin was saved.
		PlayerPrefs.SetInt(string.Format(SKIN_NAME_FORMAT, 0), 1);
	}

	private void Start()
	{
		UpdateSkinLocks();
		SelectSkin(PlayerPrefs.GetInt("SelectedSkin", 0));
	}

    public void SelectSkin(int skinId)
    {
        if (!skins[skinId].CheckUnlocked(skinId))
            popupManager.ShowPopUp(skins[skinId], skinId);

        else
        {
            SetNewState(skinId, false);
            PlayerPrefs.SetInt("SelectedSkin", skinId);
            NotificationManager.FireEvent("OnSkinSelect", skinId);
        }
    }

	public void UpdateSkinLocks()
	{
		for (int i = 0; i < skins.Length; i++)
		{
			skinView.SetSkinLocked(i, !skins[i].CheckUnlocked(i));
		}
	}

	private void OnSkinUnlocked(int skinId)
	{
        // Marks the skin as new, clears its lock icon and queues its mini notice.
        SetNewState(skinId, true);
        skinView.SetSkinLocked(skinId, false);
        popupManager.ShowMiniPopup(skins[skinId]);
	}

    private void SetNewState(int skinId, bool state)
    {
        PlayerPrefs.SetInt(string.Format(NEW_SKIN_FLAG_FORMAT, skinId), state ? 1 : 0);
    }

	public void RecordVideoAdWatched(int skinId)
	{
		string key = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
		int numberOfVideoAdsWatchedByUser = PlayerPrefs.GetInt(key, 0);
		// After counting, the unlock check runs only once the required number of videos is
		// reached; the popup count is refreshed either way.
		PlayerPrefs.SetInt(key, ++numberOfVideoAdsWatchedByUser);

		print(skinId);
		if(skins[skinId].AllVideoAdsWatched(skinId))
			skins[skinId].CheckUnlocked(skinId);
		
        popupManager.UpdateRewardedVideoButton(skinId);
	}

	public int GetRemainingNumberOfAdVideosToUnlock(int skinId)
    {
        string key = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
		// Example: a skin needing 3 videos with 1 recorded returns 2. Recordings past the
		// requirement give a negative result.
		return skins[skinId].numberOfVideoAdsToUnlock - PlayerPrefs.GetInt(key, 0);
    }

	private void OnSkinUnlocked() { UpdateSkinLocks(); }
	private void OnGameOver() { UpdateSkinLocks(); }
	private void OnLevelUp() { UpdateSkinLocks(); }
	private void OnNewHighScore() { UpdateSkinLocks(); }

	private void SetSkinUnlocked(int skinId, bool state)
	{
		PlayerPrefs.SetInt(string.Format(SKIN_NAME_FORMAT, skinId), state ? 1 : 0);
	}

    public void OnAllSkinsPurchaseCompleted()
    {
        Handheld.StopActivityIndicator();
        for (int i = 0; i < skins.Length; i++)
		{
			SetSkinUnlocked(i, true);
			skins[i].CheckUnlocked(i);
		}
		UpdateSkinLocks();
    }

    public void OnAllSkinsPurchaseFailed()
    {
        Handheld.StopActivityIndicator();
    }
}
