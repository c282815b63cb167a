/*
 * Lets a tree node supply its thumbnail as a System.Drawing Bitmap.
 */
using System.Drawing;

namespace uCoreServices.TreeView
{
    public interface ITreeNodeWithBitmap
    {
        Bitmap GetThumbnail();
    }
}
