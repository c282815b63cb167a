/*
 * Draws the on-canvas guides for the desaturate tool in one of three layouts, chosen by the
 * behavior's DesaturateStyle. Gradient shows start, end and two mid lines with their handles.
 * Radial shows a circle with an optional feather ring and a red mask. Painting shows a brush
 * cursor over earlier strokes. The adorner keeps private copies of the behavior's values: OnLoad
 * fills them all, OnReceivePropertyChanged refreshes them one at a time, and each refresh ends in
 * InvalidateVisual so OnRender redraws from the copies.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;
using Calretec.Imaging;

namespace Calretec.Engine.Adorners;

public class DesaturateAdorner : AdornerBase
{
    #region DesaturateBehavior
    /// <summary>
    /// Backing field for the tracked behavior. It is null whenever the active tool is not a
    /// desaturate tool, and then OnRender draws nothing.
    /// </summary>
    Calretec.Engine.Tools.Behaviors.DesaturateBehavior desaturateBehavior;

    public Calretec.Engine.Tools.Behaviors.DesaturateBehavior DesaturateBehavior
    {
        get { return desaturateBehavior; }
        // Order matters here. OnUnLoad runs while the field still holds the old behavior, so its
        // listeners are removed from the right source. OnLoad runs only after the new value is
        // stored, because it reads through the property.
        set
        {
            if (desaturateBehavior != null)
                OnUnLoad();

            desaturateBehavior = value;

            if (desaturateBehavior != null)
                OnLoad();


            // Redraws even when the new value is null, so the guides of a detached behavior are
            // cleared.
            InvalidateVisual();
        }
    }
    #endregion
    #region Load & UnLoad
    /// <summary>
    /// Copies every mirrored value first, then registers one listener per property name. This way
    /// the fields start in step with the behavior, and each later change for those names reaches
    /// OnReceivePropertyChanged. A property added here must also be added to OnUnLoad and to the
    /// branch chain in OnReceivePropertyChanged.
    /// </summary>
    void OnLoad()
    {
        start = DesaturateBehavior.StartPoint;
        end = DesaturateBehavior.EndPoint;
        mid = DesaturateBehavior.MidPoint;

        center = DesaturateBehavior.Center;
        radius = DesaturateBehavior.Radius;
        feather = DesaturateBehavior.Feather;

        currentAction = DesaturateBehavior.CurrentAction;
        desaturateStyle = DesaturateBehavior.DesaturateStyle;
        showMask = DesaturateBehavior.ShowMask;
        isIdentity = DesaturateBehavior.IsIdentity;

        pointerPosition = DesaturateBehavior.PointerPosition;
        brushSize = DesaturateBehavior.BrushRadius;
        brushFeather = DesaturateBehavior.BrushFeather;
        paintMode = DesaturateBehavior.PaintMode;


        // PropertyChangedEventManager is a weak event manager, so a registered listener does not
        // by itself keep the adorner alive.
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.StartPoint));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.EndPoint));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.MidPoint));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Center));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Radius));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Feather));

        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.DesaturateStyle));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.CurrentAction));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.IsIdentity));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.ShowMask));

        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PointerPosition));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushRadius));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushFeather));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PaintMode));

    }

    /// <summary>
    /// Mirrors OnLoad name for name. A name left out here would keep delivering events from a
    /// behavior that is no longer attached.
    /// </summary>
    void OnUnLoad()
    {
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.StartPoint));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.EndPoint));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.MidPoint));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Center));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Radius));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Feather));

        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.DesaturateStyle));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.CurrentAction));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.IsIdentity));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.ShowMask));

        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PointerPosition));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushRadius));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushFeather));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DesaturateBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PaintMode));

    }

    /// <summary>
    /// Gradient geometry. Start and end anchor the gradient, while mid is a fraction rather than a
    /// point and places both mid lines.
    /// </summary>
    Point start;
    Point end;
    double mid;
    /// <summary>
    /// Radial geometry. Feather is a fraction of radius, so the inner ring sits at radius * (1 -
    /// feather).
    /// </summary>
    Point center;
    double radius;
    double feather;
    
    bool isIdentity;
    bool showMask;

    /// <summary>
    /// Brush cursor state for the painting style; brushSize holds the behavior's BrushRadius.
    /// </summary>
    Point pointerPosition;
    double brushSize;
    double brushFeather;
    PaintMode paintMode;

    /// <summary>
    /// The handle the behavior is currently acting on; OnRender draws that handle with a bold pen.
    /// </summary>
    Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Action currentAction;
    Calretec.Imaging.DesaturateStyle desaturateStyle;


    /// <summary>
    /// The as cast yields null for any other tool type, which detaches the current behavior through
    /// the setter.
    /// </summary>
    protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
    {
        DesaturateBehavior = toolBehavior as Calretec.Engine.Tools.Behaviors.DesaturateBehavior;
    }



    /// <summary>
    /// Returns early when the base class claims the event. Otherwise only the field matching
    /// propertyName is refreshed, but the redraw and the true result happen for any name, including
    /// names outside the chain.
    /// </summary>
    protected override bool OnReceivePropertyChanged(object sender,string propertyName)
    {
        if (base.OnReceivePropertyChanged(sender,propertyName))
            return true;

        if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.StartPoint))
            start = DesaturateBehavior.StartPoint;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PointerPosition))
            pointerPosition = DesaturateBehavior.PointerPosition;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushRadius))
            brushSize = DesaturateBehavior.BrushRadius;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.BrushFeather))
            brushFeather = DesaturateBehavior.BrushFeather;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.PaintMode))
            paintMode = DesaturateBehavior.PaintMode;
        else if(propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.EndPoint))
            end = DesaturateBehavior.EndPoint;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.MidPoint))
            mid = DesaturateBehavior.MidPoint;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Center))
            center = DesaturateBehavior.Center;
        else if(propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Radius))
            radius = DesaturateBehavior.Radius;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.Feather))
            feather = DesaturateBehavior.Feather;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.DesaturateStyle))
            desaturateStyle = DesaturateBehavior.DesaturateStyle;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.CurrentAction))
            currentAction = DesaturateBehavior.CurrentAction;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.IsIdentity))
            isIdentity = DesaturateBehavior.IsIdentity;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DesaturateBehavior.ShowMask))
            showMask = DesaturateBehavior.ShowMask;

        InvalidateVisual();

        return true;
    }
    #endregion

    /// <summary>
    /// Hit testing is off, so pointer input passes through the overlay. The behavior that is active
    /// at construction is attached right away through the setter.
    /// </summary>
    public DesaturateAdorner(EngineView? view,UIElement? adornedElement) : base(view,adornedElement)
    {            
        IsHitTestVisible= false; 

        DesaturateBehavior = ActiveToolBehavior as Calretec.Engine.Tools.Behaviors.DesaturateBehavior;
    }

        
    protected override void OnRender(DrawingContext dc)
    {
        if (DesaturateBehavior == null)
            return;

        // Handle radius is 6 units scaled by InvZoomFactor; for example, InvZoomFactor 0.5 gives
        // 3. It also sets the length of the cursor bars in painting mode.
        var denominator = 6 * InvZoomFactor;

        switch(desaturateStyle)
        {
            case DesaturateStyle.Gradient:
                {
                    // Symbol Line Cross
                    var t = (start - end).Perpendicular();
                    // Normalizing to unit length makes v exactly 10000 units long, so each guide
                    // line extends 10000 units to either side of its anchor point.
                    t.Normalize();

                    var v = t * 10000;

                    // Both mid lines use the same fraction mid, measured from the center of the
                    // start-end segment toward start for m1 and toward end for m2.
                    var openingCenter = start.Midpoint(end);
                    var m1 =openingCenter.Lerp(start, mid);
                    var m2 = openingCenter.Lerp(end, mid);

                    // All shadow strokes are drawn before any white stroke, so the white lines
                    // paint on top of their shadows.
                    dc.DrawLine(WhiteDashedPenShadow, start - v, start + v);
                    dc.DrawLine(WhiteDashedPenShadow, end - v, end + v);
                    dc.DrawLine(WhitePenShadow, start, end);
                    dc.DrawLine(WhitePenShadow, m1 - v, m1 + v);
                    dc.DrawLine(WhitePenShadow, m2 - v, m2 + v);

                    // The line or handle matching currentAction gets the bold pen, which marks
                    // what is being dragged.
                    dc.DrawLine(currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveMidLine1 ? BoldWhitePen : WhitePen, m1 - v, m1 + v);
                    dc.DrawLine(currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveMidLine2 ? BoldWhitePen : WhitePen, m2 - v, m2 + v);
                    dc.DrawLine(currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveGradientStartLine ? BoldWhiteDashedPen : WhiteDashedPen, start - v, start + v);
                    dc.DrawLine(currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveGradientEndLine ? BoldWhiteDashedPen : WhiteDashedPen, end - v, end + v);

                    // Symbol Point Circle
                    dc.DrawLine(WhitePen, start, end);
                    // Three handles: the segment midpoint, tied to MoveGradient, plus start and
                    // end. Each is filled with ShadowBrush here and outlined again below with a
                    // pen chosen by currentAction.
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, start.Midpoint(end), denominator, denominator);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, start, denominator, denominator);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, end, denominator, denominator);

                    dc.DrawEllipse(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveGradient ? BoldWhitePen : WhitePen, start.Midpoint(end), denominator, denominator);
                    dc.DrawEllipse(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveGradientStartPoint ? BoldWhitePen : WhitePen, start, denominator, denominator);
                    dc.DrawEllipse(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.MoveGradientEndPoint? BoldWhitePen : WhitePen, end, denominator, denominator);
                }
                break;

            case DesaturateStyle.Radial:
                {
                    // For example, radius 100 and feather 0.25 give innerRadius 75.
                    var region = new EllipseGeometry(center, radius, radius);
                    var innerRadius = radius * (1 - feather);
                    var freathERegion = new EllipseGeometry(center, innerRadius, innerRadius);


                    // Absolute mapping puts Center and RadiusX/RadiusY in the adorner's own
                    // coordinates, not relative to the rectangle. The gradient stays fully
                    // transparent out to 1 - feather of the radius, then ramps to red at alpha 128
                    // at the edge. The default Pad spread keeps that last color beyond the radius,
                    // so the whole RenderSize rectangle outside the region is tinted.
                    if(showMask)
                    {
                        var brush = new RadialGradientBrush()
                        {
                            GradientStops = new GradientStopCollection()
                            {
                                new GradientStop(Color.FromArgb(0,255,0,0),0),
                                new GradientStop(Color.FromArgb(0,255,0,0),1-feather),
                                new GradientStop(Color.FromArgb(128,255,0,0),1)
                            },
                            MappingMode = BrushMappingMode.Absolute,
                            Center = center,
                            GradientOrigin = center,
                            RadiusX = radius,
                            RadiusY = radius
                        };

                        dc.DrawRectangle(brush, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));
                    }
                    
                    dc.DrawGeometry(null,WhiteDashedPenShadow,region);
                    // The inner ring is skipped when feather is below 0.01 or above 0.99. There it
                    // would lie almost on the outer circle or shrink almost to the center point.
                    if (feather >= 0.01 && feather <= 0.99)
                    {
                        dc.DrawGeometry(null, WhitePenShadow, freathERegion);
                    }

                    dc.DrawGeometry(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.RadialResize ? BoldWhiteDashedPen : WhiteDashedPen, region);
                    if (feather >= 0.01 && feather <= 0.99)
                    {
                        dc.DrawGeometry(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.RadialFeather ? BoldWhitePen : WhitePen, freathERegion);
                    }

                    // The center handle is drawn bold while the action is RadialMove.
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, center, denominator, denominator);
                    dc.DrawEllipse(null, currentAction == Engine.Tools.Behaviors.DesaturateBehavior.Action.RadialMove ? BoldWhitePen : WhitePen, center, denominator, denominator);
                }
                break;

            case DesaturateStyle.Painting:
                {
                    // Existing strokes are shown only when Saturation is exactly 0, and each
                    // stroke point becomes a translucent red disc of that stroke's radius.
                    // Saturation and Strokes are read live here instead of being mirrored, so no
                    // listener in this class reacts to them.
                    if (DesaturateBehavior.Saturation == 0)
                    {
                        foreach (var stroke in DesaturateBehavior.Strokes)
                        {
                            foreach (var s in stroke.Points)
                            {
                                dc.DrawEllipse(new SolidColorBrush(Color.FromArgb(64, 255, 0, 0)), null, s, stroke.Radius, stroke.Radius);
                            }
                        }
                    }

                    // Inside this block, this local radius shadows the radial field of the same
                    // name. It divides the brush size by ZoomFactor; for example, brushSize 40 at
                    // ZoomFactor 2 gives 20.
                    var radius = brushSize / ZoomFactor;
                    // Cursor center: a dark translucent dot with a horizontal bar 1.6 *
                    // denominator long. A vertical bar is added only in PlusCursor mode.
                    dc.DrawEllipse(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), null, pointerPosition, denominator, denominator);
                    dc.DrawLine(new Pen(Brushes.White, 1/ZoomFactor), new Point(pointerPosition.X - denominator * 0.8, pointerPosition.Y),new Point( pointerPosition.X + denominator * 0.8, pointerPosition.Y));

                    if (paintMode == PaintMode.PlusCursor)
                        dc.DrawLine(new Pen(Brushes.White, 1 / ZoomFactor), new Point(pointerPosition.X, pointerPosition.Y - denominator * 0.8), new Point(pointerPosition.X, pointerPosition.Y + denominator * 0.8));

                    dc.DrawEllipse(null, WhitePenShadow, pointerPosition, radius, radius);
                    dc.DrawEllipse(null, WhitePen, pointerPosition, radius, radius);

                    // A nonzero feather adds an outer ring at radius * (1 + brushFeather), drawn
                    // at half opacity; for example, 20 * 1.5 = 30. PushOpacity and Pop must stay
                    // paired, or later drawing would stay dimmed.
                    if (brushFeather!=0)
                    {
                        var outerRadius = radius*(1+brushFeather);

                        dc.PushOpacity(0.5);
                        dc.DrawEllipse(null, WhitePenShadow, pointerPosition, outerRadius, outerRadius);
                        dc.DrawEllipse(null, WhitePen, pointerPosition, outerRadius, outerRadius);
                        dc.Pop();
                    }

                }
                break;
        }
    }
}
