namespace Calretec.ServiceLocation
{
    /// <summary>
    /// Implements the default CommonServiceLocator.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Stays null until SetLocatorProvider is called.
        /// </summary>
        private static ServiceLocatorProvider _provider;

        /// <summary>
        /// Gets the current IServiceLocator instance.
        /// </summary>
        public static IServiceLocator Current
        {
            // Calls the provider on every read. Reading Current before a provider is set throws
            // NullReferenceException.
            get { return _provider(); }
        }

        /// <summary>
        /// Sets the default instance.
        /// </summary>
        /// <param name="newProvider">The provider.</param>
        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            _provider = newProvider;
        }
    }
}
