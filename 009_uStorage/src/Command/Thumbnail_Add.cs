using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Thumbnail_Add : BaseCommand
    {
        public Thumbnail_Add(byte[] array) : base()
        {
            _params = new List<object>() { array };
        }
        internal override void Execute()
        {
            // Only one waiting image is held; a new one replaces the old.
            Library.WaitImage = _params[0] as byte[];           
        }
    }
}
