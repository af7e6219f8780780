// Stand-in for the Unity engine, which is not rebuilt here: only the types and members that the
// game's scripts and the example call, doing what Unity does with them in a plain way.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            // Prints only x and y with one decimal, as "(1.0, 2.0)"; Unity's also shows z.
            return string.Format("({0:0.0}, {1:0.0})", x, y);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// The indexer can only set, and any index other than 0 to 2 sets w; Unity's indexer can
        /// also read and throws on an index outside 0 to 3.
        /// </summary>
        public float this[int i]
        {
            set
            {
                if (i == 0) x = value;
                else if (i == 1) y = value;
                else if (i == 2) z = value;
                else w = value;
            }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static readonly Color white = new Color(1f, 1f, 1f, 1f);

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Vector4 v)
        {
            return new Color(v.x, v.y, v.z, v.w);
        }

        public override string ToString()
        {
            // Gives hex "#RRGGBB" with no alpha; for example (1, 0.5, 0, 1) gives #FF8000. Unity's
            // gives RGBA numbers instead.
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
        }
    }

    public static class Mathf
    {
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static float value { get { return (float)random.NextDouble(); } }

        public static float Range(float min, float max)
        {
            // NextDouble is below 1, so max is never returned, while Unity's float Range includes
            // it.
            return min + (float)random.NextDouble() * (max - min);
        }

        // The max is left out.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Real seconds since the last frame, set by the frame loop.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static string down;    // Button pressed this frame
        internal static string up;      // Button released this frame

        /// <summary>
        /// Only one button can be down at a time, and an unknown name just gives false, where Unity
        /// throws for a button that is not set up.
        /// </summary>
        public static bool GetButtonDown(string button)
        {
            return button == down;
        }

        public static bool GetButtonUp(string button)
        {
            return button == up;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Deep copy at the original's position, with no parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)", and it gets Awake
            // only on the next Step.
            return original.Copy(null);
        }

        /// <summary>
        /// Components of type T on the active objects of the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; } = new Transform();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components first, then its active children's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            IEnumerable<T> found = components.OfType<T>();
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf)
                    found = found.Concat(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; no OnEnable or OnDisable is sent as in Unity.
            activeSelf = value;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            if (parent != null)
                copy.transform.SetParent(parent);
            copy.transform.localPosition = parent == null ? transform.position : transform.localPosition;
            foreach (Component component in components)
                copy.components.Add(component.Copy(copy));
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Transform
    {
        internal GameObject gameObject;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // The local position stays, so the object moves with its new parent.
        public void SetParent(Transform parent)
        {
            // Unity's one-argument SetParent keeps the world position instead.
            this.parent = parent;
            parent.children.Add(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        internal virtual Component Copy(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake;

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        internal bool visible;      // In the camera's view on the last frame

        public Material material { get; private set; } = new Material();

        internal override Component Copy(GameObject owner)
        {
            Renderer copy = (Renderer)base.Copy(owner);
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    // Blank placeholder art: a sprite is only its name.
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Component
    {
        public float orthographicSize;
        public float aspect;

        internal bool InView(Vector3 p)
        {
            Vector3 c = transform.position;
            return Math.Abs(p.x - c.x) <= orthographicSize * aspect && Math.Abs(p.y - c.y) <= orthographicSize;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
        /// <summary>
        /// True while an edge collider's segment crosses a box collider's box.
        /// </summary>
        public bool IsTouching(Collider2D other)
        {
            // Only an edge against a box is tested, computed on demand; any other pair gives
            // false, unlike Unity.
            EdgeCollider2D edge = this as EdgeCollider2D ?? other as EdgeCollider2D;
            BoxCollider2D box = this as BoxCollider2D ?? other as BoxCollider2D;
            if (edge == null || box == null)
                return false;

            Vector3 at = edge.transform.position, centre = box.transform.position;
            for (int i = 0; i + 1 < edge.points.Length; i++)
            {
                // Clip the segment a-b to the box, one axis at a time.
                float ax = at.x + edge.points[i].x, ay = at.y + edge.points[i].y;
                float dx = edge.points[i + 1].x - edge.points[i].x, dy = edge.points[i + 1].y - edge.points[i].y;
                float[] p = { -dx, dx, -dy, dy };
                float[] q = { ax - (centre.x - box.size.x / 2), centre.x + box.size.x / 2 - ax, ay - (centre.y - box.size.y / 2), centre.y + box.size.y / 2 - ay };
                float t0 = 0f, t1 = 1f;
                for (int k = 0; k < 4; k++)
                {
                    if (p[k] == 0f && q[k] < 0f)
                        t1 = -1f;
                    else if (p[k] < 0f)
                        t0 = Math.Max(t0, q[k] / p[k]);
                    else if (p[k] > 0f)
                        t1 = Math.Min(t1, q[k] / p[k]);
                }
                if (t0 <= t1)
                    return true;
            }
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty here, whereas Unity's SceneManager loads and lists scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
        public UnityEngine.Color color;
    }
}
