// Stand-in for UnityEngine.Pool.ObjectPool: a stack of released items, created on demand and destroyed past the
// maximum size.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> _inactive;
        private readonly Func<T> _create;
        private readonly Action<T> _onGet, _onRelease, _onDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            _create = createFunc;
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck;
            _maxSize = maxSize;
            _inactive = new Stack<T>(defaultCapacity);
        }

        public int CountAll { get; private set; }
        public int CountInactive => _inactive.Count;

        public T Get()
        {
            T item;
            if (_inactive.Count == 0)
            {
                item = _create();
                CountAll++;
            }
            else item = _inactive.Pop();
            _onGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _inactive.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _onRelease?.Invoke(element);
            if (_inactive.Count < _maxSize) _inactive.Push(element);
            else
            {
                CountAll--;
                _onDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            foreach (T item in _inactive) _onDestroy?.Invoke(item);
            _inactive.Clear();
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }
}
