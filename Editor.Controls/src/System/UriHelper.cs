using System;
using System.Collections.Generic;
using System.Reflection;

namespace System
{
    /// <summary>
    /// UriHelper
    /// </summary>
    public class UriHelper
    {
        private static Dictionary<Assembly, string> assemblies = new Dictionary<Assembly, string>();
        public UriHelper()
        {
        }

        /// <summary>
        /// Makes pack Uri
        /// </summary>
        /// <param name="relativeFile"></param>
        /// <returns></returns>
        public static Uri MakePackUri(string relativeFile)
        {
            // GetExecutingAssembly is the assembly holding this code, so this overload always
            // targets that assembly rather than the caller's.
            return MakePackUri(relativeFile, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Makes pack Uri
        /// </summary>
        /// <param name="relativeFile"></param>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static Uri MakePackUri(string relativeFile, Assembly assembly)
        {
            string? assemblyShortName;
            if (!assemblies.TryGetValue(assembly, out assemblyShortName))
            {
                var assemblyFullName = assembly.ToString();
                // Assembly.ToString yields the full display name, whose text before the first
                // comma is the simple name.
                assemblyShortName = assemblyFullName.Split(',')[0];
                assemblies.Add(assembly, assemblyShortName);
            }
            string uriString = "pack://application:,,,/" + assemblyShortName + ";component/" + relativeFile;
            return new Uri(uriString);
        }
    }
}
