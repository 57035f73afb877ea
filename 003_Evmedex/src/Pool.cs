/*
 * Keeps one object pool per type in a process-wide dictionary. Get reuses a returned object or
 * makes a new one, and Return resets the object with the pool's initialize action before storing
 * it.
 */
using System;
using System.Collections.Concurrent;

namespace Evmedex
{
    public static class Pool
    {
        public static IPool<T> GetPool<T>(Action<T> initialize) where T : class, new()
        {
            // Pools are keyed by type only, so the initialize action from the first call for a
            // type is kept and later ones are ignored.
            return _Pools.GetOrAdd(typeof(T), t => new InternalPool<T>(initialize)) as IPool<T>;
        }

        private static readonly ConcurrentDictionary<Type, object> _Pools = new ConcurrentDictionary<Type, object>();

        private sealed class InternalPool<T> : IPool<T> where T : class, new()
        {
            private readonly Action<T> _Initialize;
            private readonly ConcurrentBag<T> _Objects = new ConcurrentBag<T>();

            public InternalPool(Action<T> initialize)
            {
                _Initialize = initialize;
            }

            public T Get()
            {
                if (_Objects.TryTake(out T value))
                {
                    return value;
                }

                // Fresh objects skip the initialize action, which runs only on Return.
                return new T();
            }

            public void Return(T value)
            {
                _Initialize(value);
                _Objects.Add(value);
            }
        }
    }
}
