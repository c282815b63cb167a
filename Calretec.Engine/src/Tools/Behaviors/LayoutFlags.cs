/*
 * Layout property flags; Bounds is 0x0F, and All (0x7F) also sets three higher unnamed bits.
 */
using System;

namespace Calretec.Engine.Tools.Behaviors
{
    [Flags]
    public enum LayoutFlags
    {
        None    = 0x00,

        Width   = 0x01,
        Height  = 0x02,
        Size    = Width | Height,

        Left    = 0x04,
        Top     = 0x08,
        Bounds  = Left | Top | Size,
        All     = 0x7F
    }

}
