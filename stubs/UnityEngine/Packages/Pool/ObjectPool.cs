// Part of the stand-in for Unity (not Unity's code): written from Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    /// <summary>
    /// Unlike Unity's ObjectPool, this one implements neither IObjectPool&lt;T&gt; nor IDisposable,
    /// so it has no Dispose and no Get overload that hands out a PooledObject.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        readonly List<T> m_Inactive;
        readonly Func<T> m_CreateFunc;
        readonly Action<T> m_ActionOnGet;
        readonly Action<T> m_ActionOnRelease;
        readonly Action<T> m_ActionOnDestroy;
        readonly bool m_CollectionCheck;
        readonly int m_MaxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            m_Inactive = new List<T>(defaultCapacity);
            m_CreateFunc = createFunc;
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
            m_ActionOnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck;
            m_MaxSize = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountActive => CountAll - CountInactive;
        public int CountInactive => m_Inactive.Count;

        public T Get()
        {
            T element;
            if (m_Inactive.Count == 0)
            {
                element = m_CreateFunc();
                CountAll++;
            }
            else
            {
                int last = m_Inactive.Count - 1;
                element = m_Inactive[last];
                m_Inactive.RemoveAt(last);
            }
            m_ActionOnGet?.Invoke(element);
            return element;
        }

        // Beyond maxSize inactive objects the released one is destroyed instead of kept.
        public void Release(T element)
        {
            if (m_CollectionCheck && m_Inactive.Count > 0)
            {
                foreach (var e in m_Inactive)
                    if (ReferenceEquals(e, element))
                        throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            m_ActionOnRelease?.Invoke(element);
            if (m_Inactive.Count < m_MaxSize)
            {
                m_Inactive.Add(element);
            }
            else
            {
                CountAll--;
                m_ActionOnDestroy?.Invoke(element);
            }
        }

        // Destroys the inactive objects; the count of all objects starts again from zero.
        public void Clear()
        {
            if (m_ActionOnDestroy != null)
                foreach (var e in m_Inactive) m_ActionOnDestroy(e);
            m_Inactive.Clear();
            CountAll = 0;
        }
    }
}
