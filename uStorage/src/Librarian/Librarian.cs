/*
 * Holds a library Instance and puts its create, load, save and path-check methods under one shared
 * lock, so these calls run one at a time across threads. SaveLibrary refuses a path that
 * IsValidLibraryOnPath reports as holding a library, while SaveAndOverwriteLibrary makes no such
 * check.
 */
using GraphicProcessor;
using ProtoBuf;
using System;
using System.Security.Cryptography;

namespace uStorage.Librarian
{
    public class Librarian
    {
        Instance instance;

        [NonSerialized]
        object lock_object = new object();

        public Librarian()
        {
            instance = null;
        }


        public Instance Instance
        {
            get => this.instance;
        }

        public void CreateEmptyLibrary()
        {
            lock (lock_object)
            {
            }
        }

        public void LoadLibrary( string path )
        {
            lock (lock_object)
            {
            }
        }
        public void SaveLibrary( string path )
        {
            lock (lock_object)
            {
                // IsValidLibraryOnPath takes the same lock again; C# locks are reentrant for the
                // thread that holds them, so this does not deadlock.
                if (IsValidLibraryOnPath( path ))
                {
                    throw new PathContainsLibraryAlreadyException();
                }
            }
        }
        public void SaveAndOverwriteLibrary( string path )
        {
            lock (lock_object)
            {
            }
        }
        public bool IsValidLibraryOnPath( string path )
        {
            lock (lock_object)
            {
            }

            return false;
        }
    }
}
