/*
 * Dictionary helper that deletes every entry whose value satisfies a predicate and returns how
 * many entries it removed.
 */
using uStorage;
using System.Linq;
using System.Collections.Generic;
using System;
using uCoreServices;
using uStorage.Data.Albums;
using GraphicProcessor;
using uStorage.Data;
using uCoreServices.Logger;
using System.Security.Policy;

namespace uStorage
{
    public static class ElementExtensions
    {
        public static int RemoveAll(this Dictionary<int, uStorage.Data.DbBase> list, Predicate<uStorage.Data.DbBase> match)
        {
            // Matches are copied into a list first, so the dictionary is not changed while the
            // Where query is still reading it. For example, 5 entries with 2 matches returns 2 and
            // leaves 3.
            var findAll = list.Where((KeyValuePair<int, uStorage.Data.DbBase> o) => match(o.Value)).ToList();
            findAll.ForEach((KeyValuePair<int, uStorage.Data.DbBase> o) => list.Remove(o.Key));
            return findAll.Count;
        }
    }
}
