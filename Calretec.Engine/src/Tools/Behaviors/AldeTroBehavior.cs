/*
 * Describes a host that gives tool behaviors the active document, view and view model, lists its
 * elements and hit-tests them at a pointer position. It also defines an element contract that
 * carries bounds, scale, translation, angle, size and a render transform with its origin.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Models;
using Calretec.Engine.Views;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IAldeTroBehavior
    {
        ToolBehaviorContext ToolBehaviorContext { get; }

        EngineDocument ActiveDocument { get; }

        EngineView ActiveView { get; }

        EngineViewModel ActiveViewModel { get; }

        IList<IAldeTroElement> GetElements();

        /// <summary>
        /// Both filters are optional, so a caller may pass only the point, and a single element
        /// comes back, unlike GetElementsAtPoint.
        /// </summary>
        IAldeTroElement GetSelectableElementAtPoint(Point pointerPosition, bool selectedOnly = false, IList<IAldeTroElement> ignoredElements = null);

        List<IAldeTroElement> GetElementsAtPoint(Point pointerPosition);

        IAldeTroElement SelectedItem { get; set; }
        /// <summary>
        /// SelectedItem and EditingItem are separate settable slots.
        /// </summary>
        IAldeTroElement EditingItem { get; set; }
    }

    public interface IAldeTroElement
    {
        Rect Bounds { get; }
        Rect BoundsInParent { get; }

        double ScaleX { get; set; }
        double ScaleY { get; set; }

        double TranslateX { get; set; }
        double TranslateY { get; set; }

        double Angle { get; set; }

        double Width { get; set; }
        double Height { get; set; }

        CompositeTransform RenderTransform { get; }

        Matrix GetEffectiveRenderTransform();

        Point RenderTransformOrigin { get; }

        Point GetRenderTransformOriginInElementCoordinates();
    }
}
