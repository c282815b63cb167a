/*
 * Deletes events that group no files. Candidate event IDs are gathered by two start-date tests and
 * a blank-name test. The executor then reports which of those events group any files, and the
 * links, album data and records of events with none are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices;
using uCoreServices.Interfaces;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveAllEmptyEventsCommand : BaseCommand
    {
        public RemoveAllEmptyEventsCommand() : base(null)
        {
            args = new List<object>();
        }
        internal override void ExecuteCore()
        {
            List<int> keys = executor.Library.Records.Values.Where(a => a is Event && (a as Event).DtStart.Month > DateTime.MinValue.Day).Select(a => a.ObjID).ToList();
            List<int> futureKeys = executor.Library.Records.Values.Where(a => a is Event && (a as Event).DtStart.Year > DateTime.Now.AddYears(2).Year).Select(a => a.ObjID).ToList();
            List<int> unnamedKeys = executor.Library.Records.Values.Where(a => a is Event && string.IsNullOrWhiteSpace((a as Event).Name)).Select(a => a.ObjID).ToList();

            // The three candidate lists can overlap, so Distinct keeps each event ID once before
            // the file lookup.
            Dictionary<int, List<IThumbObject>> eventIDsWithFiles = executor.PictureFileParent_GetFilesInGroups(keys.Concat(futureKeys).Concat(unnamedKeys).Distinct().ToList());

            // Only events whose group came back with zero files are deleted, whichever test picked
            // them as candidates.
            List<int> emptyEventIDs = eventIDsWithFiles.Where(a => a.Value.Count == 0).Select(a => a.Key).ToList();

            // Links whose A side is one of the emptied events are removed before the events
            // themselves are taken out.
            executor.Library.Links.RemoveAll(c => emptyEventIDs.Contains(c.A));

            foreach (int newid in emptyEventIDs)
            {
                DbPhysical ev = (DbPhysical)executor.Obj(newid);
                executor.RemoveAlbumFromDB(ev as PictureFileParent);
                // The ContainsKey check means an ID already absent from Records is skipped rather
                // than removed.
                if (executor.Library.Records.ContainsKey(newid))
                    executor.Library.Records.Remove(newid);
            }
        }
    }
}
