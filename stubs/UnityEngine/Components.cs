// Stand-in for Unity's built-in components and assets (UnityEngine): the orthographic camera,
// render state kept but never drawn (renderers, sprites, materials, particle systems, canvases),
// 2D colliders with point and ray queries, 2D rigidbodies with impulses and gravity, audio that
// prints what is heard, and the animator's parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);

        /// <summary>
        /// The first active, enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The camera is always treated as orthographic and unrotated, whereas Unity's version
        /// applies perspective and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 center = transform.position;
            return new Vector3(
                center.x + (point.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                center.y + (point.y / Screen.height - 0.5f) * 2f * orthographicSize,
                center.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 center = transform.position;
            return new Vector3(
                ((point.x - center.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((point.y - center.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                point.z - center.z);
        }
    }

    public class Renderer : Component
    {
        [NonSerialized] private MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get; set; }

        public void GetPropertyBlock(MaterialPropertyBlock block) => block.CopyFrom(properties);

        public void SetPropertyBlock(MaterialPropertyBlock block) => properties.CopyFrom(block);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        private Color startColor = Color.white;
        private float startLifetime = 1f;
        private float duration = 1f;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Particles are neither simulated nor drawn.
        /// </summary>
        public void Play()
        {
        }

        /// <summary>
        /// Emits nothing either, unlike Unity, which spawns count particles at once.
        /// </summary>
        public void Emit(int count)
        {
        }

        /// <summary>
        /// Writes through to its particle system, as Unity's modules do.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.startColor); }
                set { system.startColor = value.color; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system.startLifetime; }
                set { system.startLifetime = value.constant; }
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>
        /// Holds only a constant; Unity's MinMaxCurve also holds curves and random ranges.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Material : Object
    {
        [NonSerialized] private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public void SetFloat(int id, float value) => properties[id] = value;

        public void SetTexture(int id, Texture texture) => properties[id] = texture;

        public void SetTextureScale(int id, Vector2 scale) => properties[-id] = scale;
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(int id, float value) => values[id.ToString()] = value;

        public void SetColor(string name, Color value) => values[name] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (KeyValuePair<string, object> pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, float> globals = new Dictionary<int, float>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(int id, float value) => globals[id] = value;
    }

    public static class SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            // Registers any name not seen before and returns its list index, with Default at 0;
            // Unity only knows the layers set in the project.
            return names.IndexOf(name);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Bounds stay centred on the origin whatever the pivot; in Unity the pivot shifts
            // them, so a (0,0) pivot puts the centre at half the size.
            return new Sprite
            {
                texture = texture,
                bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f))
            };
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal abstract bool Contains(Vector2 point);

        protected Vector2 Center => transform.position + Vector3.Scale(transform.lossyScale, offset);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            return (point - Center).magnitude <= radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>
        /// An axis-aligned test that ignores rotation, whereas Unity's box turns with its
        /// transform.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 d = point - Center;
            return Mathf.Abs(d.x) <= size.x * Mathf.Abs(scale.x) / 2f && Mathf.Abs(d.y) <= size.y * Mathf.Abs(scale.y) / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The collider under the point on the given layers; where several overlap, the one
        /// nearest the camera (lowest z) answers.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            Collider2D best = null;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Contains(point)
                    && (best == null || collider.transform.position.z < best.transform.position.z))
                {
                    best = collider;
                }
            }
            return best;
        }

        /// <summary>
        /// The first collider met along the ray; a ray with no 2D direction tests its origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Samples 101 points along the ray, origin included, so a collider thinner than
            // distance/100 can be missed, unlike Unity's exact cast.
            const int steps = 100;
            Vector2 step = direction.normalized * (distance / steps);
            int count = step.magnitude > 0f ? steps : 0;
            for (int i = 0; i <= count; i++)
            {
                Vector2 point = origin + step * i;
                Collider2D collider = OverlapPoint(point, layerMask);
                if (collider != null)
                {
                    return new RaycastHit2D { collider = collider };
                }
            }
            return new RaycastHit2D();
        }
    }

    public class Rigidbody2D : Component
    {
        private static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        public Vector2 velocity { get; set; }

        /// <summary>
        /// A body of unit mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
        }

        /// <summary>
        /// Moves every active body by its velocity, under gravity.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            // No mass, gravity scale, drag, body type or collision is applied here, unlike Unity's
            // solver, so every body falls at the same rate.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity += gravity * deltaTime;
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Prints the clip when it can be heard.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && AudioListener.volume > 0f && volumeScale > 0f)
            {
                Console.WriteLine("[sound] " + clip.name);
            }
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        /// <summary>
        /// Uses string.GetHashCode, not Unity's fixed hash, so an id can differ between runs of the
        /// process.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(int id, bool value) => bools[id] = value;
    }
}
