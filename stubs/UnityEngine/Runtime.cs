// Stand-in for the game engine (not the engine itself): the lifecycle calls, Instantiate, Destroy,
// scene loads and the frame loop, as the engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

// The tests read what is kept as data (line positions, texture bytes) to check the game's work.
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    internal interface IRemappable
    {
        object Remap(Func<object, object> remap);
    }

    internal static class Runtime
    {
        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal static bool buildingAssets;
        internal static int suspendAwake;
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Call> invokes = new List<Call>();
        internal static List<ResourceRequest> resourceRequests = new List<ResourceRequest>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingSceneOperation;

        static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        /// <summary>
        /// The engine's messages are found by name, private ones included, the most derived first.
        /// </summary>
        static MethodInfo Method(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            return method;
        }

        /// <summary>
        /// An exception in a script is printed and the frame goes on, as in the engine.
        /// </summary>
        internal static void Send(Component component, string name)
        {
            var method = Method(component.GetType(), name);
            if (method == null)
                return;
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
            }
        }

        internal static GameObject GameObjectOf(Object obj)
        {
            return obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
        }

        internal static Component Attach(GameObject gameObject, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = gameObject;
            gameObject.components.Add(component);
            return component;
        }

        internal static void Awake(Component component)
        {
            // Only Awake is ever sent on activation, whereas Unity follows Awake with OnEnable for
            // an enabled behaviour, which this stub never sends.
            if (component.awoken || suspendAwake > 0 || component.owner.isAsset || component.destroyed)
                return;
            component.awoken = true;
            Send(component, "Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            if (suspendAwake > 0 || root.isAsset || !root.activeInHierarchy)
                return;
            foreach (var gameObject in root.transform.Tree())
                foreach (var component in gameObject.components.ToArray())
                    if (gameObject.activeInHierarchy)
                        Awake(component);
        }

        internal static Object Instantiate(Object original)
        {
            var source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspendAwake++;
            try
            {
                copy = CopyTree(source, map);
                Func<object, object> remap = null;
                remap = value => Remap(value, map, remap);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields((Component)pair.Key, (Component)pair.Value, remap);
            }
            finally
            {
                suspendAwake--;
            }
            copy.name = source.name + "(Clone)";
            AwakeTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.transform.GetType(), source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components)
                if (!(component is Transform))
                    map[component] = Attach(copy, component.GetType());
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Public and [SerializeField] fields of the game's scripts, and the data of the engine's own
        /// components, are copied; other fields keep their initial values.
        /// </summary>
        static void CopyFields(Component source, Component copy, Func<object, object> remap)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A readonly field passes this test and is copied, whereas Unity does not
                    // serialize readonly fields.
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || !(engineType || field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        continue;
                    field.SetValue(copy, remap(field.GetValue(source)));
                }
            }
        }

        /// <summary>
        /// A reference into the copied hierarchy points at the copy; arrays and lists are copied.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map, Func<object, object> remap)
        {
            Object found;
            if (value is Object)
                return map.TryGetValue((Object)value, out found) ? found : value;
            if (value is Array)
            {
                var array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(remap(array.GetValue(i)), i);
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value)
                    list.Add(remap(item));
                return list;
            }
            if (value is IRemappable)
                return ((IRemappable)value).Remap(remap);
            // Any other object, such as an instance of a [Serializable] class, is shared with the
            // source here, whereas Unity gives the clone its own copy of that class's data.
            return value;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            var gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray())
                    DestroyComponent(component);
                if (gameObject.transform.parentTransform != null)
                    gameObject.transform.parentTransform.children.Remove(gameObject.transform);
                sceneObjects.Remove(gameObject);
            }
            else if (obj is Component && !(obj is Transform))
            {
                DestroyComponent((Component)obj);
                ((Component)obj).owner.components.Remove((Component)obj);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            if (component.awoken)
                Send(component, "OnDestroy");
            component.destroyed = true;
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            foreach (var root in sceneObjects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray())
                DestroyNow(root);
            suspendAwake++;
            try
            {
                build();
            }
            finally
            {
                suspendAwake--;
            }
            Application.loadedLevelName = name;
            foreach (var root in sceneObjects.Where(o => o.transform.parent == null).ToArray())
                AwakeTree(root);
            pendingSceneOperation.isDone = true;
        }

        /// <summary>
        /// One frame: the scene load and resource loads asked for, Starts, Updates, coroutines, due
        /// Invokes, then the Destroys due at the frame's end.
        /// </summary>
        internal static void Step()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            if (pendingScene != null)
                LoadScene();
            foreach (var request in resourceRequests)
                request.isDone = true;
            resourceRequests.Clear();

            foreach (var behaviour in Object.FindObjectsOfType<Behaviour>())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in Object.FindObjectsOfType<Behaviour>())
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                    Send(behaviour, "Update");

            foreach (var coroutine in coroutines.ToArray())
            {
                var operation = coroutine.waitingFor as AsyncOperation;
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(coroutine);
                else if (coroutine.frame < Time.frameCount && (operation == null || operation.isDone))
                {
                    coroutine.frame = Time.frameCount;
                    try
                    {
                        if (coroutine.routine.MoveNext())
                            coroutine.waitingFor = coroutine.routine.Current;
                        else
                            coroutines.Remove(coroutine);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception: " + e);
                        coroutines.Remove(coroutine);
                    }
                }
            }

            foreach (var call in invokes.Where(c => c.time <= Time.time).ToArray())
            {
                invokes.Remove(call);
                if (call.target != null)
                    Send(call.target, call.method);
            }

            foreach (var due in destroyQueue.Where(d => d.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(due);
                DestroyNow(due.Key);
            }
        }
    }
}
