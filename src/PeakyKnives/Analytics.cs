/*
 * Reports level progression to the GameAnalytics SDK. Start initializes the SDK and publishes this
 * component as the static instance. The level methods send start, complete (with score) and fail
 * progression events named "Level_" plus the level number.
 */
using UnityEngine;

namespace PeakyKnives
{
	public class Analytics : MonoBehaviour
	{
		#region public fields
		/// <summary>
		/// Stays null until Start has run on this component.
		/// </summary>
		public static Analytics instance;
		#endregion

		private void Start ()
		{
			GameAnalyticsSDK.GameAnalytics.Initialize ();
			instance = this;
		}

		private void Update ()
		{
			// Keep empty
		}

		#region level methods
		public void LevelStart (int startLevel)
		{
			// For example, LevelStart(3) sends a Start event for "Level_3".
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Start, "Level_" + (startLevel).ToString ());
		}

		public void LevelComplete (int completeLevel, int score)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Complete, "Level_" + (completeLevel).ToString (), score);
		}

		public void LevelLost (int lostLevel)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Fail, "Level_" + (lostLevel).ToString ());
		}
		#endregion
	}
}
