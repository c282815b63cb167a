/*
 * Declares a callback signature for reporting the progress of a directory copy.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace uStorage
{
    public delegate void DirectoryCopyingProgress(int completed, int total);
}
