/*
 * Keeps a map from service type to one instance, so parts of the application can look up shared
 * objects by type. Adding the same type again replaces the earlier instance.
 */
using System;
using System.Collections.Generic;

namespace Syvara.Browser.Framework
{
    public class AppServices : IServiceProvider
    {
        public void AddService(Type serviceType, object serviceInstance)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");
            if (serviceInstance == null)
                throw new ArgumentNullException("serviceInstance");
            services[serviceType] = serviceInstance;
        }

        public object GetService(Type serviceType)
        {
            object service;
            // A type that was never added returns null. A null type makes the dictionary throw
            // ArgumentNullException.
            services.TryGetValue(serviceType, out service);
            return service;
        }

        IDictionary<Type, object> services = new Dictionary<Type, object>();
    }
}
