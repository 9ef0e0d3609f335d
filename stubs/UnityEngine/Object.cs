// Stand-in for the engine's object model (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 660, 661

namespace UnityEngine
{
    public class Object
    {
        internal string objName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.go?.objName : objName; }
            set
            {
                if (this is Component c)
                {
                    if (c.go != null)
                        c.go.objName = value;
                }
                else
                    objName = value;
            }
        }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb)
                return la == lb;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return Alive(o); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target) { Engine.Keep(target); }

        public static Object FindObjectOfType(Type type) { return Engine.FindComponent(type); }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeFlag = true;
        internal readonly RectTransform tr;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool root)
        {
            objName = name;
            tr = new RectTransform();
            tr.go = this;
            comps.Add(tr);
            if (root)
                Engine.sceneRoots.Add(this);
        }

        /// <summary>Every object's transform is a RectTransform, so UI casts always work.</summary>
        public Transform transform { get { return tr; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get { return activeFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            bool was = activeInHierarchy;
            activeFlag = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in comps)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy)
                return;
            foreach (var c in g.comps)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            foreach (var child in g.tr.children)
                Collect(child.go, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the [RequireComponent] types first; a Transform or RectTransform is the one the object has.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return tr;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null)
                    AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(c, this);
            if (c is MonoBehaviour mb && !Engine.building && activeInHierarchy)
                Engine.WakeUp(mb);
            return c;
        }

        /// <summary>Finds an active object by name, or by a path such as "Canvas/Panel/Button".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (var g in Engine.Objects())
            {
                if (!g.activeInHierarchy || g.objName != parts[parts.Length - 1])
                    continue;
                Transform t = g.tr;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentT;
                    match = t != null && t.go.objName == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parentT == null))
                    return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.tr; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>Switching a woken behaviour on an active object runs OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy)
                {
                    if (value)
                        Engine.CallEnable(mb);
                    else
                        Engine.CallDisable(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; null (with an error logged) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        /// <summary>
        /// Takes one type only, while Unity's RequireComponent also has constructors that take two
        /// or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    /// <summary>
    /// Has no effect here. In Unity it makes the script's callbacks run in the editor outside play
    /// mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// Ignores the menu name, which Unity uses only to list the component in the editor's Add
        /// Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }
}
