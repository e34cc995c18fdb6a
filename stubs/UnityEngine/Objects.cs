// Stand-in for the game engine (not the engine itself), written from the game's calls: objects,
// components, transforms and the lifecycle the engine runs them through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object original) { return Runtime.Instantiate(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Instantiate(original); }

        /// <summary>
        /// Destroys at the end of the frame in which the delay runs out.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) { Runtime.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Runtime.GameObjectOf(target).transform.Root.gameObject.keepOnLoad = true; }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        /// <summary>
        /// The components of type T on objects active in the scene, in the order they were made.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Unity does not guarantee any order for these results, but this stub keeps the order
            // in which the objects were made.
            return Runtime.sceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal bool keepOnLoad;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), name)
        {
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            isAsset = Runtime.buildingAssets;
            transform = (Transform)Runtime.Attach(this, transformType);
            if (!isAsset)
                Runtime.sceneObjects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            // Deactivating sends no OnDisable here, and activating sends no OnEnable. Unity calls
            // both on the object's enabled behaviours. Only a first Awake is sent.
            Runtime.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            var component = Runtime.Attach(this, componentType);
            if (activeInHierarchy)
                Runtime.Awake(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        /// <summary>
        /// This object and its children, depth first; objects not active in the hierarchy are left
        /// out unless includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (var gameObject in transform.Tree())
                if (includeInactive || gameObject.activeInHierarchy)
                    found.AddRange(gameObject.components.OfType<T>());
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>
        /// Setting this sends neither OnEnable nor OnDisable in this stub, unlike Unity, which
        /// calls them when the value changes.
        /// </summary>
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield now, then on later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine() { owner = this, routine = routine, frame = Time.frameCount };
            // There is no check that the game object is active. Unity logs an error and refuses to
            // start a coroutine on an inactive object, while this stub runs it.
            if (routine.MoveNext())
            {
                coroutine.waitingFor = routine.Current;
                Runtime.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.invokes.Add(new Runtime.Call() { target = this, method = methodName, time = Time.time + time });
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal int frame;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;

        public Object asset { get { return isDone ? Resources.Load(path) : null; } }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 position0 = Vector3.zero;
        Quaternion rotation0 = Quaternion.identity;

        public Vector3 localPosition { get { return position0; } set { position0 = value; } }
        public Quaternion localRotation { get { return rotation0; } set { rotation0 = value; } }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { set { rotation0 = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }

        // World values compose through the parents; scale is not composed.
        public Vector3 position
        {
            get { return parentTransform == null ? position0 : parentTransform.position + parentTransform.rotation * position0; }
            set { position0 = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? rotation0 : parentTransform.rotation * rotation0; }
            set { rotation0 = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Runtime.AwakeTree(gameObject);
        }

        /// <summary>
        /// In this stub a root object reports index 0 and SetSiblingIndex ignores it, unlike Unity,
        /// where roots are ordered among the scene's other root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            var siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal Transform Root { get { return parentTransform == null ? this : parentTransform.Root; } }

        internal IEnumerable<GameObject> Tree()
        {
            yield return gameObject;
            foreach (var child in children.ToArray())
                foreach (var gameObject in child.Tree())
                    yield return gameObject;
        }
    }

    public class RectTransform : Transform
    {
    }
}
