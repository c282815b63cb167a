/*
 * Lists subdirectories. A full-depth search walks the tree itself, skipping reparse points and
 * unreadable folders instead of throwing, while a single-level search uses the standard call.
 */
namespace Calretec.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class DirectoryUtil
    {
        // Recursive search which stops at reparse points.
        private static bool RecursiveGetDirectories(string path, string searchPattern, List<string> result)
        {
            try
            {
                // Get the attributes for the directory.
                if ((File.GetAttributes(path) & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                {
                    foreach (var subDirectory in Directory.GetDirectories(path, searchPattern))
                    {
                        List<string> subResult = new List<string>();
                        // Each child fills its own list, so a subtree that throws is dropped
                        // whole: the child and everything under it are added only when its
                        // recursion returned true.
                        if (RecursiveGetDirectories(subDirectory, searchPattern, subResult))
                        {
                            result.Add(subDirectory);
                            result.AddRange(subResult);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static string[] GetDirectories(string path, string searchPattern, SearchOption option)
        {
            if (option == SearchOption.AllDirectories)
            {
                // Use the reparse-point-aware, exception-catching version of getting all subdirectories.
                List<string> result = new List<string>();
                // The root's bool is ignored, so a missing or unreadable root yields an empty
                // array, whereas the single-level branch throws.
                RecursiveGetDirectories(path, searchPattern, result);
                return result.ToArray();
            }
            else
            {
                // Otherwise just invoke the standard GetDirectories method.
                return Directory.GetDirectories(path, searchPattern);
            }
        }
    }
}
