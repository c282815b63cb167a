/*
 * A path shape that orders against other path elements and exposes its geometry and effective
 * transform.
 */
using Calretec.Engine.Models;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IPathElement
    {
        int Compare(IPathElement other);

        Matrix GetEffectiveRenderTransform();

        PathGeometry PathGeometry { get; set; }
    }
}
