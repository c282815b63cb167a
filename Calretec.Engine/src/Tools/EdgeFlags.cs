/*
 * Flag bits naming rectangle edges, with the same values as HandleFlags without Move; All is 15,
 * meaning every edge.
 */
using System;

namespace Calretec.Engine.Tools
{
    [Flags]
    public enum EdgeFlags
    {
        None = 0,
        Left = 1,
        Top = 2,
        TopLeft = Top | Left,
        Right = 4,
        LeftOrRight = Left | Right,
        TopRight = Top | Right,
        Bottom = 8,
        BottomLeft = Bottom | Left,
        TopOrBottom = Top | Bottom,
        BottomRight = Bottom | Right,
        All = TopLeft | TopRight | BottomLeft | BottomRight
    }
}
