/*
 * Keeps a process-wide table of objects keyed by URI string, capped at 300 entries, with every
 * access done under a lock on the table. Adding keeps the first value stored for a key. When the
 * table is full, entries holding WeakReferences whose targets were collected are pruned, and if it
 * stays full the new value is dropped without notice. Lookups return the stored object as is, or
 * null when the key is absent.
 */
using System;
using System.Collections;

namespace Calretec.Imaging.BitmapSources
{
    public static class FrameCache
    {
        private static Hashtable m_imageCache = new Hashtable();

        private static int m_maxCache = 300;

        public static void AddToImageCache(string uri, object obj)
        {
            CheckingTable(uri, obj, m_imageCache);
        }

        public static void RemoveFromImageCache(string uri)
        {
            CheckingTable(uri, m_imageCache);
        }

        /// <summary>
        /// Returns whatever was stored, which may be a WeakReference that the caller has to unwrap.
        /// </summary>
        public static object CheckImageCache(string uri)
        {
            return FromCache(uri, m_imageCache);
        }

        private static void CheckingTable(string key, object value, Hashtable table)
        {
            lock (table)
            {
                if (table.Contains(key))
                {
                    return;
                }
                // Pruning only runs when the count is exactly at the cap, and only entries stored
                // as WeakReference can be reclaimed; other values stay until they are removed
                // explicitly.
                if (table.Count == m_maxCache)
                {
                    // Keys are collected first and removed afterwards because the table cannot be
                    // changed while it is being enumerated.
                    var arrayList = new ArrayList();
                    foreach (DictionaryEntry entry in table)
                    {
                        var weakReference = entry.Value as WeakReference;
                        if (weakReference != null && weakReference.Target == null)
                        {
                            arrayList.Add(entry.Key);
                        }
                    }
                    foreach (object obj in arrayList)
                    {
                        table.Remove(obj);
                    }
                }
                if (table.Count == m_maxCache)
                {
                    return;
                }
                table[key] = value;
            }
        }

        private static void CheckingTable(string key, Hashtable table)
        {
            lock (table)
            {
                if (!table.Contains(key))
                {
                    return;
                }
                table.Remove(key);
            }
        }
        
        private static object FromCache(string key, Hashtable table)
        {
            object result;
            lock (table)
            {
                result = table[key];
            }
            return result;
        }
    }
}
