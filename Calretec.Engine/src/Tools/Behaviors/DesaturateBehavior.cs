/*
 * Lets the user shape a desaturation effect on the image in three styles: a linear gradient with
 * draggable handles, a radial area with center, radius and feather rings, or painted brush
 * strokes. A press runs GetActionForPoint to pick CurrentAction and copies the current geometry
 * into the backingSaved fields. Each drag event then applies the total pointer offset to that
 * copy, and OnDragEnd closes any open settings-change group. Geometry is kept in
 * ActiveViewModel.Settings.Desaturate in normalized form and exposed here in pixels. OnAttach and
 * OnDetach hook and unhook the model, and two handlers keep the model's strokes and the Strokes
 * wrappers in step.
 */
using Editor.DesignSurface.Tools;
using Calretec.Controls.Commands;
using Calretec.Engine.Commands;
using Calretec.Engine.Models;
using Calretec.Imaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Calretec.Engine.Tools.Behaviors
{
	public class DesaturateBehavior : ToolBehavior
	{
		/// <summary>
		/// GetActionForPoint picks one of these on press and on hover; OnDrag and OnHover branch on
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

		#region Constructors

		public DesaturateBehavior(ToolBehaviorContext toolContext) : base(toolContext)
		{
			
		}

		#endregion

		#region Brush defaults

		/// <summary>
		/// Static, so every instance shares them: each new behavior starts its brush settings from
		/// the values last set through the Brush* setters.
		/// </summary>
		public static double LastBrushRadius = 50.0;
		public static double LastBrushFeather = 0.20;
		public static double LastBrushDensity = 1.00;
		public static bool LastBrushMask = false;

		#endregion

		#region Private fields

		private PaintMode _paintMode;
		private double _brushRadius = LastBrushRadius;
		private double _brushFeather = LastBrushFeather;
		private double _brushDensity = LastBrushDensity;
		private bool _brushMask = LastBrushMask;

		#endregion

		#region ResetCommand

		public RelayCommandOld ResetCommand
		{
			get { return ActiveViewModel.Settings.Desaturate.ResetCommand; }
		}

		#endregion

		protected override void OnAttach()
		{
			base.OnAttach();
			ActiveView.IsDesaturateAdornerVisible = true;

			ActiveViewModel.Settings.Desaturate.PropertyChanged += backingModel_PropertyChanged;

			// Strokes is rebuilt on each attach, one wrapper per model stroke in the same order,
			// so an index in one collection matches the other, which the Add handlers rely on.
			_strokes = new ObservableCollection<StrokeInfoViewModel>();
			foreach (var stroke in ActiveViewModel.Settings.Desaturate.Strokes)
			{
				_strokes.Add(new StrokeInfoViewModel(this, stroke));
			}

			ActiveViewModel.Settings.Desaturate.Strokes.CollectionChanged += Model_Strokes_CollectionChanged;
			// Hooked only after the initial fill, so building the wrappers does not write back
			// into the model.
			Strokes.CollectionChanged += ViewModel_Strokes_CollectionChanged;  // Invalidate model
		}

		/// <summary>
		/// _invalidateViewModel is set while the view-model handler writes the model, and
		/// _invalidateModel while the model handler writes Strokes; each handler returns early on
		/// the other's flag, so a change is mirrored once and does not echo back.
		/// </summary>
		private bool _invalidateViewModel;
		private bool _invalidateModel;

		private void ViewModel_Strokes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_invalidateModel)
				return;  // Break recursion chain

			_invalidateViewModel = true;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Items are inserted at matching positions; for example, two strokes added at
					// NewStartingIndex 3 go to model indexes 3 and 4.
					var newStrokeIndex = e.NewStartingIndex;
					foreach (StrokeInfoViewModel newStroke in e.NewItems)
					{
						ActiveViewModel.Settings.Desaturate.Strokes.Insert(newStrokeIndex++, newStroke.Model);
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					// Removal matches by model reference, not by index.
					foreach (StrokeInfoViewModel oldStroke in e.OldItems)
					{
						ActiveViewModel.Settings.Desaturate.Strokes.Remove(oldStroke.Model);
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					ActiveViewModel.Settings.Desaturate.Strokes.Clear();
					break;
			}
			_invalidateViewModel = false;
		}

		private void Model_Strokes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_invalidateViewModel)
				return;  // Break recursion chain

			_invalidateModel = true;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					var newStrokeIndex = e.NewStartingIndex;
					foreach (StrokeInfo newStroke in e.NewItems)
					{
						Strokes.Insert(newStrokeIndex++, new StrokeInfoViewModel(this, newStroke));
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (StrokeInfo oldStroke in e.OldItems)
					{
						// First throws InvalidOperationException if no wrapper holds the removed
						// stroke.
						Strokes.Remove(Strokes.First(vm => vm.Model == oldStroke));
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					// Removing one item at a time raises a Remove notification per item, which
					// ViewModel_Strokes_CollectionChanged skips because _invalidateModel is set.
					while (Strokes.Count > 0)
						Strokes.RemoveAt(Strokes.Count - 1);
					break;
			}
			_invalidateModel = false;
		}

		protected override void OnDetach()
		{
			base.OnDetach();
			ActiveView.IsDesaturateAdornerVisible = false;

			ActiveViewModel.Settings.Desaturate.PropertyChanged -= backingModel_PropertyChanged;

			ActiveViewModel.Settings.Desaturate.Strokes.CollectionChanged -= Model_Strokes_CollectionChanged;
			// Strokes must still be non-null here, so this unhook has to come before _strokes is
			// cleared.
			Strokes.CollectionChanged -= ViewModel_Strokes_CollectionChanged;

			_strokes = null;
		}

		private void backingModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// IsLinear and IsRadial derive from Style, so a style change refreshes all three;
			// other names are forwarded as they are, which refreshes any property here with the
			// same name.
			if (e.PropertyName == nameof(DesaturateSettings.Style))
			{
				RaisePropertyChanged(nameof(DesaturateStyle));
				RaisePropertyChanged(nameof(IsLinear));
				RaisePropertyChanged(nameof(IsRadial));
				return;
			}

			// ReSharper disable once ExplicitCallerInfoArgument
			RaisePropertyChanged(e.PropertyName);
		}

		#region CurrentAction

		private Action _currentAction;
		public Action CurrentAction
		{
			get => _currentAction;
			set
			{
				if (_currentAction == value)
					return;
				_currentAction = value;
				RaisePropertyChanged();
			}
		}

		#endregion

		/// <summary>
		/// smallDistance is 9 screen pixels in image units; at zoom 2 it is 4.5. The order of
		/// checks sets priority: point handles, then edge lines, then mid lines, then the center
		/// line for rotation. Any other point inside the image starts a new shape, and a point
		/// outside gives None. Paint style returns PaintCreateOrAppend for every point.
		/// </summary>
		private Action GetActionForPoint(Point point)
		{
			var smallDistance = 9 / ActiveView.ZoomFactor;

			var rect = new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);

			if (DesaturateStyle == DesaturateStyle.Linear)
			{
				if (point.Distance(StartPoint) < smallDistance)
					return Action.MoveGradientStartPoint;
				if (point.Distance(LinearGradientCenter) < smallDistance)
					return Action.MoveGradient;
				if (point.Distance(EndPoint) < smallDistance)
					return Action.MoveGradientEndPoint;
				if (StartLine.GetDistanceFromPoint(point) < smallDistance)
					return Action.MoveGradientStartLine;
				if (EndLine.GetDistanceFromPoint(point) < smallDistance)
					return Action.MoveGradientEndLine;
				if (MidLine1.GetDistanceFromPoint(point) < smallDistance)
					return Action.MoveMidLine1;
				if (MidLine2.GetDistanceFromPoint(point) < smallDistance)
					return Action.MoveMidLine2;
				if (CenterLine.GetDistanceFromPoint(point) < smallDistance)
					return Action.RotateGradient;
				if (rect.Contains(point))
					return Action.CreateGradient;
				return Action.None;
			}

			if (DesaturateStyle == DesaturateStyle.Radial)
			{
				if (point.Distance(Center) < smallDistance)
					return Action.RadialMove;
				// The resize ring is the circle edge and the feather ring sits at Radius * (1 -
				// Feather); with radius 100 and feather 0.2 it is at 80. Resize is tested first,
				// so it wins when the two rings overlap.
				if (Math.Abs(point.Distance(Center) - Radius) < smallDistance)
					return Action.RadialResize;
				if (Math.Abs(point.Distance(Center) - Radius * (1 - Feather)) < smallDistance)
					return Action.RadialFeather;
				if (rect.Contains(point))
					return Action.RadialCreate;
				return Action.None;
			}

			if (DesaturateStyle == DesaturateStyle.Paint)
			{
				return Action.PaintCreateOrAppend;
			}

			return Action.None;
		}

		protected override bool OnButtonDown(Point pointerPosition, int clickCount)
		{
			PointerPosition = pointerPosition;
			CurrentAction = GetActionForPoint(pointerPosition);
			// Create actions place the new shape at the pointer before the snapshot below, so the
			// drag grows it from that point.
			if (CurrentAction == Action.CreateGradient)
			{
				StartPoint = EndPoint = pointerPosition;
			}
			else if (CurrentAction == Action.RadialCreate)
			{
				Center = pointerPosition;
				Radius = 0.000001;
			}
			else if (CurrentAction == Action.PaintCreateOrAppend)
			{
				// Brush radius is given in screen pixels; dividing by zoom gives image pixels
				// before conversion to relative units. The new StrokeInfo is added through
				// Strokes, so the view-model handler also inserts it into the model. Its
				// visibility is 1 in Add mode and 0 in Subtract, and its mask is 1 when BrushMask
				// is set.
				var x = RadiusAbsoluteToRelative(BrushRadius / ActiveView.ZoomFactor);
				var point = PointToNormalizedPoint(pointerPosition);
				_currentBrushStroke = new BrushStroke(BrushRadius / ActiveView.ZoomFactor, Feather, 0.25);
				_currentBrushStroke.Begin(pointerPosition);
				Strokes.Add(new StrokeInfoViewModel(this, new StrokeInfo(point, x, 1 - BrushFeather, 1.00, 1.00, GetVisibility(), GetMask())));
			}
			// OnDrag adds the total offset since the press to these copies, so the many drag
			// events do not add up on each other.
			backingSavedStartPoint = StartPoint;
			backingSavedEndPoint = EndPoint;
			backingSavedMidPoint = MidPoint;
			backingSavedCenter = Center;
			backingSavedRadius = Radius;
			backingSavedFeather = Feather;
			return base.OnButtonDown(pointerPosition, clickCount);
		}

		private BrushStroke? _currentBrushStroke;
		private double GetVisibility() => PaintMode == PaintMode.Add ? 1.0 : 0.0;
		private double GetMask() => BrushMask ? 1.0 : 0.0;

		protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			PointerPosition = dragCurrentPosition;
			// vector is the offset from the press position, not the change since the previous
			// event.
			var vector = dragCurrentPosition - dragStartPosition;

			if (CurrentAction == Action.CreateGradient)
			{
				if (IsShiftDown)
				{
					// With Shift held the drag vector is snapped before it sets EndPoint.
					vector = vector.Snap(24);
				}
				EndPoint = dragStartPosition + vector;
				return true;
			}

			if (CurrentAction == Action.MoveGradientStartPoint)
			{
				StartPoint = backingSavedStartPoint + vector;
				return true;
			}

			if (CurrentAction == Action.MoveGradientEndPoint)
			{
				EndPoint = backingSavedEndPoint + vector;
				return true;
			}

			if (CurrentAction == Action.MoveGradient)
			{
				// Move and rotate open a named settings-change group once per drag; OnDragEnd
				// closes it.
				if (!ActiveViewModel.IsInSettingsChanges)
					ActiveViewModel.BeginSettingsChanges("Move");
				StartPoint = backingSavedStartPoint + vector;
				EndPoint = backingSavedEndPoint + vector;
				return true;
			}

			if (CurrentAction == Action.MoveGradientStartLine)
			{
				// d is the unit axis from end to start, and the plane through the end point
				// measures distances along it, so only the part of the drag along the axis counts.
				// Example: end (0,0), start (100,0), drag from (100,5) to (130,40): distance 100,
				// projected drag 30, new start (130,0).
				var d = backingSavedStartPoint - backingSavedEndPoint;
				d.Normalize();
				var plane = new Plane(d, backingSavedEndPoint);
				var distance = plane.GetSignedDistanceFromPoint(backingSavedStartPoint);
				var distanceFromStart = plane.GetSignedDistanceFromPoint(dragStartPosition);
				var distanceFromCurrent = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - distanceFromStart;
				var newDistance = distance + distanceFromCurrent;
				StartPoint = backingSavedEndPoint + d * newDistance;
				return true;
			}

			if (CurrentAction == Action.MoveGradientEndLine)
			{
				// Same projection as the start line, measured from the start point toward the end.
				var d = backingSavedEndPoint - backingSavedStartPoint;
				d.Normalize();
				var plane = new Plane(d, backingSavedStartPoint);
				var distance = plane.GetSignedDistanceFromPoint(backingSavedEndPoint);
				var distanceFromStart = plane.GetSignedDistanceFromPoint(dragStartPosition);
				var distanceFromCurrent = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - distanceFromStart;
				var newDistance = distance + distanceFromCurrent;
				EndPoint = backingSavedStartPoint + d * newDistance;
				return true;
			}

			if (CurrentAction == Action.MoveMidLine2)
			{
				// MidPoint is a fraction of the half-length from center to end. Example:
				// half-length 50 and MidPoint 0.4 give a = 20; a 10-pixel drag toward the end
				// gives 30 / 50 = 0.6. The result is clamped to 0..1.
				var baseΜ = backingSavedStartPoint.Midpoint(backingSavedEndPoint);
				var d = backingSavedEndPoint - baseΜ;
				d.Normalize();
				var plane = new Plane(d, baseΜ);
				var len = baseΜ.Distance(backingSavedEndPoint);
				var a = len * backingSavedMidPoint;
				var distanceFromStart = plane.GetSignedDistanceFromPoint(dragStartPosition);
				var distanceFromCurrent = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - distanceFromStart;
				MidPoint = ((a + distanceFromCurrent) / len).Clamp(0.0, 1.0);
				return true;
			}

			if (CurrentAction == Action.MoveMidLine1)
			{
				// Mirror of MidLine2 measured toward the start, so dragging either mid line
				// outward raises the same MidPoint and both lines stay symmetric about the center.
				var baseΜ = backingSavedStartPoint.Midpoint(backingSavedEndPoint);
				var d = backingSavedStartPoint - baseΜ;
				d.Normalize();
				var plane = new Plane(d, baseΜ);
				var len = baseΜ.Distance(backingSavedStartPoint);
				var a = len * backingSavedMidPoint;
				var distanceFromStart = plane.GetSignedDistanceFromPoint(dragStartPosition);
				var distanceFromCurrent = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - distanceFromStart;
				MidPoint = ((a + distanceFromCurrent) / len).Clamp(0.0, 1.0);
				return true;
			}

			if (CurrentAction == Action.RotateGradient)
			{
				if (!ActiveViewModel.IsInSettingsChanges)
					ActiveViewModel.BeginSettingsChanges("Rotate");

				// The gradient turns about its saved center. The new angle is the saved start
				// angle plus how far the pointer's angle about the center has changed. The start
				// is placed at half the length along that angle and the end opposite it, so the
				// length is kept.
				var baseΜ = backingSavedStartPoint.Midpoint(backingSavedEndPoint);
				var angle = (backingSavedStartPoint - baseΜ).AngleInDegrees();
				var offset = new Vector(backingSavedStartPoint.Distance(baseΜ), 0);
				var startΘ = (dragStartPosition - baseΜ).AngleInDegrees();
				var relativeΘ = (dragCurrentPosition - baseΜ).AngleInDegrees() - startΘ;
				var newAngle = angle + relativeΘ;

				if (IsShiftDown)
					newAngle = MathHelper.SnapToAngle(newAngle, 15);

				var p = offset.Rotated(newAngle);
				StartPoint = baseΜ + p;
				EndPoint = baseΜ - p;
				return true;
			}

			if (CurrentAction == Action.RadialCreate)
			{
				// The press point is also the center, so the radius is simply the distance
				// dragged.
				Radius = dragStartPosition.Distance(dragCurrentPosition);
				return true;
			}

			if (CurrentAction == Action.RadialMove)
			{
				Center = backingSavedCenter + vector;
				return true;
			}

			if (CurrentAction == Action.RadialResize)
			{
				// Distance to the current center, not an offset from the saved radius.
				Radius = dragCurrentPosition.Distance(Center);
				return true;
			}

			if (CurrentAction == Action.RadialFeather)
			{
				// Example: radius 100 with the pointer 80 from the center gives feather 0.2; at or
				// beyond the edge it is 0, and at the center it is 1.
				Feather = 1 - (dragCurrentPosition.Distance(Center) / Radius).Clamp(0, 1);
				return true;
			}

			if (CurrentAction == Action.PaintCreateOrAppend)
			{
				// The stroke added on press is assumed to be last in Strokes. Points returned by
				// Append, which may be null or empty, are added to it, and a new array is assigned
				// rather than the old one changed.
				var stroke = _currentBrushStroke!;
				var points = stroke.Append(dragCurrentPosition);
				if (points != null && points.Count > 0)
				{
					var s = Strokes.Last();
					var ps = new List<Point>(s.Points);
					foreach (var p in points)
						ps.Add(p);
					s.Points = ps.ToArray();
				}
				return true;
			}

			return base.OnDrag(dragStartPosition, dragCurrentPosition);
		}

		protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			PointerPosition = dragEndPosition;
			// Closes the group opened by a move or rotate drag; other drags leave nothing open.
			if (ActiveViewModel.IsInSettingsChanges)
				ActiveViewModel.EndSettingsChanges(true, true);
			CurrentAction = Action.None;
			return base.OnDragEnd(dragStartPosition, dragEndPosition);
		}

		protected override bool OnClickEnd(Point pointerPosition, int clickCount)
		{
			PointerPosition = pointerPosition;
			// A click with no drag only clears the action; geometry seeded on press, such as a
			// gradient whose start equals its end, stays.
			CurrentAction = Action.None;
			return base.OnClickEnd(pointerPosition, clickCount);
		}

		protected override bool OnMouseWheel(Point pointerPosition, int delta)
		{
			if (IsControlDown)
			{
				// Ctrl+wheel moves BrushRadius one step per event whatever the size of delta,
				// within 5..100; at a limit the event goes to the base.
				if (delta > 0 && BrushRadius < 100)
				{
					BrushRadius = BrushRadius + 1;
					return true;
				}

				if (delta < 0 && BrushRadius > 5)
				{
					BrushRadius = BrushRadius - 1;
					return true;
				}
			}
			return base.OnMouseWheel(pointerPosition, delta);
		}

		protected override bool OnKey(Key key, bool isDown)
		{
			// X on key release swaps Add and Subtract and consumes the key; any other PaintMode is
			// left as it is.
			if (key == Key.X && !isDown)
			{
				switch (PaintMode)
				{
					case PaintMode.Add:
						PaintMode = PaintMode.Subtract;
						break;
					case PaintMode.Subtract:
						PaintMode = PaintMode.Add;
						break;
				}
				return true;
			}

			// Enter runs the command and is still passed on to the base.
			if (key == Key.Enter)
				ToolCommands.DummyTool.Execute(null, null);

			return base.OnKey(key, isDown);
		}

		protected override bool OnHover(Point pointerPosition)
		{
			PointerPosition = pointerPosition;
			// The cursor comes from the same hit-test the press uses, so it shows what a press
			// would do; hover is always reported handled.
			var action = GetActionForPoint(pointerPosition);

			if (action == Action.MoveGradient || action == Action.MoveGradientStartPoint || action == Action.MoveGradientEndPoint || action == Action.RadialMove)
			{
				Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
			}
			else if (action == Action.MoveGradientStartLine || action == Action.MoveGradientEndLine || action == Action.MoveMidLine1 || action == Action.MoveMidLine2)
			{
				var d = EndPoint - StartPoint;
				// The out value is treated as one of eight direction indexes; opposite ones (n and
				// n + 4) share a resize cursor, and anything else gets SizeAll. Line handles use
				// the gradient axis, while radial rings use the direction from the center to the
				// pointer.
				d.Snap(8, out var snapped);
				switch (snapped)
				{
					case 0:
					case 4: Cursor = Cursors.SizeWE; break;
					case 1:
					case 5: Cursor = Cursors.SizeNWSE; break;
					case 2:
					case 6: Cursor = Cursors.SizeNS; break;
					case 3:
					case 7: Cursor = Cursors.SizeNESW; break;
					default: Cursor = Cursors.SizeAll; break;
				}
			}
			else if (action == Action.RadialResize || action == Action.RadialFeather)
			{
				var d = pointerPosition - Center;
				d.Snap(8, out var snapped);
				switch (snapped)
				{
					case 0:
					case 4: Cursor = Cursors.SizeWE; break;
					case 1:
					case 5: Cursor = Cursors.SizeNWSE; break;
					case 2:
					case 6: Cursor = Cursors.SizeNS; break;
					case 3:
					case 7: Cursor = Cursors.SizeNESW; break;
					default: Cursor = Cursors.SizeAll; break;
				}
			}
			else if (action == Action.RotateGradient)
			{
				// When the rotation helper returns null, the grab cursor is used instead.
				Cursor = OtherCursors.GetRotation(pointerPosition - CenterPoint) ?? (IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
			}
			else if (action == Action.PaintCreateOrAppend)
			{
				Cursor = null;
			}
			else if (action == Action.CreateGradient || action == Action.RadialCreate)
			{
				Cursor = Cursors.Cross;
			}
			else
			{
				Cursor = null;
			}

			return true;
		}

		protected override bool OnHoverExit()
		{
			Cursor = null;
			return base.OnHoverExit();
		}

		#region Convenience properties

		/// <summary>
		/// Stored normalized in the settings and exposed in pixels; the setter compares in pixels
		/// and writes back normalized. Model changes are also forwarded by
		/// backingModel_PropertyChanged, so a set can raise two notifications.
		/// </summary>
		public Point StartPoint
		{
			get => NormalizedPointToPoint(ActiveViewModel.Settings.Desaturate.StartPoint);
			set
			{
				if (StartPoint == value)
					return;
				ActiveViewModel.Settings.Desaturate.StartPoint = PointToNormalizedPoint(value);
				RaisePropertyChanged();
			}
		}

		public Point EndPoint
		{
			get => NormalizedPointToPoint(ActiveViewModel.Settings.Desaturate.EndPoint);
			set
			{
				if (EndPoint == value)
					return;
				ActiveViewModel.Settings.Desaturate.EndPoint = PointToNormalizedPoint(value);
				RaisePropertyChanged();
			}
		}

		public double MidPoint
		{
			get => ActiveViewModel.Settings.Desaturate.MidPoint;
			set
			{
				if (ActiveViewModel.Settings.Desaturate.MidPoint == value)
					return;
				ActiveViewModel.Settings.Desaturate.MidPoint = value;
				RaisePropertyChanged();
			}
		}

		public Point Center
		{
			get => NormalizedPointToPoint(ActiveViewModel.Settings.Desaturate.Center);
			set
			{
				if (Center == value)
					return;
				ActiveViewModel.Settings.Desaturate.Center = PointToNormalizedPoint(value);
				RaisePropertyChanged();
			}
		}

		public double Radius
		{
			// Both directions use the X-axis scale factors, so the stored radius is relative to
			// that axis only.
			get => ActiveViewModel.RadiusXRelativeToAbsolute * ActiveViewModel.Settings.Desaturate.Radius;
			set
			{
				if (Radius == value)
					return;
				ActiveViewModel.Settings.Desaturate.Radius = ActiveViewModel.RadiusXAbsoluteToRelative * value;
				RaisePropertyChanged();
			}
		}

		public double Saturation
		{
			get => ActiveViewModel.Settings.Desaturate.Saturation;
			set
			{
				if (ActiveViewModel.Settings.Desaturate.Saturation == value)
					return;
				ActiveViewModel.Settings.Desaturate.Saturation = value;
				RaisePropertyChanged();
			}
		}

		public double Feather
		{
			get => ActiveViewModel.Settings.Desaturate.Feather;
			set
			{
				if (ActiveViewModel.Settings.Desaturate.Feather == value)
					return;
				ActiveViewModel.Settings.Desaturate.Feather = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// True when Saturation is zero.
		/// </summary>
		public bool IsIdentity => Saturation.IsZero();

		// Adapter
		public DesaturateStyle DesaturateStyle
		{
			get => ActiveViewModel.Settings.Desaturate.Style;
			set
			{
				if (ActiveViewModel.Settings.Desaturate.Style == value)
					return;
				ActiveViewModel.Settings.Desaturate.Style = value;

				RaisePropertyChanged(nameof(DesaturateStyle));
				RaisePropertyChanged(nameof(IsLinear));
				RaisePropertyChanged(nameof(IsRadial));
			}
		}

		// Adapter
		public bool IsLinear
		{
			get => ActiveViewModel.Settings.Desaturate.Style == DesaturateStyle.Linear;
			set
			{
				if (IsLinear == value)
					return;

				// The early return guarantees value differs from IsLinear, so this sets Linear
				// when turning on and None when turning off.
				ActiveViewModel.Settings.Desaturate.Style = IsLinear ? DesaturateStyle.None : DesaturateStyle.Linear;

				RaisePropertyChanged(nameof(DesaturateStyle));
				RaisePropertyChanged(nameof(IsLinear));
				RaisePropertyChanged(nameof(IsRadial));
			}
		}

		// Adapter
		public bool IsRadial
		{
			get => ActiveViewModel.Settings.Desaturate.Style == DesaturateStyle.Radial;
			set
			{
				if (IsRadial == value)
					return;

				// Same toggle as IsLinear, for Radial.
				ActiveViewModel.Settings.Desaturate.Style = IsRadial ? DesaturateStyle.None : DesaturateStyle.Radial;

				RaisePropertyChanged(nameof(DesaturateStyle));
				RaisePropertyChanged(nameof(IsLinear));
				RaisePropertyChanged(nameof(IsRadial));
			}
		}

		/// <summary>
		/// Used by hit-testing; CenterPoint gives the same point and is used for the center line
		/// and the rotation cursor.
		/// </summary>
		public Point LinearGradientCenter => StartPoint.Midpoint(EndPoint);

		public Point CenterPoint => StartPoint.Midpoint(EndPoint);

		/// <summary>
		/// MidPoint0 spans start to end, while MidPoint1 and MidPoint2 go from the center toward
		/// each end. With start (0,0), end (100,0) and MidPoint 0.5 they are (25,0) and (75,0);
		/// MidPoint 0 puts both on the center.
		/// </summary>
		public Point MidPoint0 => StartPoint.Lerp(EndPoint, MidPoint);
		public Point MidPoint1 => LinearGradientCenter.Lerp(StartPoint, MidPoint);
		public Point MidPoint2 => LinearGradientCenter.Lerp(EndPoint, MidPoint);

		/// <summary>
		/// Each line passes through its point perpendicular to the gradient axis, and
		/// GetActionForPoint hit-tests them by distance.
		/// </summary>
		public Line StartLine => new(StartPoint, StartPoint + (EndPoint - StartPoint).Perpendicular());
		public Line EndLine => new(EndPoint, EndPoint + (EndPoint - StartPoint).Perpendicular());
		public Line MidLine0 => new(MidPoint0, MidPoint0 + (EndPoint - StartPoint).Perpendicular());
		public Line MidLine1 => new(MidPoint1, MidPoint1 + (EndPoint - StartPoint).Perpendicular());
		public Line MidLine2 => new(MidPoint2, MidPoint2 + (EndPoint - StartPoint).Perpendicular());
		public Line CenterLine => new(CenterPoint, CenterPoint + (EndPoint - StartPoint).Perpendicular());

		private Point _mousePosition;
		public Point PointerPosition
		{
			get => _mousePosition;
			set
			{
				if (_mousePosition == value)
					return;
				_mousePosition = value;
				RaisePropertyChanged();
			}
		}

		private Point? _mouseButtonDownPosition;
		public Point? DragStartPosition
		{
			get => _mouseButtonDownPosition;
			set
			{
				if (_mouseButtonDownPosition == value)
					return;
				_mouseButtonDownPosition = value;
				RaisePropertyChanged();
			}
		}

		private Point? _mouseButtonPosition;
		public Point? DragCurrentPosition
		{
			get => _mouseButtonPosition;
			set
			{
				if (_mouseButtonPosition == value)
					return;
				_mouseButtonPosition = value;
				RaisePropertyChanged();
			}
		}

		private bool _showMask;

		public bool ShowMask
		{
			get => _showMask;
			set => SetAndRaisePropertyChanged(ref _showMask, value);
		}

		private ObservableCollection<StrokeInfoViewModel> _strokes;
		public ObservableCollection<StrokeInfoViewModel> Strokes => _strokes;

		/// <summary>
		/// The static default is updated only when the value actually changed.
		/// </summary>
		public double BrushRadius
		{
			get => _brushRadius;
			set
			{
				if (!SetAndRaisePropertyChanged(ref _brushRadius, value))
					return;
				LastBrushRadius = value;
			}
		}

		public double BrushFeather
		{
			get => _brushFeather;
			set
			{
				if (!SetAndRaisePropertyChanged(ref _brushFeather, value))
					return;
				LastBrushFeather = value;
			}
		}

		public double BrushDensity
		{
			get => _brushDensity;
			set
			{
				if (!SetAndRaisePropertyChanged(ref _brushDensity, value))
					return;
				LastBrushDensity = value;
			}
		}

		public bool BrushMask
		{
			get => _brushMask;
			set
			{
				if (!SetAndRaisePropertyChanged(ref _brushMask, value))
					return;
				LastBrushMask = value;
			}
		}

		public PaintMode PaintMode
		{
			get => _paintMode;
			set => SetAndRaisePropertyChanged(ref _paintMode, value);
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Snapshot taken on each press; OnDrag offsets from these copies.
		/// </summary>
		private Point backingSavedStartPoint;
		private Point backingSavedEndPoint;
		private double backingSavedMidPoint;
		private Point backingSavedCenter;
		private double backingSavedRadius;
		private double backingSavedFeather;

		#endregion
	}
}
