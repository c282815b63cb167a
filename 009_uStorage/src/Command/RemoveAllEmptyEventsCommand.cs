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
        public RemoveAllEmptyEventsCommand() : base()
        {
            _params = new List<object>();
        }
        internal override void Execute()
        {
            // Collects candidate events three ways: start month above DateTime.MinValue.Day (1),
            // start year beyond two years ahead, or blank name.
            List<int> keys = Library.AllObjects().Where(a => a is Event && (a as Event).EventStartMonth > DateTime.MinValue.Day).Select(a => a.ObjID).ToList();
            List<int> keys2 = Library.AllObjects().Where(a => a is Event && (a as Event).EventStartYear > DateTime.Now.AddYears(2).Year).Select(a => a.ObjID).ToList();
            List<int> keys3 = Library.AllObjects().Where(a => a is Event && string.IsNullOrWhiteSpace((a as Event).Name)).Select(a => a.ObjID).ToList();

            // Distinct drops an event matched by more than one query, so each ID is looked up
            // once.
            Dictionary<int, List<IThumbObject>> eventIDsWithFiles = PictureFileParent_GetFilesInGroups(keys.Concat(keys2).Concat(keys3).Distinct().ToList());

            List<int> emptyEventIDs = eventIDsWithFiles.Where(a => a.Value.Count == 0).Select(a => a.Key).ToList();

            // Links to the empty events go first, so no link is left pointing at a removed group.
            Library.Links.RemoveAll(c => emptyEventIDs.Contains(c.GroupID));

            foreach (int newid in emptyEventIDs)
            {
                DbPhysical ev = (DbPhysical)Obj(newid);
                Obj_Remove(ev);
                // Obj_Remove may already drop the entry; the key check keeps the second removal
                // from acting on a missing ID.
                if (Library.Objects.ContainsKey(newid))
                    Library.Objects.Remove(newid);
            }
        }
    }
}
