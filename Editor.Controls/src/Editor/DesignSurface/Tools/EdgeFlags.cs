namespace Editor.DesignSurface.Tools
{
    using System;

    /// <summary>
    /// Describes the edge flags used for SceneElement resizing.
    /// </summary>
    [Flags]
    public enum EdgeFlags
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Left
        /// </summary>
        Left = 1,
        /// <summary>
        /// Left or Right
        /// </summary>
        LeftOrRight = Left | Right,
        /// <summary>
        /// Right
        /// </summary>
        Right = 4,
        /// <summary>
        /// Top
        /// </summary>
        Top = 2,
        /// <summary>
        /// Top Left
        /// </summary>
        TopLeft = Top | Left,
        /// <summary>
        /// Top or Bottom
        /// </summary>
        TopOrBottom = Top | Bottom,
        /// <summary>
        /// Top Right
        /// </summary>
        TopRight = Top | Right,
        /// <summary>
        /// Bottom
        /// </summary>
        Bottom = 8,
        /// <summary>
        /// Bottom Left
        /// </summary>
        BottomLeft = Left | Bottom,
        /// <summary>
        /// Bottom Right
        /// </summary>
        BottomRight = Bottom | Right,
        /// <summary>
        /// All
        /// </summary>
        All = Left | Right | Top | Bottom
    }
}
