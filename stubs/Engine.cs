// A stand-in for the Unity engine, not Unity itself: the object model that the game's scripts use
// and what the engine does for them (frame loop, Invoke timers, trigger contact, scene loading).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)"; Screen and the
            // tests find objects by these bare names.
            var copy = Engine.Clone(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destruction here is immediate and covers only a whole GameObject; Unity defers it to
            // the end of the frame and also removes a component passed alone, which this stub
            // ignores.
            if (obj is GameObject g) Engine.Destroy(g);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        private bool active = true;

        /// <summary>A new object is in the open scene until the host makes it a prefab.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Positions add up from parent to child; rotation is kept as unparented Euler angles.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        private Vector3 euler;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => new Quaternion { euler = euler };
            set => euler = value.euler;
        }

        public void Rotate(Vector3 eulers) => euler = euler + eulers;
        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Call(this, methodName, Engine.time + time));
        public void CancelInvoke() => Engine.invokes.RemoveAll(c => c.target == this);

        internal void Send(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    /// <summary>
    /// The engine's part, driven by the host: the open scene's objects, one frame at a time, and the
    /// scene builders that the host registers by name.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        internal static string next;
        internal static double time;
        internal record Call(MonoBehaviour target, string method, double due);
        internal static readonly List<Call> invokes = new List<Call>();
        private static HashSet<(GameObject, GameObject)> contacts = new HashSet<(GameObject, GameObject)>();

        private static List<MonoBehaviour> Scripts() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Takes an object the host made, with its children, out of the scene.</summary>
        public static void Prefab(GameObject g)
        {
            objects.Remove(g);
            foreach (var c in g.transform.children) Prefab(c.gameObject);
        }

        public static void Load(string name)
        {
            // Every object in the open scene is destroyed on a load; Unity keeps objects marked
            // DontDestroyOnLoad, which this stub has no way to mark.
            foreach (var g in objects.ToList()) Destroy(g);
            scene = name;
            next = null;
            Console.WriteLine("scene " + name);
            scenes[name]();
            StartNew();
        }

        // Start once, before a script's first Update, also for what other Start calls make.
        private static void StartNew()
        {
            List<MonoBehaviour> fresh;
            while ((fresh = Scripts().Where(s => !s.started && s.enabled).ToList()).Count > 0)
                foreach (var s in fresh) { s.started = true; s.Send("Start"); }
        }

        public static void Frame()
        {
            time += Time.deltaTime;
            StartNew();
            foreach (var s in Scripts())
                if (s.started && s.enabled && !s.gameObject.destroyed) s.Send("Update");
            Touch();
            foreach (var c in invokes.Where(c => c.due <= time + 1e-6).OrderBy(c => c.due).ToList())
                if (invokes.Remove(c)) c.target.Send(c.method);
            Input.key = null;
            if (next != null) Load(next);
        }

        // A script with OnTriggerEnter gets it once when an active collider comes within half a unit on x and z.
        private static void Touch()
        {
            var now = new HashSet<(GameObject, GameObject)>();
            var bodies = objects.Where(g => g.activeInHierarchy && g.GetComponent<Collider>() != null).ToList();
            foreach (var s in Scripts().Where(s => s.started && s.GetType().GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null))
                foreach (var b in bodies)
                {
                    Vector3 p = s.transform.position, q = b.transform.position;
                    if (b == s.gameObject || Math.Abs(p.x - q.x) >= 0.5f || Math.Abs(p.z - q.z) >= 0.5f) continue;
                    now.Add((s.gameObject, b));
                    if (!contacts.Contains((s.gameObject, b)) && !b.destroyed && !s.gameObject.destroyed)
                        s.Send("OnTriggerEnter", b.GetComponent<Collider>());
                }
            contacts = now;
        }

        internal static void Destroy(GameObject g)
        {
            if (g.destroyed) return;
            g.destroyed = true;
            objects.Remove(g);
            foreach (var s in g.components.OfType<MonoBehaviour>()) { s.CancelInvoke(); s.Send("OnDestroy"); }
            foreach (var c in g.transform.children.ToList()) Destroy(c.gameObject);
        }

        // A copy with its children and components; each script's public and [SerializeField] fields copied.
        internal static GameObject Clone(GameObject o, Transform parent)
        {
            var g = new GameObject(o.name) { tag = o.tag };
            g.SetActive(o.activeSelf);
            g.transform.parent = parent;
            g.transform.localPosition = o.transform.localPosition;
            g.transform.rotation = o.transform.rotation;
            foreach (var c in o.components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(n, f.GetValue(c));
                n.gameObject = g;
                g.components.Add(n);
            }
            foreach (var ch in o.transform.children) Clone(ch.gameObject, g.transform);
            return g;
        }
    }
}
