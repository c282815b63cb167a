/*
 * Lets the user edit tilt-shift blur settings by pointer on the canvas. A press is hit-tested
 * against the linear gradient handles, the radial circle or the paint brush, depending on the
 * current style, and the result is kept in CurrentAction. Drag events then rewrite the settings
 * through view-space properties that convert to and from the normalized values stored in
 * TiltShiftSettings. Most drag modes compute from snapshots taken in OnButtonDown, so a press must
 * come before its drags. While attached, the settings' stroke list is mirrored both ways into an
 * observable collection of stroke view models, with two flags stopping each side from echoing the
 * other's change back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using Editor.DesignSurface.Tools;
using Calretec.Controls.Commands;
using Calretec.Engine.Commands;
using Calretec.Engine.Models;
using Calretec.Imaging;

namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Every geometric property reads and writes the active view model's TiltShiftSettings, so the
/// stored settings are the single source of truth and this class holds only tool state, brush state
/// and drag snapshots.
/// </summary>
public class TiltShiftBehavior(ToolBehaviorContext toolContext) : ToolBehavior(toolContext)
{
	/// <summary>
	/// HitTest picks one of these for a press or hover, and OnDrag, OnHover and OnDragEnd branch on
	/// it.
	/// </summary>
	public enum Action
	{
		None,
		CreateGradient,
		SelectGradient,
		MoveGradientStartPoint,
		MoveGradient,
		MoveGradientEndPoint,
		MoveGradientStartLine,
		MoveGradientEndLine,
		MoveMidLine0,
		MoveMidLine1,
		MoveMidLine2,
		RotateGradient,
		RadialCreate,
		RadialMove,
		RadialResize,
		RadialFeather,
		PaintCreateOrAppend,
	}

	public RelayCommandOld ResetCommand => this.TiltShiftSettings.ResetCommand;

	/// <summary>
	/// Read fresh from ActiveViewModel on every access, so it always reflects whichever settings
	/// object the active view model holds at that moment.
	/// </summary>
	private TiltShiftSettings TiltShiftSettings => this.ActiveViewModel.Settings.TiltShift;

	/// <summary>
	/// The Strokes wrappers are built in the model's order, so an index in one list matches the
	/// same index in the other, which both sync handlers rely on.
	/// </summary>
	protected override void OnAttach()
	{
		base.OnAttach();
		this.ActiveView.IsTiltShiftAdornerVisible = true;
		this.TiltShiftSettings.PropertyChanged += this.TiltShiftSettings_PropertyChanged;
		this.strokes = new ObservableCollection<StrokeInfoViewModel>();
		foreach (StrokeInfo stroke in TiltShiftSettings.Strokes)
		{
			this.strokes.Add(new(this, stroke));
		}
		TiltShiftSettings.Strokes.CollectionChanged += Strokes_CollectionChanged;
		// Subscribed only after the initial fill, so the Adds above are not pushed back into the
		// model as duplicates.
		this.Strokes.CollectionChanged += this.Strokes_ExtraCollectionChanged;
	}

	/// <summary>
	/// Pushes changes made to the view-model collection into the model list. It returns early when
	/// the change came from the model, and it sets _internalModelUpdate so that
	/// Strokes_CollectionChanged ignores the model events raised here.
	/// </summary>
	void Strokes_ExtraCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (_internalStrokesUpdate)
			return;

		_internalModelUpdate = true;
		switch (e.Action)
		{
		case NotifyCollectionChangedAction.Add:
			// Items are inserted at consecutive indices from NewStartingIndex, so two strokes
			// added at index 3 land at 3 and 4, in their original order.
			int i = e.NewStartingIndex;
			foreach (StrokeInfoViewModel strokeVm in e.NewItems)
			{
				TiltShiftSettings.Strokes.Insert(i++, strokeVm.Model);
			}
			break;
		case NotifyCollectionChangedAction.Remove:
			// Matches by model reference rather than by index.
			foreach (StrokeInfoViewModel strokeVm in e.OldItems)
			{
				TiltShiftSettings.Strokes.Remove(strokeVm.Model);
			}
			break;
		case NotifyCollectionChangedAction.Reset:
			TiltShiftSettings.Strokes.Clear();
			break;
		// Other actions leave the model unchanged.
		default:
			break;
		}
		_internalModelUpdate = false;
	}

	/// <summary>
	/// Mirrors model changes into Strokes, wrapping each new StrokeInfo in a view model.
	/// _internalStrokesUpdate stops the resulting Strokes events from coming back into the model.
	/// </summary>
	void Strokes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (_internalModelUpdate)
			return;

		_internalStrokesUpdate = true;
		switch (e.Action)
		{
		case NotifyCollectionChangedAction.Add:
			int i = e.NewStartingIndex;
			foreach (StrokeInfo strokeInfo in e.NewItems)
			{
				Strokes.Insert(i++, new StrokeInfoViewModel(this, strokeInfo));
			}
			break;
		case NotifyCollectionChangedAction.Remove:
			foreach (StrokeInfo strokeInfo in e.OldItems)
			{
				// Finds the wrapper by model reference; First requires a wrapper to exist for
				// every removed StrokeInfo.
				Strokes.Remove(Strokes.First(x => x.Model == strokeInfo));
			}
			break;
		case NotifyCollectionChangedAction.Reset:
			// Emptying item by item, last first, raises one Remove per view model instead of a
			// single Reset; the other handler skips them all because _internalStrokesUpdate is
			// set.
			while (Strokes.Count > 0)
				Strokes.RemoveAt(Strokes.Count - 1);
			break;
		}
		_internalStrokesUpdate = false;
	}

	/// <summary>
	/// Undoes each step of OnAttach; Strokes is null until the next attach.
	/// </summary>
	protected override void OnDetach()
	{
		base.OnDetach();
		this.ActiveView.IsTiltShiftAdornerVisible = false;
		this.TiltShiftSettings.PropertyChanged -= this.TiltShiftSettings_PropertyChanged;
		TiltShiftSettings.Strokes.CollectionChanged -= Strokes_CollectionChanged;
		this.Strokes.CollectionChanged -= this.Strokes_ExtraCollectionChanged;
		this.strokes = null;
	}

	/// <summary>
	/// Forwards each settings change under the same property name, so wrappers named like settings
	/// properties, such as StartPoint or Radius, refresh their bindings. A Style change maps to the
	/// three style-derived properties instead.
	/// </summary>
	private void TiltShiftSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(TiltShiftSettings.Style))
		{
			this.RaisePropertyChanged(nameof(IsLinear));
			this.RaisePropertyChanged(nameof(IsRadial));
			this.RaisePropertyChanged(nameof(TiltShiftStyle));
			return;
		}

		// Default
		this.RaisePropertyChanged(e.PropertyName);
	}

	public Action CurrentAction
	{
		get => this.currentAction;
		set
		{
			if (this.currentAction == value)
				return;

			this.currentAction = value;
			this.RaisePropertyChanged();
		}
	}

	/// <summary>
	/// The threshold is 9 view pixels converted to world units, so at zoom 2 it is 4.5. Checks run
	/// in priority order: handle points, then handle lines, then the centre line, and creation
	/// last. A press on both a point and a line therefore picks the point. Creation is offered only
	/// inside the canvas rectangle; outside it the result is None.
	/// </summary>
	private Action HitTest(Point pointerWorld)
	{
		double threshold = 9 / this.ActiveView.ZoomFactor;
		Rect canvasWorld = new(0, 0, this.ActiveViewModel.PixelWidth, this.ActiveViewModel.PixelHeight);
		if (TiltShiftStyle == TiltShiftStyle.Linear)
		{
			if (pointerWorld.Distance(StartPoint) < threshold)
				return Action.MoveGradientStartPoint;
			if (pointerWorld.Distance(LinearGradientCenter) < threshold)
				return Action.MoveGradient;
			if (pointerWorld.Distance(EndPoint) < threshold)
				return Action.MoveGradientEndPoint;
			if (StartLine.GetDistanceFromPoint(pointerWorld) < threshold)
				return Action.MoveGradientStartLine;
			if (EndLine.GetDistanceFromPoint(pointerWorld) < threshold)
				return Action.MoveGradientEndLine;
			if (MidLine1.GetDistanceFromPoint(pointerWorld) < threshold)
				return Action.MoveMidLine1;
			if (MidLine2.GetDistanceFromPoint(pointerWorld) < threshold)
				return Action.MoveMidLine2;
			if (CenterLine.GetDistanceFromPoint(pointerWorld) < threshold)
				return Action.RotateGradient;
			if (canvasWorld.Contains(pointerWorld))
				return Action.CreateGradient;
		}
		else if (TiltShiftStyle == TiltShiftStyle.Radial)
		{
			// The three radial checks use the same distance from Center. With radius 100 and
			// feather 0.25, the feather ring is tested at distance 75.
			if (pointerWorld.Distance(Center) < threshold)
				return Action.RadialMove;
			if (Math.Abs(pointerWorld.Distance(Center) - Radius) < threshold)
				return Action.RadialResize;
			if (Math.Abs(pointerWorld.Distance(Center) - (Radius * (1 - Feather))) < threshold)
				return Action.RadialFeather;
			if (canvasWorld.Contains(pointerWorld))
				return Action.RadialCreate;
		}
		else if (TiltShiftStyle == TiltShiftStyle.Paint)
		{
			// Paint mode accepts the press anywhere, without the canvas bounds check.
			return Action.PaintCreateOrAppend;
		}
		return Action.None;
	}

	/// <summary>
	/// Prepares the geometry for the chosen action, then snapshots it. The snapshot comes after the
	/// create branches, so a create drag starts from the freshly set points.
	/// </summary>
	protected override bool OnButtonDown(Point pointerPosition, int clickCount)
	{
		this.PointerPosition = pointerPosition;
		this.CurrentAction = HitTest(pointerPosition);
		
		if (CurrentAction == Action.CreateGradient)
		{
			// Collapses the gradient onto the press point; the CreateGradient drag then moves only
			// EndPoint.
			StartPoint = EndPoint = pointerPosition;
		}
		else if (CurrentAction == Action.RadialCreate)
		{
			Center = pointerPosition;
			Radius = 0.000001;
		}
		else if (CurrentAction == Action.PaintCreateOrAppend)
		{
			// The stroke is recorded twice. strokeInProgress collects view-space points for OnDrag
			// to append. The StrokeInfo stores a normalized start point, a relative radius,
			// hardness 1 - BrushFeather, and value 0 when erasing or 1 otherwise. Adding it to
			// Strokes also inserts it into the model through Strokes_ExtraCollectionChanged.
			double radiusWorld = BrushRadius();
			double br = RadiusMaxAbsoluteToRelative(radiusWorld);
			Point pointNormalized = PointToNormalizedPoint(pointerPosition);
			strokeInProgress = new BrushStroke(radiusWorld, Feather, 0.25);
			strokeInProgress.Begin(pointerPosition);
			Strokes.Add(new StrokeInfoViewModel(this, new StrokeInfo(
				startPoint: pointNormalized,
				radius: br,
				hardness: 1 - BrushFeather,
				opacity: BrushDensity,
				flow: 1,
				value: this.IsErase ? 0 : 1,
				mask: this.BrushMask ? 1 : 0
			)));
		}

		// Drag branches add the total offset from the press to these values, so repeated drag
		// events never compound.
		dragStartStartPoint = StartPoint;
		dragStartEndPoint = EndPoint;
		dragStartMidPoint = MidPoint;
		dragStartCenter = Center;
		dragStartRadius = Radius;
		dragStartFeather = Feather;

		return base.OnButtonDown(pointerPosition, clickCount);
	}

	protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
	{
		this.PointerPosition = dragCurrentPosition;
		// This is the whole offset since the press, not a per-event delta.
		var drag = dragCurrentPosition - dragStartPosition;
		if (CurrentAction == Action.CreateGradient)
		{
			// With Shift held, the offset goes through Snap(24) before it is added.
			EndPoint = dragStartPosition + (IsShiftDown ? drag.Snap(24) : drag);
		}
		else if (CurrentAction == Action.MoveGradientStartPoint)
		{
			StartPoint = dragStartStartPoint + drag;
		}
		else if (CurrentAction == Action.MoveGradientEndPoint)
		{
			EndPoint = dragStartEndPoint + drag;
		}
		else if (CurrentAction == Action.MoveGradient)
		{
			// Opens one settings-change group for the whole drag; later drag events see
			// IsInSettingsChanges and do not open another. OnDragEnd closes it.
			if (!this.ActiveViewModel.IsInSettingsChanges)
			{
				this.ActiveViewModel.BeginSettingsChanges("Move center gradient");
			}
			StartPoint = dragStartStartPoint + drag;
			EndPoint = dragStartEndPoint + drag;
		}
		else if (CurrentAction == Action.MoveGradientStartLine)
		{
			// Offset perpendicular to the start point.
			Vector direction = dragStartStartPoint - dragStartEndPoint;
			direction.Normalize();
			// The plane's normal is the axis, so signed distances measure positions along the axis
			// and any sideways pointer motion is dropped. If the gradient is 100 long and the
			// pointer moves 20 outward along the axis, the start point is placed 120 from the end
			// point in the same direction.
			Plane plane = new(direction, dragStartEndPoint);
			double dstart = plane.GetSignedDistanceFromPoint(dragStartStartPoint);
			double dmove = plane.GetSignedDistanceFromPoint(dragStartPosition);
			double dmouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dmove;
			double dend = dstart + dmouse;
			StartPoint = dragStartEndPoint + direction * dend;
		}
		else if (CurrentAction == Action.MoveGradientEndLine)
		{
			// Offset perpendicular to the end point.
			Vector direction = dragStartEndPoint - dragStartStartPoint;
			direction.Normalize();
			// Same as the start-line case, with the roles of the two ends swapped.
			Plane plane = new(direction, dragStartStartPoint);
			double dstart = plane.GetSignedDistanceFromPoint(dragStartEndPoint);
			double dmove = plane.GetSignedDistanceFromPoint(dragStartPosition);
			double dmouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dmove;
			double dend = dstart + dmouse;
			EndPoint = dragStartStartPoint + direction * dend;
		}
		else if (CurrentAction == Action.MoveMidLine2)
		{
			// Move 50% mid point arbitrarily along the rotated horizontal line.
			Point mid = dragStartStartPoint.Midpoint(dragStartEndPoint);
			Vector direction = dragStartEndPoint - mid;
			direction.Normalize();
			Plane plane = new(direction, mid);
			double radius = mid.Distance(dragStartEndPoint);
			// d0 is the mid line's current distance from the centre. With half-length 50 and
			// MidPoint 0.4, d0 is 20; a further 10 along the axis gives (20 + 10) / 50 = 0.6. The
			// result is clamped to 0..1.
			double d0 = radius * dragStartMidPoint;
			double dmove = plane.GetSignedDistanceFromPoint(dragStartPosition);
			double dmouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dmove;
			MidPoint = ((d0 + dmouse) / radius).Clamp(0, 1);
		}
		else if (CurrentAction == Action.MoveMidLine1)
		{
			// Move 50% mid point arbitrarily along the rotated horizontal line.
			Point mid = dragStartStartPoint.Midpoint(dragStartEndPoint);
			// The direction points toward the start, so dragging this line toward the start point
			// increases MidPoint.
			Vector direction = dragStartStartPoint - mid;
			direction.Normalize();
			Plane plane = new(direction, mid);
			double radius = dragStartStartPoint.Distance(mid);
			double d0 = radius * dragStartMidPoint;
			double dmove = plane.GetSignedDistanceFromPoint(dragStartPosition);
			double dmouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dmove;
			MidPoint = ((d0 + dmouse) / radius).Clamp(0, 1);
		}
		else if (CurrentAction == Action.RotateGradient)
		{
			if (!this.ActiveViewModel.IsInSettingsChanges)
			{
				this.ActiveViewModel.BeginSettingsChanges("Rotate Gradient");
			}
			// The new angle is the start point's angle around the centre plus the pointer's
			// angular change around that same centre. The half-span vector is rotated and mirrored
			// into both ends, so the centre and the length stay fixed.
			Point cpoint = dragStartStartPoint.Midpoint(dragStartEndPoint);
			double angle0 = (dragStartStartPoint - cpoint).AngleInDegrees();
			Vector vector = new(dragStartStartPoint.Distance(cpoint), 0);
			double anglem0 = (dragStartPosition - cpoint).AngleInDegrees();
			double anglem1 = (dragCurrentPosition - cpoint).AngleInDegrees() - anglem0;
			double angle = angle0 + anglem1;
			if (IsShiftDown)
				angle = angle.SnapToAngle(15);
			vector = vector.Rotated(angle);
			StartPoint = cpoint + vector;
			EndPoint = cpoint - vector;
		}
		else if (CurrentAction == Action.RadialCreate)
		{
			// Center was set to the press point in OnButtonDown, so this is the distance from the
			// centre.
			Radius = dragStartPosition.Distance(dragCurrentPosition);
		}
		else if (CurrentAction == Action.RadialMove)
		{
			Center = dragStartCenter + drag;
		}
		else if (CurrentAction == Action.RadialResize)
		{
			// Measured from the live Center, which does not change during a resize, so the rim
			// follows the pointer.
			Radius = dragCurrentPosition.Distance(Center);
		}
		else if(CurrentAction == Action.RadialFeather)
		{
			// This inverts HitTest's feather ring. With radius 100 and the pointer 75 from the
			// centre, Feather is 1 - 0.75 = 0.25. Beyond the rim it clamps to 0, and at the centre
			// it is 1.
			Feather = 1 - (dragCurrentPosition.Distance(Center) / Radius).Clamp(0, 1);
		}
		else if (CurrentAction == Action.PaintCreateOrAppend)
		{
			// The last view model is the stroke created on press. Points is replaced with a new
			// array only when Append yielded points, so an empty append raises no change.
			StrokeInfoViewModel vm = Strokes.Last();
			List<Point> newStroke = [.. vm.Points];
			foreach (Point pt in this.strokeInProgress.Append(dragCurrentPosition))
			{
				newStroke.Add(pt);
			}
			if (vm.Points.Length < newStroke.Count)
				vm.Points = [.. newStroke];
		}
        else
        {
			// Actions without a drag branch go to the base class; handled ones return true.
			return base.OnDrag(dragStartPosition, dragCurrentPosition);
		}
        return true;
	}

	protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
	{
		this.PointerPosition = dragEndPosition;
		// Closes the group opened by a gradient move or rotate; other drag modes never open one.
		if (this.ActiveViewModel.IsInSettingsChanges)
		{
			this.ActiveViewModel.EndSettingsChanges(true, callThrottleChangeProperty: true);
		}
		// Clearing the action keeps the next drag from reusing it without a fresh press.
		this.CurrentAction = Action.None;
		return base.OnDragEnd(dragStartPosition, dragEndPosition);
	}

	protected override bool OnClickEnd(Point pointerPosition, int clickCount)
	{
		this.PointerPosition = pointerPosition;
		this.CurrentAction = Action.None;
		return base.OnClickEnd(pointerPosition, clickCount);
	}

	/// <summary>
	/// With Ctrl held, BrushSize steps by 0.01 in square-root space. For example, 0.25 has a root
	/// of 0.5, which becomes 0.51, so the size becomes 0.2601. Steps are therefore larger at larger
	/// sizes. The root stays within 0.001..1. At a limit the wheel event goes to the base class.
	/// </summary>
	protected override bool OnMouseWheel(Point pointerPosition, int delta)
	{
		if (IsControlDown)
		{
			if (delta > 0 && BrushSize < 1)
			{
				double size = Math.Min(Math.Sqrt(BrushSize) + 0.01, 1);
				BrushSize = size * size;
				return true;
			}
			else if (delta < 0 && BrushSize > 0.001)
			{
				double size = Math.Max(Math.Sqrt(BrushSize) - 0.01, 0.001);
				BrushSize = size * size;
				return true;
			}
		}
		return base.OnMouseWheel(pointerPosition, delta);
	}

	protected override bool OnKey(Key key, bool isDown)
	{
		// X toggles erase on key release and is consumed. Enter runs the command but still passes
		// the key to the base class.
		if (key == Key.X && !isDown)
		{
			this.IsErase = !this.IsErase;
			return true;
		}
		else if (key == Key.Enter)
		{
			ToolCommands.DummyTool.Execute(null, null);
		}
		return base.OnKey(key, isDown);
	}

	/// <summary>
	/// Uses the same HitTest as a press, so the cursor always shows what a press at this point
	/// would do.
	/// </summary>
	protected override bool OnHover(Point pointerPosition)
	{
		this.PointerPosition = pointerPosition;
		switch (HitTest(pointerPosition))
		{
		case Action.MoveGradient:
		case Action.MoveGradientStartPoint:
		case Action.MoveGradientEndPoint:
		case Action.RadialMove:
			Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
			break;
		case Action.MoveGradientStartLine:
		case Action.MoveGradientEndLine:
		case Action.MoveMidLine1:
		case Action.MoveMidLine2:
			// Snap(8) puts the axis direction into one of eight 45-degree sectors. Opposite
			// sectors share a double-headed cursor.
			// Snap gives the snapped vector; the sector number comes back in direction.
			(EndPoint - StartPoint).Snap(8, out int direction);
			Cursor = direction switch
			{
				0 or 4 => Cursors.SizeWE,
				1 or 5 => Cursors.SizeNWSE,
				2 or 6 => Cursors.SizeNS,
				3 or 7 => Cursors.SizeNESW,
				_ => Cursors.SizeAll,
			};
			break;
		case Action.RadialResize:
		case Action.RadialFeather:
			(pointerPosition - Center).Snap(8, out direction);
			Cursor = direction switch
			{
				0 or 4 => Cursors.SizeWE,
				1 or 5 => Cursors.SizeNWSE,
				2 or 6 => Cursors.SizeNS,
				3 or 7 => Cursors.SizeNESW,
				_ => Cursors.SizeAll,
			};
			break;
		case Action.RotateGradient:
			// When GetRotation returns null, the grab cursors are used instead.
			Cursor = OtherCursors.GetRotation(pointerPosition - CenterPoint) ?? (IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
			break;
		case Action.CreateGradient:
		case Action.RadialCreate:
			Cursor = Cursors.Cross;
			break;
		case Action.PaintCreateOrAppend:
			// Paint mode shows no system cursor at all.
			Cursor = Cursors.None;
			break;
		default:
			Cursor = null;
			break;
		}
		return true;
	}

	protected override bool OnHoverExit()
	{
		Cursor = null;
		// For a nullable Point, default is null, so the pointer counts as absent.
		this.PointerPosition = default;
		return base.OnHoverExit();
	}

	/// <summary>
	/// The stored value is normalized; the getter maps it into view space and the setter maps it
	/// back. The equality check compares view-space points.
	/// </summary>
	public Point StartPoint
	{
		get => NormalizedPointToPoint(TiltShiftSettings.StartPoint);
		set
		{
			if (StartPoint == value)
				return;

			TiltShiftSettings.StartPoint = PointToNormalizedPoint(value);
			RaisePropertyChanged();
		}
	}

	public Point EndPoint
	{
		get => NormalizedPointToPoint(TiltShiftSettings.EndPoint);
		set
		{
			if (EndPoint == value)
				return;

			TiltShiftSettings.EndPoint = PointToNormalizedPoint(value);
			RaisePropertyChanged();
		}
	}

	public double MidPoint
	{
		get => TiltShiftSettings.MidPoint;
		set
		{
			if (TiltShiftSettings.MidPoint == value)
				return;

			TiltShiftSettings.MidPoint = value;
			RaisePropertyChanged();
		}
	}

	public Point Center
	{
		get => NormalizedPointToPoint(TiltShiftSettings.Center);
		set
		{
			if (Center == value)
				return;

			TiltShiftSettings.Center = PointToNormalizedPoint(value);
			RaisePropertyChanged();
		}
	}

	/// <summary>
	/// Stored as a relative value and scaled by the active view model's conversion factors in each
	/// direction.
	/// </summary>
	public double Radius
	{
		get => this.ActiveViewModel.RadiusMaxRelativeToAbsolute * this.TiltShiftSettings.Radius;
		set
		{
			if (this.Radius == value)
				return;

			this.TiltShiftSettings.Radius = ActiveViewModel.RadiusMaxAbsoluteToRelative * value;
			this.RaisePropertyChanged();
		}
	}

	public double Feather
	{
		get => TiltShiftSettings.Feather;
		set
		{
			if (TiltShiftSettings.Feather == value)
				return;

			TiltShiftSettings.Feather = value;
			RaisePropertyChanged();
		}
	}

	/// <summary>
	/// IsIdentity derives from this value, so its change is raised here as well.
	/// </summary>
	public double BlurRadius
	{
		get => this.TiltShiftSettings.BlurRadius;
		set
		{
			if (this.TiltShiftSettings.BlurRadius == value)
				return;

			this.TiltShiftSettings.BlurRadius = value;
			this.RaisePropertyChanged();
			this.RaisePropertyChanged(nameof(IsIdentity));
		}
	}

	public bool IsIdentity => this.BlurRadius.IsZero();

	public TiltShiftStyle TiltShiftStyle
	{
		get => this.TiltShiftSettings.Style;
		set
		{
			if (this.TiltShiftSettings.Style == value)
				return;

			this.TiltShiftSettings.Style = value;
			this.RaisePropertyChanged(nameof(IsLinear));
			this.RaisePropertyChanged(nameof(IsRadial));
			this.RaisePropertyChanged();
		}
	}

	/// <summary>
	/// The setter runs only when the value differs. Setting true switches to Linear, even from
	/// Radial; setting false while Linear switches to None.
	/// </summary>
	public bool IsLinear
	{
		get => this.TiltShiftSettings.Style is TiltShiftStyle.Linear;
		set
		{
			if (IsLinear == value)
				return;

			this.TiltShiftSettings.Style = IsLinear ? TiltShiftStyle.None : TiltShiftStyle.Linear;
			this.RaisePropertyChanged(nameof(IsLinear));
			this.RaisePropertyChanged(nameof(IsRadial));
			this.RaisePropertyChanged(nameof(TiltShiftStyle));
		}
	}

	/// <summary>
	/// Mirrors IsLinear: true selects Radial and false, while Radial, selects None.
	/// </summary>
	public bool IsRadial
	{
		get => this.TiltShiftSettings.Style is TiltShiftStyle.Radial;
		set
		{
			if (IsRadial == value)
				return;

			this.TiltShiftSettings.Style = IsRadial ? TiltShiftStyle.None : TiltShiftStyle.Radial;
			this.RaisePropertyChanged(nameof(IsLinear));
			this.RaisePropertyChanged(nameof(IsRadial));
			this.RaisePropertyChanged(nameof(TiltShiftStyle));
		}
	}

	/// <summary>
	/// LinearGradientCenter and CenterPoint give the same midpoint. MidPoint0 interpolates over the
	/// whole axis. MidPoint1 and MidPoint2 run from the centre toward each end, so MidPoint 0 sits
	/// at the centre and 1 at the end point.
	/// </summary>
	public Point LinearGradientCenter => StartPoint.Midpoint(EndPoint);
	public Point CenterPoint => StartPoint.Midpoint(EndPoint);
	public Point MidPoint0 => StartPoint.Lerp(EndPoint, MidPoint);
	public Point MidPoint1 => LinearGradientCenter.Lerp(StartPoint, MidPoint);
	public Point MidPoint2 => LinearGradientCenter.Lerp(EndPoint, MidPoint);
	/// <summary>
	/// Each handle line passes through its point along the axis's perpendicular, so it crosses the
	/// gradient at right angles.
	/// </summary>
	public Line StartLine => new(StartPoint, StartPoint + (EndPoint - StartPoint).Perpendicular());
	public Line EndLine => new(EndPoint, EndPoint + (EndPoint - StartPoint).Perpendicular());
	public Line MidLine0 => new(MidPoint0, MidPoint0 + (EndPoint - StartPoint).Perpendicular());
	public Line MidLine1 => new(MidPoint1, MidPoint1 + (EndPoint - StartPoint).Perpendicular());
	public Line MidLine2 => new(MidPoint2, MidPoint2 + (EndPoint - StartPoint).Perpendicular());
	public Line CenterLine => new(CenterPoint, CenterPoint + (EndPoint - StartPoint).Perpendicular());

	public virtual Point? PointerPosition
	{
		get => this.pointerWorld;
		set => SetAndRaisePropertyChanged(ref this.pointerWorld, value);
	}

	public Point? DragStartPosition
	{
		get => this.dragStartPosition;
		set
		{
			if (this.dragStartPosition == value)
				return;

			this.dragStartPosition = value;
			this.RaisePropertyChanged();
		}
	}

	public Point? DragCurrentPosition
	{
		get => this.dragPosition;
		set
		{
			if (this.dragPosition == value)
				return;

			this.dragPosition = value;
			this.RaisePropertyChanged();
		}
	}

	public bool ShowMask
	{
		get => this.showMask;
		set => SetAndRaisePropertyChanged(ref this.showMask, value);
	}

	public ObservableCollection<StrokeInfoViewModel> Strokes => this.strokes;

	/// <summary>
	/// ScaledBrushSize divides by the DPI scale. BrushRadres and BrushRadius divide by zoom to give
	/// world units, and BrushRadius uses half the brush size.
	/// </summary>
	public double ScaledBrushSize => this.BrushSizeRelativeToViewportMin(this.BrushSize) / this.ActiveView.Artboard.DpiScale;

	internal double BrushRadres() => this.BrushSizeRelativeToViewportMin(this.BrushSize) / this.ActiveView.ZoomFactor;
	internal double BrushRadius() => this.BrushSizeRelativeToViewportMin(this.BrushSize * 0.5) / this.ActiveView.ZoomFactor;

	/// <summary>
	/// Backed by a static field, so every instance shares one brush size and it survives detach and
	/// reattach.
	/// </summary>
	public double BrushSize
	{
		get => brushRadiusNormalized;
		set
		{
			if (!SetAndRaisePropertyChanged(ref brushRadiusNormalized, value))
				return;

			this.RaisePropertyChanged(nameof(ScaledBrushSize));
		}
	}

	/// <summary>
	/// Each change is copied to LastBrushFeather, which seeds the field in the next instance
	/// created.
	/// </summary>
	public double BrushFeather
	{
		get => this.brushFeather;
		set
		{
			if (!SetAndRaisePropertyChanged(ref this.brushFeather, value))
				return;

			LastBrushFeather = value;
		}
	}

	public double BrushDensity
	{
		get => this.brushDensity;
		set
		{
			if (!SetAndRaisePropertyChanged(ref this.brushDensity, value))
				return;

			LastBrushDensity = value;
		}
	}

	public bool BrushMask
	{
		get => this.brushMask;
		set
		{
			if (!SetAndRaisePropertyChanged(ref this.brushMask, value))
				return;

			LastBrushMask = value;
		}
	}

	public bool IsErase
	{
		get => this.isErase;
		set => SetAndRaisePropertyChanged(ref this.isErase, value);
	}

	private Action currentAction;
	private double brushFeather = LastBrushFeather;
	private double brushDensity = LastBrushDensity;
	private bool brushMask = LastBrushMask;
	/// <summary>
	/// Each new instance starts in erase mode until X toggles it.
	/// </summary>
	private bool isErase =  true;
	/// <summary>
	/// These six snapshots are set on every press and read by OnDrag.
	/// </summary>
	private Point dragStartStartPoint;
	private Point dragStartEndPoint;
	private double dragStartMidPoint;
	private Point dragStartCenter;
	private double dragStartRadius;
	private double dragStartFeather;
	/// <summary>
	/// Set while pushing view-model changes into the model.
	/// </summary>
	private bool _internalModelUpdate;
	private Point? pointerWorld;
	private Point? dragStartPosition;
	private Point? dragPosition;
	private bool showMask;
	/// <summary>
	/// Set while mirroring model changes into Strokes.
	/// </summary>
	private bool _internalStrokesUpdate;
	private ObservableCollection<StrokeInfoViewModel> strokes;
	private BrushStroke strokeInProgress;

	private static double brushRadiusNormalized = 0.15;
	public static double LastBrushRadius = 0.15;
	public static double LastBrushFeather = 0.5;
	public static double LastBrushDensity = 1;
	public static bool LastBrushMask = false;
}
