// Part of the stand-in for Unity (not Unity's code): UnityEngine.Object and ScriptableObject,
// written from Unity's documented behaviour.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        private readonly int m_Id = ++s_NextId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        // A destroyed object compares equal to null, as in Unity.
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_Id;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation);

        // Takes effect at the end of the frame (or once delay seconds of game time have passed).
        public static void Destroy(Object obj, float t = 0f) => Frame.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);

        // Moves the object's root out of the loaded scenes, so Single scene loads keep it.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            go.transform.Root.gameObject.m_Scene = Scenes.DontDestroy;
        }

        // The first component of type T on an active GameObject, in creation order.
        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (var go in GameObject.Live.ToArray())
            {
                if (IsNull(go) || !go.activeInHierarchy) continue;
                if (go is T g) return g;
                foreach (var c in go.m_Components)
                    if (c is T found) return found;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }
}
