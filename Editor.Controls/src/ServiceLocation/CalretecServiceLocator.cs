using System;
using System.Collections.Generic;

namespace Calretec.ServiceLocation
{
    /// <summary>
    /// Resolves only instances registered ahead of time, looked up by their exact interface type.
    /// </summary>
    public class CalretecServiceLocator : ServiceLocatorImplBase, IDisposable
    {
        private Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        public CalretecServiceLocator()
        { }

        public void RegisterInstance<TInterface>(TInterface instance)
        {
            // Dictionary.Add throws if the same type is registered a second time.
            _singletons.Add(typeof(TInterface), instance);
        }

        public void Dispose()
        {
            // Disposes every registered instance that implements IDisposable, then forgets them,
            // so calling Dispose again disposes nothing twice.
            foreach (var item in _singletons)
            {
                if (item.Value is IDisposable)
                {
                    (item.Value as IDisposable).Dispose();
                }
            }
            _singletons.Clear();
        }

        /// <summary>
        /// When implemented by inheriting classes, this method will do the actual work of resolving the requested service instance.
        /// </summary>
        /// <param name="serviceType">Type of instance requested.</param>
        /// <param name="key">Name of registered service you want. May be null.</param>
        /// <returns>The requested service instance.</returns>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            // An unregistered type gives null, and the key is ignored.
            if (!_singletons.ContainsKey(serviceType))
                return null;

            return _singletons[serviceType];
        }

        /// <summary>
        /// When implemented by inheriting classes, this method will do the actual work of resolving the requested services.
        /// </summary>
        /// <param name="serviceType">Type of service requested.</param>
        /// <returns>Sequence of service instance objects.</returns>
        protected override System.Collections.Generic.IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            throw new NotImplementedException();
        }
    }
}
