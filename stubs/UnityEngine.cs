// Stand-in for the Unity engine (UnityEngine): only the members that the Jalterio scripts call,
// with Unity's run-time order (Awake, OnEnable, Start, Update, OnDisable, OnDestroy). It is not the
// engine: there is no renderer, and UnityHost (at the end) is the host's frame loop, not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }

    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";
        public virtual string name { get => m_name; set => m_name = value; }

        static bool IsNull(Object o) => o is null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// Unity's Equals treats a destroyed object as equal to null, as == does. This compares
        /// references only, so Equals(null) on a destroyed object gives false.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) { if (!IsNull(obj)) UnityHost.s_destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target) => UnityHost.s_kept.Add(target as GameObject ?? ((Component)target).gameObject);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            // Unity names the copied root after the original with (Clone) appended, while
            // CloneTree keeps the original name unchanged.
            var copy = UnityHost.CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    UnityHost.CopySerializedFields(c, (Component)pair.Value, map);
            copy.transform.SetParent(parent);
            return (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform. This gives every object a
            // RectTransform as its first component, which the transform property reads.
            m_components.Add(new RectTransform { m_gameObject = this });
            UnityHost.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            UnityHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.types)
                    if (GetComponent(t) == null)
                        AddComponent(t);
            var c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            UnityHost.Refresh(this);
            return c;
        }

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault(c => !(c as Object).m_destroyed);
        public T[] GetComponents<T>() => m_components.OfType<T>().Where(c => !(c as Object).m_destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Unity's GetComponentInParent returns only components on active objects by default.
            // This walk checks no activity, so it also finds components on inactive objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public Transform transform => m_gameObject.transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; UnityHost.Refresh(gameObject); } }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy && !m_destroyed;
    }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake, m_onEnabled, m_started;

        public void Invoke(string methodName, float time) => UnityHost.s_invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => UnityHost.s_invokes.RemoveAll(i => i.target == this && i.method == methodName);
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Whatever a routine yields is ignored, and Step moves each routine on by one step per
            // frame. Unity instead waits on a yielded instruction or nested routine.
            if (routine.MoveNext())
                UnityHost.s_coroutines.Add((this, routine));
            return new Coroutine();
        }
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public void SetParent(Transform newParent)
        {
            m_parent?.m_children.Remove(this);
            // By default Unity's SetParent and parent setter keep the world position by adjusting
            // local values. This keeps localPosition and localRotation, so the world pose follows
            // the new parent.
            m_parent = newParent;
            newParent?.m_children.Add(this);
            UnityHost.Refresh(gameObject);
        }

        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        public void SetAsFirstSibling()
        {
            // For a root transform m_parent is null and this throws, whereas Unity reorders the
            // root objects of the scene.
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(0, this);
        }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => c.name == part && !c.m_destroyed);
                if (t == null)
                    return null;
            }
            return t;
        }

        /// <summary>
        /// There is no scale here, unlike Unity, where the parent's scale also affects the world
        /// position. Position is read-only here, while Unity's can be set.
        /// </summary>
        public Vector3 position => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
        public Quaternion rotation => m_parent == null ? localRotation : m_parent.rotation * localRotation;
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            var inv = m_parent == null ? Quaternion.identity : Quaternion.Inverse(m_parent.rotation);
            localPosition = m_parent == null ? position : inv * (position - m_parent.position);
            localRotation = inv * rotation;
        }
    }

    /// <summary>Every GameObject's transform; anchors are centred, so anchoredPosition is the local x/y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        internal Vector2 screenCenter => anchoredPosition + (m_parent is RectTransform p ? p.screenCenter : Vector2.zero);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true, with the centre taken from the
            // anchoredPosition chain. Unity converts through the camera and can return false.
            localPoint = screenPoint - rect.screenCenter;
            return true;
        }
    }

    public class Canvas : Behaviour { }
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera. This returns the
        /// first camera on an active object and ignores both tag and enabled flag.
        /// </summary>
        public static Camera main => UnityHost.s_objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Not Unity's: how often Play was called, as there is no sound.</summary>
        public int playCount;
        public void Play() => playCount++;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id))
                s_ids[name] = id = s_ids.Count + 1;
            return id;
        }
        /// <summary>
        /// Unity returns null for a shader name it cannot find, but this always returns a new
        /// Shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            m_colors = new Dictionary<int, Color>(source.m_colors);
        }
        public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor(Shader.PropertyToID("_Color"), value); }
        public void SetColor(int nameID, Color value) => m_colors[nameID] = value;
        public Color GetColor(int nameID) => m_colors.TryGetValue(nameID, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Unity's material and materials getters make per-renderer copies on first access. Here
        /// they return the held Material instances, so a change to one shows wherever that instance
        /// is held.
        /// </summary>
        public Material material { get => m_Materials.FirstOrDefault(); set => m_Materials = new[] { value }; }
        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { [SerializeField] Color m_Color = Color.white; public Color color { get => m_Color; set => m_Color = value; } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    public struct AnimatorStateInfo
    {
        public int tagHash;
        public float normalizedTime;
    }

    /// <summary>Plays one state at a time; its tag, length and motion (the clip) come from the scene, i.e. the host.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, (int tag, float length, Func<float, Quaternion> motion)> m_states = new Dictionary<string, (int, float, Func<float, Quaternion>)>();
        string m_current;
        float m_time;
        public float speed { get; set; } = 1;

        /// <summary>Not Unity's: the scene's state with its tag, length in seconds and rotation over normalised time.</summary>
        public void AddState(string state, string tag, float length, Func<float, Quaternion> motion = null) => m_states[state] = (StringToHash(tag), length, motion);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Unity logs a warning and keeps the current state when the name is unknown. This
            // clears the state, so GetCurrentAnimatorStateInfo then returns default.
            m_current = m_states.ContainsKey(stateName) ? stateName : null;
            m_time = normalizedTime;
            Animate();
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            m_current == null ? default : new AnimatorStateInfo { tagHash = m_states[m_current].tag, normalizedTime = m_time };

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }

        internal void Advance(float deltaTime)
        {
            if (m_current == null)
                return;
            m_time += speed * deltaTime / m_states[m_current].length;
            Animate();
        }
        void Animate()
        {
            var motion = m_current != null ? m_states[m_current].motion : null;
            if (motion != null)
                transform.localRotation = motion(m_time);
        }
    }

    public class TextAsset : Object { public string text { get; internal set; } }

    public static class Resources
    {
        public static Object Load(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            // Unity loads any asset kind from packed Resources. This reads the first file in a
            // Resources folder beside the running assembly whose name is the path plus any
            // extension, returning a TextAsset or null.
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Jalterio");
        /// <summary>
        /// A fixed value, whereas Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "Jalterio")
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        public static void Quit()
        {
            UnityHost.SendToAll("OnApplicationQuit");
            UnityHost.quit = true;
        }
        /// <summary>
        /// Unity opens the URL with the system's default handler, while this only writes it to the
        /// console.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public static class Input { public static Vector3 mousePosition { get; set; } }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class AsyncOperation { public bool isDone { get; internal set; } }

    /// <summary>
    /// The host's side of the engine (not a Unity API): scene builders, the frame loop,
    /// pause and resume, clearing the world, and the screen as text.
    /// </summary>
    public static class UnityHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> s_kept = new HashSet<GameObject>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> s_coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        static (int index, AsyncOperation op)? s_sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool quit;

        public static void RegisterScene(int buildIndex, Action build) => s_scenes[buildIndex] = build;

        internal static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            var op = new AsyncOperation();
            s_sceneToLoad = (buildIndex, op);
            return op;
        }

        /// <summary>Loads a scene at once, as the player does with the first one.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (var go in s_objects.Where(o => o.transform.parent == null && !s_kept.Contains(o)).ToList())
                DestroyNow(go);
            s_scenes[buildIndex]();
        }

        /// <summary>One frame: Start, Update, due Invokes, coroutines, animators, then the deferred destroys and scene loads.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Behaviours().Where(b => b.isActiveAndEnabled && !b.m_started).ToList())
            {
                if (!b.isActiveAndEnabled) continue;
                b.m_started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.m_started).ToList())
                if (b.isActiveAndEnabled)
                    Send(b, "Update");
            foreach (var inv in s_invokes.Where(i => i.time <= Time.time).ToList())
            {
                s_invokes.Remove(inv);
                if (!inv.target.m_destroyed)
                    Send(inv.target, inv.method);
            }
            foreach (var co in s_coroutines.ToList())
                if (co.owner.m_destroyed || !co.owner.gameObject.activeInHierarchy || !co.routine.MoveNext())
                    s_coroutines.Remove(co);
            foreach (var anim in s_objects.ToList().SelectMany(o => o.GetComponents<Animator>()).Where(a => a.isActiveAndEnabled))
                anim.Advance(deltaTime);
            while (s_destroyQueue.Count > 0)
            {
                var obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (s_sceneToLoad is var (index, op))
            {
                s_sceneToLoad = null;
                LoadScene(index);
                op.isDone = true;
            }
        }

        /// <summary>Runs frames of a fixed step for the given game time.</summary>
        public static void Run(float seconds, float step = 0.05f)
        {
            for (float t = 0; t < seconds - step / 2 && !quit; t += step)
                Step(step);
        }

        /// <summary>Clears the world, kept objects included, and sets the time back to zero.</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.Where(o => o.transform.parent == null).ToList())
                DestroyNow(go);
            s_kept.Clear();
            s_destroyQueue.Clear();
            s_invokes.Clear();
            s_coroutines.Clear();
            s_sceneToLoad = null;
            Time.time = 0;
            quit = false;
        }

        /// <summary>Sends OnApplicationPause, as the player does when the app is paused or resumed.</summary>
        public static void Pause(bool paused) => SendToAll("OnApplicationPause", paused);

        /// <summary>Each active object's path, with the text of its Text or TextMeshPro label.</summary>
        public static IEnumerable<(string path, string text)> ScreenText() =>
            s_objects.Where(o => o.transform.parent == null).ToList().SelectMany(o => ScreenText(o, o.name));

        static IEnumerable<(string path, string text)> ScreenText(GameObject go, string path)
        {
            if (!go.activeSelf)
                yield break;
            yield return (path, go.GetComponent<UI.Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text);
            foreach (var child in go.transform.m_children.ToList())
                foreach (var line in ScreenText(child.gameObject, path + "/" + child.name))
                    yield return line;
        }

        public static GameObject Find(Func<GameObject, bool> match) => s_objects.FirstOrDefault(o => o.activeInHierarchy && match(o));

        internal static IEnumerable<MonoBehaviour> Behaviours() => s_objects.ToList().SelectMany(o => o.m_components.OfType<MonoBehaviour>()).Where(b => !b.m_destroyed);

        internal static void SendToAll(string method, params object[] args)
        {
            foreach (var b in Behaviours().ToList())
                Send(b, method, args);
        }

        internal static void Send(MonoBehaviour target, string method, params object[] args)
        {
            var key = (target.GetType(), method);
            if (!s_methods.TryGetValue(key, out var info))
            {
                for (var t = target.GetType(); info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                s_methods[key] = info;
            }
            try
            {
                info?.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        /// <summary>Brings a hierarchy's behaviours in line with its activity: Awake and OnEnable, or OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.m_destroyed)
                return;
            bool active = go.activeInHierarchy;
            foreach (var b in go.m_components.OfType<MonoBehaviour>().ToList())
            {
                if (b.m_destroyed || go.activeInHierarchy != active)
                    continue;
                if (active && !b.m_awake)
                {
                    b.m_awake = true;
                    Send(b, "Awake");
                }
                if (active && b.enabled && !b.m_onEnabled && go.activeInHierarchy)
                {
                    b.m_onEnabled = true;
                    Send(b, "OnEnable");
                }
                else if ((!active || !b.enabled) && b.m_onEnabled)
                {
                    b.m_onEnabled = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.m_children.ToList())
                Refresh(child.gameObject);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToList())
                    DestroyNow(child.gameObject);
                foreach (var c in go.m_components.ToList())
                    DestroyNow(c);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.m_destroyed = true;
                s_objects.Remove(go);
                s_kept.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.m_onEnabled)
                    {
                        b.m_onEnabled = false;
                        Send(b, "OnDisable");
                    }
                    if (b.m_awake)
                        Send(b, "OnDestroy");
                    s_invokes.RemoveAll(i => i.target == b);
                }
                c.m_destroyed = true;
                if (!(c is Transform))
                    c.gameObject.m_components.Remove(c);
            }
            else
                obj.m_destroyed = true;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, m_activeSelf = source.m_activeSelf };
            var (st, ct) = ((RectTransform)source.transform, (RectTransform)copy.transform);
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.sizeDelta = st.sizeDelta;
            map[source] = copy;
            map[st] = ct;
            foreach (var c in source.m_components.Skip(1).Where(c => !c.m_destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.m_children.Where(c => !c.m_destroyed))
            {
                var cchild = CloneTree(child.gameObject, map);
                cchild.transform.m_parent = ct;
                ct.m_children.Add(cchild.transform);
            }
            return copy;
        }

        /// <summary>Copies what Unity serializes (public and [SerializeField] fields); references into the copied hierarchy point at the copies.</summary>
        internal static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            object Remap(object v) => v is Object o && map.TryGetValue(o, out var m) ? m : v;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                        continue;
                    var value = f.GetValue(from);
                    if (value is Array array && !(value is string))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            copy.SetValue(Remap(copy.GetValue(i)), i);
                        value = copy;
                    }
                    f.SetValue(to, Remap(value));
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => UnityHost.LoadSceneAsync(sceneBuildIndex);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_listeners = new List<Delegate>();
        public void RemoveAllListeners() => m_listeners.Clear();
        protected void Add(Delegate d) => m_listeners.Add(d);
        protected void Remove(Delegate d) => m_listeners.Remove(d);
        protected IEnumerable<T> Listeners<T>() => m_listeners.ToList().OfType<T>();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var l in Listeners<UnityAction>()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in Listeners<UnityAction<T0>>()) l(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Listeners<UnityAction<T0, T1>>()) l(arg0, arg1); }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
