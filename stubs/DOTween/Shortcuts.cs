// Stand-in for DOTween's shortcut and chaining extension methods (DG.Tweening): the DOxxx tweens on
// transforms, rect transforms, images, sprites, canvas groups and cameras, and the Set/On chains.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Ease.Unset plays as OutQuad, the default.
        /// </summary>
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            tween.curve = null;
            return tween;
        }

        public static T SetEase<T>(this T tween, AnimationCurve curve) where T : Tween
        {
            tween.curve = curve;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        /// <summary>
        /// loops -1 is infinite; Yoyo plays every odd loop backwards.
        /// </summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops == 0 ? 1 : loops;
            tween.loopType = loopType;
            return tween;
        }

        /// <summary>
        /// The end value becomes the start value plus the given one.
        /// </summary>
        public static T SetRelative<T>(this T tween) where T : Tween
        {
            tween.relative = true;
            return tween;
        }

        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onUpdate = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        /// <summary>
        /// Fast turns each euler angle the short way; LocalAxisAdd adds the angles to the start rotation.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), 0, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), 1, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped,
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Float(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        /// <summary>
        /// Shakes the camera's local position in its x/y plane through random offsets that shrink
        /// to nothing, about ten a second; it ends exactly where it began.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f)
        {
            Transform transform = target.transform;
            return new Tweener(target, duration, () =>
            {
                Vector3 start = transform.localPosition;
                int count = Math.Max(2, (int)(duration * 10f));
                Vector3[] offsets = new Vector3[count + 1];
                for (int i = 1; i < count; i++)
                {
                    float angle = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
                    offsets[i] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * strength * (1f - (float)i / count);
                }
                return t =>
                {
                    float f = t * count;
                    int i = Math.Min((int)f, count - 1);
                    transform.localPosition = start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], f - i);
                };
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Kills the target's tweens and returns how many; with complete, each first jumps to its end
        /// and runs OnComplete. A null or destroyed target does nothing.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return target == null ? 0 : TweenRunner.Kill(target, complete);
        }

        private static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        private static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        /// <summary>
        /// Tweens one axis (0 = x, 1 = y) and leaves the others as they are at each step.
        /// </summary>
        private static Tweener Axis(object target, Func<Vector3> getter, Action<Vector3> setter, int axis, float endValue, float duration)
        {
            return Float(target, () => axis == 0 ? getter().x : getter().y, f =>
            {
                Vector3 v = getter();
                if (axis == 0)
                {
                    v.x = f;
                }
                else
                {
                    v.y = f;
                }
                setter(v);
            }, endValue, duration);
        }

        private static Tweener Alpha(object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return Float(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        private static Tweener Rotate(Transform target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue,
            float duration, RotateMode mode)
        {
            Tweener tweener = null;
            tweener = new Tweener(target, duration, () =>
            {
                Quaternion start = getter();
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return t => setter(start * Quaternion.Euler(endValue * t));
                }
                Vector3 from = start.eulerAngles;
                Vector3 change = tweener.relative ? endValue
                    : new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y), Shortest(endValue.z - from.z));
                return t => setter(Quaternion.Euler(from + change * t));
            });
            return tweener;
        }

        private static float Shortest(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)) : v;
        }
    }
}
