// Stand-in for the game engine's UI and event system (not the engine itself), written from the
// game's calls: buttons, texts and images kept as data; the host clicks the buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// The calls a click makes, each a method of a target object with fixed arguments; a copy
        /// made by Instantiate calls the copies of its targets.
        /// </summary>
        public class ButtonClickedEvent : IRemappable
        {
            class Call
            {
                public object target;
                public string method;
                public object[] arguments;
            }

            List<Call> calls = new List<Call>();

            /// <summary>
            /// Stand-in only: the engine keeps these calls in the scene or prefab.
            /// </summary>
            public void AddPersistentListener(Object target, string method, params object[] arguments)
            {
                calls.Add(new Call() { target = target, method = method, arguments = arguments });
            }

            public void Invoke()
            {
                foreach (var call in calls.ToArray())
                {
                    var types = call.arguments.Select(a => a.GetType()).ToArray();
                    call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public, null, types, null).Invoke(call.target, call.arguments);
                }
            }

            object IRemappable.Remap(Func<object, object> remap)
            {
                var copy = new ButtonClickedEvent();
                copy.calls = calls.Select(c => new Call() { target = remap(c.target), method = c.method, arguments = c.arguments }).ToList();
                return copy;
            }
        }
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Behaviour
    {
        float fill = 1;

        public Color color { get; set; } = Color.white;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void Awake() { current = this; }

        /// <summary>
        /// Clicks reach the UI through the host's press command, so a click is always in the scene.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}
