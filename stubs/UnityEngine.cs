// Stand-in for the Unity engine: a plain replacement, written from what src/ calls, so that the
// scripts build and run without the engine. Engine holds the few members the host (Program.cs)
// needs: the scenes in build order, one frame of a given length with its keys, and Quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<Action> scenes = new List<Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static bool quit;
        internal static int pendingScene = -1;
        internal static KeyCode? down, held;
        static double clock;
        static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// One frame: Start, Update, due Invokes, tweens, animators, physics, destroys, scene load.
        /// </summary>
        public static void Frame(float deltaTime, KeyCode? keyDown = null, KeyCode? keyHeld = null)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            down = keyDown;
            held = keyHeld;
            var scripts = Live<MonoBehaviour>();
            foreach (var script in scripts.Where(s => !s.started))
            {
                if (!IsLive(script)) continue;
                script.started = true;
                Send(script, "Start");
            }
            foreach (var script in scripts.Where(s => s.started))
            {
                if (IsLive(script)) Send(script, "Update");
            }
            var due = invokes.Where(i => i.due <= clock).OrderBy(i => i.due).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var (target, method, _) in due)
            {
                if (!target.gameObject.isDestroyed) Send(target, method);
            }
            DG.Tweening.DOTween.Step(deltaTime);
            foreach (var animator in Live<Animator>()) animator.Step(deltaTime);
            // Physics runs once per frame here, after Update, Invokes and tweens. Unity steps it
            // in its fixed-timestep phase before Update, which may run several times or not at all
            // in a frame.
            Physics();
            foreach (var obj in destroyed.ToList()) DestroyNow(obj);
            destroyed.Clear();
            if (pendingScene >= 0)
            {
                foreach (var obj in objects.ToList()) DestroyNow(obj);
                scenes[pendingScene]();
                pendingScene = -1;
                foreach (var obj in objects.Where(o => o.transform.parent == null).ToList()) Wake(obj);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, clock + time));

        static List<T> Live<T>() where T : Behaviour => objects.SelectMany(o => o.components.OfType<T>()).Where(IsLive).ToList();

        static bool IsLive(Behaviour b) => b.enabled && !b.gameObject.isDestroyed && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Sends a message by name to a script's own (also private) method, as the engine does.
        /// </summary>
        internal static void Send(MonoBehaviour target, string method, params object[] args)
        {
            var info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        internal static void SendToObject(GameObject obj, string method, object arg = null)
        {
            foreach (var script in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (IsLive(script)) Send(script, method, arg == null ? new object[0] : new[] { arg });
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable for every script that is now active in the hierarchy.
        /// </summary>
        internal static void Wake(GameObject obj)
        {
            if (!obj.activeInHierarchy) return;
            foreach (var script in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (!script.awoken)
                {
                    script.awoken = true;
                    Send(script, "Awake");
                }
                if (script.enabled) Send(script, "OnEnable");
            }
            foreach (var child in obj.transform.children.ToList()) Wake(child.gameObject);
        }

        static void DestroyNow(GameObject obj)
        {
            if (obj.isDestroyed) return;
            obj.isDestroyed = true;
            objects.Remove(obj);
            foreach (var child in obj.transform.children.ToList()) DestroyNow(child.gameObject);
            obj.transform.parent?.children.Remove(obj.transform);
        }

        /// <summary>
        /// Every overlapping pair of live colliders reports here, with or without a Rigidbody2D,
        /// and solid pairs never get an exit message. In Unity a contact needs a Rigidbody2D on at
        /// least one side, and OnCollisionExit2D is sent too.
        /// </summary>
        static void Physics()
        {
            var colliders = Live<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].Overlaps(colliders[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                SendToObject(a.gameObject, "OnTriggerExit2D", b);
                SendToObject(b.gameObject, "OnTriggerExit2D", a);
            }
            contacts = now;
        }
    }

    public class Object
    {
        public string name;

        public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);

        /// <summary>
        /// Deep copy of the object and its children; references into the original point into the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(component);
                        if (value is List<GameObject> list) field.SetValue(component, list.Select(o => map.TryGetValue(o, out var c) ? (GameObject)c : o).ToList());
                        else if (value != null && map.TryGetValue(value, out var mapped)) field.SetValue(component, mapped);
                    }
                }
            }
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            parent?.children.Add(copy.transform);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Skip(1))
            {
                var clone = component.Clone();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool isDestroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating only clears the flag and sends no OnDisable. Unity sends OnDisable to the
        /// scripts of an object that leaves the hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Wake(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Nothing is woken here; Awake and OnEnable wait for Wake. Unity runs Awake and OnEnable
        /// at once when a component is added to an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // World position is the sum of local positions up the chain, ignoring parent scale and
            // rotation, while Unity applies both.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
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

        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public enum KeyCode { Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down == key;

        /// <summary>
        /// Only arrow keys count, and any name but Horizontal reads up and down. Unity reads axes
        /// from its input settings, which by default also map WASD, and throws for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            var (negative, positive) = axisName == "Horizontal" ? (KeyCode.LeftArrow, KeyCode.RightArrow) : (KeyCode.DownArrow, KeyCode.UpArrow);
            return Engine.held == positive ? 1 : Engine.held == negative ? -1 : 0;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// There is no sound device: the source only keeps its state.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// One clip of the given length, played once while its bool parameter is true; its events
    /// (a time and a method name) go to the scripts on the Animator's own object.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public float length;
        public List<(float time, string method)> events = new List<(float, string)>();
        public float clock { get; private set; }
        bool playing;

        public void SetBool(string name, bool value) => playing = value;

        internal void Step(float deltaTime)
        {
            if (!playing || clock >= length) return;
            float last = clock;
            clock = Math.Min(length, clock + deltaTime * speed);
            foreach (var (time, method) in events)
            {
                if (time > last && time <= clock) Engine.SendToObject(gameObject, method);
            }
        }
    }

    /// <summary>
    /// A box of the given size at its object's position.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public Vector3 size;
        public bool isTrigger;

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public enum RigidbodyConstraints2D { None, FreezePositionY }

    /// <summary>
    /// Only stores the two settings; nothing moves a body here, so there is no gravity or velocity.
    /// Unity's Rigidbody2D makes dynamic bodies fall under gravity.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyConstraints2D constraints;
    }

    public class SpriteRenderer : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
