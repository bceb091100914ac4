/*
 * Plays whole rounds through a Session that takes text commands such as press, drag and wait, and
 * checks the printed output and the text dump of the screen for scores, magazine counts, timer
 * percent, panels and saved PlayerPrefs counters. Each test builds its own Session in a using
 * block, and most first set TutorialPassed before Launch or call StartPastTutorial so that the
 * tutorial stays out of the way. The numbers asserted across tests fit together: a centre hit
 * scores 3 and a side hit 1, a hand holds one knife and the magazine five more, and level 1 gives
 * 20 s to reach 10 points.
 */
using System.Linq;
using System.Text.RegularExpressions;
using PeakyKnives.Objects;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoundTests
    {
        /// <summary>
        /// Reads the first whole number after "timer bar " in the screen text; if the screen has no
        /// timer bar the group is empty and int.Parse throws a FormatException.
        /// </summary>
        private static int TimerPercent(string screen) => int.Parse(Regex.Match(screen, @"timer bar (\d+)").Groups[1].Value);

        /// <summary>
        /// Concatenates the printed output of each miss in order; the default of 6 empties a full
        /// hand of one knife plus a magazine of five.
        /// </summary>
        private static string Miss(Session session, int times = 6) => string.Concat(Enumerable.Range(0, times).Select(_ => session.Miss()));

        [Fact]
        public void StartShowsTheTopPanelThreeTargetsAFullMagazineAndARunningTimer()
        {
            using var session = new Session();
            // Setting the flag before Launch makes this first round skip the tutorial.
            PlayerPrefs.SetInt("TutorialPassed", 1);
            session.Launch();
            Assert.Contains("[analytics] Start Level_1", session.Run("press Start", "wait 2"));
            string screen = session.Show();
            Assert.DoesNotContain("MainMenuCanvas", screen);
            Assert.Contains("panels: TopPanel", screen);
            Assert.Contains("board closed", screen);
            Assert.Equal(3, Regex.Matches(screen, "target Simple").Count);
            Assert.Contains("knife in hand: Knife 0(Clone), magazine: 5", screen);
            // 2 s of level 1's 20 s gone leaves about 90 %, and the range allows for frame timing.
            Assert.InRange(TimerPercent(screen), 85, 95);
            // The logo sprite must be fully transparent once the round is running.
            Assert.Equal(0f, Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == "LogoText").color.a);
        }

        [Fact]
        public void AShortDragThrowsNothingAndALongOneThrowsTheKnifeWhereItAims()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // Converts the throw point to screen pixels so that the drag starts on the knife.
            Vector3 from = session.Game.Camera.WorldToScreenPoint(session.Game.ThrowManager.transform.position);
            // A drag of 20 by 40 pixels is too short to throw, so the knife stays in hand.
            string printed = session.Run($"drag {from.x:F0} {from.y:F0} {from.x + 20:F0} {from.y + 40:F0}", "wait 0.5");
            Assert.DoesNotContain("[sound] knife throw", printed);
            Assert.Contains("knife in hand: Knife 0(Clone), magazine: 5", session.Show());
            Assert.Contains("[sound] knife throw", session.HitSide());
            // The round begun by StartPastTutorial already holds 6 points (see the leaderboard
            // report below), so the side hit brings it to 7.
            Assert.Contains("Score=\"7\"", session.Show());
        }

        [Fact]
        public void HitsScoreThreeInTheCentreOneAtTheSideBreakTheTargetRefundTheKnifeAndAddTime()
        {
            using var session = new Session();
            // No tutorial flag is set here, so this round runs the tutorial, and hits still score.
            session.Run("press Start", "wait 3");
            string printed = session.HitCentre();
            Assert.Contains("[sound] knife hit", printed);
            Assert.Contains("[haptic] MEDIUM impact", printed);
            string screen = session.Show();
            Assert.Contains("Score=\"3\"", screen);
            Assert.Contains("Perfect!(Clone)", screen);
            Assert.Contains("broken pieces: 1", screen);
            // The broken target is replaced, so three are still on the board.
            Assert.Equal(3, session.Targets.Length);
            // A hit refunds the thrown knife, so the magazine stays full.
            Assert.Contains("magazine: 5", screen);
            session.Run("wait 3");
            session.HitCentre();
            // The second centre hit has to leave the camera shifted sideways.
            Assert.NotEqual(0f, session.Game.Camera.transform.position.x);
            // The two centre hits end the tutorial, as the last test shows, so the timer drains
            // during this wait and the side hit has room to add time.
            int before = TimerPercent(session.Run("wait 4", "show"));
            session.HitSide();
            screen = session.Show();
            Assert.Contains("Score=\"7\"", screen);
            Assert.Contains("+1(Clone)", screen);
            Assert.Contains("magazine: 5", screen);
            Assert.True(TimerPercent(screen) > before);
        }

        [Fact]
        public void AMissSticksInTheGroundCostsTheKnifeAndTheLastOnePopsNoKnivesLeft()
        {
            using var session = new Session();
            session.StartPastTutorial();
            session.Miss();
            string screen = session.Show();
            Assert.Contains("knives in the ground: 1", screen);
            // The impact colour is matched only on its first three channels.
            Assert.Contains("ground impacts: tinted RGBA(0.40, 0.30, 0.20", screen);
            Assert.Contains("magazine: 4", screen);
            // The one knife left in hand and four in the magazine take five more misses.
            Miss(session, 5);
            Assert.Contains("Message=\"No knives left!\"", session.Show());
        }

        [Fact]
        public void TheTimerDrainsBlinksAtTheEndAndPopsNoTimeLeft()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // After 15 of 20 s, about 25 % is left.
            Assert.InRange(TimerPercent(session.Run("wait 15", "show")), 10, 25);
            // Sixty steps of 0.1 s cover the remaining 5 s and more.
            var screens = Enumerable.Range(0, 60).Select(_ => session.Run("wait 0.1", "show")).ToList();
            // Among the first 20 screens, some must show the bar blinking and some not, so that it
            // toggles.
            Assert.Equal(2, screens.Take(20).Select(s => s.Contains("(blinking)")).Distinct().Count());
            Assert.Contains(screens, s => s.Contains("Message=\"No time left!\""));
        }

        [Fact]
        public void OutOfKnivesAtSeventyPercentTheSecondChanceVideoRefillsOnceARound()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // 6 + 1 = 7 of the 10 points needed, the 70 % that makes the second chance offer
            // appear once the knives run out.
            session.HitSide();
            Miss(session);
            // The 1.5 s wait lets the panel appear after the last miss.
            Assert.Contains("Title=\"Second chance?\"", session.Run("wait 1.5", "show"));
            Assert.Contains("[ad] video ad 'rewardedVideo' shown", session.Run("press SecondChanceAccept", "wait 0.5"));
            string screen = session.Show();
            Assert.DoesNotContain("Second chance?", screen);
            Assert.Contains("knife in hand: Knife 0(Clone), magazine: 5", screen);
            Assert.Contains("Score=\"7\"", screen);
            Assert.InRange(TimerPercent(screen), 90, 99);
            // A second run-out in the same round goes straight back to the menu.
            Miss(session);
            screen = session.Run("wait 1.5", "show");
            Assert.DoesNotContain("Second chance?", screen);
            Assert.Contains("MainMenuCanvas", screen);
            // The next round offers it again.
            session.Run("press Start", "wait 1");
            session.HitCentre();
            session.HitCentre();
            session.HitSide();
            // The round after a game over starts with a magazine of 6, so the hand and magazine
            // hold seven knives.
            Miss(session, 7);
            Assert.Contains("Title=\"Second chance?\"", session.Run("wait 1.5", "show"));
        }

        [Fact]
        public void GameOverSavesTheCountersGivesAKnifeAndTimeMoreAndEveryThirdShowsAnAd()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // The six misses hold the 6 points from the start and end the round.
            Assert.Contains("[leaderboard] score 6 reported to YOUR_LEADERBOARD_ID", Miss(session));
            string screen = session.Run("wait 1.5", "show");
            Assert.Contains("MainMenuCanvas", screen);
            Assert.Contains("HighScore=\"6\"", screen);
            Assert.Contains("PromoPanel", screen);
            // One round, two targets, two perfect shots, and 2 hits + 6 misses = 8 knives.
            Assert.Equal(new[] { 1, 2, 2, 8 }, new[] { "TimesPlayed", "NumberOfTargetsShot", "NumberOfPerfectShots", "NumberOfKnivesThrown" }.Select(k => PlayerPrefs.GetInt(k)));
            screen = session.Run("press Start", "wait 1", "show");
            Assert.Contains("Score=\"0\"", screen);
            Assert.Contains("magazine: 6", screen);
            // Round two lasts 20 s, as a first loss leaves the total unchanged; 21 s ends it, and
            // this second game over shows no ad.
            Assert.DoesNotContain("[ad] ", session.Run("wait 21"));
            // Round three has 22 s after the second loss, so after 21 s its top panel still shows
            // and the third game over's ad comes within the next 2 s.
            Assert.Contains("TopPanel", session.Run("press Start", "wait 21", "show"));
            Assert.Matches(@"\[ad\] (interstitial|video ad 'video')", session.Run("wait 2"));
            Assert.Equal(1, PlayerPrefs.GetInt("Skin_3"));
        }

        [Fact]
        public void PassingLevelsSavesThemChangesTheBackgroundAndLevelSixAsksForARating()
        {
            using var session = new Session();
            session.StartPastTutorial();
            session.HitSide();
            // 7 + 3 = 10 reaches level 1's score to pass.
            Assert.Contains("[analytics] Complete Level_", session.HitCentre());
            string screen = session.Run("wait 0.5", "show");
            Assert.Contains("Title=\"Level passed!\"", screen);
            Assert.Contains("board open", screen);
            Assert.Equal(2, PlayerPrefs.GetInt("ReachedLevel"));
            Assert.Contains("[analytics] Start Level_2", session.Run("press NextLevel", "wait 1"));
            session.PassLevel();
            Assert.Equal(1, PlayerPrefs.GetInt("Skin_2"));
            // Reaching level 3 switches the background to Desert, after a pause for the level
            // passed panel.
            Assert.Contains("background Desert", session.Run("wait 0.5", "press NextLevel", "wait 1.5", "show"));
            session.PlayToLevel(5);
            Assert.Contains("[dialog] Enjoying the game?", session.PassLevel());
        }

        [Fact]
        public void AMovingTargetCrossesTheScreenWithTurningWheelsAndGoes()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // Level 3's targets include a moving one, so side hits are repeated, up to 15, until
            // one is on the board.
            session.PlayToLevel(3);
            Target moving = null;
            // A Unity object converts to false once destroyed as well as when null, so the loop
            // ends when a moving target exists.
            for (int i = 0; i < 15 && !moving; i++)
            {
                moving = session.Targets.FirstOrDefault(t => t.targetType == TargetType.Moving);
                if (!moving)
                {
                    session.HitSide();
                }
            }
            Transform wheel = moving.transform.Find("Wheel L");
            float angle = wheel.eulerAngles.z;
            // Samples the target's screen x every 0.1 s while it exists, for at most 6 s.
            var xs = Enumerable.Range(0, 60).TakeWhile(_ => moving).Select(_ =>
            {
                float x = session.Game.Camera.WorldToScreenPoint(moving.transform.position).x;
                session.Run("wait 0.1");
                return x;
            }).ToList();
            Assert.False(moving);
            Assert.Contains(xs, x => x > 0 && x < 1080);
            // The last sample must lie past the edge in the direction it travelled, with 1080
            // taken as the screen width.
            Assert.True(xs[^1] > xs[0] ? xs[^1] > 1080 : xs[^1] < 0);
            Assert.NotEqual(angle, wheel.eulerAngles.z);
        }

        [Fact]
        public void OnLevelTwoATemporaryTargetsTimerRunsOutAndItGoes()
        {
            using var session = new Session();
            session.StartPastTutorial();
            // Level 1 gives no target a timer.
            Assert.DoesNotContain(session.Targets, t => t.isTimerSet);
            session.PlayToLevel(2);
            Target temporary = null;
            for (int i = 0; i < 12 && !temporary; i++)
            {
                temporary = session.Targets.FirstOrDefault(t => t.isTimerSet);
                if (!temporary)
                {
                    session.HitSide();
                }
            }
            Transform fill = temporary.transform.Find("TimerBar/Fill");
            float before = fill.localScale.x;
            session.Run("wait 1");
            // The fill shrinks as the target's time runs out.
            Assert.True(fill.localScale.x < before);
            session.Run("wait 8");
            Assert.False(temporary);
        }

        [Fact]
        public void TheFirstRoundAndTheTutorialButtonRunTheTutorialWithTheTimerPausedAndMissesRefunded()
        {
            using var session = new Session();
            // With no tutorial flag the first round shows the tutorial hand.
            string screen = session.Run("press Start", "wait 3", "show");
            Assert.Contains("tutorial hand at", screen);
            session.Miss();
            screen = session.Show();
            Assert.Contains("magazine: 5", screen);
            // The miss is refunded, and the timer has not moved while the tutorial runs.
            Assert.Contains("timer bar 100 %", screen);
            session.HitCentre();
            Assert.Contains("tutorial hand at", session.Run("wait 3", "show"));
            // One centre hit is not enough to pass the tutorial; the second one passes it.
            Assert.Equal(0, PlayerPrefs.GetInt("TutorialPassed"));
            session.HitCentre();
            screen = session.Run("wait 1", "show");
            Assert.DoesNotContain("tutorial hand", screen);
            Assert.True(TimerPercent(screen) < 100);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialPassed"));
            // 25 s ends the 20 s round; the Tutorial button then makes the next round run the
            // tutorial again.
            Assert.Contains("tutorial hand at", session.Run("wait 25", "press Tutorial", "press Start", "wait 3", "show"));
        }
    }
}
