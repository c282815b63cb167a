/*
 * Flag bits naming which box edges a handle affects; corners and pairs are bit combinations.
 */
using System;

namespace Calretec.Engine.Tools.Behaviors
{
    [Flags]
    public enum HandleFlags
    {
        Move        = 0x10,

        None        = 0x00,
        Left        = 0x01,
        Top         = 0x02,
        TopLeft     = Top | Left,
        Right       = 0x04,
        LeftOrRight = Left | Right,
        TopRight    = Top | Right,
        Bottom      = 0x08,
        BottomLeft  = Bottom | Left,
        TopOrBottom = Top | Bottom,
        BottomRight = Bottom | Right,
        /// <summary>
        /// All is 0x0F, so it excludes Move, which must be tested separately.
        /// </summary>
        All         = TopLeft | TopRight | BottomLeft | BottomRight
    }
}
