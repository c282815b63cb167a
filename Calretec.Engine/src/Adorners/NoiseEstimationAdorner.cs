/*
 * Draws a white rectangle, with a shadow pen underneath, between the start and end points of the
 * active noise-estimation tool behavior over the adorned element. The adorner follows the view's
 * active tool. Whenever the tool changes, the property setter unhooks weak property-change
 * listeners from the old behavior and hooks them to the new one. A StartPoint, EndPoint or
 * CurrentAction change then triggers a redraw.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners;

public class NoiseEstimationAdorner : AdornerBase
{
    private NoiseEstimationBehavior? _noiseEstimationBehavior;
    private Point _startPoint;
    private Point _endPoint;
    private double _opacity;
    private NoiseEstimationBehavior.Action _currentAction;

    public NoiseEstimationAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
    {
        IsHitTestVisible = false;

        // Picks up a matching tool already active at construction; later switches arrive through
        // OnActiveToolBehaviorChanged, and any other tool type gives null so OnRender draws
        // nothing.
        NoiseEstimationBehavior = ActiveToolBehavior as NoiseEstimationBehavior;
    }

    protected override void OnActiveToolBehaviorChanged(ToolBehavior? toolBehavior)
    {
        NoiseEstimationBehavior = toolBehavior as NoiseEstimationBehavior;
    }

    public NoiseEstimationBehavior? NoiseEstimationBehavior
    {
        get => _noiseEstimationBehavior;
        set
        {
            // Listeners must be removed before the field is replaced, because
            // RemoveWeakEventListener reads the behavior through this property and would otherwise
            // unhook from the new object.
            if (_noiseEstimationBehavior != null)
            {
                RemoveWeakEventListener();
            }

            _noiseEstimationBehavior = value;

            if (_noiseEstimationBehavior != null)
            {
                AddWeakEventListener();
            }

            InvalidateVisual();
        }
    }

    private void AddWeakEventListener()
    {
        _currentAction = NoiseEstimationBehavior!.CurrentAction;

        PropertyChangedEventManager.AddListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.StartPoint));
        PropertyChangedEventManager.AddListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.EndPoint));
        PropertyChangedEventManager.AddListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.CurrentAction));
    }

    private void RemoveWeakEventListener()
    {
        PropertyChangedEventManager.RemoveListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.StartPoint));
        PropertyChangedEventManager.RemoveListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.EndPoint));
        PropertyChangedEventManager.RemoveListener(NoiseEstimationBehavior, this, nameof(NoiseEstimationBehavior.CurrentAction));
    }

    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        // Notifications the base class handles stop here; any other one only forces a redraw,
        // since OnRender reads the points straight from the behavior.
        if (base.OnReceivePropertyChanged(sender, propertyName))
        {
            return true;
        }

        InvalidateVisual();

        return true;
    }

    protected override void OnRender(DrawingContext dc)
    {
        if (NoiseEstimationBehavior == null)
        {
            return;
        }

        // The shadow pen goes first so the white pen lands on top; Rect normalizes the two
        // corners, so a drag in any direction gives a positive-size rectangle.
        dc.DrawRectangle(null, WhitePenShadow, new Rect(NoiseEstimationBehavior.StartPoint, NoiseEstimationBehavior.EndPoint));
        dc.DrawRectangle(null, WhitePen, new Rect(NoiseEstimationBehavior.StartPoint, NoiseEstimationBehavior.EndPoint));
    }
}
