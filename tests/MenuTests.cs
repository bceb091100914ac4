/*
 * Starts the game in a headless Session, sends it text commands such as "press Skins", "wait 0.5",
 * "back" and "yes", and checks what it prints and what Show reports for the menu, settings,
 * socials, dialogs, screen layout and the DOTween example scenes. Each test opens its own Session
 * in a using block, so one test's state does not carry into the next. Button positions and the
 * camera are also read straight from the live objects.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void ALaunchShowsTheSavedLevelHighScoreSkinAndBackgroundAndReportsUnreportedScores()
        {
            using var session = new Session();
            // The values are written after the Session is created but before Launch, so the game
            // reads them at start. A zero in each "Registered" flag makes the launch report that
            // score.
            foreach (var (key, value) in new[] { ("HighScore", 12), ("IsHighScoreRegistered", 0), ("NumberOfTargetsShot", 7),
                ("IsHitCountRegistered", 0), ("ReachedLevelId", 2), ("Skin_1", 1), ("SelectedSkin", 1) })
            {
                PlayerPrefs.SetInt(key, value);
            }
            string printed = session.Launch();
            Assert.Contains("GameCenter Authenticated", printed);
            Assert.Contains("score 12 reported to YOUR_LEADERBOARD_ID", printed);
            Assert.Contains("score 7 reported to YOUR_HIT_COUNT_LEADERBOARD_ID", printed);
            Assert.Contains("[ad] banner requested", printed);
            Assert.Contains("[ad] Unity Ads started", printed);
            Assert.Contains("[ad] Tapdaq started", printed);
            Assert.Contains("[ad] promo EXIT_SCREEN_LARGE seen", session.Run("wait 0.5"));
            string screen = session.Show();
            Assert.Contains("MainMenuCanvas", screen);
            // ReachedLevelId 2 is shown as Level 3, so the label is the stored id plus one.
            Assert.Contains("Level=\"3\", HighScore=\"12\"", screen);
            Assert.Contains("background Desert, skin in holder: Knife 1(Clone)", screen);
        }

        [Fact]
        public void SkinsOpensTheGridOverTheOpenBoardAndBackOrTheBackKeyReturns()
        {
            using var session = new Session();
            string screen = session.Run("press Skins", "wait 0.5", "show");
            Assert.Contains("SkinViewCanvas", screen);
            Assert.DoesNotContain("MainMenuCanvas", screen);
            Assert.Contains("board open", screen);
            Assert.Matches(@"buttons:.*\bBack\b", screen);
            Assert.Contains("skins: 0 unlocked, 1 locked", screen);
            // The final argument 2 is a precision in decimal places, not a tolerance, so the logo
            // must end near y = 4.4.
            Assert.Equal(4.4f, Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == "LogoText").transform.position.y, 2);
            screen = session.Run("back", "wait 0.5", "show");
            Assert.DoesNotContain("SkinViewCanvas", screen);
            Assert.Contains("board normal", screen);
            screen = session.Run("press Skins", "wait 0.5", "press Back", "wait 0.5", "show");
            Assert.Contains("MainMenuCanvas", screen);
            Assert.DoesNotContain("SkinViewCanvas", screen);
        }

        [Fact]
        public void APressedButtonClicksAndShrinksAndComesBackOnRelease()
        {
            using var session = new Session();
            var button = (RectTransform)session.Game.Buttons["Leaderboard"].transform;
            // A full press through the command plays the click and leaves the button at its
            // resting scale of 1.
            Assert.Contains("[sound] click", session.Run("press Leaderboard"));
            Assert.Equal(1f, button.localScale.x, 2);
            // Calling the handlers directly separates the down and up halves of a press. After 0.2
            // s held, the button has shrunk to 0.9. After 0.2 s released, it is back to 1.
            session.Game.UiManager.OnButtonDown(button);
            session.Run("wait 0.2");
            Assert.Equal(0.9f, button.localScale.x, 2);
            session.Game.UiManager.OnPointerUp(button);
            session.Run("wait 0.2");
            Assert.Equal(1f, button.localScale.x, 2);
        }

        [Fact]
        public void SettingsFansOutAndSocialsStacksOverTheFaderUntilClosed()
        {
            using var session = new Session();
            string screen = session.Run("press Settings", "wait 1", "show");
            Assert.Matches(@"buttons:.*Audio, Vibration.*CloseBundle", screen);
            Vector2 audio = ((RectTransform)session.Game.Buttons["Audio"].transform).anchoredPosition;
            Vector2 vibration = ((RectTransform)session.Game.Buttons["Vibration"].transform).anchoredPosition;
            // The Settings button sits at (-400, -800). Both fanned buttons must lie about 250
            // from it, with Audio to the left and above and Vibration to the right.
            var settings = new Vector2(-400f, -800f);
            Assert.InRange((audio - settings).magnitude, 249f, 251f);
            Assert.InRange((vibration - settings).magnitude, 249f, 251f);
            Assert.True(audio.x < settings.x && vibration.x > settings.x && audio.y > settings.y);
            screen = session.Run("back", "wait 1", "show");
            // [^\n]* keeps the match on the single "buttons:" line, so a name printed elsewhere on
            // the screen does not count.
            Assert.DoesNotMatch(@"buttons:[^\n]*\b(Audio|CloseBundle)\b", screen);
            session.Run("press Socials", "wait 1");
            float[] ys = { 0f, 0f, 0f };
            string[] names = { "Twitter", "Facebook", "Instagram" };
            for (int i = 0; i < 3; i++)
            {
                Vector2 p = ((RectTransform)session.Game.Buttons[names[i]].transform).anchoredPosition;
                Assert.Equal(400f, p.x, 1);
                ys[i] = p.y;
            }
            // The socials stack in a column at x = 400. Each sits below the previous one and all
            // stay above the Settings row at y = -800.
            Assert.True(ys[0] > ys[1] && ys[1] > ys[2] && ys[2] > -800f);
            Assert.Matches(@"buttons:.*Twitter, Facebook, Instagram.*CloseBundle", session.Show());
            Assert.DoesNotMatch(@"buttons:[^\n]*\b(Twitter|CloseBundle)\b", session.Run("press CloseBundle", "wait 1", "show"));
            // Closing a bundle, whether with CloseBundle or the back key, must leave the other
            // bundle able to open again.
            Assert.Matches(@"buttons:[^\n]*Audio, Vibration", session.Run("press Settings", "wait 1", "show"));
            Assert.Matches(@"buttons:[^\n]*Twitter, Facebook, Instagram", session.Run("back", "wait 1", "press Socials", "wait 1", "show"));
        }

        [Fact]
        public void RateUsOpensTheDialogAndYesOpensTheStorePage()
        {
            using var session = new Session();
            Assert.Contains("[dialog] Enjoying the game?", session.Run("press RateUs"));
            // The back key closes the native dialog with no answer and never reaches the game.
            Assert.DoesNotContain("dialog", session.Run("back", "show"));
            Assert.Contains("[dialog] Enjoying the game?", session.Run("press RateUs"));
            Assert.Contains("[url] https://app.example/share", session.Run("yes"));
        }

        [Fact]
        public void TheBackKeyOnTheMenuAsksToExitAndYesQuits()
        {
            using var session = new Session();
            Assert.Contains("[dialog] Exit: Do you want to quit the game?", session.Run("back"));
            Assert.Contains("[log] application quit", session.Run("yes"));
        }

        [Fact]
        public void ATallScreenMovesTheCameraAndResizesTheTopPanelPromoAndNoAdsButton()
        {
            // 1080 x 2340 is taller than the default 1080 x 1920, and that aspect triggers the
            // camera and layout changes checked below.
            using var session = new Session(width: 1080, height: 2340);
            string screen = session.Show();
            Assert.Contains("camera size 5.60 at (0.00, -0.40, -10.00)", screen);
            Assert.Contains("layout: top panel height 220, promo y -250 scale 0.90, no-ads x 380 scale 0.80", screen);
        }

        /// <summary>
        /// Reads the nine numbers after "name: position (...) rotation (...) scale (...)" in Show's
        /// output and compares only the first expected.Length of them, each within 0.15. If the
        /// name is absent, actual is empty, the first index throws and the test fails.
        /// </summary>
        private static void Near(string screen, string name, params float[] expected)
        {
            float[] actual = Regex.Match(screen, name + @": position \((.+?)\) rotation \((.+?)\) scale \((.+?)\)").Groups.Values.Skip(1)
                .SelectMany(g => g.Value.Split(", ")).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.InRange(actual[i], expected[i] - 0.15f, expected[i] + 0.15f);
            }
        }

        [Fact]
        public void TheDOTweenExamplesMoveTheCubesBackAndForthAndLoopTheSequenceFourTimes()
        {
            // In the basics scene, both cubes are at y = 2 after 1 s and have each moved 2 to the
            // right and down to y = 0 after 2 s.
            using (var basics = new Session("basics"))
            {
                string screen = basics.Run("wait 1", "show");
                Near(screen, "Cube A", -3f, 2f, 0f);
                Near(screen, "Cube B", -1f, 2f, 0f);
                screen = basics.Run("wait 1", "show");
                Near(screen, "Cube A", -1f, 0f, 0f);
                Near(screen, "Cube B", 1f, 0f, 0f);
            }
            using var sequences = new Session("sequences");
            // The sequence moves, rotates to 135 about y and squashes y-scale to 0.2, then returns
            // to the origin. After 12 s in total, the cube is back at rest with no rotation and
            // unit scale.
            Near(sequences.Run("wait 1", "show"), "Cube", 3f, 2f, 0f, 0f, 135f, 0f, 1f, 1f, 1f);
            Near(sequences.Run("wait 1", "show"), "Cube", 4f, 2f, 0f, 0f, 135f, 0f, 1f, 0.2f, 1f);
            Near(sequences.Run("wait 2", "show"), "Cube", 0f, 0f, 0f);
            Near(sequences.Run("wait 2", "show"), "Cube", 4f, 2f, 0f, 0f, 135f, 0f, 1f, 0.2f, 1f);
            Near(sequences.Run("wait 6", "show"), "Cube", 0f, 0f, 0f, 0f, 0f, 0f, 1f, 1f, 1f);
        }
    }
}
