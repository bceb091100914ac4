/*
 * Creates and configures scene objects in code: positioned GameObjects and UI rects, components
 * whose fields are filled by name through reflection, blank sprites, animation curves and
 * ScriptableObject assets. The builders chain, so one call can return a ready component:
 * SpriteObject calls Empty, then Add, which calls Set on the new component. Set is the common path
 * for filling component and asset fields by name. Every sprite made here shares one 64x64 texture.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Small helpers that do what the Unity editor does for a scene: create objects, add
    /// components and fill their serialized fields, make placeholder art.
    /// </summary>
    internal static class Build
    {
        /// <summary>
        /// Created once with the class and used by every sprite from BlankSprite, so all blank
        /// sprites point at the same texture.
        /// </summary>
        private static readonly Texture2D blankTexture = new Texture2D(64, 64);

        /// <summary>
        /// A null parent makes a root object. SetParent with worldPositionStays false keeps local
        /// values, and the position is set after parenting, so x, y and z are relative to the
        /// parent.
        /// </summary>
        public static GameObject Empty(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            gameObject.transform.localPosition = new Vector3(x, y, z);
            return gameObject;
        }

        /// <summary>
        /// Created with a RectTransform so the cast below holds. x and y become the anchored
        /// position. Width and height go into sizeDelta, which equals the size only while the
        /// anchors meet at one point, as the default centre anchors do.
        /// </summary>
        public static RectTransform Ui(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
        {
            var gameObject = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)gameObject.transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        /// <summary>
        /// Adds the component, then fills it as Set does, with the same pair rules and exceptions.
        /// </summary>
        public static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
        {
            return Set(gameObject.AddComponent<T>(), fields);
        }

        /// <summary>
        /// Fills fields or properties by name, whatever their access, as the inspector does:
        /// Set(target, "name", value, "other", value).
        /// </summary>
        public static T Set<T>(T target, params object[] fields)
        {
            // Reads the array two at a time. With an odd length, the last name reads past the end
            // and throws IndexOutOfRangeException. A name that is not a string throws
            // InvalidCastException.
            for (int i = 0; i < fields.Length; i += 2)
            {
                string name = (string)fields[i];
                // DeclaredOnly plus the walk up the base types is what finds private fields
                // declared in base classes, which GetField does not return through a derived type.
                // A field wins over a property on the same type, and the nearest declaring type
                // wins over its bases.
                for (Type type = target.GetType(); type != null; type = type.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    FieldInfo field = type.GetField(name, flags);
                    PropertyInfo property = type.GetProperty(name, flags);
                    if (field != null)
                    {
                        // SetValue does no numeric conversion, so the boxed value must match the
                        // member's type: 2 for an int field, 2f for a float.
                        field.SetValue(target, fields[i + 1]);
                        break;
                    }
                    if (property != null)
                    {
                        property.SetValue(target, fields[i + 1]);
                        break;
                    }
                    // Reached only on the last type, System.Object, when no level had the name.
                    if (type.BaseType == null)
                    {
                        throw new MissingMemberException(target.GetType().Name, name);
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// The Rect is in texture pixels and there are 100 pixels per unit, so the default sprite
        /// is 0.64 world units across and pivots at its centre.
        /// </summary>
        public static Sprite BlankSprite(float width = 64f, float height = 64f)
        {
            return UnityEngine.Sprite.Create(blankTexture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>
        /// Among renderers in the same sorting layer, a higher sortingOrder draws on top.
        /// </summary>
        public static SpriteRenderer SpriteObject(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f, int order = 0)
        {
            return Add<SpriteRenderer>(Empty(name, parent, x, y, z), "sprite", BlankSprite(), "sortingOrder", order);
        }

        public static Image ImageObject(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
        {
            return Add<Image>(Ui(name, parent, x, y, width, height).gameObject, "sprite", BlankSprite());
        }

        public static Text TextObject(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            return Add<Text>(Ui(name, parent, x, y, 300f, 60f).gameObject, "text", text);
        }

        /// <summary>
        /// The Canvas sits on a root object, and a CanvasGroup is added beside it.
        /// </summary>
        public static Canvas CanvasObject(string name)
        {
            var canvas = Add<Canvas>(new GameObject(name, typeof(RectTransform)));
            canvas.gameObject.AddComponent<CanvasGroup>();
            return canvas;
        }

        /// <summary>
        /// Both tangents are 1, so the curve is a straight line from (0,0) to (1,1).
        /// </summary>
        public static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

        /// <summary>
        /// Keys are spaced evenly from time 0 to 1 with flat tangents: Curve(0f, 1.2f, 1f) puts 0
        /// at 0, 1.2 at 0.5 and 1 at 1.
        /// </summary>
        public static AnimationCurve Curve(params float[] values)
        {
            var keys = new Keyframe[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                keys[i] = new Keyframe(i / (float)(values.Length - 1), values[i]);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>
        /// ScriptableObjects come from CreateInstance, not a constructor. The name is set before
        /// the fields.
        /// </summary>
        public static T Asset<T>(string name, params object[] fields) where T : ScriptableObject, new()
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Set(asset, fields);
        }

        /// <summary>
        /// Returns the same root, so a call can wrap an object inline.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            Engine.MakeAsset(root);
            return root;
        }
    }
}
