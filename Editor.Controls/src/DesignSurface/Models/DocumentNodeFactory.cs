using System;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// Creates new <see cref="DocumentNode"/>s.
    /// </summary>
    public static class DocumentNodeFactory
    {
        /// <summary>
        /// Creates a new instance of a concrete <see cref="DocumentNode"/> type, and leaves it unaffected.
        /// Use when doing a <see cref="Copy"/> operation.
        /// </summary>
        /// <param name="type">The type of a concrete <see cref="DocumentNode"/>.</param>
        /// <returns>The new copy.</returns>
        public static DocumentNode CreateInstance(Type type)
        {
            // The type needs a parameterless constructor that Activator can call.
            DocumentNode newInstance = Activator.CreateInstance(type) as DocumentNode;
            // Defaults are set only once the constructor has returned, so SetDefaults overrides
            // act on a fully built node.
            newInstance.InitializeDefaults();
            return newInstance;
        }

        /// <summary>
        /// Creates a new instance of a concrete <see cref="DocumentNode"/> type, and leaves it unaffected.
        /// Use when doing a <see cref="Copy"/> operation.
        /// </summary>
        /// <typeparam name="T">The type of a concrete <see cref="DocumentNode"/>.</typeparam>
        /// <returns>The new copy.</returns>
        public static T CreateInstance<T>()
            where T : DocumentNode
        {
            T newInstance = (T)Activator.CreateInstance(typeof(T));
            // Same sequence as the non-generic overload. The constraint guarantees that the cast
            // succeeds.
            newInstance.InitializeDefaults();
            return newInstance;
        }
    }
}
