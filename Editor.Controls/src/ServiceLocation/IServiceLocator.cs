/*
 * Service locator contract that extends IServiceProvider with lookups by type, optionally by key,
 * and for all instances, each in object and generic form. A delegate supplies the current locator.
 */
using System;
using System.Collections.Generic;

namespace Calretec.ServiceLocation
{
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType);
        object GetInstance(Type serviceType, string key);
        IEnumerable<object> GetAllInstances(Type serviceType);
        TService GetInstance<TService>();
        TService GetInstance<TService>(string key);
        IEnumerable<TService> GetAllInstances<TService>();
    }

    public delegate IServiceLocator ServiceLocatorProvider();
}
