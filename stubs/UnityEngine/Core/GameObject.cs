// Part of the stand-in for Unity (not Unity's code): GameObject, activation and destruction,
// and message methods found by name, written from Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every GameObject not yet destroyed, in creation order.
        internal static readonly List<GameObject> Live = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal SceneData m_Scene;
        internal bool m_Destroying;


        public GameObject(string name)
        {
            Frame.EnsureContext();
            this.name = name;
            m_Scene = Scenes.Current;
            Live.Add(this);
            Attach(new Transform());
        }

        public Transform transform => (Transform)m_Components[0];
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// Any int is kept here; Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// A tag that is not defined simply gives false here; Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds what [RequireComponent] names first; on an active object Awake and OnEnable run at once.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return UseRectTransform();
            if (componentType == typeof(Transform)) return transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required == null) continue;
                    if (required == typeof(RectTransform)) UseRectTransform();
                    else if (!typeof(Transform).IsAssignableFrom(required) && GetComponent(required) == null) AddComponent(required);
                }
            }
            var c = (Component)Activator.CreateInstance(componentType);
            Attach(c);
            Serializer.FillDefaults(c);
            if (c is Behaviour b && activeInHierarchy) Lifecycle.Refresh(b);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Frame.Behaviours.Add(mb);
        }

        // Replaces the Transform by a RectTransform that keeps its values, parent and children.
        internal RectTransform UseRectTransform()
        {
            var old = transform;
            if (old is RectTransform existing) return existing;
            var rt = new RectTransform
            {
                m_GameObject = this,
                m_LocalPosition = old.m_LocalPosition,
                m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale,
                m_Parent = old.m_Parent,
            };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in m_Components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        // Depth first: this object always, then its children that are active.
        public T GetComponentInChildren<T>() => FindInChildren<T>(this, true);

        private static T FindInChildren<T>(GameObject go, bool self)
        {
            if (!self && !go.activeInHierarchy) return default;
            var found = go.GetComponent<T>();
            if (found != null) return found;
            foreach (var child in go.transform.m_Children)
            {
                found = FindInChildren<T>(child.m_GameObject, false);
                if (found != null) return found;
            }
            return default;
        }

        // This object always, then its parents that are active.
        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            if (found != null) return found;
            for (Transform t = transform.m_Parent; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Calls method(arg), or method() where it takes no parameter, on each script of this object.
        internal void SendMessageToScripts(string method, object arg)
        {
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Messages.Send(mb, method, arg);
        }

        // This object and all below it, parents first.
        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject>();
            void Add(GameObject go)
            {
                list.Add(go);
                foreach (var child in go.transform.m_Children.ToArray()) Add(child.m_GameObject);
            }
            Add(this);
            return list;
        }
    }

    // Unity's message methods (Awake, Update, OnTriggerEnter2D, ...): found by name on the type or a
    // base type, private or not, the most derived first.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            s_Cache[(type, name)] = found;
            return found;
        }

        // Exceptions are logged and the loop goes on, as in Unity.
        internal static void Send(Object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                // A message method that returns IEnumerator is called here but its result is
                // dropped, so its body never runs; Unity starts such a Start or collision message
                // as a coroutine.
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal static class Lifecycle
    {
        // Runs Awake the first time the object is active, then keeps OnEnable/OnDisable in step with
        // "awake, enabled and active in hierarchy".
        internal static void Refresh(Behaviour b)
        {
            if (b.m_Destroyed) return;
            var go = b.m_GameObject;
            if (b is MonoBehaviour mb && !mb.m_Awoken)
            {
                if (!go.activeInHierarchy) return;
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (b.m_Destroyed) return;
            }
            bool should = b.m_Enabled && go.activeInHierarchy && !go.m_Destroyed;
            if (should == b.m_EnableSent) return;
            b.m_EnableSent = should;
            if (should) b.EngineEnable();
            else b.EngineDisable();
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive) return;
            foreach (var g in go.Subtree())
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c is Behaviour b) Refresh(b);
                    if (!wasActive) continue;
                    if (c is MonoBehaviour mb) Frame.StopCoroutines(mb);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable");
                    Messages.Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroying) return;
            var all = root.Subtree();
            foreach (var g in all) g.m_Destroying = true;
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is Behaviour b && b.m_EnableSent && !b.m_Destroyed)
                    {
                        b.m_EnableSent = false;
                        b.EngineDisable();
                    }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            var parent = root.transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(root.transform);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray()) DestroyComponent(c, false);
                GameObject.Live.Remove(g);
                g.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool messages)
        {
            if (c.m_Destroyed) return;
            if (messages && c is Behaviour b && b.m_EnableSent)
            {
                b.m_EnableSent = false;
                b.EngineDisable();
            }
            if (c is MonoBehaviour mb)
            {
                if (messages && mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                Frame.Behaviours.Remove(mb);
                Frame.StopCoroutines(mb);
                Frame.Invokes.RemoveAll(i => ReferenceEquals(i.Owner, mb));
            }
            if (!(c is Transform)) c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }
    }
}
