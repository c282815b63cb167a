using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Conversion of Event to Album 
    /// </summary>
    public class Event_Convert : BaseCommand
    {
        public Event_Convert(Event source, Album targetAlbum) : base(null)
        {
            // Stores targetAlbum.ID rather than ObjID, and that value is then resolved as an
            // object ID.
            args = new List<object>() { source.ObjID, targetAlbum.ID };
        }

        internal override void ExecuteCore() // Real execution
        {
            executor.ConvertEventToAlbum(GetEvent(args[0]), this.GetAlbum((int)this.args[1]));
        }
    }
}
