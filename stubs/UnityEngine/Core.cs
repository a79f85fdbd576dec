// Engine stand-in (not Unity): objects, components, the behaviour lifecycle, coroutines, Invoke,
// SendMessage and the frame loop that the host drives through Engine. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        /// <summary>
        /// Unity removes an object destroyed with no delay at the end of the current frame. Here
        /// the object waits in the timed list, so one destroyed during LateUpdate or a coroutine
        /// goes only in the next frame's timed pass, after that frame's Start and Update.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.timed.Add(new Engine.Timed { due = Time.time + t, destroy = obj });
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? (original as Component).gameObject;
            var copy = go.Copy(null);
            copy.Wake();
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var go = original as GameObject ?? (original as Component).gameObject;
            var copy = go.Copy(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keep, waking;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == activeSelfValue || destroyed || value && waking) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            if (value)
            {
                activeSelfValue = true;
                if (parentActive) Wake();
            }
            else
            {
                if (parentActive) Sleep();
                activeSelfValue = false;
            }
        }

        // Awake (first time) and OnEnable for this object and its active children, depth first.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            waking = true;
            try { WakeAll(); } finally { waking = false; }
        }

        void WakeAll()
        {
            foreach (var c in components.ToArray())
            {
                if (!activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Activate();
            }
            foreach (var child in transform.children.ToArray())
            {
                if (!activeInHierarchy) return;
                if (child.gameObject.activeSelfValue) child.gameObject.Wake();
            }
        }

        internal void Sleep()
        {
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelfValue) child.gameObject.Sleep();
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) mb.Deactivate(true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                received |= mb.CallByName(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name + (parent == null ? "(Clone)" : ""), transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.activeSelfValue = false;
            copy.tag = tag;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                // Every instance field is copied as it stands, including private unserialized
                // ones. References to objects inside the copied hierarchy still point at the
                // original, whereas Unity clones only serialized fields and remaps such references
                // to the clone.
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.DeclaringType.Assembly != typeof(Object).Assembly || !f.Name.StartsWith("state"))
                            f.SetValue(cc, f.GetValue(c));
                if (cc is MonoBehaviour m) m.ResetState();
                if (cc is Behaviour b) b.stateEnabled = ((Behaviour)c).stateEnabled;
                copy.components.Add(cc);
            }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Copy(copy.transform);
            copy.activeSelfValue = activeSelfValue;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool stateEnabled = true;
        public bool enabled
        {
            get => stateEnabled;
            set
            {
                if (value == stateEnabled) return;
                stateEnabled = value;
                if (this is MonoBehaviour mb && mb.stateAwoken && gameObject.activeInHierarchy)
                {
                    if (value) mb.Call("OnEnable"); else mb.Call("OnDisable");
                }
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string stateName;
        internal bool done;
        internal object waitFor;
        internal float waitUntil;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool stateAwoken, stateStarted;

        internal void ResetState() { stateAwoken = stateStarted = false; stateEnabled = true; }

        internal void Activate()
        {
            if (!stateAwoken)
            {
                stateAwoken = true;
                Engine.behaviours.Add(this);
                Call("Awake");
            }
            if (stateEnabled && !destroyed && gameObject.activeInHierarchy) Call("OnEnable");
        }

        internal void Deactivate(bool stopCoroutines)
        {
            if (stateAwoken && stateEnabled) Call("OnDisable");
            if (stopCoroutines) foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true;
        }

        internal void Call(string method) => CallByName(method, null);

        internal bool CallByName(string method, object arg)
        {
            var m = Engine.FindMethod(GetType(), method, arg);
            if (m == null) return false;
            try { m.Invoke(this, Engine.Args(m, arg)); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            // A name with no matching method makes this throw, where Unity logs that the coroutine
            // couldn't be started.
            var routine = (IEnumerator)m.Invoke(this, Engine.Args(m, value));
            return Engine.Start(this, routine, methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.coroutines) if (c.owner == this && c.stateName == methodName) c.done = true;
        }

        public void Invoke(string methodName, float time) =>
            Engine.timed.Add(new Engine.Timed { due = Time.time + time, owner = this, method = methodName });
    }

    /// <summary>The host's side of the engine: frames, scenes, input and settings.</summary>
    public static class Engine
    {
        internal class Timed { public float due; public MonoBehaviour owner; public string method; public Object destroy; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timed> timed = new List<Timed>();
        internal static readonly List<Networking.UnityWebRequest> requests = new List<Networking.UnityWebRequest>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static AsyncOperation pendingScene;
        internal static string pendingSceneName;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);
        public static GameObject Find(string name) => objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void SetPersistentDataPath(string path) => Application.persistentDataPath = path;
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Removes every object and pending call, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (var o in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(o);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); timed.Clear(); requests.Clear();
            pendingScene = null; QuitRequested = false; Time.frameCount = 0;
            Input.Clear();
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            if (!methods.TryGetValue((type, name, arg == null), out var found))
                methods[(type, name, arg == null)] = found = Lookup(type, name, arg);
            return found;
        }

        internal static object[] Args(MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return null;
            var t = ps[0].ParameterType;
            return new[] { arg is IConvertible && t.IsPrimitive && !t.IsInstanceOfType(arg) ? Convert.ChangeType(arg, t) : arg };
        }

        static MethodInfo Lookup(Type type, string name, object arg)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                var pick = ms.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1))
                    ?? ms.FirstOrDefault(m => m.GetParameters().Length <= 1);
                if (pick != null) return pick;
            }
            return null;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner, stateName = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; return; }
            c.waitFor = c.routine.Current;
            if (c.waitFor is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.waitUntil - 1e-4f;
                case AsyncOperation op: return op.isDone;
                case Coroutine inner: return inner.done;
                // Any other yielded value, such as a nested IEnumerator or WaitForEndOfFrame, just
                // waits one frame here. Unity runs a yielded IEnumerator as a nested coroutine and
                // resumes only when it ends.
                default: return true;
            }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.stateEnabled && b.gameObject.activeInHierarchy;

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            foreach (var r in requests.ToArray()) r.Finish();
            requests.RemoveAll(r => r.isDone);
            Physics2D.Step();
            foreach (var b in behaviours.ToArray())
                if (Live(b) && !b.stateStarted) { b.stateStarted = true; b.Call("Start"); }
            foreach (var b in behaviours.ToArray())
                if (Live(b) && b.stateStarted) b.Call("Update");
            foreach (var t in timed.Where(t => t.due <= Time.time + 1e-4f).ToArray())
            {
                timed.Remove(t);
                if (t.destroy != null) DestroyNow(t.destroy);
                else if (!t.owner.destroyed) t.owner.CallByName(t.method, null);
            }
            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c) && !c.owner.destroyed) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.ToArray())
                if (Live(b) && b.stateStarted) b.Call("LateUpdate");
            Rigidbody2D.Step();
            if (pendingScene != null && pendingScene.allowSceneActivation) SwitchScene();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.Sleep();
                Bury(go);
                go.transform.SetParent(null, true);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) mb.Deactivate(true);
                if (c is MonoBehaviour m2 && m2.stateAwoken) m2.Call("OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Bury(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) Bury(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                    if (mb.stateAwoken) mb.Call("OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        /// <summary>Loads a scene at once: the current scene's objects go, the builder makes the new one.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep && !o.destroyed).ToArray())
                DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            if (scenes.TryGetValue(name, out var build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded");
        }

        static void SwitchScene()
        {
            var op = pendingScene;
            pendingScene = null;
            LoadScene(pendingSceneName);
            op.isDone = true;
        }

        /// <summary>Active objects with a collider under a screen point, as the main camera sees it.</summary>
        public static List<GameObject> ObjectsAt(Vector2 screenPoint)
        {
            var cam = Camera.main;
            var hits = new List<GameObject>();
            if (cam == null) return hits;
            var p = cam.ScreenToWorldPoint(screenPoint);
            foreach (var col in Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()))
                if (col.enabled && col.Contains(p)) hits.Add(col.gameObject);
            if (Physics.Raycast(cam.ScreenPointToRay(screenPoint), out var hit)) hits.Add(hit.collider.gameObject);
            return hits.Distinct().ToList();
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Fixed at one sixtieth of a second, unlike Unity, which measures each frame. time
        /// likewise counts frames, so after 90 frames it reads 1.5 seconds.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => frameCount / 60f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        /// <summary>
        /// A fixed relative folder unless the host sets one, where Unity gives a platform-specific
        /// writable folder.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = "save";
        /// <summary>
        /// Only raises a flag that stops Engine.Run, where Unity closes the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes unless the host sets them, where Unity reports the real screen size.
        /// </summary>
        public static int width { get; internal set; } = 1242;
        public static int height { get; internal set; } = 2688;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The switch happens whole at the end of the first frame in which allowSceneActivation is
        /// true, after LateUpdate. A second call before then replaces the pending load, so the
        /// first operation never becomes done, while Unity queues each load.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.pendingScene = op;
            Engine.pendingSceneName = sceneName;
            return op;
        }
    }
}
