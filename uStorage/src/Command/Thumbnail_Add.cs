/*
 * Stores the given byte array as the library's WaitImage. The array is assigned by reference, so
 * later changes by the caller show through.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Thumbnail_Add : BaseCommand
    {
        public Thumbnail_Add(byte[] array) : base(null)
        {
            args = new List<object>() { array };
        }
        internal override void ExecuteCore()
        {
            executor.Library.WaitImage = args[0] as byte[];           
        }
    }
}
