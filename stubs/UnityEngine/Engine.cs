// Stand-in for the Unity engine's player loop: scene roots, messages by name, frames, coroutines, Instantiate and Destroy.
// Stand-in only (no such class in Unity): the host calls Engine.NewScene / StartScene / Frame in place of Unity loading and playing a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs game scripts the way Unity's player loop does. New GameObjects and AddComponent report
    /// their behaviours through ComponentAdded, and NewScene and StartScene bracket the building of
    /// a scene so that Awake and OnEnable wait until the scene is complete. Frame then drives
    /// Start, the update messages, coroutine resumption and end-of-frame destruction in a fixed
    /// order. Messages are found by name through a cached reflection lookup, and their exceptions
    /// are logged. Destroy only queues objects, so they keep working until ProcessDestroyed runs
    /// after the end-of-frame coroutines. Clone copies a whole tree and remaps its references to
    /// the copies before any copy is woken.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int stepFrame;
        internal bool stepInEnd;
        internal bool done;
    }

    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static bool inEndOfFrame;
        internal static int? pendingScene;
        internal static Action<GameObject> beforeAwake;

        /// <summary>Clears everything and begins building the scene of that build index; nothing is awoken until StartScene.</summary>
        public static void NewScene(int buildIndex)
        {
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            pendingScene = null;
            SceneManager.activeIndex = buildIndex;
            SceneManager.LastLoadedIndex = null;
            Application.HasQuit = false;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Clear();
            AudioListener.volume = 1;
            loading = true;
        }

        /// <summary>Ends the build: Awake and OnEnable run on every active object, in the order they were made, as when Unity loads a scene.</summary>
        public static void StartScene()
        {
            loading = false;
            foreach (var mb in behaviours.ToArray()) Wake(mb);
        }

        /// <summary>Takes an object out of the scene as an asset (a prefab): it gets no messages until it is instantiated.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            RemoveRoot(go);
            foreach (var g in Tree(go))
            {
                g.isAsset = true;
                foreach (var c in g.components.OfType<MonoBehaviour>()) behaviours.Remove(c);
            }
            return go;
        }

        /// <summary>Runs one frame of the player loop with that deltaTime.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var mb in Live()) if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
            PhotonNetwork.DispatchIncoming();
            // Unlike Unity, where FixedUpdate runs on a fixed timestep zero or more times a frame,
            // here it runs exactly once per frame with that frame's own deltaTime.
            Tick("FixedUpdate");
            Tick("Update");
            ResumeCoroutines(false);
            Tick("LateUpdate");
            PhotonNetwork.SerializeViews();
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroyed();
            // Unlike Unity's LoadScene, which builds the new scene's objects, this only destroys
            // the current roots and switches the active build index. The scene stays empty until
            // the host builds one with NewScene.
            if (pendingScene is int index)
            {
                pendingScene = null;
                foreach (var r in roots.ToArray()) Destroy(r);
                ProcessDestroyed();
                SceneManager.activeIndex = index;
            }
            Input.EndFrame();
        }

        /// <summary>Sends a message by name to every active MonoBehaviour, with or without the argument as the method is written.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Live()) if (Runs(mb)) Call(mb, message, args);
        }

        // Start runs once before a behaviour's first update, also for one made during this frame
        static void Tick(string message)
        {
            foreach (var mb in Live())
            {
                if (!Runs(mb)) continue;
                if (!mb.started) { mb.started = true; Call(mb, "Start"); }
                if (Runs(mb)) Call(mb, message);
            }
        }

        internal static IEnumerable<MonoBehaviour> Live() => behaviours.ToArray().Where(b => !b.destroyed);
        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabledValue && mb.gameObject.activeInHierarchy;

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message on one behaviour; an exception is logged and the frame goes on, as in Unity.</summary>
        public static void Call(MonoBehaviour mb, string message, params object[] args)
        {
            var m = Find(mb.GetType(), message);
            if (m == null) return;
            var ps = m.GetParameters();
            try
            {
                object result = m.Invoke(mb, ps.Length == 0 ? null : args.Take(ps.Length).ToArray());
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledValue && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isAsset)
            {
                behaviours.Add(mb);
                if (!loading) Wake(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || loading) return;
            foreach (var g in Tree(go))
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (go.activeInHierarchy && !wasActive) Wake(mb);
                    else if (!go.activeInHierarchy && wasActive && mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                        StopCoroutines(mb);
                    }
                }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (loading || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabledValue) Wake(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static IEnumerable<GameObject> Roots() => roots.Where(r => !r.destroyed).ToArray();
        internal static IEnumerable<GameObject> SceneObjects() => Roots().SelectMany(Tree);
        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        // ---- Destroy ----
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    foreach (var g in Tree(go).Reverse().ToArray()) DestroyOne(g);
                    if (go.transform.parentValue == null) roots.Remove(go); else go.transform.parentValue.children.Remove(go.transform);
                }
                else if (obj is Component c)
                {
                    EndBehaviour(c);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else obj.destroyed = true;
            }
        }

        static void DestroyOne(GameObject g)
        {
            foreach (var c in g.components.ToArray()) EndBehaviour(c);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
        }

        static void EndBehaviour(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            StopCoroutines(mb);
            if (mb.awoken) Call(mb, "OnDestroy");
            behaviours.Remove(mb);
        }

        // ---- Coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.Where(c => c.owner == mb).ToArray()) StopCoroutine(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { StopCoroutine(co); return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                co.stepFrame = Time.frameCount;
                co.stepInEnd = inEndOfFrame;
                if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) continue;
                bool ready = co.wait is WaitForEndOfFrame ? endOfFrame && !(co.stepInEnd && co.stepFrame == Time.frameCount)
                    : endOfFrame || co.stepFrame == Time.frameCount ? false
                    : co.wait is WaitForSeconds ? Time.time >= co.resumeAt - 1e-5f
                    : co.wait is Coroutine other ? other.done
                    : true;
                if (ready) Step(co);
            }
        }

        // ---- Instantiate ----
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            Object Map(Object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, Map);
            if (position is Vector3 p) copy.transform.position = p;
            if (rotation is Quaternion q) copy.transform.rotation = q;
            beforeAwake?.Invoke(copy);
            foreach (var g in Tree(copy))
                foreach (var c in g.components.ToArray()) ComponentAdded(c);
            return (T)Map(original);
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            bool wasLoading = loading;
            loading = true;
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            loading = wasLoading;
            if (parent != null) copy.transform.SetParent(parent);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Func<Object, Object> map)
        {
            bool engineType(Type t) => t.Assembly == typeof(Engine).Assembly;
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!engineType(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            to.Cloned(map);
        }

        static object MapValue(object value, Func<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map(o);
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(map((Object)a.GetValue(i)), i);
                    return arr;
                case IList l when l.GetType().IsGenericType && typeof(Object).IsAssignableFrom(l.GetType().GetGenericArguments()[0]):
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (Object o in l) list.Add(map(o));
                    return list;
                default: return value;
            }
        }
    }
}
