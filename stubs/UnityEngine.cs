// Stand-in for the Unity engine, which no registry serves: a plain host of the members that the
// game's scripts, the start and the tests call, written from those callers. It renders nothing,
// moves nothing and detects no collision: the host says which frames run, which input happens and
// which objects touch (Engine.Frame, Input, Engine.Touch).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661
namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;

        internal virtual bool Gone => false;

        /// <summary>A destroyed object counts as null, as in Unity.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o.Gone;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) => Engine.Copy(original, default);

        /// <summary>
        /// The rotation is ignored here; Unity's Instantiate applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Copy(original, position - original.transform.position);

        /// <summary>
        /// Removal here is immediate; Unity destroys the object only after the current frame's
        /// update loop.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.Remove(obj, true);

        public static T[] FindObjectsOfType<T>() =>
            Engine.Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool destroyed;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Scene.Add(this);
        }

        internal override bool Gone => destroyed;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool active => activeSelf;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Awake waits for the next Engine.Frame here, whereas Unity calls Awake on the new
        /// component at once when its GameObject is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>Active objects of the scene only, never a prefab.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Scene.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();

        /// <summary>
        /// Tags need no definition here: an unknown tag gives null or an empty array, whereas Unity
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool Gone => gameObject.Gone;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// A shallow copy: reference fields such as lists stay shared with the original. Unity's
        /// Instantiate builds a new component and copies only its serialized data.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public static void print(object message) => Console.WriteLine(message);

        public void Invoke(string methodName, float time) => Engine.Invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }

    public sealed class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
    }

    /// <summary>The player loop, scene loading and contacts, as the host drives them.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> Scene = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Func<bool>> Tweens = new List<Func<bool>>();

        /// <summary>Takes an object built by the host out of the scene, so that it is only copied.</summary>
        public static GameObject Prefab(GameObject go)
        {
            Remove(go, false);
            return go;
        }

        /// <summary>One frame: Awake, Start, Update, due Invokes and running tweens; input lasts one frame.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (var b in Behaviours().Where(b => !b.awake))
                Awake(b);
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Behaviours())
                Call(b, "Update");
            foreach (var due in Invokes.Where(i => i.time <= Time.time).ToList())
            {
                Invokes.Remove(due);
                Call(due.target, due.method);
            }
            foreach (var step in Tweens.ToList())
                if (step())
                    Tweens.Remove(step);
            Input.KeysDown.Clear();
            Input.Touches.Clear();
        }

        /// <summary>Clears the scene, as loading a new scene does.</summary>
        public static void Clear()
        {
            foreach (var go in Scene.ToList())
                Remove(go, true);
            Invokes.Clear();
            Tweens.Clear();
        }

        /// <summary>Two objects touched: triggers if either collider is one, else collisions, both ways.</summary>
        public static void Touch(GameObject a, GameObject b)
        {
            if (Physics2D.Ignored.Contains((a.layer, b.layer)))
                return;
            var ca = a.GetComponent<Collider2D>();
            var cb = b.GetComponent<Collider2D>();
            // No Rigidbody2D is needed here; Unity sends these messages only when at least one of
            // the two objects has a Rigidbody2D.
            if (ca.isTrigger || cb.isTrigger)
            {
                Send(a, "OnTriggerEnter2D", cb);
                Send(b, "OnTriggerEnter2D", ca);
            }
            else
            {
                Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = b });
                Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = a });
            }
        }

        static void Send(GameObject go, string method, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                Call(b, method, arg);
        }

        static List<MonoBehaviour> Behaviours() =>
            Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        static void Awake(MonoBehaviour b)
        {
            b.awake = true;
            Call(b, "Awake");
        }

        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            if (b)
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }

        internal static void Remove(GameObject go, bool destroy)
        {
            go.destroyed |= destroy;
            Scene.Remove(go);
            if (destroy)
                go.transform.SetParent(null);
            foreach (var child in go.transform.children.ToList())
                Remove(child.gameObject, destroy);
        }

        /// <summary>
        /// Copies an object with its children and components, moved by offset; references inside the
        /// copy to the original's own parts point at the copy's parts, and the copy's behaviours wake.
        /// </summary>
        internal static GameObject Copy(GameObject original, Vector3 offset)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, offset, map);
            foreach (var component in map.Values.OfType<MonoBehaviour>())
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object o && map.TryGetValue(o, out var own))
                            field.SetValue(component, own);
            foreach (var b in map.Values.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
                Awake(b);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Vector3 offset, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position + offset;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var own = component.Clone();
                own.gameObject = copy;
                if (own is MonoBehaviour b)
                    b.awake = b.started = false;
                copy.components.Add(own);
                map[component] = own;
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, offset, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public class Sprite : Object { }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();

        /// <summary>
        /// There is no third argument, so a pair can't be enabled again; Unity's
        /// IgnoreLayerCollision takes an ignore flag, true by default.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            Ignored.Add((layer1, layer2));
            Ignored.Add((layer2, layer1));
        }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "Ball" };

        /// <summary>
        /// Only Default (0) and Ball (1) are known here; in Unity, layer 1 is the built-in
        /// TransparentFX, so a Ball layer there has another number.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public enum KeyCode { Space = 32 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>Set by the host for one frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step, and time advances only in Engine.Frame; Unity measures deltaTime from the
        /// real frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string productName = "Bricks";
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int min, int max) => generator.Next(min, max);
        public static int RandomRange(int min, int max) => Range(min, max);
    }

    /// <summary>Ints in memory, loaded by the host at start and written by Save, as Unity does on quit.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.productName, "prefs.txt");

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();

        /// <summary>
        /// Unity has no Load, as its prefs are available from startup; here they stay empty until
        /// the host calls this.
        /// </summary>
        public static void Load()
        {
            ints.Clear();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
                    ints[line[0]] = int.Parse(line[1]);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, ints.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public readonly List<AudioClip> Played = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Text assets shipped beside the build under Resources/.</summary>
    public static class Resources
    {
        /// <summary>
        /// Always reads Resources/path.txt beside the build as a TextAsset, whatever T is, and a
        /// missing file throws; Unity's Resources.Load returns null for a missing asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object =>
            (T)(Object)new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) };
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Keeps each event with its data instead of sending it.</summary>
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        /// <summary>
        /// Returns nothing here; Unity's Analytics.CustomEvent returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) => Events.Add((customEventName, eventData));
    }
}
