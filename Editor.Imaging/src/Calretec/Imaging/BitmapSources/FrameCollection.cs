/*
 * A plain list of Frame objects with no behavior of its own.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.BitmapSources
{
    public class FrameCollection : List<Frame>
    {
        public FrameCollection()
        {
        }
    }
}
