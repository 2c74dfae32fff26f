// Stand-in for the Unity engine (UnityEngine Object, GameObject, Component, Transform): not the real engine; only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. Every instance joins the live list when made and leaves it
    /// when destroyed; a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        string m_name = "";
        internal bool destroyed;

        public Object() { live.Add(this); }

        public virtual string name { get => m_name; set => m_name = value; }

        internal static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return live.OfType<T>().Where(o => includeInactive || IsActive(o)).ToArray();
        }

        static bool IsActive(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            return go == null || go.activeInHierarchy;
        }

        /// <summary>The first live object of the type with the name (used to restore saved references).</summary>
        internal static Object FindLive(Type type, string name)
        {
            return live.FirstOrDefault(o => type.IsInstanceOfType(o) && o.name == name);
        }

        /// <summary>Destroys at once: a GameObject leaves its parent and takes its children and components with it.</summary>
        public static void Destroy(Object obj)
        {
            // Unity holds a destruction back until the end of the current frame and sends
            // OnDisable and OnDestroy to scripts. This stub removes the object and its whole
            // subtree at once and sends neither message.
            if (IsNull(obj)) { return; }
            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
            // A Transform passed in matches none of the branches above and is left alive, while
            // Unity refuses it with an error message. The list sweep and the hierarchy notice
            // still run.
            live.RemoveAll(o => o.destroyed);
            Engine.OnHierarchyChanged();
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children) { MarkDestroyed(child.gameObject); }
            foreach (Component c in go.components) { c.destroyed = true; }
            go.destroyed = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (IsNull(source)) { throw new ArgumentException("Instantiate: the original is null or is not a GameObject or a component."); }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            // Unity runs Awake, and OnEnable on active copies, on cloned scripts. Here the copies
            // only get their fields and AfterClone.
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                to.AfterClone();
            }
            root.transform.SetParent(parent);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            bool rect = src.transform is RectTransform;
            GameObject dst = new GameObject(src.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst.activeFlag = src.activeFlag;
            dst.tag = src.tag;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (rect) { ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta; }
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.components)
            {
                if (c is Transform) { continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = dst;
                dst.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.m_parent = dt;
                dt.children.Add(cc.transform);
            }
            return dst;
        }

        /// <summary>Copies every instance field below Component (MonoBehaviour's own bookkeeping excepted).</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Unity copies only serialized fields: public or [SerializeField], and not
            // [NonSerialized]. It also gives a copy its own instances of serializable classes.
            // This loop copies every instance field, private ones included, and CloneValue hands
            // any other reference type to the copy as the same shared object.
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) { continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object c) ? c : o;
                case UnityEventBase e:
                    return e.Clone(v => CloneValue(v, map));
                case Array a when a.Rank == 1:
                    Array na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) { na.SetValue(CloneValue(a.GetValue(i), map), i); }
                    return na;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) { nl.Add(CloneValue(item, map)); }
                    return nl;
                default:
                    return value;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>With RectTransform among the types the transform is one; the other types are added as components.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            transform = t;
            this.components.Add(t);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) { AddComponent(type); }
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) { return; }
            activeFlag = value;
            if (!value) { Engine.OnHierarchyChanged(); }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) { return found; }
            }
            return default;
        }

        /// <summary>Self first, then the children depth first, active or not.</summary>
        public T GetComponentInChildren<T>()
        {
            // Unity's GetComponentInChildren<T>() skips inactive GameObjects unless
            // includeInactive is passed. This search also looks inside inactive ones.
            T found = GetComponent<T>();
            if (found != null) { return found; }
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) { return found; }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            components.Add(c);
            FillSerializedCollections(c);
            return c;
        }

        /// <summary>As scene loading leaves them: a null public or [SerializeField] list or array becomes empty.</summary>
        static void FillSerializedCollections(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) { continue; }
                    Type ft = f.FieldType;
                    if (ft.IsArray) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(ft)); }
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;

        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set { if (m_gameObject != null) { m_gameObject.name = value; } else { base.name = value; } }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();

        /// <summary>Called on a fresh copy after Instantiate has copied its fields.</summary>
        internal virtual void AfterClone() { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
    }

    /// <summary>
    /// Parent, children and local values. World position is the sum of the local positions up the
    /// chain and world rotation the product of the local rotations (scale is not applied).
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion m_localRotation = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Fix(value); }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the local values.</summary>
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent(parent) and its parent setter keep the world position and change
            // the local values. Here the local values stay, so the world position moves with the
            // new parent.
            if (m_parent != null) { m_parent.children.Remove(this); }
            m_parent = newParent;
            if (newParent != null) { newParent.children.Add(this); }
            Engine.OnHierarchyChanged();
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) { return; }
            List<Transform> siblings = m_parent.children;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        public Vector3 position
        {
            // Unity rotates and scales localPosition by each parent before adding it. This getter
            // and setter only add and subtract, so they agree with Unity only while every parent
            // is unrotated and at unit scale.
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? Fix(value) : Quaternion.Inverse(m_parent.rotation) * Fix(value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);

        /// <summary>An all-zero quaternion (new Quaternion()) is taken as no rotation.</summary>
        static Quaternion Fix(Quaternion q) => q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q;
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; }
    }
}
