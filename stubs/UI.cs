// Stand-in for the Unity engine (UnityEngine.Events, UnityEngine.UI, Canvas): not the real engine; only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Persistent listeners stand for what the scene file holds (RemoveAllListeners keeps them; they
    /// run first); runtime listeners are those added by AddListener.
    /// </summary>
    public abstract class UnityEventBase
    {
        internal sealed class Call
        {
            public Delegate method;
            public object argument;
            public bool hasArgument;
        }

        internal List<Call> persistent = new List<Call>();
        internal List<Delegate> runtime = new List<Delegate>();

        public void RemoveAllListeners() => runtime.Clear();

        internal void AddPersistent(Delegate method, object argument, bool hasArgument)
        {
            persistent.Add(new Call { method = method, argument = argument, hasArgument = hasArgument });
        }

        internal void Fire(object[] dynamicArguments)
        {
            foreach (Call call in persistent.ToArray())
            {
                if (call.method.Target is Object target && target == null) { continue; }
                Run(call.method, call.hasArgument ? new[] { call.argument } : dynamicArguments);
            }
            foreach (Delegate method in runtime.ToArray()) { Run(method, dynamicArguments); }
        }

        static void Run(Delegate method, object[] arguments)
        {
            try { method.DynamicInvoke(arguments); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>A copy whose listener targets and stored arguments go through remap (Instantiate).</summary>
        internal UnityEventBase Clone(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(c => new Call
            {
                method = Remap(c.method, remap),
                argument = c.hasArgument ? remap(c.argument) : null,
                hasArgument = c.hasArgument,
            }).ToList();
            // Unity does not serialize runtime listeners, so a copy made by Instantiate starts
            // without them. This copy keeps them, retargeted through remap.
            copy.runtime = runtime.Select(d => Remap(d, remap)).ToList();
            return copy;
        }

        static Delegate Remap(Delegate method, Func<object, object> remap)
        {
            if (method.Target is Object target)
            {
                object to = remap(target);
                if (!ReferenceEquals(to, target)) { return Delegate.CreateDelegate(method.GetType(), to, method.Method); }
            }
            return method;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call, null, false);
        /// <summary>The call gets the stored argument.</summary>
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => AddPersistent(call, argument, true);
        public void Invoke() => Fire(Array.Empty<object>());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        /// <summary>Dynamic: the call gets the invoked value.</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call, null, false);
        /// <summary>Static: the call gets the stored argument.</summary>
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => AddPersistent(call, argument, true);
        public void Invoke(T0 arg0) => Fire(new object[] { arg0 });
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// The body is empty here. In Unity it makes every canvas update its content.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Color m_color = Color.white;
        public virtual Color color { get => m_color; set => m_color = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// This is a plain property. Unity's Scrollbar clamps the value to 0..1 and fires
        /// onValueChanged, and this stub does neither.
        /// </summary>
        public float value { get; set; }
    }

    public class Slider : Selectable
    {
        float m_value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        /// <summary>Clamped to minValue..maxValue; onValueChanged fires only on a change.</summary>
        public float value
        {
            get => m_value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_value) { return; }
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        bool m_isOn;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (value == m_isOn) { return; }
                m_isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
