// Stand-in for the game engine (not the engine itself), written from the game's calls: the
// application, time, input, resources, log, camera and physics. Members marked "Stand-in only" are
// not the engine's: the host and the tests use them to play the engine's part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>
        /// Stand-in only: set by Quit, read by whoever runs the frame loop.
        /// </summary>
        public static bool quitRequested { get; private set; }

        public static void Quit() { quitRequested = true; }

        /// <summary>
        /// Loads at the next step: every root object not kept by DontDestroyOnLoad goes, then the
        /// scene is built.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            Runtime.pendingScene = name;
            Runtime.pendingSceneOperation = new AsyncOperation();
            return Runtime.pendingSceneOperation;
        }

        /// <summary>
        /// Stand-in only: the code that builds the scene of that name.
        /// </summary>
        public static void RegisterScene(string name, Action build) { Runtime.scenes[name] = build; }

        /// <summary>
        /// Stand-in only: runs one frame of Time.deltaTime.
        /// </summary>
        public static void Step() { Runtime.Step(); }
    }

    public static class Time
    {
        /// <summary>
        /// The stand-in's frames are all 1/30 of a second.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Stand-in only: builds an asset (a prefab, a material) and keeps it under path. Objects
        /// made while it builds are no part of any scene.
        /// </summary>
        public static void Register(string path, Func<Object> build)
        {
            Runtime.buildingAssets = true;
            try
            {
                assets[path] = build();
            }
            finally
            {
                Runtime.buildingAssets = false;
            }
        }

        /// <summary>
        /// Null for an unknown path, as in the engine.
        /// </summary>
        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>
        /// Done at the next step.
        /// </summary>
        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest() { path = path };
            Runtime.resourceRequests.Add(request);
            return request;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public enum KeyCode { None, Space, Escape }

    public static class Input
    {
        class Frame
        {
            public Vector3 mousePosition;
            public bool mouseDown, mouseUp;
            public KeyCode keyDown, keyUp;
            public float scroll;
        }

        static Queue<Frame> queued = new Queue<Frame>();
        static Frame current = new Frame();
        static bool mouseHeld;

        /// <summary>
        /// Stand-in only: what the player does in one coming frame. Frames are used one a step;
        /// a step with none queued has no presses, and the mouse stays where it was.
        /// </summary>
        public static void QueueFrame(Vector3 mousePosition, bool mouseDown = false, bool mouseUp = false, KeyCode keyDown = KeyCode.None, KeyCode keyUp = KeyCode.None, float scroll = 0)
        {
            queued.Enqueue(new Frame() { mousePosition = mousePosition, mouseDown = mouseDown, mouseUp = mouseUp, keyDown = keyDown, keyUp = keyUp, scroll = scroll });
        }

        /// <summary>
        /// Stand-in only: frames queued and not yet used.
        /// </summary>
        public static int queuedFrames { get { return queued.Count; } }

        internal static void NextFrame()
        {
            current = queued.Count > 0 ? queued.Dequeue() : new Frame() { mousePosition = current.mousePosition };
            if (current.mouseDown)
                mouseHeld = true;
            if (current.mouseUp)
                mouseHeld = false;
        }

        public static Vector3 mousePosition { get { return current.mousePosition; } }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && current.keyDown == key; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && current.keyUp == key; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.mouseUp; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? current.scroll : 0; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        static IEnumerable<Camera> Active()
        {
            return FindObjectsOfType<Camera>().Where(c => c.enabled);
        }

        public static Camera main { get { return Active().FirstOrDefault(); } }
        public static Camera[] allCameras { get { return Active().ToArray(); } }

        float Focal { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width * 0.5f) / Focal, (position.y - Screen.height * 0.5f) / Focal, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>
        /// Pixels from the bottom left; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width * 0.5f + local.x / local.z * Focal, Screen.height * 0.5f + local.y / local.z * Focal, local.z);
        }
    }

    public class Collider : Component
    {
        bool isEnabled = true;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * radius * 2); } }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active, enabled sphere that the ray meets within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                if (!sphere.enabled)
                    continue;
                var offset = ray.origin - sphere.transform.position;
                float b = Vector3.Dot(offset, ray.direction);
                float discriminant = b * b - (offset.sqrMagnitude - sphere.radius * sphere.radius);
                if (discriminant < 0)
                    continue;
                float distance = -b - Mathf.Sqrt(discriminant);
                if (distance < 0)
                    distance = -b + Mathf.Sqrt(discriminant);
                if (distance < 0 || distance > maxDistance || (found && distance >= hitInfo.distance))
                    continue;
                found = true;
                hitInfo = new RaycastHit() { collider = sphere, point = ray.origin + ray.direction * distance, distance = distance };
            }
            return found;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
