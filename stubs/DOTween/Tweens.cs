// Stand-in for the core of the DOTween tweening library (DG.Tweening): tweens, sequences, eases,
// loops and the runner that advances them once a frame. Safe mode is always on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A subset of DOTween's eases; Unset and OutQuad both take the quadratic ease-out in the
    /// default branch of Evaluate.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InOutQuad,
        OutCubic,
        InOutSine,
        InCirc,
        InQuint,
        OutQuint,
        InOutQuint,
        OutExpo,
        OutElastic
    }

    /// <summary>
    /// DOTween's Incremental loop type is absent here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only two of DOTween's rotate modes; FastBeyond360 and WorldAxisAdd are absent.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>
    /// DOTween's Verbose level is absent here.
    /// </summary>
    public enum LogBehaviour
    {
        Default,
        ErrorsOnly
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool relative;
        internal bool started;
        internal bool alive = true;
        internal bool nested;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenRunner.Add(this);
        }

        /// <summary>
        /// Length of all loops, without the delay; infinite for infinite loops.
        /// </summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>
        /// Gives one loop's length, whereas DOTween's Duration counts all loops by default; a 2 s
        /// tween with 3 loops gives 2 here and 6 in DOTween.
        /// </summary>
        public float Duration() => duration;

        /// <summary>
        /// Stops the tween at once, with no callbacks.
        /// </summary>
        public void Kill()
        {
            // There is no complete option here, unlike DOTween's Kill(bool complete); the call
            // only clears the alive flag.
            alive = false;
        }

        internal abstract void Startup();

        /// <summary>
        /// Applies the linear time fraction t (0..1) of one loop.
        /// </summary>
        internal abstract void Apply(float t);

        internal void Start()
        {
            started = true;
            Startup();
            Call(onStart);
        }

        /// <summary>
        /// Evaluates the tween at a position (seconds after its delay), handling loops and yoyo.
        /// </summary>
        internal void Goto(float position)
        {
            int loop = 0;
            float local = duration;
            if (position >= FullDuration)
            {
                loop = loops - 1;
            }
            else if (duration > 0f)
            {
                loop = (int)(position / duration);
                local = position - loop * duration;
            }
            float t = duration > 0f ? local / duration : 1f;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t);
        }

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                Start();
            }
            if (!alive)
            {
                return;
            }
            float position = Math.Min(elapsed - delay, FullDuration);
            Goto(position);
            Call(onUpdate);
            if (position >= FullDuration && alive)
            {
                alive = false;
                Call(onComplete);
            }
        }

        /// <summary>
        /// Starts the tween if needed, jumps it to its end, runs OnComplete and kills it.
        /// </summary>
        internal void Complete()
        {
            if (!started)
            {
                Start();
            }
            bool finite = loops >= 0;
            Goto(finite ? FullDuration : duration);
            alive = false;
            if (finite)
            {
                Call(onComplete);
            }
        }

        internal static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float Pi = Mathf.PI;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutSine:
                    return -0.5f * (Mathf.Cos(Pi * t) - 1f);
                case Ease.InCirc:
                    return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.OutQuint:
                    return 1f - Mathf.Pow(1f - t, 5f);
                case Ease.InOutQuint:
                    return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - 16f * Mathf.Pow(1f - t, 5f);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Pi / 0.3f) + 1f;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    /// <summary>
    /// A tween of one value. Its start values are read when it starts, after its delay.
    /// </summary>
    public class Tweener : Tween
    {
        internal Func<Action<float>> startup;
        private Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration)
        {
            this.startup = startup;
        }

        internal override void Startup()
        {
            apply = startup();
        }

        internal override void Apply(float t)
        {
            if (!TargetGone)
            {
                apply(curve != null ? curve.Evaluate(t) : Evaluate(ease, t));
            }
        }

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener tweener = null;
            tweener = new Tweener(target, duration, () =>
            {
                T start = getter();
                T end = tweener.relative ? add(start, endValue) : endValue;
                return t => setter(lerp(start, end, t));
            });
            return tweener;
        }
    }

    /// <summary>
    /// Plays tweens placed on one timeline; they are driven by it, not by the runner.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        private float lastInsert;

        internal Sequence() : base(null, 0f)
        {
        }

        public Sequence Append(Tween tween) => Insert(duration, tween);

        public Sequence Join(Tween tween) => Insert(lastInsert, tween);

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.nested = true;
            lastInsert = atPosition;
            items.Add((atPosition + tween.delay, tween));
            duration = Math.Max(duration, atPosition + tween.delay + tween.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float t)
        {
            float local = t * duration;
            foreach ((float at, Tween tween) in items)
            {
                float position = local - at;
                if (!tween.started)
                {
                    if (position < 0f)
                    {
                        continue;
                    }
                    tween.Start();
                }
                tween.Goto(Mathf.Clamp(position, 0f, tween.FullDuration));
            }
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Nothing to set up here: no recycling, and safe mode is always on.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true,
            LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly)
        {
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            // Only the Vector3 overload exists, taking Func and Action where DOTween takes its own
            // getter and setter delegates.
            return Tweener.Make(null, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            // There is no ignoreTimeScale argument, unlike DOTween's DelayedCall; the callback
            // becomes the OnComplete of an empty sequence whose timeline lasts delay seconds.
            Sequence sequence = new Sequence { duration = delay };
            sequence.onComplete = callback;
            return sequence;
        }
    }

    /// <summary>
    /// Advances every live tween once a frame, in creation order; called by the engine's frame step.
    /// </summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween) => tweens.Add(tween);

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.alive || tween.nested)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.alive = false;
                    continue;
                }
                try
                {
                    tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    tween.alive = false;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.alive || t.nested);
        }

        internal static void Clear()
        {
            tweens.ForEach(t => t.alive = false);
            tweens.Clear();
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> found = tweens.FindAll(t => t.alive && !t.nested && t.target == target);
            foreach (Tween tween in found)
            {
                if (!complete)
                {
                    tween.alive = false;
                    continue;
                }
                try
                {
                    tween.Complete();
                }
                catch (Exception e)
                {
                    tween.alive = false;
                    Debug.LogException(e);
                }
            }
            return found.Count;
        }
    }
}
