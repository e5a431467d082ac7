using System;
using UnityEngine;
using UnityEngine.Pool;

namespace AlriVia.Scripts.Core.ObjectPool
{
    /// <summary>
    /// Wraps UnityEngine.Pool.ObjectPool for MonoBehaviour prefabs, with activate/deactivate
    /// defaults.
    /// </summary>
    public class ObjectPoolManager<T> where T : MonoBehaviour
    {
        private ObjectPool<T> _pool;

        private readonly T _prefab;
        private readonly int _initialCapacity;
        private readonly int _maxCapacity;

        public ObjectPoolManager(
            T prefab,
            Func<T> createFunc = null,
            Action<T> actionOnGet = null,
            Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null,
            int initialCapacity = 10,
            int maxCapacity = 100
        )
        {
            // Unity objects override ==, but ?? does not use it, so a destroyed prefab passes this
            // check.
            _prefab = prefab ?? throw new ArgumentNullException(nameof(prefab), "Prefab cannot be null.");
            _initialCapacity = initialCapacity;
            _maxCapacity = maxCapacity;

            InitializePool(
                createFunc ?? DefaultCreateFunc,
                actionOnGet ?? DefaultActionOnGet,
                actionOnRelease ?? DefaultActionOnRelease,
                actionOnDestroy ?? DefaultActionOnDestroy
            );
        }

        #region Параметры по умолчанию

        /// <summary>
        /// Создание объекта - стандартное поведение: Instantiate.
        /// </summary>
        private T DefaultCreateFunc()
        {
            return UnityEngine.Object.Instantiate(_prefab);
        }

        /// <summary>
        /// Действие при получении объекта - стандартное поведение: активируем объект.
        /// </summary>
        private void DefaultActionOnGet(T obj)
        {
            obj.gameObject.SetActive(true);
        }

        /// <summary>
        /// Действие при возврате объекта - стандартное поведение: деактивируем объект.
        /// </summary>
        private void DefaultActionOnRelease(T obj)
        {
            obj.gameObject.SetActive(false);
        }

        /// <summary>
        /// Действие при уничтожении объекта - стандартное поведение: уничтожаем объект.
        /// </summary>
        private void DefaultActionOnDestroy(T obj)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
        }

        #endregion 

        /// <summary>
        /// _pool stays null with this constructor, so Get, Release, Clear and the counters throw
        /// until something else builds the pool.
        /// </summary>
        public ObjectPoolManager()
        {
        }

        #region Инициализация и описание работы пулла

        /// <summary>
        /// Инициализация пула объектов.
        /// </summary>
        private void InitializePool(
            Func<T> createFunc,
            Action<T> actionOnGet,
            Action<T> actionOnRelease,
            Action<T> actionOnDestroy
        )
        {
            _pool = new ObjectPool<T>(
                createFunc: createFunc,
                actionOnGet: actionOnGet,
                actionOnRelease: actionOnRelease,
                actionOnDestroy: actionOnDestroy,
                collectionCheck: true,
                defaultCapacity: _initialCapacity,
                maxSize: _maxCapacity
            );
        }

        /// <summary>
        /// Получение объекта из пула.
        /// </summary>
        public T Get() => _pool.Get();

        /// <summary>
        /// Возврат объекта в пул.
        /// </summary>
        public void Release(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj), "Cannot release a null object to the pool.");
            }
            // The default release deactivates the GameObject; a custom release callback replaces
            // that entirely.
            _pool.Release(obj);
        }

        /// <summary>
        /// Очистка пула.
        /// </summary>
        public void Clear() => _pool.Clear();

        /// <summary>
        /// Текущее количество активных объектов в пуле.
        /// </summary>
        public int CountActive => _pool.CountActive;

        /// <summary>
        /// Текущее количество неактивных объектов в пуле.
        /// </summary>
        public int CountInactive => _pool.CountInactive;

        /// <summary>
        /// Общее количество объектов, управляемых пулом.
        /// </summary>
        public int CountAll => _pool.CountAll;

        #endregion
    }
}
