using System.Collections;

namespace ImageTiler
{
    internal sealed partial class ImageTileLoader
    {
        /// <summary>
        /// The loader stores no items: reads give null and writes are ignored, like its other
        /// pseudo members.
        /// </summary>
        object IList.this[int index]
        {
            get { return null; }
            set { }
        }
    }
}
