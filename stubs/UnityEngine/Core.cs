// Stand-in for Unity's object model: Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceID;
        private readonly int instanceID = ++lastInstanceID;
        internal bool destroyed;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => instanceID;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Uses the short type name, where Unity's ToString prints the full name, for example
        /// UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true, GameObjectOf(original)?.transform.position ?? default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default);
        /// <summary>
        /// The rotation argument is ignored, as these transforms have no rotation; Unity applies it
        /// to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position);

        public static void Destroy(Object obj) => Destroy(obj, 0);

        public static void Destroy(Object obj, float t)
        {
            if (obj)
                Host.destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Marks the root of the object's hierarchy as kept, even when called on a child; Unity
        /// only accepts root objects and otherwise logs a warning and leaves the object
        /// unprotected.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            if (go)
                go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Host.components.ToArray())
                if (c is T t && c && c.gameObject.activeInHierarchy)
                    return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Component c in Host.components.ToArray())
                if (c is T t && c && c.gameObject.activeInHierarchy)
                    found.Add(t);
            return found.ToArray();
        }

        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? (o as Component)?.gameObject;

        private static T Clone<T>(T original, Transform parent, bool setPosition, Vector3 position) where T : Object
        {
            GameObject source = GameObjectOf(original);
            if (!original || source == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            root.transform.parentTransform = parent;
            parent?.children.Add(root.transform);
            if (parent != null && parent.gameObject.asset)
                foreach (GameObject go in root.transform.Tree())
                    go.asset = true;
            if (setPosition)
                root.transform.position = position;
            if (!root.asset)
                foreach (GameObject go in root.transform.Tree())
                {
                    Host.objects.Add(go);
                    foreach (Component c in go.components)
                        if (!(c is Transform))
                            Host.Attach(c, false);
                }
            if (!root.asset && !Host.deferring)
                foreach (GameObject go in root.transform.Tree())
                    foreach (Component c in go.components.ToArray())
                        if (go.activeInHierarchy)
                            Host.Activate(c);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType(), false)
            {
                activeSelf = source.activeSelf, layer = source.layer, tag = source.tag
            };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rs)
                ((RectTransform)go.transform).sizeDelta = rs.sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform t = CloneTree(child.gameObject, map).transform;
                t.parentTransform = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        /// <summary>
        /// Copies public and [SerializeField] fields, remapping references into the cloned tree and
        /// rebuilding arrays and List&lt;T&gt;; any other object, such as a serializable class or a
        /// Dictionary, stays shared with the original, while Unity's Instantiate gives serializable
        /// classes new instances and does not serialize dictionaries.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(target, Remap(f.GetValue(source), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(Remap(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(Remap(item, map));
                return result;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, kept;

        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), true)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool register)
        {
            this.name = name;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.gameObject = this;
            components.Add(transform);
            if (register)
                Host.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!asset && !destroyed && was != activeInHierarchy)
                Host.ActiveChanged(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!asset)
                Host.Attach(c, true);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (T t in GetComponentsInChildren<T>(includeInactive))
                return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (GameObject go in transform.Tree())
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t)
                            result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform p = transform; p != null; p = p.parent)
                if (includeInactive || p.gameObject.activeInHierarchy)
                    foreach (Component c in p.gameObject.components)
                        if (c is T t)
                            return t;
            return default;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, enableCalled, pending;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        internal bool isEnabled => !(this is Behaviour b) || b.enabled;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (awoken && gameObject && !gameObject.asset)
                {
                    if (value)
                        Host.Activate(this);
                    else
                        Host.Deactivate(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Host.timers.Add(new Host.Timer { owner = this, method = methodName, due = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.timers.Add(new Host.Timer { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });

        public void CancelInvoke(string methodName = null)
        {
            foreach (Host.Timer t in Host.timers)
                if (ReferenceEquals(t.owner, this) && (methodName == null || t.method == methodName))
                    t.dead = true;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            // World position applies parent scale only, since this Transform has no rotation;
            // Unity's Transform also applies each parent's rotation.
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale);
        }

        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform))
                return;
            Vector3 world = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.RemoveAll(c => ReferenceEquals(c, this));
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            // Parenting under an asset turns the object into an asset and drops it from the scene
            // lists; Unity refuses to set a parent inside a prefab asset and logs an error.
            if (p != null && p.gameObject.asset && !gameObject.asset)
                Host.MakeAsset(gameObject);
            else if (!gameObject.asset && was != gameObject.activeInHierarchy)
                Host.ActiveChanged(gameObject, !was);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return gameObject;
            foreach (Transform c in children.ToArray())
                foreach (GameObject go in c.Tree())
                    yield return go;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Equals the x and y of localPosition here; in Unity it is measured from the anchor
        /// reference point, so the two differ unless the anchors meet at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
        internal bool endOfFrame, done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Holds a single type here; Unity's RequireComponent also has constructors for two or three
    /// types (m_Type1, m_Type2).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}
