// Stand-in for Unity's object model (UnityEngine: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, coroutines and attributes), written for this project from the game's calls.
// The lifecycle itself (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) is run by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    /// <summary>
    /// Models Unity's object graph in memory: each GameObject keeps its components in a list and
    /// gets its Transform as the first attached component. A GameObject stays in Host.roots while
    /// it has no parent. World position comes from the parent chain's positions and lossy scales,
    /// with no rotation. Destruction, cloning, activation and coroutines are handed to Host.
    /// </summary>
    public class Object {
        internal bool destroyed;
        string objectName = "";

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            if (other == null) return destroyed;
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode() {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString() {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj) {
            Host.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) {
            // allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it
            // is true.
            Host.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Host.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)Host.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object {
            return (T)Host.Clone(original, parent, instantiateInWorldSpace);
        }

        // Active scene components of type T, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (Component c in Host.components.ToArray()) {
                if (c is T && c.gameObject.activeInHierarchy) found.Add(c as T);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag not defined in the project
        /// is assigned.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") {
        }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Host.roots.Add(this);
            Host.Attach(this, transform);
            foreach (Type type in components) {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get {
                if (!active || destroyed) return false;
                Transform parent = transform.parent;
                return parent == null ? !asset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            Component component = (Component)Activator.CreateInstance(type, true);
            Host.InitSerialized(component);
            Host.Attach(this, component);
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T && !c.destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) {
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour) Host.Send(c, methodName, value);
            }
        }
    }

    public class Component : Object {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public string tag {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public override string name {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() {
            return owner.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found) {
            // Only each object's activeSelf is checked, so children are still collected when an
            // ancestor of the starting object is inactive; Unity's default overload skips objects
            // that are not active in the hierarchy.
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components) {
                if (c is T && !c.destroyed) found.Add((T)(object)c);
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), found);
        }

        public void SendMessage(string methodName, object value) {
            owner.SendMessage(methodName, value);
        }
    }

    public class Transform : Component {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 local;
        Vector3 scale = Vector3.one;

        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Host.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            Host.ActiveChanged(gameObject, was);
        }

        public Vector3 localPosition {
            get { return local; }
            set { local = value; }
        }

        public Vector3 localScale {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 lossyScale {
            get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
        }

        // World position: the parent's position plus the scaled local position (no rotation).
        public Vector3 position {
            get { return parentTransform == null ? local : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, local); }
            set {
                if (parentTransform == null) {
                    local = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                local = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public void Translate(Vector3 translation) {
            position += translation;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;

        /// <summary>
        /// Here the anchored position is just the local x and y; in Unity it is measured from the
        /// anchor reference point and usually differs from localPosition.
        /// </summary>
        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Behaviour : Component {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;
        internal bool onEnableSent;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() {
            Host.StopCoroutines(this);
        }
    }

    public class ScriptableObject : Object {
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int waitKind; // 0 next frame, 1 seconds, 2 end of frame
        internal double resumeAt;
        internal int yieldFrame;
    }

    public class YieldInstruction {
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute {
        public SpaceAttribute() {
        }

        public SpaceAttribute(float height) {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute {
    }
}
