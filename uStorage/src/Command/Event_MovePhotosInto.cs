/*
 * Reassigns pictures to a target event. For each picture it unlinks every event parent,
 * recalculates that event's dates, clears the picture's tag and links it to the target; the
 * target's dates are recalculated once more at the end.
 */
using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage.Command
{
    public class Event_MovePhotosInto : BaseCommand
    {
        /// <summary>
        /// Ставит указанным фоткам новый параметр EventID
        /// </summary>
        /// <param name="target">Ивент, в который будут унесены фотки</param>
        /// <param name="photos">Фотографии</param>
        public Event_MovePhotosInto(Event target, List<PictureFile> photos) : base(null)
        {
            args = new List<object>() { target.ObjID, ToIDs(photos) };
        }

        internal override void ExecuteCore() // Real execution
        {
            foreach (var item in ToPictureFiles(args[1] as List<int>))
            {
                foreach(var parent in executor.PictureFile_GetParents(item))
                {
                    if(parent is Event)
                    {
                        // Unlinking comes before the recalculation, so the old event's dates are
                        // computed without the moved picture; a picture already in the target is
                        // also removed here and then relinked.
                        executor.linkManager.RemoveFromParent(new List<PictureFile>() { item }, (Event)parent);
                        executor.Event_RecalcDates((Event)parent);
                    }
                }
                executor.PictureFile_SetTag(item, false);
                executor.linkManager.AddToParent(item, GetEvent(args[0]));
            }
            // Done after the loop, so the target's dates cover all the added pictures.
            executor.Event_RecalcDates(GetEvent(args[0]));
        }
    }
}
