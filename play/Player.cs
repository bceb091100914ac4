using System;
using System.Globalization;
using System.Linq;
using FantomLib;
using PeakyKnives;
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The host's part: launches a scene, takes a player's commands and prints the screen.
    /// </summary>
    public sealed class Player
    {
        public GameScene Game { get; private set; }
        private GameObject[] roots;

        /// <summary>
        /// A fresh launch: PlayerPrefs from the file (null keeps them in memory only), a new scene
        /// of the given name loaded and its first frame run.
        /// </summary>
        public static Player Launch(string scene = "game", string prefsFile = null, int width = 1080, int height = 1920)
        {
            // Clearing the engine and statics first keeps objects and flags from an earlier launch
            // in the same process out of this one.
            Engine.Clear();
            ResetStatics();
            // Set before the scene is built, so any prefs the scene reads come from the chosen
            // file.
            PlayerPrefs.UseFile(prefsFile);
            Engine.SetScreen(width, height, 480f);
            var player = new Player();
            // Only "game" builds a GameScene. Any other name leaves Game null, so Press reports no
            // button and Show prints only the returned roots.
            if (scene == "game")
            {
                player.Game = GameScene.Create();
            }
            else
            {
                player.roots = DOTweenExamples.Create(scene);
            }
            // Load, then one Step, runs the scene's first frame before the player gets control.
            Engine.Load();
            Engine.Step();
            return player;
        }

        /// <summary>
        /// What a new process starts with: the game's static state at its defaults.
        /// </summary>
        private static void ResetStatics()
        {
            NotificationManager.ClearEvents();
            BundledButtonsController.IsSettingsOpen = false;
            BundledButtonsController.IsSocialsOpen = false;
            TutorialManager.isInTutorial = false;
            Analytics.instance = null;
            // Only public static bool properties of these types are reset, and any new one is
            // reset to false as well. Fields and non-bool properties keep their values.
            foreach (Type type in new[] { typeof(SecondChanceController), typeof(PopUpManager), typeof(TallDeviceOptimizer) })
            {
                foreach (var property in type.GetProperties().Where(p => p.PropertyType == typeof(bool) && p.GetMethod.IsStatic))
                {
                    property.SetValue(null, false);
                }
            }
        }

        /// <summary>
        /// Runs one command line; false when the game is closed.
        /// </summary>
        public bool Run(string line)
        {
            // A blank line is a no-op that keeps the game running.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            // A word that is not a number becomes NaN, so numbers[i] always matches words[i + 1].
            // The invariant culture makes "0.5" parse whatever the machine's locale.
            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            // While a dialog is up, only back, yes, no and the other commands get through.
            if (YesNoDialogController.Shown != null && (words[0] == "press" || words[0] == "drag"))
            {
                Console.WriteLine("a dialog is on screen: answer yes or no");
                return true;
            }
            switch (words[0])
            {
                // A wrong argument count or a NaN fails the guard and falls through to the usage
                // text.
                case "press" when words.Length == 2:
                    Press(words[1]);
                    break;
                case "drag" when numbers.Length == 4 && !numbers.Any(float.IsNaN):
                    Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                    break;
                // This guarded case must stay above the plain "back", or Escape would reach the
                // scene under the dialog.
                case "back" when YesNoDialogController.Shown != null:
                    YesNoDialogController.Shown.Close();
                    Engine.Step();
                    break;
                case "back":
                    Engine.KeyUp(KeyCode.Escape);
                    Engine.Step();
                    break;
                case "wait" when numbers.Length == 1 && !float.IsNaN(numbers[0]):
                    Engine.Run(numbers[0]);
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    Engine.Step();
                    break;
                case "yes":
                case "no":
                    Answer(words[0] == "yes");
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: press NAME | drag X1 Y1 X2 Y2 | back | wait S | pause | resume | yes | no | show | quit");
                    break;
            }
            // Also ends the loop when the game itself asked to quit.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Taps a button as the scene wires it: pointer down, click, pointer up.
        /// </summary>
        public void Press(string name)
        {
            if (Game == null || !Game.Buttons.TryGetValue(name, out Button button))
            {
                Console.WriteLine("no button named " + name);
                return;
            }
            if (!IsPressable(button))
            {
                Console.WriteLine(name + " is not on screen");
                return;
            }
            var rect = (RectTransform)button.transform;
            // Same order as a real tap: down, 0.1 s of frames, click, up, then 0.1 s so the press
            // animations can play.
            Game.UiManager.OnButtonDown(rect);
            Engine.Run(0.1f);
            button.onClick.Invoke();
            Game.UiManager.OnPointerUp(rect);
            Engine.Run(0.1f);
        }

        private static bool IsPressable(Button button)
        {
            // The !button test also catches a destroyed button.
            if (!button || !button.gameObject.activeInHierarchy || !button.interactable)
            {
                return false;
            }
            // Any ancestor group that is not interactable or blocks no raycasts, or any disabled
            // canvas, stops the tap. Alpha is not checked, so a faded-out group still counts.
            for (Transform t = button.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                var canvas = t.GetComponent<Canvas>();
                if ((group != null && (!group.interactable || !group.blocksRaycasts)) || (canvas != null && !canvas.enabled))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A touch: down at the first screen pixel, moved over a few frames, lifted at the second.
        /// </summary>
        public void Drag(float x1, float y1, float x2, float y2)
        {
            const int moves = 6;
            Engine.Touch(TouchPhase.Began, new Vector2(x1, y1));
            Engine.Step();
            for (int i = 1; i <= moves; i++)
            {
                // At i == moves the point is exactly (x2, y2). For "drag 0 0 60 120" the touch
                // moves through (10, 20), (20, 40) … and ends at (60, 120), in seven frames in
                // all.
                Engine.Touch(i == moves ? TouchPhase.Ended : TouchPhase.Moved, new Vector2(x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves));
                Engine.Step();
            }
        }

        private static void Answer(bool yes)
        {
            YesNoDialogController dialog = YesNoDialogController.Shown;
            if (dialog == null)
            {
                Console.WriteLine("no dialog on screen");
            }
            else if (yes)
            {
                dialog.Yes();
            }
            else
            {
                dialog.Close();
            }
            // Steps a frame even when there was no dialog.
            Engine.Step();
        }

        public void Show()
        {
            if (Game == null)
            {
                foreach (GameObject root in roots)
                {
                    Transform t = root.transform;
                    Console.WriteLine($"{root.name}: position {t.position} rotation {t.eulerAngles} scale {t.localScale}");
                }
                return;
            }
            Camera camera = Game.Camera;
            Console.WriteLine($"screen {Screen.width}x{Screen.height}, camera size {camera.orthographicSize:F2} at {camera.transform.position}");
            Console.WriteLine("canvases: " + string.Join(", ", Game.Canvases.Where(c => IsVisible(c.transform)).Select(c => c.name)));
            Console.WriteLine("panels: " + string.Join(", ", Game.Panels.Where(p => IsVisible(p)).Select(p => p.name)));
            Console.WriteLine("texts: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Text>()
                .Where(t => IsVisible(t.transform)).Select(t => $"{t.name}=\"{t.text}\"")));
            Console.WriteLine("buttons: " + string.Join(", ", Game.Buttons.Where(b => IsPressable(b.Value)).Select(b => b.Key)));
            if (IsVisible(Game.LevelBar.transform))
            {
                Console.WriteLine($"level bar {Game.LevelBar.fillAmount:P0}, timer bar {Game.TimerBar.localScale.x:P0} {(Game.TimerBar.GetComponent<Image>().color.g < 0.5f ? "(blinking)" : "")}");
            }
            Knife inHand = Game.ThrowManager.GetComponentInChildren<Knife>();
            Console.WriteLine($"knife in hand: {(inHand ? inHand.name : "none")}, magazine: {Game.Magazine.GetComponentsInChildren<Knife>().Length}");
            foreach (Target target in UnityEngine.Object.FindObjectsOfType<Target>())
            {
                Vector3 p = camera.WorldToScreenPoint(target.transform.position);
                // Targets with a timer that are not SimpleTarget print "crossing", since they have
                // no fill bar.
                string timer = !target.isTimerSet ? "no timer" : target is SimpleTarget
                    ? $"timer {target.transform.Find("TimerBar/Fill").localScale.x:P0}" : "crossing";
                Console.WriteLine($"target {target.targetType} at ({p.x:F0}, {p.y:F0}), {timer}");
            }
            Vector3 throwPoint = camera.WorldToScreenPoint(Game.ThrowManager.transform.position);
            Console.WriteLine($"throw point at ({throwPoint.x:F0}, {throwPoint.y:F0})");
            Console.WriteLine("effects: " + string.Join(", ", Game.Effects.transform.Cast<Transform>().Select(t => t.name).Where(n => n.Contains("(Clone)")))
                + $"; broken pieces: {UnityEngine.Object.FindObjectsOfType<Exploder>().Length}; knives in the ground: "
                + UnityEngine.Object.FindObjectsOfType<Knife>().Count(k => k.GetComponentInChildren<SpriteRenderer>().sortingLayerID == SortingLayer.NameToID("Background"))
                + "; ground impacts: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ParticleSystem>()
                    .Where(p => p.name == "ImpactDust").Select(p => "tinted " + p.main.startColor.color)));
            float boardY = Game.Board.position.y;
            // The board's y reads as open above 0.5, closed below -1.5, and normal in between.
            Console.WriteLine($"board {(boardY > 0.5f ? "open" : boardY < -1.5f ? "closed" : "normal")}, background {Game.Background.AppliedBackground?.name}, " +
                $"skin in holder: {Game.Board.Find("DemoKnifeHolder/SelectedSkinHolder").Cast<Transform>().FirstOrDefault(t => t.gameObject.activeInHierarchy)?.name}");
            // From here on, Show needs TopPanel, PromoPanel and the NoAds, Audio, Vibration and
            // Skin0 buttons; a missing one throws.
            RectTransform topPanel = Game.Panels.Find(p => p.name == "TopPanel"), promo = Game.Panels.Find(p => p.name == "PromoPanel");
            var noAds = (RectTransform)Game.Buttons["NoAds"].transform;
            Console.WriteLine($"layout: top panel height {topPanel.sizeDelta.y}, promo y {promo.anchoredPosition.y} scale {promo.localScale.x:F2}, " +
                $"no-ads x {noAds.anchoredPosition.x} scale {noAds.localScale.x:F2}");
            Texture2D promoTexture = promo.Find("PromoImage").GetComponent<Image>().sprite.texture;
            Console.WriteLine($"promo image {promoTexture.width}x{promoTexture.height}");
            Console.WriteLine($"audio icon {(Game.Buttons["Audio"].transform.Find("AudioOn").gameObject.activeSelf ? "on" : "off")}, " +
                $"vibration icon {(Game.Buttons["Vibration"].transform.Find("VibrationOn").gameObject.activeSelf ? "on" : "off")}");
            if (IsVisible(Game.Buttons["Skin0"].transform))
            {
                // A skin whose sprite has red below 1 is reported as locked.
                Console.WriteLine("skins: " + string.Join(", ", Game.SkinKnives.Select((k, i) =>
                    i + (k.GetComponentInChildren<SpriteRenderer>(true).color.r < 1f ? " locked" : " unlocked"))));
            }
            // orthographicSize is half the view height, so this prints the hand only while it is
            // within the screen vertically.
            if (Game.Hand.gameObject.activeInHierarchy && Mathf.Abs(Game.Hand.position.y) < camera.orthographicSize)
            {
                Console.WriteLine("tutorial hand at " + Game.Hand.position);
            }
            if (YesNoDialogController.Shown != null)
            {
                Console.WriteLine($"dialog: {YesNoDialogController.Shown.title}: {YesNoDialogController.Shown.message} (yes / no)");
            }
        }

        /// <summary>
        /// Active, on an enabled canvas, not faded out and not in a panel slid off screen.
        /// </summary>
        private static bool IsVisible(Transform transform)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                var canvas = t.GetComponent<Canvas>();
                // Alpha below 0.01 counts as faded out. Every ancestor must also pass IsSlidIn.
                if ((group != null && group.alpha < 0.01f) || (canvas != null && !canvas.enabled) || !IsSlidIn(t))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A panel that slides in shows when it is on screen: the top panel below its anchor, the
        /// mini popup and the promo right of their parked place left of the screen.
        /// </summary>
        private static bool IsSlidIn(Transform transform)
        {
            var panel = transform as RectTransform;
            // A plain Transform gives a null name and counts as slid in.
            switch (panel?.name)
            {
                case "TopPanel":
                    return panel.anchoredPosition.y < -1f;
                case "NewSkinPopup":
                case "PromoPanel":
                    // Parked at x = -width × scale. With width 800 and scale 0.5 it is parked at
                    // -400 and shows once x > -399.
                    return panel.anchoredPosition.x > -panel.rect.width * panel.localScale.x + 1f;
                case "SkinViewPanel":
                    return panel.anchoredPosition.y > -399f;
                default:
                    return true;
            }
        }
    }
}
