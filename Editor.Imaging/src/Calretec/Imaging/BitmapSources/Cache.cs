/*
 * Maps string keys to objects under a lock on the internal table, with a capacity set at
 * construction. When a new key arrives while the table is full, entries whose WeakReference values
 * have lost their targets are evicted first. If that frees no room, the new entry is dropped
 * without notice. Existing keys are always overwritten, whatever the size.
 */
using System.Collections;
using System.Collections.Generic;

namespace Calretec.Imaging.BitmapSources
{
    public class Cache
    {
        private Hashtable _cache = new Hashtable();
        private int _maxCacheSize = 300;

        public Cache(int capacity = 300)
        {
            SetCapacity(capacity);
        }

        public int MAX_CACHE_SIZE
        {
            get
            {
                return _maxCacheSize;
            }
        }

        private void SetCapacity(int capacity)
        {
            _maxCacheSize = capacity;
        }

        /// <summary>
        /// Example with capacity 2, holding key a with a dead WeakReference and key b: adding c
        /// removes a and stores c. If every value is alive or is not a WeakReference, c is not
        /// stored.
        /// </summary>
        public void AddToCache(string uri, object obj)
        {
            lock (_cache)
            {
                if (!_cache.Contains(uri))
                {
                    if (_cache.Count == MAX_CACHE_SIZE)
                    {
                        // Keys are collected first and removed afterwards, because a Hashtable
                        // cannot be changed while it is being enumerated.
                        ArrayList keys = new ArrayList();

                        foreach (DictionaryEntry de in _cache)
                        {
                            System.WeakReference weakRef = de.Value as System.WeakReference;
                            if ((weakRef != null) && (weakRef.Target == null))
                            {
                                keys.Add(de.Key);
                            }
                        }
                        foreach (object key in keys)
                        {
                            _cache.Remove(key);
                        }
                    }
                    if (_cache.Count == MAX_CACHE_SIZE)
                    {
                        return;
                    }
                    _cache[uri] = obj;
                }
                else
                {
                    _cache[uri] = obj;
                }
            }
        }
        public void RemoveFromCache(string uri)
        {
            lock (_cache)
            {
                if (!_cache.Contains(uri))
                {
                    return;
                }
                _cache.Remove(uri);
            }
        }
        /// <summary>
        /// Returns null for an unknown key, as the Hashtable indexer does. A stored WeakReference
        /// is returned as it is, so the caller must read its Target.
        /// </summary>
        public object CheckCache(string uri)
        {
            lock (_cache)
            {
                return _cache[uri];
            }
        }
    }
}
