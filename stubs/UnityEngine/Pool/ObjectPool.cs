// Stand-in for UnityEngine.Pool.ObjectPool: a stack of released items, created on demand and destroyed past the
// maximum size.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        private readonly Stack<T> _inactive;
        private readonly Func<T> _create;
        private readonly Action<T> _onGet, _onRelease, _onDestroy;
        private readonly int _maxSize;

        /// <summary>
        /// collectionCheck is ignored: releasing an item twice pushes it twice, where Unity throws.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            _create = createFunc;
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _maxSize = maxSize;
            _inactive = new Stack<T>(defaultCapacity);
        }

        public T Get()
        {
            T item = _inactive.Count == 0 ? _create() : _inactive.Pop();
            _onGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            _onRelease?.Invoke(element);
            if (_inactive.Count < _maxSize) _inactive.Push(element);
            else _onDestroy?.Invoke(element);
        }

        public void Clear()
        {
            foreach (T item in _inactive) _onDestroy?.Invoke(item);
            _inactive.Clear();
        }
    }
}
