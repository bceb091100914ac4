// Stand-in for Unity's static services (UnityEngine): Time, Application, Screen, Input, Debug,
// Handheld, Resources, PlayerPrefs (kept in a plain text file), Gizmos, the inspector attributes,
// and the namespaces that game files import without using anything of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        /// <summary>The stand-in runs as an Android phone.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("[log] application quit");
            Engine.QuitRequested = true;
        }
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 480f;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Touches and released keys last one frame; the start and the tests put them through Engine.
    /// </summary>
    public static class Input
    {
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static readonly List<KeyCode> keysUp = new List<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        internal static void ClearFrame()
        {
            touchList.Clear();
            keysUp.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[log] warning: " + message);
        public static void LogError(object message) => Console.WriteLine("[log] error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[log] exception: " + exception);
    }

    public static class Handheld
    {
        public static void StartActivityIndicator() => Console.WriteLine("[store] activity indicator shown");
        public static void StopActivityIndicator() => Console.WriteLine("[store] activity indicator hidden");
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is held in memory by the stand-in, so there is nothing to free.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    /// <summary>
    /// Kept in memory and, once a file is given, written to it on every change as "key\ttype\tvalue"
    /// lines, so that the next launch sees them.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string path;

        public static void UseFile(string file)
        {
            values.Clear();
            path = file;
            if (file == null || !File.Exists(file))
            {
                return;
            }
            foreach (string[] parts in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
            {
                values[parts[0]] = parts[1] == "int" ? int.Parse(parts[2]) : (object)parts[2];
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        private static void Set(string key, object value)
        {
            values[key] = value;
            if (path != null)
            {
                File.WriteAllLines(path, values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));
            }
        }
    }

    /// <summary>
    /// Editor drawing; never called while the game plays.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
    }

    public sealed class MultilineAttribute : PropertyAttribute
    {
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
