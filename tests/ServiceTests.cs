/*
 * Drives the game through Session and checks the no-ads purchase, the promo panel, the audio and
 * vibration switches, the social links and the leaderboard. Checks use the console text that
 * Session returns and the PlayerPrefs values. Each test makes a new Session, which deletes the
 * prefs file, marks the Store unpaid and captures the console; disposing it undoes those. Run
 * clears the captured text first, so each assertion sees only what its own commands printed.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void BuyingNoAdsHidesTheBannerAndButtonForGoodAndAFailedPurchaseStopsTheIndicator()
        {
            using var session = new Session();
            // The Store is still unpaid from Session's constructor, so this purchase fails, and
            // the activity indicator must be hidden again afterwards.
            string printed = session.Run("press NoAds", "wait 0.6", "press BuyNoAds");
            Assert.Contains("activity indicator shown", printed);
            Assert.Contains("[store] no_ads: not paid", printed);
            Assert.Contains("activity indicator hidden", printed);
            string screen = session.Run("press ClosePurchase", "wait 0.6", "show");
            Assert.DoesNotContain("PurchasePopup", screen);
            // The regex finds NoAds as a whole word on the buttons line, so after a failed
            // purchase the button is still offered.
            Assert.Matches(@"buttons:.*\bNoAds\b", screen);
            // From here purchases succeed; Dispose sets the Store back to unpaid for the other
            // tests.
            Store.SetPaid(true);
            Assert.Contains("[ad] banner hidden", session.Run("press NoAds", "wait 0.6", "press BuyNoAds", "wait 0.6"));
            Assert.DoesNotMatch(@"buttons:.*\bNoAds\b", session.Show());
            // This is written before Launch because the restarted game reads the same prefs file
            // at startup.
            PlayerPrefs.SetInt("TutorialPassed", 1);
            string launch = session.Launch();
            Assert.DoesNotContain("[ad] banner", launch);
            Assert.DoesNotContain("[ad] AdMob started", launch);
            Assert.DoesNotMatch(@"buttons:.*\bNoAds\b", session.Show());
            // The third game over shows no interstitial.
            printed = session.Run("press Start", "wait 25", "press Start", "wait 30", "press Start", "wait 35");
            // The rounds use waits of 25, 30 and 35 seconds, and TimesPlayed shows that each one
            // counted as a game played.
            Assert.Equal(3, PlayerPrefs.GetInt("TimesPlayed"));
            Assert.DoesNotContain("[ad] interstitial", printed);
            Assert.DoesNotContain("[ad] video ad", printed);
        }

        [Fact]
        public void ThePromoSlidesInWhenTheSkinsMenuClosesAndOutOnStartAndAPressReportsAClick()
        {
            using var session = new Session();
            // The promo is reported as seen within half a second of launch, yet the panel is not
            // on screen.
            Assert.Contains("[ad] promo EXIT_SCREEN_LARGE seen", session.Run("wait 0.5"));
            Assert.DoesNotContain("PromoPanel", session.Show());
            // Leaving Skins with Back brings the panel in; the one-second waits give it time to
            // arrive before show.
            string screen = session.Run("press Skins", "wait 0.5", "press Back", "wait 1", "show");
            Assert.Contains("PromoPanel", screen);
            Assert.Contains("promo image 512x512", screen);
            Assert.DoesNotContain("PromoPanel", session.Run("press Skins", "wait 1", "show"));
            Assert.Contains("PromoPanel", session.Run("press Back", "wait 1", "show"));
            // Pressing the promo reports a click; Start then takes the panel off screen.
            Assert.Contains("[ad] promo EXIT_SCREEN_LARGE clicked", session.Run("press Promo"));
            Assert.DoesNotContain("PromoPanel", session.Run("press Start", "wait 1", "show"));
        }

        [Fact]
        public void AudioAndVibrationSwitchOffAreSavedAndSilenceTheGame()
        {
            using var session = new Session();
            // Vibration starts on, so this first press switches it off without feedback; the next
            // press switches it back on with a light impact.
            Assert.DoesNotContain("[haptic]", session.Run("press Settings", "wait 1", "press Vibration"));
            Assert.Contains("[haptic] LIGHT impact", session.Run("press Vibration"));
            Assert.Contains("audio icon off, vibration icon off", session.Run("press Vibration", "press Audio", "show"));
            // GetInt defaults to 1 here, so the test fails unless both keys were actually stored
            // as 0.
            Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("AudioOn", 1), PlayerPrefs.GetInt("VibrationOn", 1) });
            // HitCentre runs its own Run, which clears the output, so its returned text is joined
            // to the earlier text here; Score 3 shows that the hit counted.
            string printed = session.Run("back", "wait 1", "press Start", "wait 3") + session.HitCentre();
            Assert.Contains("Score=\"3\"", session.Show());
            Assert.DoesNotContain("[sound]", printed);
            Assert.DoesNotContain("[haptic]", printed);
        }

        [Fact]
        public void SocialButtonsOpenTheAppThenTheWebPageUnlessTheGameLeftAndSharesTweetTheHighScore()
        {
            using var session = new Session();
            // HighScore is set before Launch so the restarted game starts with 37.
            PlayerPrefs.SetInt("HighScore", 37);
            session.Launch();
            session.Run("press Socials", "wait 1");
            Assert.Contains("[url] twitter://user", session.Run("press Twitter"));
            // The app link is printed at once, and the web page follows one second later.
            Assert.Contains("[url] https://twitter.com/", session.Run("wait 1"));
            Assert.Contains("[url] instagram://user", session.Run("press Instagram"));
            // Pausing and resuming within that second stops the web page from opening.
            Assert.DoesNotContain("[url]", session.Run("pause", "resume", "wait 1"));
            Assert.Contains("[url] twitter://post?text=OMG%21%20I%20scored%2037%20points", session.Run("press CloseBundle", "wait 1", "press Share"));
            session.StartPastTutorial();
            session.PassLevel();
            // This share path encodes spaces as '+', while the bundle Share above uses %20.
            Assert.Contains("[url] twitter://post?text=OMG%21+I+scored+37+points", session.Run("wait 0.5", "press ShareScore"));
        }

        [Fact]
        public void LeaderboardShowsTheLeaderboards()
        {
            using var session = new Session();
            Assert.Contains("[leaderboard] leaderboards shown", session.Run("press Leaderboard"));
        }
    }
}
