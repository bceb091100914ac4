// Stand-in for the Unity player loop (UnityEngine): not part of Unity's API. It keeps the scene,
// runs the lifecycle as Unity does (Awake and OnEnable when an object is loaded, instantiated or
// first activated; Start before the first Update; OnDisable on deactivate and destroy), coroutines,
// tweens, 2D physics and deferred destroys, one frame at a time. Exceptions from game code are
// logged and play goes on. The start and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        private static List<Action> nextFrame = new List<Action>();
        private static bool loading = true;

        /// <summary>
        /// Set by Application.Quit; the start closes the game when it sees it.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> SceneObjects() => scene.Where(o => !o.destroyed).ToArray();

        internal static void Register(GameObject gameObject)
        {
            scene.Add(gameObject);
        }

        /// <summary>
        /// Takes an object and its children out of the scene as a prefab or asset: never found,
        /// never awoken, only copied by Instantiate.
        /// </summary>
        public static void MakeAsset(GameObject root)
        {
            root.isAsset = true;
            scene.Remove(root);
            foreach (Transform child in root.transform.children)
            {
                MakeAsset(child.gameObject);
            }
        }

        /// <summary>
        /// Ends the scene building: every scene object built so far is loaded (Awake, OnEnable),
        /// in the order it was created.
        /// </summary>
        public static void Load()
        {
            loading = false;
            foreach (GameObject gameObject in SceneObjects())
            {
                if (gameObject.transform.parent == null)
                {
                    Refresh(gameObject);
                }
            }
            ProcessDestroys(true);
        }

        /// <summary>
        /// Unloads the scene (OnDisable for what runs) and clears tweens, input, time and the quit
        /// request, ready for a new scene.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in SceneObjects())
            {
                Disable(gameObject);
                MarkDestroyed(gameObject);
            }
            scene.Clear();
            behaviours.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            DG.Tweening.TweenRunner.Clear();
            Input.ClearFrame();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Application.targetFrameRate = -1;
            QuitRequested = false;
            loading = true;
        }

        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }

        /// <summary>
        /// Puts a touch on the screen for the next frame only.
        /// </summary>
        public static void Touch(TouchPhase phase, Vector2 position)
        {
            Input.touchList.Add(new Touch { phase = phase, position = position });
            Input.mousePosition = position;
        }

        /// <summary>
        /// Releases a key during the next frame only (Escape is the device's back key).
        /// </summary>
        public static void KeyUp(KeyCode key)
        {
            Input.keysUp.Add(key);
        }

        /// <summary>
        /// The application loses (true) or regains (false) focus: OnApplicationPause(bool) to
        /// every behaviour.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                SendPause(behaviour, paused);
            }
        }

        private static void SendPause(MonoBehaviour behaviour, bool paused)
        {
            MethodInfo withValue = FindMethod(behaviour.GetType(), "OnApplicationPause", 1);
            Call(behaviour, withValue ?? FindMethod(behaviour.GetType(), "OnApplicationPause", 0), paused);
        }

        internal static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        /// <summary>
        /// Runs frames for the given seconds at the game's frame rate.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        private static float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        /// <summary>
        /// One frame: queued calls, pending Starts, Update, coroutines, tweens, physics, then the
        /// destroys that are due.
        /// </summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.time += Time.deltaTime;

            List<Action> actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action action in actions)
            {
                Guard(action);
            }

            RunStarts();
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.running && behaviour.started && !behaviour.destroyed)
                {
                    Call(behaviour, FindMethod(behaviour.GetType(), "Update", 0));
                }
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (Time.time >= coroutine.resumeAt)
                {
                    Advance(coroutine);
                }
            }

            DG.Tweening.TweenRunner.Update(Time.deltaTime);
            Rigidbody2D.Simulate(Time.deltaTime);
            ProcessDestroys(false);
            Input.ClearFrame();
        }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour behaviour = startQueue[0];
                startQueue.RemoveAt(0);
                if (behaviour.running && !behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Call(behaviour, FindMethod(behaviour.GetType(), "Start", 0));
                }
            }
        }

        /// <summary>
        /// Brings the lifecycle of an object and its children up to date with their active and
        /// enabled state.
        /// </summary>
        internal static void Refresh(GameObject gameObject)
        {
            if (loading || gameObject.isAsset || gameObject.destroyed)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy;
            foreach (Component component in gameObject.components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour) || behaviour.destroyed)
                {
                    continue;
                }
                if (active && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviours.Add(behaviour);
                    Call(behaviour, FindMethod(behaviour.GetType(), "Awake", 0));
                }
                bool shouldRun = active && behaviour.enabled && !behaviour.destroyed;
                if (shouldRun && !behaviour.running)
                {
                    behaviour.running = true;
                    if (!behaviour.started)
                    {
                        startQueue.Add(behaviour);
                    }
                    Call(behaviour, FindMethod(behaviour.GetType(), "OnEnable", 0));
                }
                else if (!shouldRun && behaviour.running)
                {
                    behaviour.running = false;
                    Call(behaviour, FindMethod(behaviour.GetType(), "OnDisable", 0));
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine) => coroutines.Remove(coroutine);

        /// <summary>
        /// Runs a coroutine to its next yield; it ends with its object.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
            {
                coroutines.Remove(coroutine);
                return;
            }
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 1e-6f);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        private static void ProcessDestroys(bool all)
        {
            foreach (KeyValuePair<float, Object> entry in destroyQueue.ToArray())
            {
                if (!all && entry.Key > Time.time + 1e-4f)
                {
                    continue;
                }
                destroyQueue.Remove(entry);
                if (entry.Value is GameObject gameObject && gameObject)
                {
                    Disable(gameObject);
                    gameObject.transform.parent?.children.Remove(gameObject.transform);
                    MarkDestroyed(gameObject);
                }
                else if (entry.Value is Component component && component)
                {
                    if (component is MonoBehaviour behaviour && behaviour.running)
                    {
                        behaviour.running = false;
                        Call(behaviour, FindMethod(behaviour.GetType(), "OnDisable", 0));
                    }
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
            }
        }

        private static void Disable(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.running)
                {
                    behaviour.running = false;
                    Call(behaviour, FindMethod(behaviour.GetType(), "OnDisable", 0));
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Disable(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            scene.Remove(gameObject);
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Remove(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls a message on a behaviour; an exception is logged and play goes on.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, MethodInfo method, object value = null)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
