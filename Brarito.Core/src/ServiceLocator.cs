using System;
using System.Collections.Generic;

namespace Brarito.Core
{
    public class ServiceLocator
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        private ServiceLocator()
        {
        }

        public static ServiceLocator Instance
        {
            get { return Singleton<ServiceLocator>.Instance; }
        }

        public void AddService(Type type, object service)
        {
            lock (_services)
            {
                _services[type] = service;
            }
        }

        public void RemoveService(Type type)
        {
            lock (_services)
            {
                _services.Remove(type);
            }
        }

        public object GetService(Type type)
        {
            lock (_services)
            {
                object service;
                return _services.TryGetValue(type, out service) ? service : null;
            }
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }
    }
}
