// Engine stand-in (not Unity): transforms, input, camera, 2D and 3D colliders, renderers, UI, audio,
// Resources, JsonUtility, web requests and the inspector attributes that the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root => parentValue == null ? this : parentValue.root;
        /// <summary>
        /// Only direct children match here, and only by exact name, while Unity's Find also follows
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n && !c.destroyed);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position; var rot = rotation;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition);
            set
            {
                if (parentValue == null) { localPosition = value; return; }
                var s = parentValue.lossyScale;
                var v = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position);
                localPosition = new Vector3(v.x / s.x, v.y / s.y, s.z == 0 ? v.z : v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        internal Vector3 worldScale => lossyScale;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space space) =>
            position += space == Space.Self ? rotation * translation : translation;

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space space)
        {
            var q = Quaternion.Euler(eulers);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27, A = 97, S = 115 }

    /// <summary>Input as the host sets it for the frames it says; down, up and keys last one frame.</summary>
    public static class Input
    {
        static bool down, held, up;
        static Touch[] touches = new Touch[0];
        static float scroll;
        static readonly HashSet<string> keys = new HashSet<string>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int i) => touches[i];
        /// <summary>
        /// Only button 0 is simulated here, while Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && down;
        public static bool GetMouseButton(int b) => b == 0 && held;
        public static bool GetMouseButtonUp(int b) => b == 0 && up;
        /// <summary>
        /// Any other axis name gives 0 here, while Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0f;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key.ToString().ToLowerInvariant());
        public static bool GetKeyDown(string name) => keys.Contains(name.ToLowerInvariant());

        public static void SetMouse(Vector2 position, bool pressed, bool held, bool released)
        {
            mousePosition = position; down = pressed; Input.held = held; up = released;
        }
        public static void SetTouches(params Touch[] t) => touches = t;
        public static void SetAcceleration(Vector3 a) => acceleration = a;
        public static void SetScroll(float d) => scroll = d;
        public static void PressKey(string name) => keys.Add(name.ToLowerInvariant());

        internal static void EndFrame() { down = up = false; scroll = 0; keys.Clear(); touches = new Touch[0]; }
        internal static void Clear() { EndFrame(); held = false; acceleration = Vector3.zero; mousePosition = Vector3.zero; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public static Camera main => Engine.Objects
            .Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// This always maps as an orthographic camera that is not rotated, while Unity uses the
        /// camera's own projection mode and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float px = rect.x * Screen.width, py = rect.y * Screen.height;
            float pw = rect.width * Screen.width, ph = rect.height * Screen.height;
            float nx = (p.x - px) / pw * 2 - 1, ny = (p.y - py) / ph * 2 - 1;
            var c = transform.position;
            return new Vector3(c.x + nx * orthographicSize * pw / ph, c.y + ny * orthographicSize, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest active box in front of the ray; the rays here run along z.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var box in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()))
            {
                if (!box.enabled) continue;
                var c = box.transform.position + box.center;
                var s = Vector3.Scale(box.transform.worldScale, box.size) / 2;
                if (Math.Abs(ray.origin.x - c.x) > Math.Abs(s.x) || Math.Abs(ray.origin.y - c.y) > Math.Abs(s.y)) continue;
                float d = c.z - Math.Abs(s.z) - ray.origin.z;
                if (d + 2 * Math.Abs(s.z) < 0 || d >= best) continue;
                best = d;
                hit = new RaycastHit { collider = box };
            }
            return hit.collider != null;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual bool Contains(Vector2 p) => false;
        internal virtual bool Overlaps(Collider2D other) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }
        Vector2 Min => Center - Half;
        Vector2 Max => Center + Half;
        Vector2 Center => (Vector2)transform.position + offset;
        Vector2 Half { get { var s = transform.worldScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
        internal override bool Contains(Vector2 p) => p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y;
        internal override bool Overlaps(Collider2D other) => other is BoxCollider2D b &&
            Min.x <= b.Max.x && b.Min.x <= Max.x && Min.y <= b.Max.y && b.Min.y <= Max.y;
    }

    /// <summary>Trigger contacts: Enter for a new overlap, Stay while it lasts, Exit when it ends.</summary>
    internal static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step()
        {
            var cols = Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                    if ((cols[i].isTrigger || cols[j].isTrigger) && cols[i].gameObject != cols[j].gameObject && cols[i].Overlaps(cols[j]))
                        now.Add((cols[i], cols[j]));
            foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in touching.Where(p => !now.Contains(p)))
                if (p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy) Send(p, "OnTriggerExit2D");
            touching = now;
        }

        static void Send((Collider2D a, Collider2D b) p, string message)
        {
            p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
            p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Rigidbody2D : Component
    {
        public float drag { get; set; }
        Vector2 velocity;
        static readonly List<Rigidbody2D> moving = new List<Rigidbody2D>();

        public void AddForce(Vector2 force)
        {
            // Bodies here feel no gravity and move only after AddForce, while a Unity Rigidbody2D
            // also falls under its gravity scale.
            velocity += force * 0.02f;
            if (!moving.Contains(this)) moving.Add(this);
        }

        internal static void Step()
        {
            moving.RemoveAll(r => r.destroyed || r.gameObject.destroyed);
            foreach (var r in moving.Where(r => r.gameObject.activeInHierarchy))
            {
                r.transform.position += (Vector3)(r.velocity * Time.deltaTime);
                r.velocity *= 1f / (1f + r.drag * Time.deltaTime);
            }
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public static class SortingLayer
    {
        /// <summary>
        /// The ID comes back unchanged here, while Unity maps a layer ID to that layer's order
        /// value.
        /// </summary>
        public static int GetLayerValueFromID(int id) => id;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float until = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying => Time.time < until;
        public void Play()
        {
            until = Time.time + (clip == null ? 0 : clip.length);
            Debug.Log("[sound] " + name + " plays " + clip?.name);
        }
        public void Stop() => until = -1;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).Name + ":" + path;
            if (cache.TryGetValue(key, out var hit)) return hit as T;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object found = null;
            // Only .csv text and .png sprites are found here, while Unity's Resources also loads
            // other text and image formats. A miss is cached as null, so a file added later is
            // never seen.
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".csv"))
                found = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".csv") };
            else if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
                found = new Sprite { name = Path.GetFileName(path) };
            cache[key] = found;
            return found as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            var obj = FormatterServices.GetUninitializedObject(typeof(T));
            // Newtonsoft also fills public properties, while Unity's JsonUtility fills only
            // serializable fields.
            Newtonsoft.Json.JsonConvert.PopulateObject(json, obj);
            return (T)obj;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }
    public class DownloadHandler { public string text { get; internal set; } = ""; }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>A real HTTP request; the engine finishes it at the start of the next frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests here fail after 10 seconds, while a Unity request has no timeout unless one is
        /// set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string contentType;
        System.Threading.Tasks.Task<HttpResponseMessage> task;
        UnityWebRequestAsyncOperation op;

        readonly string url, method;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        /// <summary>
        /// Any header other than Content-Type is dropped here, while Unity sends every header that
        /// is set.
        /// </summary>
        public void SetRequestHeader(string name, string value) { if (name == "Content-Type") contentType = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            task = client.SendAsync(msg);
            op = new UnityWebRequestAsyncOperation();
            Engine.requests.Add(this);
            return op;
        }

        internal void Finish()
        {
            try
            {
                var response = task.GetAwaiter().GetResult();
                var responseCode = (int)response.StatusCode;
                var body = Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                if (responseCode >= 400) { isHttpError = true; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                if (downloadHandler != null) downloadHandler.text = body;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host (" + e.GetBaseException().Message + ")";
            }
            isDone = true;
            op.isDone = true;
        }

        public void Dispose() { }
    }
}
