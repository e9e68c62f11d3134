// Stand-in for the Unity player loop, written for this project: it runs the lifecycle messages, coroutines,
// Instantiate/Destroy and scene loading, and is the host API that the example and the tests drive
// (build a scene inactive then activate it, run frames, press keys, register prefabs and scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    /// <summary>
    /// Runs a small object and frame loop for the scene objects. Attach, Activate and Deactivate
    /// send Awake, OnEnable and OnDisable, but these are held back while the suspended counter is
    /// above zero, as it is during Load and Clone. RunFrame advances time and input, steps any
    /// scene load, sends Start once to each woken behaviour, simulates physics and sends Update. It
    /// then resumes coroutines by their wait kind and destroys whatever Destroy queued. Clone
    /// rebuilds a tree and then copies serialized fields, pointing references into the tree at the
    /// copies.
    /// </summary>
    public static class Host {
        public const float FrameTime = 1f / 60f;

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> pendingDestroy = new List<Object>();
        static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static int suspended;
        static AsyncOperation sceneLoad;
        static int sceneToLoad;

        internal static bool quitRequested;
        public static bool QuitRequested { get { return quitRequested; } }

        // Drops every object, prefab and scene without running their messages, and starts time again.
        public static void Reset() {
            foreach (Component c in components) c.destroyed = true;
            foreach (GameObject go in roots.ToArray()) MarkDestroyed(go);
            roots.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            prefabs.Clear();
            scenes.Clear();
            sceneLoad = null;
            suspended = 0;
            quitRequested = false;
            Time.Reset();
            Input.Clear();
            Physics2D.autoSimulation = true;
            Physics2D.Reset();
        }

        static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // Builds objects with their messages held back (as a scene file does), then activates them.
        public static void Load(Action build) {
            suspended++;
            try {
                build();
            } finally {
                suspended--;
            }
            foreach (GameObject root in roots.ToArray()) {
                if (root.activeInHierarchy) Activate(root);
            }
        }

        public static void RegisterScene(int buildIndex, Action build) {
            scenes[buildIndex] = build;
        }

        // Takes an object out of the scene as a prefab (an asset: no messages); registered for Resources.Load under a name.
        public static GameObject Prefab(GameObject go, string resourceName = null) {
            go.asset = true;
            roots.Remove(go);
            Unlist(go);
            if (resourceName != null) prefabs[resourceName] = go;
            return go;
        }

        static void Unlist(GameObject go) {
            foreach (Component c in go.components) components.Remove(c);
            foreach (Transform child in go.transform.children) Unlist(child.gameObject);
        }

        internal static Object LoadResource(string name) {
            Object found;
            return prefabs.TryGetValue(name, out found) ? found : null;
        }

        public static string DataPath {
            set { Application.persistentPath = value; }
        }

        public static void SetScreen(int width, int height) {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetSeed(int seed) {
            Random.rng = new System.Random(seed);
        }

        public static void PressKey(KeyCode key) {
            Input.Press(key);
        }

        public static void PressMouse() {
            Input.PressMouse();
        }

        public static void SendFocus(bool focus) {
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled) Send(c, "OnApplicationFocus", focus);
            }
        }

        public static void Run(float seconds) {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++) RunFrame();
        }

        public static void RunFrame() {
            Time.Advance();
            Input.BeginFrame();
            if (sceneLoad != null) StepSceneLoad();
            Component[] all = components.ToArray();
            foreach (Component c in all) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled) {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            if (Physics2D.autoSimulation) Physics2D.Simulate(Time.deltaTime);
            // Only Start and Update reach behaviours in a frame; unlike Unity, no FixedUpdate or
            // LateUpdate is ever sent.
            foreach (Component c in all) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            }
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.waitKind == 0 && co.yieldFrame < Time.frameCount || co.waitKind == 1 && Time.preciseTime >= co.resumeAt - 1e-6) Step(co);
            }
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.waitKind == 2) Step(co);
            }
            foreach (Object obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        internal static void StartSceneLoad(int buildIndex, AsyncOperation operation) {
            sceneLoad = operation;
            sceneToLoad = buildIndex;
        }

        static void StepSceneLoad() {
            // Progress grows by 0.25 a frame, so a load that starts at zero finishes on its fourth
            // frame, unlike Unity, where the time depends on the scene being loaded. When it
            // finishes, every root is destroyed and the registered scene is built.
            sceneLoad.progress = Math.Min(1f, sceneLoad.progress + 0.25f);
            if (sceneLoad.progress < 1f) return;
            AsyncOperation done = sceneLoad;
            sceneLoad = null;
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            Load(scenes[sceneToLoad]);
            done.isDone = true;
        }

        // ---- components and activation ----

        internal static void Attach(GameObject go, Component component) {
            component.owner = go;
            go.components.Add(component);
            if (IsAsset(go)) return;
            components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null && suspended == 0 && go.activeInHierarchy) Wake(mb);
        }

        static bool IsAsset(GameObject go) {
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject.asset;
        }

        static void Wake(MonoBehaviour mb) {
            if (!mb.awoken) {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableSent && !mb.destroyed && mb.gameObject.activeInHierarchy) {
                mb.onEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb) {
            if (mb.onEnableSent) {
                mb.onEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive) {
            if (suspended > 0) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        static void Activate(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour && !c.destroyed) Wake((MonoBehaviour)c);
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                Sleep(mb);
                StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour behaviour) {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || suspended > 0 || mb.owner == null || !mb.owner.activeInHierarchy || !mb.awoken) return;
            if (mb.enabled) Wake(mb);
            else Sleep(mb);
        }

        // ---- destroying ----

        internal static void DestroyLater(Object obj) {
            if ((object)obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj) {
            if ((object)obj == null || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null) {
                Component c = (Component)obj;
                if (c is Transform) {
                    DestroyNow(c.gameObject);
                    return;
                }
                DestroyComponent(c);
                return;
            }
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            else roots.Remove(go);
        }

        static void DestroyTree(GameObject go) {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) {
                Sleep(mb);
                StopCoroutines(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (!(c is Transform)) c.owner.components.Remove(c);
            components.Remove(c);
        }

        // ---- messages ----

        internal static void Send(Component target, string methodName, params object[] args) {
            MethodInfo method = FindMessage(target.GetType(), methodName, args.Length);
            if (method == null) return;
            try {
                method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string methodName, int argCount) {
            string key = type.FullName + ":" + methodName + ":" + argCount;
            MethodInfo method;
            if (messages.TryGetValue(key, out method)) return method;
            for (Type t = type; t != null && method == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == methodName && m.GetParameters().Length == argCount) {
                        method = m;
                        break;
                    }
                }
            }
            messages[key] = method;
            return method;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (!owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) {
            foreach (Coroutine co in coroutines) {
                if (co.owner == (object)owner) co.done = true;
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void Step(Coroutine co) {
            if (co.done) {
                coroutines.Remove(co);
                return;
            }
            bool more;
            try {
                more = co.routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done) {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            if (current is WaitForSeconds) {
                co.waitKind = 1;
                co.resumeAt = Time.preciseTime + ((WaitForSeconds)current).seconds;
            } else if (current is WaitForEndOfFrame) {
                co.waitKind = 2;
            } else {
                // Any other yielded value, including a Coroutine or an AsyncOperation, resumes the
                // routine on the next frame; Unity instead waits until the yielded coroutine or
                // operation has finished.
                co.waitKind = 0;
            }
        }

        // ---- Instantiate: copies what Unity serializes, references inside the copy pointed at the copies ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays) {
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject copy;
            suspended++;
            try {
                copy = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map) {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, false);
                if (worldPositionStays) copy.transform.position = source.transform.position;
            } finally {
                suspended--;
            }
            if (suspended == 0 && copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform) ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = cc;
                Attach(copy, cc);
            }
            foreach (Transform child in source.transform.children) {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static readonly object Skip = new object();

        static void CopyFields(object source, object target, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in SerializedFields(source.GetType())) {
                object value = CopyValue(f.GetValue(source), map);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value == null) return null;
            Object obj = value as Object;
            if ((object)obj != null) {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return value;
            if (type.IsArray) {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map), i);
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in src) dst.Add(CopyValue(item, map));
                return dst;
            }
            if (type.IsSerializable && !(value is Delegate)) {
                object dst = NewSerializable(type);
                CopyFields(value, dst, map);
                return dst;
            }
            return Skip;
        }

        internal static object NewSerializable(Type type) {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        // Unity's serializer gives a new component empty lists, arrays, strings and [Serializable] objects.
        internal static void InitSerialized(Component component) {
            foreach (FieldInfo f in SerializedFields(component.GetType())) {
                if (f.GetValue(component) != null) continue;
                Type type = f.FieldType;
                if (type == typeof(string)) f.SetValue(component, "");
                else if (type.IsArray) f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(type));
                else if (type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)) f.SetValue(component, NewSerializable(type));
            }
        }

        sealed class ReferenceComparer : IEqualityComparer<Object> {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
