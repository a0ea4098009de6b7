// Stand-in for the Unity engine's object model and frame loop (not the engine): objects and
// components, the transform hierarchy, behaviours' messages, coroutines, deferred Destroy and
// scene loading, with only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>A destroyed object tests false and equals null.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, null) ? !b : ReferenceEquals(b, null) ? !a : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of whatever object is given, even a child's; Unity keeps only root
            // objects this way and warns for others.
            go.transform.root.gameObject.kept = true;
        }

        /// <summary>
        /// Builds a new object through the prefab's builder instead of copying the original, so
        /// only prefab-built objects can be cloned and no change made to the original carries over;
        /// Unity copies the original as it stands.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => Engine.Instantiate(original);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var go = Engine.Instantiate(original);
            go.transform.SetPositionAndRotation(position, rotation);
            return go;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var go = Engine.Instantiate(original);
            go.transform.SetParent(parent, false);
            return go;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, activeSelf = true;
        internal Func<GameObject> prefab;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        internal GameObject(string name, Func<GameObject> prefab) { this.name = name; this.prefab = prefab; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is sent and a first activation does not
        /// trigger Awake, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                // A RectTransform takes the place of the plain Transform.
                var rt = new RectTransform();
                transform.CopyTo(rt);
                components[components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (c is ParticleSystem) Attach(new ParticleSystemRenderer());
            // Awake is sent even on an inactive object; Unity waits until the object is first
            // active.
            if (c is MonoBehaviour b) Engine.Added(b);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>
        /// A name containing slashes is not read as a path, unlike Unity's Find.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Starts even on an inactive object; Unity refuses to start a coroutine there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (Engine.Step(c)) Engine.coroutines.Add(c);
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTf;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion localRot = Quaternion.identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }

        public Transform parent { get => parentTf; set => SetParent(value, true); }

        public Transform root => parentTf == null ? this : parentTf.root;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTf?.children.Remove(this);
            parentTf = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 p = parentTf == null ? Vector3.one : parentTf.lossyScale;
            localScale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
        }

        internal void CopyTo(Transform other)
        {
            other.parentTf = parentTf;
            if (parentTf != null) parentTf.children[parentTf.children.IndexOf(this)] = other;
            other.children.AddRange(children);
            foreach (var c in children) c.parentTf = other;
            other.localPosition = localPosition;
            other.localRot = localRot;
            other.localScale = localScale;
        }

        public Vector3 lossyScale => parentTf == null ? localScale : Vector3.Scale(parentTf.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRot * Vector3.Scale(localScale, p);
            return parentTf == null ? local : parentTf.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRot) * ((parentTf == null ? p : parentTf.InverseTransformPoint(p)) - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 position
        {
            get => parentTf == null ? localPosition : parentTf.TransformPoint(localPosition);
            set => localPosition = parentTf == null ? value : parentTf.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTf == null ? localRot : parentTf.rotation * localRot;
            set => localRotation = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value.normalized;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>Turns about a world-space axis through a world-space point.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        /// <summary>
        /// Direct children only; Unity's Find also follows a path such as "a/b".
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>
    /// The stand-in's frame loop and object registry, driven by the host.
    /// </summary>
    public static class Engine
    {
        /// <summary>Live objects only: a destroyed object or behaviour leaves these lists at once.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static List<MonoBehaviour> pendingAwake;
        internal static string pendingScene;
        internal static int frameCount;

        /// <summary>The host's builder of a scene's objects, by scene name.</summary>
        public static Action<string> BuildScene;
        /// <summary>The host's prefabs, by name under "prefabs/".</summary>
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        public static bool QuitRequested;

        /// <summary>The live objects, roots first in creation order, each followed by its subtree.</summary>
        public static IEnumerable<(GameObject go, int depth)> Tree()
        {
            IEnumerable<(GameObject, int)> Walk(Transform t, int d) =>
                new[] { (t.gameObject, d) }.Concat(t.children.SelectMany(c => Walk(c, d + 1)));
            return objects.Where(o => o.transform.parent == null).ToList().SelectMany(o => Walk(o.transform, 0));
        }

        public static IEnumerable<Component> Components(GameObject go) => go.components;

        /// <summary>Runs a builder; the Awake of what it adds waits until all its objects exist.</summary>
        public static void Build(Action build)
        {
            pendingAwake = new List<MonoBehaviour>();
            build();
            var awake = pendingAwake;
            pendingAwake = null;
            foreach (var b in awake) Send(b, "Awake");
        }

        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (pendingAwake != null) pendingAwake.Add(b);
            else Send(b, "Awake");
        }

        internal static GameObject Instantiate(GameObject original)
        {
            var go = original.prefab();
            go.name = original.name + "(Clone)";
            return go;
        }

        public static void Frame()
        {
            if (pendingScene != null) LoadScene();
            foreach (var b in behaviours.ToList())
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // No LateUpdate or FixedUpdate is ever sent, unlike Unity.
            Each("Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (frameCount >= c.resumeFrame && Time.time >= c.resumeTime && !Step(c)) coroutines.Remove(c);
            }
            // Sent once per frame; Unity may call OnGUI several times in a frame, once per GUI
            // event.
            Each("OnGUI");
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
            frameCount++;
            // Time moves a fixed 1/60 s per frame whatever the wall clock does; in Unity it
            // follows real elapsed time.
            Time.time = frameCount / 60f;
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Send(b, message);
        }

        /// <summary>Runs a coroutine to its next yield; false when it has ended.</summary>
        internal static bool Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); return false; }
            if (more)
            {
                c.resumeFrame = frameCount + 1;
                // Any yielded value other than WaitForSeconds waits one frame, a nested Coroutine
                // included, which Unity would wait on until it ends.
                c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            }
            return more;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message method found by name, private ones included.</summary>
        public static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(c, null) is IEnumerator routine && c is MonoBehaviour b) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        /// <summary>A script's exception is printed and the frame goes on, as the engine does.</summary>
        public static void Report(Exception e)
        {
            var at = new System.Diagnostics.StackTrace(e).GetFrames().FirstOrDefault(f => f.GetMethod()?.DeclaringType?.Assembly != typeof(Engine).Assembly);
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " at " + at.GetMethod().DeclaringType + "." + at.GetMethod().Name));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Transform t) o = t.gameObject;
            if (o is GameObject go)
            {
                go.destroyed = true;
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components) Destroyed(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                Destroyed(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void Destroyed(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) DestroyNow(root);
            SceneManager.active = new Scene { name = name };
            Build(() => BuildScene(name));
            SceneManager.Loaded();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Takes effect at the next frame; "scenes/X" loads the scene named X.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName.Substring(sceneName.LastIndexOf('/') + 1);

        internal static void Loaded() => sceneLoaded?.Invoke(active, LoadSceneMode.Single);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l == call);
        public void Invoke()
        {
            foreach (var l in listeners.ToList()) l();
        }
    }
}
