using System;
using System.IO;
using System.Linq;
using Play;
using PeakyKnives.Objects;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A player at the start: launches the scene the start builds with empty PlayerPrefs in a file of
    /// its own, types commands and reads what the game printed.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        public readonly string PrefsFile = Path.GetTempFileName();
        public Player Player { get; private set; }
        public GameScene Game => Player.Game;

        public Session(string scene = "game", int width = 1080, int height = 1920)
        {
            File.Delete(PrefsFile);
            Console.SetOut(output);
            Store.SetPaid(false);
            Launch(scene, width, height);
        }

        /// <summary>
        /// Closes the game and starts it again on the same PlayerPrefs file; returns what the
        /// launch printed.
        /// </summary>
        public string Launch(string scene = "game", int width = 1080, int height = 1920)
        {
            output.GetStringBuilder().Clear();
            Player = Player.Launch(scene, PrefsFile, width, height);
            return output.ToString();
        }

        /// <summary>
        /// Runs the commands and returns what was printed meanwhile.
        /// </summary>
        public string Run(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (string command in commands)
            {
                Player.Run(command);
            }
            return output.ToString();
        }

        /// <summary>
        /// What "show" prints.
        /// </summary>
        public string Show() => Run("show");

        public Target[] Targets => UnityEngine.Object.FindObjectsOfType<Target>();

        /// <summary>
        /// Drags from the throw point to a world point (sensitivity 1 aims at it), then waits for
        /// the knife to land.
        /// </summary>
        public string ThrowAt(Vector3 world)
        {
            Camera camera = Game.Camera;
            Vector3 from = camera.WorldToScreenPoint(Game.ThrowManager.transform.position);
            Vector3 to = camera.WorldToScreenPoint(world);
            return Run($"drag {from.x:F0} {from.y:F0} {to.x:F0} {to.y:F0}", "wait 0.5");
        }

        public string HitCentre(Target target = null) => ThrowAt((target ?? PersistentTarget()).transform.position);

        public string HitSide(Target target = null) => ThrowAt((target ?? PersistentTarget()).transform.position + new Vector3(0.35f, 0f, 0f));

        /// <summary>
        /// Above the grid, where no target stands.
        /// </summary>
        public string Miss() => ThrowAt(new Vector3(0f, 4f, 0f));

        public Target PersistentTarget() => Targets.First(t => !t.isTimerSet);

        /// <summary>
        /// Starts a round and plays the first-round tutorial through (two centre hits, 6 points).
        /// </summary>
        public void StartPastTutorial()
        {
            Run("press Start", "wait 3");
            HitCentre();
            Run("wait 3");
            HitCentre();
            Run("wait 1");
        }

        /// <summary>
        /// Throws at the centre of standing targets not about to time out until the level is
        /// passed; while there is none it waits, and presses Start if the round was lost (moving
        /// targets that find no free row can leave the board empty); returns what was printed.
        /// </summary>
        public string PassLevel()
        {
            int level = PlayerPrefs.GetInt("ReachedLevel");
            string printed = "";
            for (int i = 0; i < 120 && PlayerPrefs.GetInt("ReachedLevel") == level; i++)
            {
                Target target = Targets.FirstOrDefault(t => t is SimpleTarget && (!t.isTimerSet || t.transform.Find("TimerBar/Fill").localScale.x > 0.2f));
                printed += target ? HitCentre(target) : Run("wait 0.5", "press Start");
            }
            return printed;
        }

        /// <summary>
        /// Passes levels and presses NextLevel until the round of the given level runs.
        /// </summary>
        public void PlayToLevel(int level)
        {
            for (int i = 0; i < 8 && PlayerPrefs.GetInt("ReachedLevel") < level; i++)
            {
                PassLevel();
                Run("wait 0.5", "press NextLevel", "wait 1");
            }
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Store.SetPaid(false);
            File.Delete(PrefsFile);
        }
    }
}
