/*
 * Runs a text query over the photo library and returns thumbnail objects for everything it
 * matches. GetThumbByString normalises the query, and Search splits it on commas into terms.
 * Search intersects the per-term results, or unites them with weights when the query is wrapped in
 * the group markers, and subtracts any part that starts with the exclude marker. SearchTerm
 * gathers hits for one term from events, folders, albums, picture names, descriptions, the keyword
 * and name indexes, camera models, years, weekdays, persons and holidays. Hits from
 * Safe_GetAllAllClosed are dropped, the rest are ordered, and the found objects are deduplicated
 * before conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices.Interfaces;
using uStorage.Data;
using uStorage.Data.Albums;
using uCoreServices.Logger;
using Calretec.BusinessLogic.Holidays;

namespace uStorage
{
    public class GlobalSearch
    {
        /// <summary>
        /// Sunday to Saturday in the same order as DayOfWeek's values 0 to 6, so an index into
        /// weekDayNames casts straight back to a DayOfWeek.
        /// </summary>
        private static List<DayOfWeek> weekDays;
        private static List<string> weekDayNames;
        private readonly InstanceExecutor executor;

        static GlobalSearch()
        {
            weekDays = new List<DayOfWeek>(new DayOfWeek[] { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday });
            weekDayNames = weekDays
                .Select(day => day.ToString().ToLower()).ToList();
        }

        public GlobalSearch(InstanceExecutor  executor)
        {
            this.executor = executor;
        }

        public List<IThumbObject> GetThumbByString(string str)
        {
            // Replace does not handle overlapping matches, so it is repeated until none remain:
            // "@@@" becomes "@ @@" and then "@ @ @".
            while (str.IndexOf("@@") != -1)
                str = str.Replace("@@", "@ @");

            // Search returns a deferred sequence, so Any runs the whole query once and the
            // projection below runs it again.
            var collection = Search(str);
            if (!collection.Any())
                return new List<IThumbObject>();

            // Several hits can point to the same object, such as one picture found both by name
            // and by keyword; Distinct on Found keeps each object once.
            return new List<IThumbObject>(InstanceExecutor.ThumbObjectsOf(collection.Select(n => n.Found).Distinct()));
        }


        private IEnumerable<SearchHit> Search(string str)
        {
            IEnumerable<SearchHit> collection = new List<SearchHit>();

            // In union mode a hit needs to match any one term rather than every term, and the
            // ordering below uses the hit weights first.
            var isUnion = str.StartsWith("GROUP_OPEN") && str.EndsWith("GROUP_CLOSE") && str.Length > 2;
            if (isUnion)
                str = str.Substring(1, str.Length - 2);

            var parts = str.Split(',');
            if (parts.Length == 0)
                return collection;

            // When the first term is an exclusion there is nothing yet to subtract from. The
            // starting set is every picture and event, plus the folders and albums that match the
            // term, and the term's own hits are then removed.
            var first = parts[0];
            if (first.StartsWith("EXCLUDE_PREFIX"))
            {
                first = first.Substring(1, first.Length - 1);
                var excluded = SearchTerm(first);
                collection = executor.Library.GetPictures().Select(n => new SearchHit(n))
                    .Concat(executor.EventSet_Events(executor.EventsSet).Select(n => new SearchHit(n)))
                    .Concat(SearchFolders(executor.Folder_FoldersWithOutProtected(executor.RootFolder).ToArray(), first))
                    .Concat(SearchAlbums(new[] { executor.RootFolder }, first));
                collection = collection.Except(excluded, new SearchHitEqualityComparer());
            }
            else
            {
                collection = SearchTerm(first);
            }

            // Each later part changes the set. An exclusion subtracts its hits, and a plain term
            // is intersected with it, or united in union mode. For "cat,2015" only the hits of the
            // first term that are also found for the second are kept.
            for (var i = 1; i < parts.Length; i++)
            {
                if (parts[i].StartsWith("EXCLUDE_PREFIX"))
                {
                    collection = collection.Except(SearchTerm(parts[i].Substring(1, parts[i].Length - 1)), new SearchHitEqualityComparer());
                }
                else
                {
                    var found = SearchTerm(parts[i]);
                    if (isUnion)
                    {
                        // Before merging, each item already present has its Weight raised, so
                        // items matched by more alternatives rank higher.
                        foreach (var item in found)
                        {
                            var existing = collection.FirstOrDefault(n => n.Found == item.Found);
                            if (existing != null)
                                existing.Weight++;
                        }
                        collection = collection.Union(found, new SearchHitEqualityComparer());
                    }
                    else
                    {
                        collection = collection.Intersect(found, new SearchHitEqualityComparer());
                    }
                }
            }

            // The filter runs after all terms are combined, so no union or intersection can bring
            // back a hit whose Id is among the IDs from Safe_GetAllAllClosed.
            var closedIds = executor.Safe_GetAllAllClosed().Select(n => n.ID);
            collection = collection.Where(n => !closedIds.Contains(n.Id));

            // Hits matched by more alternatives come first; the hit order breaks ties.
            if (isUnion)
                collection = collection
                    .OrderByDescending(n => n.Weight)
                    .ThenBy(n => n, new SearchHitWeightComparer());
            else
                collection = collection.OrderBy(n => n, new SearchHitWeightComparer());

            return collection;
        }

        /// <summary>
        /// Collects hits for a single term from every source in turn. The same object can be added
        /// more than once with different weights, and the duplicates are left to the caller's
        /// Distinct or set operations.
        /// </summary>
        private List<SearchHit> SearchTerm(string str)
        {
            // finalizing string
            var ts = new List<SearchHit>();
            // Every comparison below uses this lowercased, trimmed form, so matching ignores case
            // wherever the other side is lowercased too.
            str = str
                .ToLower()
                .Trim();

            // tags with predicates
            if (str.Contains("*"))
            {
                // The number of stars sets a minimum: ">**" matches pictures with at least two
                // single tags, "<*" pictures with at least one person, and "**" pictures with at
                // least two IPTC keywords. A string that contains a star always has a character at
                // str[0]. The term still goes through the searches below with its stars in place.
                var count = str.Count(n => n == '*');
                if (str[0] == '>')
                {
                    ts.AddRange(executor.Library.GetPictures()
                        .Where(ps => ps.SingleTags.Count >= count)
                        .Select(n => new SearchHit(n)));
                }
                else if (str[0] == '<')
                {
                    ts.AddRange(executor.Library.GetPictures()
                        .Where(n => n.Persons.Count >= count)
                        .Select(n => new SearchHit(n)));
                }
                else
                {
                    ts.AddRange(executor.Library.GetPictures()
                        .Where(n => n.MetaDataArray.IPTC_Keywords.Count >= count)
                        .Select(n => new SearchHit(n)));
                }
            }

            // events
            ts.AddRange(executor.EventSet_Events(executor.EventsSet)
                .Where(n =>
                    n.Name.ToLower().Contains(str)
                    || n.Description.ToLower().Contains(str)
                    || n.Comment.ToLower().Contains(str))
                .Select(n => new SearchHit(n)));

            // folders
            ts.AddRange(SearchFolders(executor.Folder_FoldersWithOutProtected(executor.RootFolder).ToArray(), str));
            ts.AddRange(SearchAlbums(new[] { executor.RootFolder }, str));

            // Name matches are given weight 100, while description and keyword-index matches get
            // 50.
            ts.AddRange(executor.Library.GetPictures().Where(n =>
                    n.Name.ToLower().Contains(str))
                .Select(n => new SearchHit(n, 100)));

            ts.AddRange(executor.Library.GetPictures().Where(n =>
                    n.Description.ToLower().Contains(str))
                .Select(n => new SearchHit(n, 50)));

            // Picture IDs from the keyword index are kept only while a picture with that ID is
            // still in the library, and each one is then resolved to its picture with First.
            ts.AddRange(executor.Library.Index.KeywordPictureIds(str, true)
                .Where(n => executor.Library.GetPictures().FirstOrDefault(m => m.ID == n) != null)
                .Select(n => new SearchHit(executor.Library.GetPictures().First(m => m.ID == n), 50)));


            // NameIndex keys that contain the term yield pairs whose Key is a picture ID and whose
            // Value, cast to int, becomes that hit's weight. IDs with no matching library picture
            // are skipped.
            var dates = executor.Library.Index.NameIndex.Where(ps => ps.Key.ToLower().IndexOf(str) != -1)
                .SelectMany(n => n.Value)
                .Where(n => executor.Library.GetPictures().FirstOrDefault(m => m.ID == n.Key) != null)
                .ToList();
            ts.AddRange(dates
                .Select(n => new SearchHit(executor.Library.GetPictures().First(m => m.ID == n.Key), (int)n.Value)));

            try
            {
                // This compares the stored model with the lowercased term exactly, so it matches
                // only models stored in lowercase, and the substring search below covers the rest.
                // An exception in either camera query is logged and the term's other results are
                // kept.
                ts.AddRange(executor.Library.GetPictures()
                    .Where(n => n.MetaDataArray.EXIF_CameraModel == str)
                    .Select(n => new SearchHit(n)));
            }
            catch (Exception ex)
            {
                Logger.Append("error 3001");
                Logger.Append(ex.ToString());
            }

            try
            {
                ts.AddRange(executor.Library.GetPictures()
                    .Where(n => n.MetaDataArray.EXIF_CameraModel != null &&
                        n.MetaDataArray.EXIF_CameraModel
                        .ToLower().IndexOf(str) != -1)
                    .Select(n => new SearchHit(n)));
            }
            catch (Exception ex)
            {
                Logger.Append("error 3000");
                Logger.Append(ex.ToString());
            }
            
            ts.AddRange(executor.Library.Index.CameraModelPictures(str).Select(n => new SearchHit(n)));

            // Only 1901 to 2099 count as a year. For 2015 the range runs from midnight on 1
            // January to 23:59 on 31 December of that year, and both the pictures and the events
            // in that range are added.
            if (int.TryParse(str, out var year))
            {
                if (year > 1900 && year < 2100)
                {
                    var start = new DateTime(year, 1, 1);
                    var end = new DateTime(year + 1, 1, 1)
                        .AddMinutes(-1);
                    ts.AddRange(executor.PicturesBetweenDates(start, end).Select(n => new SearchHit(n)));
                    ts.AddRange(executor.EventSet_GetEventsByDates(executor.EventsSet, start, end).Select(n => new SearchHit(n)));
                }
            }
            

            // "monday" sits at index 1 and casts to DayOfWeek.Monday. Every DateIndex key falling
            // on that weekday then contributes its picture IDs.
            if (weekDayNames.IndexOf(str) >= 0)
            {
                var dayOfWeek = (DayOfWeek)weekDayNames.IndexOf(str);
                var ids = executor.Library.Index.DateIndex.Keys
                    .Where(n => n.DayOfWeek == dayOfWeek)
                    .SelectMany(n => executor.Library.Index.DateIndex[n].Keys)
                    .Where(n => executor.Library.GetPictures().FirstOrDefault(m => m.ID == n) != null)
                    .ToList();
                ts.AddRange(ids
                    .Select(n => new SearchHit(executor.Library.GetPictures().First(m => m.ID == n))));
            }

            try
            {
                // For each person whose name contains the term, every picture that lists that
                // person's ID in SinglePersons is added. Persons with a null name are skipped.
                executor.Faces_GetPersons().Where(n => n.Name!= null 
                    && n.Name.ToLower().IndexOf(str) >=0)
                    .ForEach(n =>
                    ts.AddRange(executor.Library.GetPictures()
                    .Where(m => m.SinglePersons != null && m.SinglePersons.Contains(n.ID))
                    .Select(m => new SearchHit(m)))
                    );
            }
            catch (Exception ex)
            {
                Logger.Append("error 0011");
                Logger.Append(ex.ToString());
            }

            //holidays
            ts.AddRange(SearchHolidays(str));

            return ts;
        }




        /// <summary>
        /// Terms shorter than five characters return no holiday hits. Pictures are grouped by
        /// creation year, and each year that HolidayEngine has data for maps its pictures against
        /// the term under the family holiday filter. The returned groups are then flattened into
        /// hits.
        /// </summary>
        private List<SearchHit> SearchHolidays(string sd)
        {
            if (sd.Length >= 5)
            {
                var years = new Dictionary<int, List<ICalendarObject_2>>();
                foreach (var pf in executor.Library.GetPictures())
                {
                    if (!years.ContainsKey(pf.CreationTime.Year))
                        years.Add(pf.CreationTime.Year, new List<ICalendarObject_2>());
                    years[pf.CreationTime.Year].Add(pf);
                }
                {
                    var holidayGroups = new List<HolidayGroup>();
                    foreach (var i in years.Keys)
                        if(HolidayEngine.Years != null && HolidayEngine.Years.ContainsKey(i))
                    {
                        var holidays = HolidayEngine.Years[i]
                            .Map(years[i], uCoreServices.Settings.ProjectSettings.Family.HolidayFilter, sd);
                        holidayGroups.AddRange(holidays.Values);
                    }
                    return holidayGroups.SelectMany(n => n).Select(n => new SearchHit(n)).ToList();
                }
            }
            return new List<SearchHit>();
        }

        /// <summary>
        /// Works depth-first: matches at this level are added before recursing into each folder's
        /// unprotected subfolders, so a match at any depth is found.
        /// </summary>
        private List<SearchHit> SearchFolders(IEnumerable<Folder> folders, string str)
        {
            var collection = new List<SearchHit>();

            collection.AddRange(folders.Where(n =>
                n.Name.ToLower().Contains(str) ||
                n.Name.Contains(str))
                .Select(n => new SearchHit(n)));


            collection.AddRange(folders.SelectMany(n =>
                SearchFolders(executor.Folder_FoldersWithOutProtected(n), str)));


            return collection;

        }
        /// <summary>
        /// For each given folder, the albums directly inside it whose lowercased name contains the
        /// term are added, and the search then repeats in each unprotected subfolder. Starting from
        /// the root folder covers the whole tree.
        /// </summary>
        private List<SearchHit> SearchAlbums(IEnumerable<Folder> albums, string search)
        {
            var collection = new List<SearchHit>();
            albums.ForEach(oneAlbum =>
            {
                Func<AlbumBase, bool> condition = (n) =>
                {
                    return n.Name.ToLower().Contains(search);
                };

                // тут поиск по дочерним
                collection.AddRange(executor.Folder_AlbumsWithOutProtected(oneAlbum)
                    .Where(condition)
                    .Select(n => new SearchHit(n)));
            });

            collection.AddRange(albums.SelectMany(n =>
                SearchAlbums(executor.Folder_FoldersWithOutProtected(n), search)));

            return collection;
        }
    }
}
