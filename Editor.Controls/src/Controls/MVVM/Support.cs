namespace Calretec.Controls.MVVM
{
    /// <summary>
    /// Argument checks of the MVVM base.
    /// </summary>
    internal static class Assert
    {
        public static void IsNotNull(object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }

        /// <summary>
        /// Throws on an empty string, and on null too when notNull is set.
        /// </summary>
        public static void IsNotEmpty(string value, string paramName, bool notNull)
        {
            if (value == null)
            {
                if (notNull)
                    throw new ArgumentNullException(paramName);
                return;
            }
            if (value.Length == 0)
                throw new ArgumentException(null, paramName);
        }
    }

    /// <summary>
    /// Names the properties a property depends on, so a change of one of them is also reported as a
    /// change of the marked property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public abstract class DependsOnPropertyAttribute : Attribute
    {
        protected DependsOnPropertyAttribute(params string[] propertyNames)
        {
            this.PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; }
    }
}
