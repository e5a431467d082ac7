// Part of the stand-in for Unity (not Unity's code): Component, Behaviour and MonoBehaviour,
// written from Unity's documented behaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value;
            else base.SetName(value);
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        // True between the enable and the disable notifications (OnEnable/OnDisable for scripts).
        internal bool m_EnableSent;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Lifecycle.Refresh(this);
            }
        }

        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        internal override void EngineEnable() => Messages.Send(this, "OnEnable");
        internal override void EngineDisable() => Messages.Send(this, "OnDisable");

        // Runs the routine to its first yield at once; fails on an inactive object, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Frame.Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this)) routine.Stop();
        }

        // Calls the named method (no parameters) after time seconds of game time.
        public void Invoke(string methodName, float time) =>
            Frame.Invokes.Add(new PendingInvoke(this, methodName, Time.s_Time + time, Time.frameCount));
    }
}
