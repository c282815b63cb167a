/*
 * Routes IServiceLocator lookups to two abstract methods. Single lookups, meaning GetService and
 * both generic GetInstance overloads, go through GetInstance(Type, string), which calls
 * DoGetInstance. Lookups for all instances go through GetAllInstances(Type), which calls
 * DoGetAllInstances. An exception from either call is rethrown as an ActivationException, with the
 * original exception inside it and a message built by an overridable formatter.
 */
using System.Globalization;

namespace Calretec.ServiceLocation
{
    /// <summary>
    /// Implements the lookups of IServiceLocator over two methods a locator supplies; a failure of
    /// the locator comes out as an ActivationException.
    /// </summary>
    public abstract class ServiceLocatorImplBase : IServiceLocator
    {
        public virtual object GetService(Type serviceType)
        {
            // GetService passes a null key, so it gives the same result as the keyless
            // GetInstance.
            return this.GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType)
        {
            return this.GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType, string key)
        {
            try
            {
                return this.DoGetInstance(serviceType, key);
            }
            catch (Exception ex)
            {
                throw new ActivationException(this.FormatActivationExceptionMessage(ex, serviceType, key), ex);
            }
        }

        public virtual IEnumerable<object> GetAllInstances(Type serviceType)
        {
            try
            {
                // Only exceptions thrown before DoGetAllInstances returns are wrapped. If it
                // returns a lazy sequence, an error raised while that sequence is enumerated
                // escapes unwrapped.
                return this.DoGetAllInstances(serviceType);
            }
            catch (Exception ex)
            {
                throw new ActivationException(this.FormatActivateAllExceptionMessage(ex, serviceType), ex);
            }
        }

        public virtual TService GetInstance<TService>()
        {
            return (TService)this.GetInstance(typeof(TService), null);
        }

        public virtual TService GetInstance<TService>(string key)
        {
            return (TService)this.GetInstance(typeof(TService), key);
        }

        public virtual IEnumerable<TService> GetAllInstances<TService>()
        {
            // This overload is an iterator, so no lookup runs until the result is enumerated. Each
            // item is cast, and an item of another type throws InvalidCastException.
            foreach (object item in this.GetAllInstances(typeof(TService)))
                yield return (TService)item;
        }

        protected abstract object DoGetInstance(Type serviceType, string key);

        protected abstract IEnumerable<object> DoGetAllInstances(Type serviceType);

        protected virtual string FormatActivationExceptionMessage(Exception actualException, Type serviceType, string key)
        {
            // A null key, as the keyless overloads pass, prints as empty quotes.
            return string.Format(CultureInfo.CurrentUICulture, "Activation error occurred while trying to get instance of type {0}, key \"{1}\"", serviceType.Name, key);
        }

        protected virtual string FormatActivateAllExceptionMessage(Exception actualException, Type serviceType)
        {
            return string.Format(CultureInfo.CurrentUICulture, "Activation error occurred while trying to get all instances of type {0}", serviceType.Name);
        }
    }
}
