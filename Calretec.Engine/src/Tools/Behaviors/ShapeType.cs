/*
 * Shape kinds from Background (0) through None (7), so member order fixes each value.
 */
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    public enum ShapeType
    {
        Background,
        Rectangle,
        Ellipse,
        Clipart,
        Foreground,
        Image,
        Text,
        None
    }
}
