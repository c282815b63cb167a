using System.Reflection;

namespace Calretec.Imaging.Helpers
{
    internal static class ResourceHelper
    {
        /// <summary>
        /// The manifest resource of the assembly; throws when it is not embedded.
        /// </summary>
        public static Stream GetResourceStream(string name, Assembly assembly)
        {
            return assembly.GetManifestResourceStream(name) ?? throw new FileNotFoundException(name);
        }
    }
}
