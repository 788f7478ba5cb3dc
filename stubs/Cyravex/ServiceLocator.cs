// Stand-in for the maker's service locator: a caller registers instances by type, the library
// resolves them through ServiceLocator.Current.
using System;
using System.Collections.Generic;

namespace Cyravex.ServiceLocation
{
    public class ServiceLocator
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static ServiceLocator Current { get; } = new ServiceLocator();

        public void Register<T>(T instance) where T : class
        {
            _instances[typeof(T)] = instance;
        }

        public T GetInstance<T>() where T : class
        {
            return TryGetInstance<T>() ?? throw new InvalidOperationException($"No instance of {typeof(T)} is registered.");
        }

        public T TryGetInstance<T>() where T : class
        {
            return _instances.TryGetValue(typeof(T), out var instance) ? (T)instance : null;
        }
    }
}
