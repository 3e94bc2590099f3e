// Stand-in for Unity: the object model. Object (destroyed objects compare equal to null), GameObject,
// Component, Behaviour, MonoBehaviour and Transform as a real object tree, with Awake/Start, SetActive,
// Find, GetComponent(s), SendMessage, Instantiate (deep copy with references remapped), Destroy,
// Invoke and coroutines. The frames themselves are run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other is Object)
                return this == (Object)other;
            return other == null && m_Destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Scene loads destroy nothing here, so every object already survives them.
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        // The root of a loaded layout: a template outside the scene (not updated, not found, not awoken).
        internal bool m_Template;
        private readonly Transform m_Transform;

        public GameObject() : this("New Game Object", false)
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_Template = template;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!template)
                SceneGraph.roots.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.m_GameObject.m_Active)
                        return false;
                    t = t.m_Parent;
                }
                return true;
            }
        }

        internal bool inScene
        {
            get
            {
                if (m_Destroyed)
                    return false;
                Transform t = m_Transform;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return !t.m_GameObject.m_Template;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            m_Active = value;
            // SetActive itself calls neither OnEnable nor OnDisable, both of which Unity calls on
            // activation and deactivation; here only Awake runs and coroutines stop.
            if (value)
                SceneGraph.AwakeTree(this);
            else
                SceneGraph.StopCoroutinesInTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy && inScene)
                SceneGraph.AwakeComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(m_Transform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                return;
            foreach (Component c in t.m_GameObject.m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    result.Add((T)(object)c);
            }
            foreach (Transform child in t.m_Children.ToArray())
                CollectInChildren(child, includeInactive, result);
        }

        public void SendMessage(string methodName)
        {
            SceneGraph.SendMessage(this, methodName, false, null);
        }

        public void SendMessage(string methodName, object value)
        {
            SceneGraph.SendMessage(this, methodName, true, value);
        }

        public static GameObject Find(string name)
        {
            return SceneGraph.Find(name);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value)
        {
            if (m_GameObject != null)
                m_GameObject.name = value;
            else
                base.SetName(value);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            // Toggling enabled here only stores the flag, while Unity calls OnEnable or OnDisable
            // on the behaviour when it changes.
            set { m_Enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvoke(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            GameObject go = m_GameObject;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                SceneGraph.roots.Remove(go);
            m_Parent = p;
            if (p != null)
                p.m_Children.Add(this);
            else if (!go.m_Template)
                SceneGraph.roots.Add(go);
            // Only the world position is restored here; Unity's worldPositionStays also keeps
            // world rotation and scale, while here the local rotation and scale stay as they are.
            if (worldPositionStays)
                position = world;
            if (go.activeInHierarchy)
                SceneGraph.AwakeTree(go);
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            // The world position here is the sum of the local positions up the parent chain, so
            // parents' rotation and scale have no effect, unlike Unity, which applies them.
            get { return m_Parent != null ? m_Parent.position + m_LocalPosition : m_LocalPosition; }
            set
            {
                if (m_Parent != null)
                {
                    Vector3 p = m_Parent.position;
                    value = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
                }
                m_LocalPosition = value;
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = Quaternion.Multiply(m_LocalRotation, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform found = null;
                foreach (Transform child in t.m_Children)
                {
                    if (child.name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }
    }

    // The scene: its root objects, lookups, Awake and SendMessage.
    internal static class SceneGraph
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName;
            MethodInfo m;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out m))
                    return m;
            }
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == methodName && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethodDefinition)
                    {
                        if (m == null || candidate.GetParameters().Length < m.GetParameters().Length)
                            m = candidate;
                    }
                }
            }
            lock (methodCache)
                methodCache[key] = m;
            return m;
        }

        // Calls a method found by name; an exception thrown inside is logged, not passed on.
        internal static object Call(object target, MethodInfo m, bool hasArg, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (!hasArg || arg == null)
                        arg = pt == typeof(string) && !hasArg ? string.Empty : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
                    args = new object[] { arg };
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogCaught(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogCaught(e);
            }
            return null;
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed)
                return;
            c.m_Awoken = true;
            if (!(c is MonoBehaviour))
                return;
            MethodInfo m = FindMethod(c.GetType(), "Awake");
            if (m != null && m.GetParameters().Length == 0)
                Call(c, m, false, null);
        }

        // Awakes every component of the active part of the tree that has not been awoken yet.
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || !go.inScene)
                return;
            foreach (Component c in go.m_Components.ToArray())
                AwakeComponent(c);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_Active)
                    AwakeTree(child.m_GameObject);
            }
        }

        internal static void StopCoroutinesInTree(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour)
                    Coroutine.StopAll((MonoBehaviour)c);
            }
            foreach (Transform child in go.transform.m_Children)
                StopCoroutinesInTree(child.m_GameObject);
        }

        internal static void SendMessage(GameObject go, string methodName, bool hasArg, object value)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                    continue;
                MethodInfo m = FindMethod(c.GetType(), methodName);
                // A method name that no component has is passed over silently here, while Unity's
                // default SendMessageOptions.RequireReceiver logs an error.
                if (m != null)
                    Call(c, m, hasArg, value);
            }
        }

        // Every object of the scene, depth first; onlyActive skips inactive ones and what lies under them.
        internal static List<GameObject> All(bool onlyActive)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, onlyActive, result);
            return result;
        }

        private static void Collect(GameObject go, bool onlyActive, List<GameObject> result)
        {
            if (go.m_Destroyed || (onlyActive && !go.m_Active))
                return;
            result.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                Collect(child.m_GameObject, onlyActive, result);
        }

        internal static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.m_Parent; t != null; t = t.m_Parent)
                path = t.name + "/" + path;
            return path;
        }

        // The first active object whose name equals the argument or whose path ends with it.
        internal static GameObject Find(string name)
        {
            if (name == null)
                return null;
            bool absolute = name.StartsWith("/");
            string trimmed = name.TrimStart('/');
            foreach (GameObject go in All(true))
            {
                string path = PathOf(go);
                if (absolute ? path == trimmed : (go.name == trimmed || path == trimmed || path.EndsWith("/" + trimmed)))
                    return go;
            }
            return null;
        }
    }
}
