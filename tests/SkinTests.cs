/*
 * Checks the skins menu: choosing an unlocked skin, the popup of a locked one, unlocks at launch
 * from saved progress, by rewarded videos and by buying all skins. Progress is written to
 * PlayerPrefs before Session.Launch so the restarted game reads it. Results are read from the text
 * that show prints and from the Skin_N keys.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class SkinTests
    {
        [Fact]
        public void AnUnlockedSkinGoesToTheHolderAndIsThrownALockedOneOpensItsPopup()
        {
            using var session = new Session();
            PlayerPrefs.SetInt("HighScore", 12);
            session.Launch();
            // Skin10 is locked, so pressing it opens its popup with the stored HighScore of 12
            // measured against 200.
            string screen = session.Run("press Skins", "wait 0.5", "press Skin10", "wait 0.6", "show");
            Assert.Contains("Condition=\"Watch 2 videos or score 200\"", screen);
            Assert.Contains("ProgressText=\"12/200\"", screen);
            Assert.Contains("VideosLeft=\"2\"", screen);
            Assert.DoesNotContain("Condition=", session.Run("back", "wait 0.6", "show"));
            // Choosing Skin1 saves index 1, and the same prefab clone is then in hand after Start.
            Assert.Contains("skin in holder: Knife 1(Clone)", session.Run("press Skin1", "wait 0.5", "show"));
            Assert.Equal(1, PlayerPrefs.GetInt("SelectedSkin"));
            Assert.Contains("knife in hand: Knife 1(Clone)", session.Run("press Back", "wait 0.5", "press Start", "wait 0.5", "show"));
        }

        [Fact]
        public void MetConditionsUnlockSkinsAtLaunchWithOneNewSkinPopupAtATime()
        {
            using var session = new Session();
            PlayerPrefs.SetInt("HighScore", 12);
            // With HighScore 12 and ReachedLevel 3, launch unlocks skins 1, 2 and 4, leaves skin 3
            // locked and stores SkinsUnlocked as 3.
            PlayerPrefs.SetInt("ReachedLevel", 3);
            session.Launch();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { 1, 2, 4 }.Select(i => PlayerPrefs.GetInt("Skin_" + i)));
            Assert.Equal(3, PlayerPrefs.GetInt("SkinsUnlocked"));
            // The popup is still up at 5.5 seconds and gone by 8.
            Assert.Contains("NewSkinPopup", session.Run("wait 0.5", "show"));
            Assert.Contains("NewSkinPopup", session.Run("wait 5", "show"));
            Assert.DoesNotContain("NewSkinPopup", session.Run("wait 2.5", "show"));
            Assert.Contains("skins: 0 unlocked, 1 unlocked, 2 unlocked, 3 locked, 4 unlocked", session.Run("press Skins", "wait 0.5", "show"));
        }

        [Fact]
        public void WatchingAllVideosOfASkinUnlocksItAndClosesThePopup()
        {
            using var session = new Session();
            session.Run("press Skins", "wait 0.5", "press Skin10", "wait 0.6");
            // Each press plays a rewarded video and lowers VideosLeft, and Skin_10 becomes 1 only
            // after the second press.
            Assert.Contains("[ad] video ad 'rewardedVideo' shown", session.Run("press WatchVideo"));
            Assert.Contains("VideosLeft=\"1\"", session.Show());
            Assert.Equal(0, PlayerPrefs.GetInt("Skin_10"));
            string screen = session.Run("press WatchVideo", "wait 0.6", "show");
            Assert.Equal(1, PlayerPrefs.GetInt("Skin_10"));
            Assert.DoesNotContain("Condition=", screen);
            Assert.Contains("10 unlocked", screen);
        }

        [Fact]
        public void BuyingAllSkinsUnlocksEverySkin()
        {
            using var session = new Session();
            Assert.Contains("11 locked", session.Run("press Skins", "wait 0.5", "press UnlockAllSkins", "wait 0.6", "show"));
            Store.SetPaid(true);
            // Once paid, the purchase sets every Skin_0 to Skin_11 key to 1, and show lists no
            // locked skin.
            Assert.Contains("[store] all_skins: purchase completed", session.Run("press BuyAllSkins"));
            Assert.DoesNotMatch(@"\d locked", session.Show());
            Assert.Equal(12, Enumerable.Range(0, 12).Count(i => PlayerPrefs.GetInt("Skin_" + i) == 1));
        }
    }
}
