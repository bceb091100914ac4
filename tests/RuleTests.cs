/*
 * Checks the game's rules one at a time against objects in the started scene, using reflection to
 * reach private fields and methods where a rule has no public entry point. Get reads and With
 * writes instance fields by name, public or not, so tests can build config objects or force a
 * timer value. MissAll and LoseRound drive a round to its end through the same Session commands
 * that the round tests use. The numbered tests cover skin unlocks, the daily streak, level totals,
 * weighted target picks, the target grid, the magazine, time bonuses, ad scheduling, backgrounds
 * and the event manager, each in its own Session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PeakyKnives;
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using PeakyKnives.ScriptableObjects;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on, each through the scene the start builds.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Includes non-public instance fields, so that private serialized fields are reachable.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field ends in a
        /// NullReferenceException; a wrong T ends in an InvalidCastException.
        /// </summary>
        private static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, AnyInstance).GetValue(target);

        /// <summary>
        /// Takes the fields as name, value pairs, for example With(level, "levels", array), and
        /// returns the same target so calls can be chained; an odd count runs past the array on
        /// fields[i + 1].
        /// </summary>
        private static T With<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                target.GetType().GetField((string)fields[i], AnyInstance).SetValue(target, fields[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// Reads the LevelManager's private levels array, which holds the totals that
        /// CalculateLevelData has already worked out.
        /// </summary>
        private static LevelConfig[] Levels() => Get<LevelConfig[]>(Object.FindObjectOfType<LevelManager>(), "levels");

        /// <summary>
        /// Throws at the ground until no knife is left, then waits for the round's end; what was printed.
        /// </summary>
        private static string MissAll(Session session)
        {
            string printed = "";
            // Stops once no knife is held under the throw manager, or after 12 throws at most.
            for (int i = 0; i < 12 && session.Game.ThrowManager.GetComponentInChildren<Knife>() != null; i++)
            {
                printed += session.Miss();
            }
            // The 1.5 s wait lets the second chance panel or the menu appear after the last miss.
            return printed + session.Run("wait 1.5");
        }

        private static string LoseRound(Session session) => session.Run("press Start", "wait 1") + MissAll(session);

        /// <summary>
        /// The flag must be set before Launch for the rounds to skip the tutorial.
        /// </summary>
        private static void PassTutorial(Session session)
        {
            PlayerPrefs.SetInt("TutorialPassed", 1);
            session.Launch();
        }

        // 1
        [Fact]
        public void SkinUnlockReturnsStoredFirstThenVideosThenProgressAndStoresAndAnnouncesIt()
        {
            using var session = new Session();
            // The index passed to CheckUnlocked names its stored key, as Skin_1 for skin 1.
            SkinData[] skins = Object.FindObjectOfType<SkinManager>().skins;
            int Unlocked() => PlayerPrefs.GetInt("SkinsUnlocked");

            // Greater unlocks at the value and above: skin 1 needs a high score of 10.
            PlayerPrefs.SetInt("HighScore", 9);
            // 9 is below 10, so the skin stays locked and nothing is stored.
            Assert.False(skins[1].CheckUnlocked(1));
            Assert.Equal(0, PlayerPrefs.GetInt("Skin_1"));
            PlayerPrefs.SetInt("HighScore", 10);
            Assert.True(skins[1].CheckUnlocked(1));
            Assert.Equal(1, PlayerPrefs.GetInt("Skin_1"));
            // SkinsUnlocked counts each newly unlocked skin once.
            Assert.Equal(1, Unlocked());

            // Stored: it stays unlocked, announced once, even with the progress gone.
            Assert.True(skins[1].CheckUnlocked(1));
            PlayerPrefs.SetInt("HighScore", 0);
            Assert.True(skins[1].CheckUnlocked(1));
            Assert.Equal(1, Unlocked());

            // Equals unlocks only at the exact value: skin 8 needs 2 days in a row.
            Assert.False(skins[8].CheckUnlocked(8));
            PlayerPrefs.SetInt("NumberOfDaysPlayedInARow", 3);
            // Under Equals, a streak of 3 does not meet a condition of 2.
            Assert.False(skins[8].CheckUnlocked(8));
            PlayerPrefs.SetInt("NumberOfDaysPlayedInARow", 2);
            Assert.True(skins[8].CheckUnlocked(8));
            Assert.Equal(2, Unlocked());

            // All videos watched unlock skin 10 whatever its high score condition (200).
            PlayerPrefs.SetInt("VideoAdsWatchedFor_Skin_10", 1);
            // One video out of two is not enough.
            Assert.False(skins[10].CheckUnlocked(10));
            PlayerPrefs.SetInt("VideoAdsWatchedFor_Skin_10", 2);
            Assert.True(skins[10].CheckUnlocked(10));
            Assert.Equal(1, PlayerPrefs.GetInt("Skin_10"));
            Assert.Equal(3, Unlocked());

            // A -1 condition is always unlocked, even an Equals one the progress does not meet.
            SkinData Skin(UnlockConditions condition, SkinData.ConditionType type, int value) => With(new SkinData(),
                "unlockCondition", condition, "conditionType", type, "conditionValue", value, "numberOfVideoAdsToUnlock", -1);
            PlayerPrefs.SetInt("HighScore", 5);
            // Indexes 50 and 51 give these built skins stored keys of their own.
            Assert.True(Skin(UnlockConditions.HighScore, SkinData.ConditionType.Equals, -1).CheckUnlocked(50));

            // A missing key reads -1: a Greater condition of 0 stays locked until progress is saved.
            SkinData zero = Skin(UnlockConditions.NumberOfPerfectShots, SkinData.ConditionType.Greater, 0);
            Assert.False(zero.CheckUnlocked(51));
            PlayerPrefs.SetInt("NumberOfPerfectShots", 0);
            Assert.True(zero.CheckUnlocked(51));
        }

        // 2
        [Fact]
        public void DailyStreakGrowsFrom24HoursResetsFrom48AndIgnoresLaunchesUnder24()
        {
            using var session = new Session();
            // Stores a local-time string for the given number of hours ago and relaunches;
            // ToString and Parse both use the current culture.
            string LaunchAfter(double hours)
            {
                string stored = DateTime.Now.AddHours(-hours).ToString();
                PlayerPrefs.SetString("LastDayPlayed", stored);
                session.Launch();
                return stored;
            }
            (int, int) Days() => (PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"), PlayerPrefs.GetInt("N_thDayPlayed"));

            // 24 h raises both the streak and the day count from 1 to 2 and rewrites LastDayPlayed
            // to now.
            string stored = LaunchAfter(24);
            Assert.Equal((2, 2), Days());
            Assert.NotEqual(stored, PlayerPrefs.GetString("LastDayPlayed"));
            Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastDayPlayed")) < TimeSpan.FromMinutes(1));

            // 47.9 h is still under 48, so both counts grow.
            LaunchAfter(47.9);
            Assert.Equal((3, 3), Days());

            // At 48 h the streak resets to 1 while the day count keeps going up.
            LaunchAfter(48);
            Assert.Equal((1, 4), Days());

            stored = LaunchAfter(23.9);
            Assert.Equal((1, 4), Days());
            // A launch under 24 h leaves LastDayPlayed as it was, so the next check still measures
            // from the older time.
            Assert.Equal(stored, PlayerPrefs.GetString("LastDayPlayed"));
        }

        // 3
        [Fact]
        public void LevelTotalsAddIncrementsToTheLastFixedValueAndSecondChanceNeeds70Percent()
        {
            using var session = new Session();
            // Totals as worked out from the scene's three level assets.
            Assert.Equal(new[] { 10, 15, 20 }, Levels().Select(l => l.scoreToPass));
            Assert.Equal(new[] { 20f, 25f, 30f }, Levels().Select(l => l.time));
            var levelManager = Object.FindObjectOfType<LevelManager>();
            Assert.Equal(20f, levelManager.TimeForCurrentLevel);

            // 7 of 10 when the knives run out: the second chance panel.
            session.StartPastTutorial();
            // The start's 6 plus a side hit gives 7 of 10.
            session.HitSide();
            Assert.Contains("Score=\"7\"", session.Show());
            MissAll(session);
            string screen = session.Show();
            Assert.Contains("SecondChancePanel", screen);
            Assert.DoesNotContain("MainMenuCanvas", screen);

            // 6 of 10 when the time runs out: game over, the menu is back.
            session.Run("press SecondChanceSkip", "wait 1.5", "press Start", "wait 1");
            session.HitCentre();
            session.Run("wait 1");
            session.HitCentre();
            Assert.Contains("Score=\"6\"", session.Show());
            // A wrong offer would still show its panel here (1 s delay, 6 s countdown).
            screen = session.Run("wait 24", "show");
            Assert.DoesNotContain("SecondChancePanel", screen);
            Assert.Contains("MainMenuCanvas", screen);

            // A Fixed level resets the total wherever it stands: the same assets reordered 2, 1, 3.
            LevelConfig[] levels = Levels();
            // Swaps the first two assets in place and reruns the private CalculateLevelData.
            With(levelManager, "levels", new[] { levels[1], levels[0], levels[2] });
            levelManager.GetType().GetMethod("CalculateLevelData", AnyInstance).Invoke(levelManager, null);
            // With the second asset first, it adds 5 to a total of 0, the first asset's fixed 10
            // points and 20 s take over, and the third adds 5 to the score while its time stays at
            // 30.
            Assert.Equal(new[] { 5, 10, 15 }, Levels().Select(l => l.scoreToPass));
            Assert.Equal(new[] { 5f, 20f, 30f }, Levels().Select(l => l.time));
        }

        // 4
        [Fact]
        public void TargetPickFollowsTheWeightsFallsBackToTheFirstAndIsNullWithoutEntries()
        {
            using var session = new Session();
            // The third level's first entry is a simple target and its second a moving one.
            TargetConfig[] sceneTargets = Levels()[2].targets;
            Target simple = sceneTargets[0].PrefabOfTarget.GetComponent<Target>();
            Target moving = sceneTargets[1].PrefabOfTarget.GetComponent<Target>();
            Assert.IsType<SimpleTarget>(simple);
            Assert.IsType<MovingTarget>(moving);

            LevelConfig Level(params (Target, float)[] entries)
            {
                var level = ScriptableObject.CreateInstance<LevelConfig>();
                // Each entry is a TargetConfig with its private prefab and weight set by
                // reflection.
                level.targets = entries.Select(e => With(new TargetConfig(), "prefabOfTarget", e.Item1.gameObject, "probability", e.Item2)).ToArray();
                return level;
            }
            IEnumerable<Target> Picks(LevelConfig level) => Enumerable.Range(0, 100).Select(_ => level.GetTarget());

            Assert.All(Picks(Level((simple, 1f), (moving, 0f))), t => Assert.Same(simple, t));
            Assert.All(Picks(Level((simple, 0f), (moving, 1f))), t => Assert.Same(moving, t));
            // With every weight at 0 the pick falls back to the first entry, here the moving one,
            // so the fallback goes by position and not by type.
            Assert.All(Picks(Level((moving, 0f), (simple, 0f))), t => Assert.Same(moving, t));
            Assert.Null(Level().GetTarget());
        }

        // 5
        [Fact]
        public void GridGivesFreeCellsOnlyWholeFreeRowsToMovingTargetsAndGameOverFreesAll()
        {
            using var session = new Session();
            var grid = Object.FindObjectOfType<TargetGrid>();
            session.StartPastTutorial();
            MissAll(session);

            // After the game over all twelve cells are free again, each marked as it is given.
            List<TargetCell> cells = Enumerable.Range(0, 12).Select(_ => grid.GetSimpleTargetPosition()).ToList();
            Assert.All(cells, c => Assert.True(c != null && c.IsOccupied));
            Assert.Equal(12, cells.Distinct().Count());
            Assert.Null(grid.GetSimpleTargetPosition());
            Assert.Null(grid.GetMovingTargetPath());

            // A row with one cell taken is not a path; a whole free row is, and gets reserved.
            grid.SetRowOccupied(1, false);
            TargetCell[] row = cells.Where(c => !c.IsOccupied).ToArray();
            Assert.Equal(3, row.Length);
            // The simple pick takes a cell of that row, so the row is no longer whole and no path
            // is given.
            Assert.Contains(grid.GetSimpleTargetPosition(), row);
            Assert.Null(grid.GetMovingTargetPath());
            grid.SetRowOccupied(1, false);
            LinePath path = grid.GetMovingTargetPath();
            Assert.Equal(1, path.rowNumber);
            // The path runs across row 1, its ends mirrored about x = 0 to 3 decimals.
            Assert.Equal(-path.startPoint.x, path.endPoint.x, 3);
            Assert.All(row, c => Assert.True(c.IsOccupied));
            Assert.Null(grid.GetMovingTargetPath());
            Assert.Null(grid.GetSimpleTargetPosition());
        }

        // 6
        [Fact]
        public void MagazineHandsOutTheFrontKnifeAndMovesTheRestUpASlot()
        {
            using var session = new Session();
            session.Run("press Start", "wait 3");
            // Orders the magazine's knives from the top slot down by local y.
            Knife[] Magazine() => session.Game.Magazine.GetComponentsInChildren<Knife>()
                .OrderByDescending(k => k.transform.localPosition.y).ToArray();
            int Order(Knife knife) => knife.GetComponentInChildren<SpriteRenderer>().sortingOrder;

            Knife[] before = Magazine();
            Assert.Equal(5, before.Length);
            session.HitCentre();
            // The front knife moved to the throw manager; the hit refunded a knife, so the
            // magazine is back to 5.
            Assert.Same(before[0], session.Game.ThrowManager.GetComponentInChildren<Knife>());

            Knife[] after = Magazine();
            Assert.Equal(5, after.Length);
            // The others each moved up one slot, and the refunded knife is new at the back.
            Assert.Equal(before.Skip(1), after.Take(4));
            Assert.DoesNotContain(after[4], before);
            for (int i = 0; i < after.Length; i++)
            {
                // Slot i sits at -0.35 × i, slot 2 at -0.70, with sorting order short.MaxValue -
                // i, so the front knife draws on top.
                Assert.Equal(-0.35f * i, after[i].transform.localPosition.y, 3);
                Assert.Equal(short.MaxValue - i, Order(after[i]));
            }
        }

        // 7
        [Fact]
        public void LossesAddHitBonusAndFromTheSecondMoreTimeLevelUpClearsThemHitsAddTheirShare()
        {
            using var session = new Session();
            var timeManager = Object.FindObjectOfType<TimeManager>();
            float Total() => Get<float>(timeManager, "totalTime");
            // Sets the timer to half the total, runs the hit, and returns what it added, putting
            // back the time that passed during the hit.
            float Bonus(Func<string> hit)
            {
                With(timeManager, "timer", Total() / 2f);
                float time = Time.time;
                hit();
                return Get<float>(timeManager, "timer") - Total() / 2f + Time.time - time;
            }

            // No loss yet: a side hit adds 0.1 of the total.
            session.StartPastTutorial();
            // 0.1 × 20 s = 2 s.
            Assert.Equal(2f, Bonus(() => session.HitSide()), 1);
            MissAll(session);
            // The score of 7 brings up the second chance panel, and skipping it ends the round as
            // the first loss.
            session.Run("press SecondChanceSkip", "wait 1.5");

            // First loss: 0.05 more per hit, total unchanged; a centre hit adds 0.2 + 0.05.
            session.Run("press Start", "wait 1");
            Assert.Equal(20f, Total());
            // 0.25 × 20 s = 5 s.
            Assert.Equal(5f, Bonus(() => session.HitCentre()), 1);
            MissAll(session);

            // Second and third loss: the total grows by 10% each.
            session.Run("press Start", "wait 1");
            // 20 + 2 = 22 after the second loss, then 24 after the third: each adds 10 % of the
            // level's 20 s rather than compounding, which would give 24.2.
            Assert.Equal(22f, Total(), 3);
            MissAll(session);
            session.Run("press Start", "wait 1");
            Assert.Equal(24f, Total(), 3);

            // A level up clears it all: level 2's 25 s, a centre hit adds 0.2 of it.
            for (int i = 0; i < 4; i++)
            {
                session.HitCentre();
            }
            session.Run("wait 1", "press NextLevel", "wait 1");
            Assert.Equal(25f, Total());
            // Ordering by isTimerSet puts a target without a timer first; 0.2 × 25 s = 5 s, with
            // no loss bonus left.
            Assert.Equal(5f, Bonus(() => session.HitCentre(session.Targets.OrderBy(t => t.isTimerSet).First())), 1);
        }

        // 8
        [Fact]
        public void EveryThirdGameOverShowsAnInterstitialFromAdMobOnEvenTimesPlayedElseUnityAds()
        {
            using var session = new Session();
            PassTutorial(session);
            // Six lost rounds bring TimesPlayed to 1 through 6.
            string[] rounds = Enumerable.Range(0, 6).Select(_ => LoseRound(session)).ToArray();

            foreach (int i in new[] { 0, 1, 3, 4 })
            {
                Assert.DoesNotContain("[ad] interstitial", rounds[i]);
                Assert.DoesNotContain("[ad] video ad", rounds[i]);
            }
            // Times played 3: Unity Ads; times played 6: AdMob.
            Assert.Contains("[ad] video ad 'video' shown", rounds[2]);
            Assert.DoesNotContain("[ad] interstitial", rounds[2]);
            Assert.Contains("[ad] interstitial shown", rounds[5]);
            Assert.DoesNotContain("[ad] video ad", rounds[5]);
            Assert.Equal(6, PlayerPrefs.GetInt("TimesPlayed"));
        }

        // 9
        [Fact]
        public void BackgroundChangesEveryTwoLevelsWrapsSkipsTheSameOneAndReplacesARunningTransition()
        {
            using var session = new Session();
            BackgroundController background = session.Game.Background;
            // Counts child objects whose names contain "decorations".
            int Decorations() => background.transform.Cast<Transform>().Count(t => t.name.Contains("decorations"));
            Assert.Equal("Meadow", background.AppliedBackground.name);

            // Level 1 still maps to Meadow, so the change is skipped and no second set of
            // decorations appears.
            background.SetBackground(1, true);
            Assert.Equal("Meadow", background.AppliedBackground.name);
            Assert.Equal(1, Decorations());

            // An animated change keeps the old and new decorations together until the transition
            // ends.
            background.SetBackground(2, true);
            Assert.Equal("Desert", background.AppliedBackground.name);
            Assert.Equal(2, Decorations());
            session.Run("wait 1.5");
            Assert.Equal(1, Decorations());

            // Levels 5 and 7 wrap around to Meadow and Desert again.
            background.SetBackground(5, false);
            Assert.Equal("Meadow", background.AppliedBackground.name);
            background.SetBackground(7, false);
            Assert.Equal("Desert", background.AppliedBackground.name);

            // An instant change, then an animated one, made while a transition runs: only the last
            // set of decorations is left.
            string LastDecorations() => background.transform.Cast<Transform>().Single(t => t.name.Contains("decorations")).name;
            background.SetBackground(4, true);
            background.SetBackground(6, false);
            session.Run("wait 1.5");
            Assert.StartsWith("Desert", LastDecorations());
            background.SetBackground(8, true);
            background.SetBackground(10, true);
            session.Run("wait 1.5");
            Assert.StartsWith("Desert", LastDecorations());
        }

        // 10
        public class Listener : MonoBehaviour
        {
            /// <summary>
            /// Shared by every instance and by Bare, so each test clears it before use.
            /// </summary>
            public static readonly List<string> Heard = new List<string>();

            private void OnPing(object value) => Heard.Add(name + ":" + value);

            private void OnPong() => Heard.Add(name);
        }

        public class Bare : MonoBehaviour
        {
            /// <summary>
            /// Takes no parameter, so it shows that a handler without one is still called when an
            /// event carries a value.
            /// </summary>
            private void OnPing() => Listener.Heard.Add(name + ":none");
        }

        [Fact]
        public void EventsReachSubscribersOnceInOrderWithTheirValueUntilUnsubscribed()
        {
            using var session = new Session();
            Listener.Heard.Clear();
            var a = new GameObject("a").AddComponent<Listener>();
            var b = new GameObject("b").AddComponent<Bare>();
            NotificationManager.Subscribe(a, "OnPing");
            NotificationManager.Subscribe(b, "OnPing");
            // The repeated subscription is ignored: a hears 7 only once, and a before b keeps the
            // subscription order.
            NotificationManager.Subscribe(a, "OnPing");
            NotificationManager.Subscribe(a, "OnPong");

            NotificationManager.FireEvent("OnPing", 7);
            Assert.Equal(new[] { "a:7", "b:none" }, Listener.Heard);

            Listener.Heard.Clear();
            // Removes only a's OnPing, so a still hears OnPong.
            NotificationManager.Unsubscribe(a, "OnPing");
            NotificationManager.FireEvent("OnPing", 8);
            NotificationManager.FireEvent("OnPong");
            Assert.Equal(new[] { "b:none", "a" }, Listener.Heard);

            Listener.Heard.Clear();
            NotificationManager.UnsubscribeFromAllEvents(a);
            NotificationManager.FireEvent("OnPong");
            Assert.Empty(Listener.Heard);

            // Swaps Console.Out for a StringWriter to capture the warning, then puts it back
            // before asserting.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            NotificationManager.FireEvent("OnNeverSubscribed", 1);
            Console.SetOut(console);
            Assert.Contains("warning: Unable to fire OnNeverSubscribed", printed.ToString());
        }
    }
}
