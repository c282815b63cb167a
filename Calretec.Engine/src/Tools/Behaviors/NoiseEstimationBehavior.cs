/*
 * Lets the user drag out a rectangle on the view, resize it by its corners and run noise
 * estimation over it. It also exposes the active view model's denoise settings for binding. The
 * pointer handlers share CurrentAction: OnButtonDown picks an action by hit-testing the corners
 * and snapshots both corners, OnDrag moves corners according to that action, and OnDragEnd or
 * OnClickEnd end any open settings-change session and reset to None. Corners are stored normalized
 * and converted back to view points on every read. Attaching shows the noise-estimation adorner
 * and detaching hides it.
 */
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using System.Windows.Media.Animation;
using Calretec.Controls.Commands;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors;

public partial class NoiseEstimationBehavior : ToolBehavior
{
    public NoiseEstimationBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
        // Estimation is allowed only between gestures (CurrentAction is None) and when the two
        // corners are not close to each other, so a near-zero rectangle cannot be estimated.
        EstimateNoiseCommand = new(_ => EstimateNoise(),
            _ => _CurrentAction == Action.None && !StartPoint.IsClose(EndPoint));
    }

    /// <summary>
    /// Reuses the reset command owned by the denoise settings, so resetting acts on the settings
    /// object, not on this behavior.
    /// </summary>
    public RelayCommandOld ResetCommand => DenoiseSettings.ResetCommand;

    public RelayCommandOld EstimateNoiseCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// Read on every access, so each setting property below follows whichever view model is active
    /// at the time.
    /// </summary>
    private DenoiseSettings DenoiseSettings => ActiveViewModel.Settings.Denoise;

    protected override void OnAttach()
    {
        base.OnAttach();
        ActiveView.IsNoiseEstimationAdornerVisible = true;
    }

    protected override void OnDetach()
    {
        base.OnDetach();
        ActiveView.IsNoiseEstimationAdornerVisible = false;
    }

    #region CurrentAction
    public enum Action
    {
        None,
        Create,
        Move,
        MoveTopLeft,
        MoveTopRight,
        MoveBottomLeft,
        MoveBottomRight,
    }

    private Action _CurrentAction;

    public Action CurrentAction
    {
        get { return _CurrentAction; }
        set
        {
            if (_CurrentAction == value)
                return;
            _CurrentAction = value;
            RaisePropertyChanged(_HB(655));
        }
    }

    private Action DetermineAction(Point p)
    {
        // The grab radius shrinks as the view zooms in: at ZoomFactor 2 a point within 4.5 units
        // of a corner hits it, and at 0.5 a point within 18 units does.
        double tolerance = 9 / ActiveView.ZoomFactor;
        // StartPoint is tested first, so when both corners lie within tolerance the top-left
        // handle wins; a press anywhere else starts a new rectangle.
        if (p.Distance(StartPoint) < tolerance)
            return Action.MoveTopLeft;
        if (p.Distance(EndPoint) < tolerance)
            return Action.MoveBottomRight;
        else
            return Action.Create;
    }

    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        CurrentAction = DetermineAction(pointerPosition);
        // Snapshots the corners because OnDrag adds the total offset since the drag began, not a
        // per-move step; without these snapshots the corners would drift.
        _DragStateStartPoint = StartPoint;
        _DragStateEndPoint = EndPoint;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override bool OnKey(Key key, bool isDown)
    {
        return base.OnKey(key, isDown);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        PointerPosition = dragCurrentPosition;

        var delta = dragCurrentPosition - dragStartPosition;

        // Create rebuilds the rectangle from the drag origin to the pointer, so the corners can
        // end up in any order.
        if (CurrentAction == Action.Create)
        {
            StartPoint = dragStartPosition;
            EndPoint = dragCurrentPosition;

            return true;
        }
        else if (CurrentAction == Action.Move)
        {
            // Example: corners (10,10)-(50,40) at the press and a total drag of (5,-2) give
            // (15,8)-(55,38), however many drag events arrived.
            StartPoint = _DragStateStartPoint + delta;
            EndPoint = _DragStateEndPoint + delta;

            return true;
        }
        else if (CurrentAction == Action.MoveTopLeft)
        {
            StartPoint = _DragStateStartPoint + delta;

            return true;
        }
        else if (CurrentAction == Action.MoveBottomRight)
        {
            EndPoint = _DragStateEndPoint + delta;

            return true;
        }
        else
        {
            // Actions with no handling here, including None, fall back to the base drag.
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        PointerPosition = dragEndPosition;

        // Ends any settings-change session that is still open before the gesture resets to None;
        // the click path below does the same, so a press without a drag leaves no session open
        // either.
        if (ActiveViewModel.IsInSettingsChanges)
            ActiveViewModel.EndSettingsChanges(true, callThrottleChangeProperty: true);

        CurrentAction = Action.None;

        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        if (ActiveViewModel.IsInSettingsChanges)
            ActiveViewModel.EndSettingsChanges(true, callThrottleChangeProperty: true);

        CurrentAction = Action.None;

        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnHover(Point pointerPosition)
    {
        PointerPosition = pointerPosition;

        var action = DetermineAction(pointerPosition);

        // Hover only changes the cursor: a cross where a press would create a new rectangle, and a
        // grab hand over a corner handle.
        switch (action)
        {
            case Action.None:
                break;

            case Action.Create:
                Cursor = Cursors.Cross;
                break;

            default:
                Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
                break;
        }

        // Returns true in every case, so hover is never passed on to the base.
        return true;
    }

    protected override bool OnHoverExit()
    {
        // Clears the override so that leaving the surface restores the default cursor.
        Cursor = null;

        return base.OnHoverExit();
    }
    #endregion

    #region AddNoise
    public double AddNoise
    {
        // AddNoise and the setting properties after it keep no local state: each reads and writes
        // the active DenoiseSettings and raises its own notification only when the value actually
        // changes.
        get { return DenoiseSettings.AddNoise; }
        set
        {
            if (AddNoise == value)
                return;
            DenoiseSettings.AddNoise = value;
            RaisePropertyChanged(_HB(511));
        }
    }
    #endregion
    #region SNR
    public double SNR
    {
        get { return DenoiseSettings.SNR; }
        set
        {
            if (SNR == value)
                return;
            DenoiseSettings.SNR = value;
            RaisePropertyChanged(_HB(510));
        }
    }
    #endregion
    #region SNRColor
    public double SNRColor
    {
        get { return DenoiseSettings.SNRColor; }
        set
        {
            if (SNRColor == value)
                return;
            DenoiseSettings.SNRColor = value;
            RaisePropertyChanged(_HB(500));
        }
    }
    #endregion
    #region Sigma
    public double Sigma
    {
        get { return DenoiseSettings.Sigma; }
        set
        {
            if (Sigma == value)
                return;
            DenoiseSettings.Sigma = value;
            RaisePropertyChanged(_HB(489));
        }
    }
    #endregion
    #region SigmaColor
    public double SigmaColor
    {
        get { return DenoiseSettings.SigmaColor; }
        set
        {
            if (SigmaColor == value)
                return;
            DenoiseSettings.SigmaColor = value;
            RaisePropertyChanged(_HB(479));
        }
    }
    #endregion
    #region Blend
    public double Blend
    {
        get { return DenoiseSettings.Blend; }
        set
        {
            if (Blend == value)
                return;
            DenoiseSettings.Blend = value;
            RaisePropertyChanged(_HB(499));
        }
    }
    #endregion
    #region BlendColor
    public double BlendColor
    {
        get { return DenoiseSettings.BlendColor; }
        set
        {
            if (BlendColor == value)
                return;
            DenoiseSettings.BlendColor = value;
            RaisePropertyChanged(_HB(488));
        }
    }
    #endregion
    #region MaxSigma
    public double MaxSigma
    {
        get { return DenoiseSettings.MaxSigma; }
        set
        {
            if (MaxSigma == value)
                return;
            DenoiseSettings.MaxSigma = value;
            RaisePropertyChanged(_HB(509));
        }
    }
    #endregion
    #region MaxSigmaColor
    public double MaxSigmaColor
    {
        get { return DenoiseSettings.MaxSigmaColor; }
        set
        {
            if (MaxSigmaColor == value)
                return;
            DenoiseSettings.MaxSigmaColor = value;
            RaisePropertyChanged(_HB(450));
        }
    }
    #endregion
    #region Lambda
    public double Lambda
    {
        get { return DenoiseSettings.Lambda; }
        set
        {
            if (Lambda == value)
                return;
            DenoiseSettings.Lambda = value;
            RaisePropertyChanged(_HB(467));
        }
    }
    #endregion
    #region LambdaColor
    public double LambdaColor
    {
        get { return DenoiseSettings.LambdaColor; }
        set
        {
            if (LambdaColor == value)
                return;
            DenoiseSettings.LambdaColor = value;
            RaisePropertyChanged(_HB(477));
        }
    }
    #endregion

    #region StartPoint

    public Point StartPoint
    {
        // The setter compares in view coordinates against the converted getter, then stores the
        // normalized form, so the stored corner follows the view's mapping on every later read.
        get { return NormalizedPointToPoint(_StartPoint); }
        set
        {
            if (StartPoint == value)
                return;
            _StartPoint = PointToNormalizedPoint(value);
            RaisePropertyChanged(_HB(385));
        }
    }

    #endregion
    #region EndPoint

    public Point EndPoint
    {
        get { return NormalizedPointToPoint(_EndPoint); }
        set
        {
            if (EndPoint == value)
                return;
            _EndPoint = PointToNormalizedPoint(value);
            RaisePropertyChanged(_HB(354));
        }
    }
    #endregion
    #region PointerPosition

    private Point _PointerPosition;

    /// <summary>
    /// Stored as given, without normalization, and updated by every pointer handler.
    /// </summary>
    public Point PointerPosition
    {
        get { return _PointerPosition; }
        set
        {
            if (_PointerPosition == value)
                return;
            _PointerPosition = value;
            RaisePropertyChanged(_HB(414));
        }
    }
    #endregion

    /// <summary>
    /// Normalized storage behind StartPoint and EndPoint.
    /// </summary>
    private Point _StartPoint;
    private Point _EndPoint;
    /// <summary>
    /// Corner values captured at button down; OnDrag offsets these.
    /// </summary>
    private Point _DragStateStartPoint;
    private Point _DragStateEndPoint;
}
