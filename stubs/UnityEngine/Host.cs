// Stand-in for Unity's player loop: the host's frame loop, scene loading, life cycle calls, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action Tick;
        public static Action<string> SceneBuilder;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static bool deferring;
        internal static string pendingScene;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Component> pendingLife = new List<Component>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool? press;
        private static int frame;
        private const float Epsilon = 1e-4f;

        internal sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due, repeat;
            internal bool dead;
        }

        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (press.HasValue)
                Input.Press(press.Value);
            press = null;
            if (pendingScene != null)
                LoadPendingScene();
            foreach (Component c in components.ToArray())
                if (!c.started && c.awoken && c && c.isEnabled && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb)
                        StartCoroutine(mb, routine);
                }
            // Only Update runs each frame; this loop calls no FixedUpdate or LateUpdate, both of
            // which Unity's player loop calls.
            foreach (Component c in components.ToArray())
                if (c.started && c && c.isEnabled && c.gameObject.activeInHierarchy)
                    Call(c, "Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && !co.endOfFrame && co.frame < frame && Time.time + Epsilon >= co.resumeAt)
                    Step(co);
            foreach (Timer t in timers.ToArray())
                if (!t.dead && Time.time + Epsilon >= t.due)
                {
                    t.dead = t.repeat <= 0 || !t.owner;
                    t.due += t.repeat;
                    if (t.owner)
                        Call(t.owner, t.method);
                }
            timers.RemoveAll(t => t.dead);
            foreach (Delegate d in Tick?.GetInvocationList() ?? Array.Empty<Delegate>())
                try
                {
                    ((Action)d)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.endOfFrame)
                {
                    co.endOfFrame = false;
                    Step(co);
                }
            coroutines.RemoveAll(co => co.done);
            Input.EndFrame();
            for (int i; (i = destroys.FindIndex(d => d.time <= Time.time + Epsilon)) >= 0;)
            {
                Object o = destroys[i].obj;
                destroys.RemoveAt(i);
                DestroyNow(o);
            }
        }

        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;
        internal static GameObject Prefab(string path) => prefabs.TryGetValue(path, out GameObject p) && p ? p : null;
        public static void PressMouse(bool down) => press = down;
        public static void AddLayer(int index, string name) => LayerMask.names[index] = name;

        public static GameObject Asset(string name, params Type[] components)
        {
            var go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), false) { asset = true };
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    go.AddComponent(t);
            return go;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            components.Clear();
            pendingLife.Clear();
            destroys.Clear();
            timers.Clear();
            coroutines.Clear();
            prefabs.Clear();
            LayerMask.ResetLayers();
            PlayerPrefs.values = null;
            pendingScene = null;
            press = null;
            Input.Clear();
            EventSystems.EventSystem.current.pointerOverUI = false;
            Time.time = Time.deltaTime = 0;
            deferring = false;
            frame = 0;
        }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.kept)
                    DestroyNow(go);
            deferring = true;
            try
            {
                SceneBuilder?.Invoke(name);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            deferring = false;
            Component[] built = pendingLife.ToArray();
            pendingLife.Clear();
            foreach (Component c in built)
                c.pending = false;
            foreach (Component c in built)
                if (c && c.gameObject.activeInHierarchy)
                    Activate(c);
        }

        internal static void Attach(Component c, bool activate)
        {
            components.Add(c);
            if (deferring)
            {
                c.pending = true;
                pendingLife.Add(c);
            }
            else if (activate && c.gameObject.activeInHierarchy)
                Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (c.pending || !c)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c && !c.enableCalled && c.isEnabled && c.gameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            if (!c.enableCalled)
                return;
            c.enableCalled = false;
            Call(c, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            List<Component> tree = Components(go);
            foreach (Component c in tree)
                if (!active)
                    Deactivate(c);
                else if (c.gameObject.activeInHierarchy)
                    Activate(c);
            if (!active)
                foreach (Coroutine co in coroutines)
                    if (tree.Exists(c => ReferenceEquals(c, co.owner)))
                        co.done = true;
        }

        internal static void MakeAsset(GameObject go)
        {
            var set = new HashSet<Object>(ReferenceEqualityComparer.Instance);
            foreach (GameObject g in go.transform.Tree())
            {
                g.asset = true;
                set.Add(g);
                set.UnionWith(g.components);
            }
            objects.RemoveAll(set.Contains);
            components.RemoveAll(set.Contains);
            pendingLife.RemoveAll(set.Contains);
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform is silently ignored here, while Unity logs an error that destroying a
            // Transform is not allowed.
            if (!o || o is Transform)
                return;
            var go = o as GameObject;
            List<Component> tree = go != null ? Components(go) : new List<Component> { (Component)o };
            foreach (Component c in tree)
                Deactivate(c);
            foreach (Component c in tree)
                if (c.awoken)
                    Call(c, "OnDestroy");
            var set = new HashSet<Object>(tree, ReferenceEqualityComparer.Instance);
            if (go != null)
            {
                go.transform.parentTransform?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                go.transform.parentTransform = null;
                foreach (GameObject g in go.transform.Tree())
                {
                    set.Add(g);
                    g.destroyed = g.transform.destroyed = true;
                }
                objects.RemoveAll(set.Contains);
            }
            else
                ((Component)o).gameObject.components.Remove((Component)o);
            components.RemoveAll(set.Contains);
            foreach (Component c in tree)
                c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            try
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy || !co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            object y = co.routine.Current;
            co.frame = frame;
            co.endOfFrame = y is WaitForEndOfFrame;
            // Only WaitForSeconds and WaitForEndOfFrame get special handling; any other yield,
            // such as null, a Coroutine, a nested IEnumerator or WaitUntil, resumes on the next
            // frame, whereas Unity waits for a yielded Coroutine or IEnumerator to finish and for
            // WaitUntil's condition to hold.
            co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        private static List<Component> Components(GameObject go)
        {
            var list = new List<Component>();
            foreach (GameObject g in go.transform.Tree())
                foreach (Component c in g.components)
                    if (!(c is Transform))
                        list.Add(c);
            return list;
        }

        internal static object Call(Component c, string name)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            try
            {
                return m?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
