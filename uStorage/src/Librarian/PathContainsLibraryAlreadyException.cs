/*
 * Thrown by Librarian.SaveLibrary when the target path already holds a library.
 */
using System;
using uStorage.Data;

namespace uStorage.Librarian
{
    public class PathContainsLibraryAlreadyException : Exception
    {
    }
}
