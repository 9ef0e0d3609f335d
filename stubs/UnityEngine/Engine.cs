// Stand-in for the engine's player loop (UnityEngine): scenes, life-cycle messages, coroutines, Instantiate/Destroy, Time, plus the host-facing Engine class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the engine player does, for the host and the tests: registered scenes built in code, and a
    /// frame loop of fixed 0.02 s steps (Start, FixedUpdate, physics, Update, coroutines, OnGUI, end of frame, Destroy).
    /// </summary>
    public static class Engine
    {
        internal sealed class SceneEntry
        {
            internal string name;
            internal int index;
            internal Action build;
        }

        internal const double Step = 0.02;

        internal static readonly List<GameObject> sceneRoots = new List<GameObject>();
        internal static readonly List<GameObject> keptRoots = new List<GameObject>();
        static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        internal static SceneEntry activeScene;
        internal static bool building;
        internal static long frames;
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static SceneEntry pendingScene;
        static AsyncOperation pendingOp;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string dataPath;

        internal static double time { get { return frames * Step; } }

        /// <summary>build() creates the scene's root objects, adds components and fills their fields; no Awake runs meanwhile.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.index == buildIndex);
            scenes.Add(new SceneEntry { name = name, index = buildIndex, build = build });
        }

        /// <summary>Destroys everything loaded (the kept objects too) and loads the scene at once.</summary>
        public static void Start(string sceneName)
        {
            foreach (var g in keptRoots.ToArray())
                DestroyNow(g);
            foreach (var g in sceneRoots.ToArray())
                DestroyNow(g);
            routines.Clear();
            doomed.Clear();
            pendingScene = null;
            pendingOp = null;
            pendingKeys.Clear();
            keysDown.Clear();
            QuitRequested = false;
            Load(FindScene(sceneName, -1) ?? throw new ArgumentException("Scene not registered: " + sceneName));
        }

        /// <summary>One frame; game time advances 0.02 s.</summary>
        public static void Frame()
        {
            frames++;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            if (pendingScene != null)
            {
                var op = pendingOp;
                var scene = pendingScene;
                pendingScene = null;
                pendingOp = null;
                Load(scene);
                op.done = true;
            }
            for (int pass = 0; pass < 8; pass++)
            {
                var fresh = Behaviours().FindAll(b => b.awoken && !b.started && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy);
                if (fresh.Count == 0)
                    break;
                foreach (var b in fresh)
                {
                    if (b.started || b.destroyed || !b.enabledFlag || !b.go.activeInHierarchy)
                        continue;
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                        StartRoutine(b, routine);
                }
            }
            // FixedUpdate and the physics step run exactly once per frame here, and game time
            // moves a fixed 0.02 s. Unity runs them zero or more times per frame to keep pace with
            // real time.
            Send("FixedUpdate");
            Physics.Simulate();
            Resume(1);
            Send("Update");
            Resume(0);
            GuiLabels.Clear();
            // OnGUI gets one call per frame here. Unity calls it several times per frame, once for
            // each GUI event such as layout and repaint.
            Send("OnGUI");
            Resume(2);
            keysDown.Clear();
            // Objects passed to Destroy go away only here, after OnGUI and the end-of-frame
            // coroutines. Unity removes them after the Update loop and before rendering, so in
            // Unity they are already gone for OnGUI.
            var list = doomed.ToArray();
            doomed.Clear();
            foreach (var o in list)
                DestroyNow(o);
        }

        /// <summary>Frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            for (long n = (long)Math.Round(seconds / Step); n > 0; n--)
            {
                Frame();
                Nap();
            }
        }

        /// <summary>Frames until done() or maxSeconds of game time; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            long last = frames + (long)Math.Round(maxSeconds / Step);
            while (!done())
            {
                if (frames >= last)
                    return false;
                Frame();
                Nap();
            }
            return true;
        }

        static void Nap()
        {
            if (FrameSleepMilliseconds > 0)
                System.Threading.Thread.Sleep(FrameSleepMilliseconds);
        }

        /// <summary>Real sleep after each frame inside Run/RunUntil, so real HTTP answers can arrive.</summary>
        public static int FrameSleepMilliseconds { get; set; }

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Application.persistentDataPath; the PlayerPrefs file lives there.</summary>
        public static string DataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    dataPath = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "Assembly-CSharp");
                }
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The GUILayout labels drawn by the last frame's OnGUI pass.</summary>
        public static readonly List<string> GuiLabels = new List<string>();

        /// <summary>The listeners added to a control's event, for the host to see what a control calls.</summary>
        public static IEnumerable<Delegate> Listeners(UnityEventBase e) { return e.calls; }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        /// <summary>OnApplicationPause(paused) on the woken behaviours of active objects.</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in Behaviours())
                if (b.awoken && !b.destroyed && b.go.activeInHierarchy)
                    Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Every live GameObject of the loaded scene, then of DontDestroyOnLoad, depth first.</summary>
        public static IEnumerable<GameObject> Objects()
        {
            var list = Objects(sceneRoots);
            list.AddRange(Objects(keptRoots));
            return list;
        }

        static List<GameObject> Objects(List<GameObject> roots)
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray())
                AddTree(r, list);
            return list;
        }

        static void AddTree(GameObject g, List<GameObject> list)
        {
            if (g.destroyed)
                return;
            list.Add(g);
            foreach (var c in g.tr.children)
                AddTree(c.go, list);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in Objects())
                foreach (var c in g.comps)
                    if (c is MonoBehaviour b)
                        list.Add(b);
            return list;
        }

        // ---- scenes ----

        internal static SceneEntry FindScene(string name, int index)
        {
            return scenes.Find(s => name != null ? s.name == name : s.index == index);
        }

        internal static AsyncOperation RequestScene(string name, int index)
        {
            var scene = FindScene(name, index);
            if (scene == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been registered");
                return null;
            }
            pendingScene = scene;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        static void Load(SceneEntry scene)
        {
            foreach (var g in sceneRoots.ToArray())
                DestroyNow(g);
            activeScene = scene;
            building = true;
            try
            {
                scene.build();
            }
            finally
            {
                building = false;
            }
            var roots = sceneRoots.ToArray();
            foreach (var r in roots)
                foreach (var g in Objects(new List<GameObject> { r }))
                    foreach (var c in g.comps.ToArray())
                        if (c is ISerializationCallbackReceiver s)
                            Safe(s.OnAfterDeserialize);
            foreach (var r in roots)
                ActivateTree(r);
        }

        // ---- life cycle ----

        internal static void Attach(Component c, GameObject g)
        {
            c.go = g;
            g.comps.Add(c);
        }

        internal static void WakeUp(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledFlag && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
                CallEnable(b);
        }

        internal static void CallEnable(MonoBehaviour b)
        {
            b.enableCalled = true;
            Call(b, "OnEnable");
        }

        internal static void CallDisable(MonoBehaviour b)
        {
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (building)
                return;
            bool now = g.activeInHierarchy;
            if (now && !was)
                ActivateTree(g);
            else if (was && !now)
                DeactivateTree(g);
        }

        static void ActivateTree(GameObject g)
        {
            if (g.destroyed || !g.activeInHierarchy)
                return;
            foreach (var c in g.comps.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy)
                    return;
                if (c is MonoBehaviour b && !b.destroyed)
                    WakeUp(b);
            }
            foreach (var child in g.tr.children.ToArray())
                if (child.go.tr.parentT == g.tr)
                    ActivateTree(child.go);
        }

        static void DeactivateTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour b)
                {
                    StopRoutines(b);
                    if (b.enableCalled)
                        CallDisable(b);
                }
            foreach (var child in g.tr.children.ToArray())
                if (child.go.activeFlag)
                    DeactivateTree(child.go);
        }

        static void Send(string message)
        {
            foreach (var b in Behaviours())
                if (b.started && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy)
                    Call(b, message);
        }

        /// <summary>Runs a message method found by name on the most derived class; an exception is logged.</summary>
        static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = key.Item1; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.Name == name && m.GetParameters().Length == args.Length && !m.ContainsGenericParameters)
                        {
                            method = m;
                            break;
                        }
                messages[key] = method;
            }
            if (method == null)
                return null;
            try
            {
                return method.Invoke(b, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            routines.Add(co);
            owner.routines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                var e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.frame = frames;
                co.kind = y is WaitForFixedUpdate ? 1 : y is WaitForEndOfFrame ? 2 : 0;
                if (y is WaitForSeconds w)
                    co.until = time + w.seconds - 1e-6;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            routines.Remove(co);
            co.owner.routines.Remove(co);
        }

        static void StopRoutines(MonoBehaviour b)
        {
            foreach (var co in b.routines.ToArray())
                Finish(co);
        }

        /// <summary>kind 0: next frame / seconds / async operation / coroutine; 1: after FixedUpdate; 2: end of frame.</summary>
        static void Resume(int kind)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done || co.kind != kind)
                    continue;
                if (kind == 0)
                {
                    if (co.frame >= frames)
                        continue;
                    if (co.wait is WaitForSeconds && time < co.until)
                        continue;
                    if (co.wait is AsyncOperation op && !op.done)
                        continue;
                    if (co.wait is Coroutine other && !other.done)
                        continue;
                }
                Advance(co);
            }
        }

        // ---- creation and destruction ----

        internal static void RemoveRoot(GameObject g)
        {
            if (!sceneRoots.Remove(g))
                keptRoots.Remove(g);
        }

        internal static void AddRoot(GameObject g, Transform formerRoot)
        {
            (keptRoots.Contains(formerRoot.go) ? keptRoots : sceneRoots).Add(g);
        }

        internal static void Keep(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g == null)
                return;
            var root = g.tr.root.go;
            if (sceneRoots.Remove(root))
                keptRoots.Add(root);
        }

        internal static Component FindComponent(Type type)
        {
            foreach (var g in Objects())
                if (g.activeInHierarchy)
                    foreach (var c in g.comps)
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                            return c;
            return null;
        }

        internal static void DestroyLater(Object o)
        {
            if (!ReferenceEquals(o, null))
                doomed.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed)
                return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy && !building)
                    DeactivateTree(g);
                DestroyTree(g);
                if (g.tr.parentT != null)
                    g.tr.parentT.children.Remove(g.tr);
                else
                    RemoveRoot(g);
            }
            else if (o is Component c)
            {
                // A Transform is silently left alone here. Unity also keeps it but logs an error
                // saying to destroy the GameObject instead.
                if (c is Transform)
                    return;
                if (c is MonoBehaviour b)
                {
                    StopRoutines(b);
                    if (b.enableCalled)
                        CallDisable(b);
                    if (b.awoken)
                        Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else
                o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    StopRoutines(b);
                    if (b.awoken && !b.destroyed)
                        Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            g.destroyed = true;
            foreach (var child in g.tr.children.ToArray())
                DestroyTree(child.go);
        }

        /// <summary>
        /// Deep copy of a GameObject tree (the root at the scene's top, named "...(Clone)"): serialized fields
        /// copied, references into the copied tree remapped, other references kept; an active copy is woken.
        /// </summary>
        internal static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, null, map);
            copy.objName += "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, 0);
            foreach (var pair in map)
                if (pair.Value is ISerializationCallbackReceiver s)
                    Safe(s.OnAfterDeserialize);
            if (!building)
                ActivateTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.objName, parent == null);
            g.activeFlag = src.activeFlag;
            g.tag = src.tag;
            g.tr.lp = src.tr.lp;
            g.tr.lr = src.tr.lr;
            g.tr.ls = src.tr.ls;
            g.tr.size = src.tr.size;
            if (parent != null)
            {
                g.tr.parentT = parent;
                parent.children.Add(g.tr);
            }
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (var c in src.comps)
                if (!(c is Transform) && !c.destroyed)
                {
                    var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(clone, g);
                    map[c] = clone;
                }
            foreach (var child in src.tr.children)
                CloneTree(child.go, g.tr, map);
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour))
                    ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                    continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (engine || (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Plain(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Plain(t.GetGenericArguments()[0]);
            return Plain(t);
        }

        static bool Plain(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                case string _:
                case ValueType _:
                case Delegate _:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e:
                    return e.CopyFor(map);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return array;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                    list.Add(CopyValue(item, map, depth));
                return list;
            }
            if (depth > 7 || !Plain(t))
                return v;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        /// <summary>
        /// This is always 0.02 here, while Unity's deltaTime follows the real length of each frame.
        /// </summary>
        public static float deltaTime { get { return (float)Engine.Step; } }
        /// <summary>
        /// It stays 0.02, which is also Unity's default, but unlike Unity's it has no setter.
        /// </summary>
        public static float fixedDeltaTime { get { return (float)Engine.Step; } }
        /// <summary>
        /// This is always 1 and has no setter, so game time cannot be slowed or paused as it can in
        /// Unity.
        /// </summary>
        public static float timeScale { get { return 1f; } }
        /// <summary>
        /// This is game time (frames times 0.02), not the wall-clock time Unity reports. Real time
        /// spent in a frame, including FrameSleepMilliseconds, does not count.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.time; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A wait the scheduler polls each frame until keepWaiting turns false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int kind;
        internal long frame;
        internal double until;
        internal bool done;
    }

    /// <summary>A scene load: done (progress 1) when the new scene has replaced the old one, on the next frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        /// <summary>
        /// Progress is only 0 or 1 here. Unity's rises while the scene loads and stops at 0.9 when
        /// activation is held back. Unity's isDone, allowSceneActivation and completed are absent.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Engine.SceneEntry entry;

        public int buildIndex { get { return entry != null ? entry.index : -1; } }

        public string name { get { return entry != null ? entry.name : null; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { entry = Engine.activeScene }; }

        /// <summary>The scene replaces the current one at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(null, sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName, -1); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Nothing of this namespace is called; the class only makes the namespace exist for the scripts' using line.</summary>
    static class NamespaceMarker { }
}
