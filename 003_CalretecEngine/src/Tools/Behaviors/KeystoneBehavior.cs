using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calretec.Controls.Commands;
using Calretec.Core.MVVM;
using Calretec.Engine.Models;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors;

public class KeystoneBehavior : MaskBaseBehavior<KeystoneLine, KeystoneLineViewModel, KeystoneSettings>
{
	public enum Action
	{
		None,
		Create,
		Select,
		Move,
		MoveStart,
		MoveEnd
	}

	private Point _start;

	private Point _end;

	private Action _action;

	private bool _hoverLine;

	public RelayCommandOld ApplyCommand { get; }

	public KeystoneBehavior(ToolBehaviorContext toolContext) : base(toolContext)
	{
		ApplyCommand = new RelayCommandOld((object parameter) => OnApply(parameter), (object parameter) => CanApply(parameter));
	}

	public double GetAngle(Vector vector)
	{
		return DoubleExtensions.ToDegrees(Math.Atan2(vector.Y, vector.X));
	}

	public double GetAngle(Point start, Point current)
	{
		Vector vector = current - start;
		// Folds the vector into one half-plane so a line gives the same angle whichever end was
		// drawn first. Mostly horizontal vectors measure from the X axis, others from the Y axis
		// less 90, so the result stays near zero. For example (0,10) and (0,-10) both give 0.
		return !(Math.Abs(vector.X) > Math.Abs(vector.Y)) ? (GetAngle((vector.Y < 0.0) ? (-vector) : vector) - 90.0) : GetAngle((vector.X < 0.0) ? (-vector) : vector);
	}

	/// <summary>
	/// Derives the keystone settings from the guides. The cases are two vertical and two horizontal
	/// guides, two vertical only, or two horizontal only; any other count changes nothing. Parallel
	/// guides have no intersection, so the method returns early and the settings stay as they were.
	/// </summary>
	protected virtual void OnApply(object parameter)
	{
		// Guides are split by their current direction, so dragging an end across the diagonal
		// moves a guide into the other group.
		KeystoneLineViewModel[] vertical = base.Masks.Where((KeystoneLineViewModel l) => l.IsVertical).ToArray();
		KeystoneLineViewModel[] horizontal = base.Masks.Where((KeystoneLineViewModel l) => l.IsHorizontal).ToArray();
		// Guide points are mapped back through the current settings into original-pixel space, so
		// the result does not depend on any correction already applied.
		double height = ActiveViewModel.OriginalPixelHeightWithOrientation;
		double width = ActiveViewModel.OriginalPixelWidthWithOrientation;
		Rect r = new Rect(0.0, 0.0, width, height);
		if (vertical.Length == 2 && horizontal.Length == 2)
		{
			Point p = GetSettings().InverseTransformPoint(vertical[0].Start, width, height);
			Point point = GetSettings().InverseTransformPoint(vertical[0].End, width, height);
			Point p2 = GetSettings().InverseTransformPoint(vertical[1].Start, width, height);
			Point p3 = GetSettings().InverseTransformPoint(vertical[1].End, width, height);
			Point p4 = GetSettings().InverseTransformPoint(horizontal[0].Start, width, height);
			Point p5 = GetSettings().InverseTransformPoint(horizontal[0].End, width, height);
			Point p6 = GetSettings().InverseTransformPoint(horizontal[1].Start, width, height);
			Point p7 = GetSettings().InverseTransformPoint(horizontal[1].End, width, height);
			Point it;
			Point p13;
			// The non-short-circuit & runs both intersection tests, so both out values are always
			// assigned before either is read.
			if (!(CollisionHelper.LineLineIntersect(p, point, p2, p3, out it) & CollisionHelper.LineLineIntersect(p4, p5, p6, p7, out p13)))
			{
				return;
			}
			// Extends each vertical guide toward the vanishing point it and cuts it with the top
			// and bottom image edges. The ratio of the bottom gap to the top gap is the vertical
			// keystone.
			if (!CollisionHelper.LineLineIntersect(p, it, r.TopLeft, r.TopRight, out Point topStart) || !CollisionHelper.LineLineIntersect(p2, it, r.TopLeft, r.TopRight, out Point topEnd) || !CollisionHelper.LineLineIntersect(p, it, r.BottomLeft, r.BottomRight, out Point bottomStart) || !CollisionHelper.LineLineIntersect(p2, it, r.BottomLeft, r.BottomRight, out Point bottomEnd))
			{
				return;
			}
			// For example, guides 400 px apart at the bottom and 500 px apart at the top give v =
			// 0.8.
			double v = bottomStart.Distance(bottomEnd) / topStart.Distance(topEnd);
			double h = 0.0;
			// The vertical correction is applied to every guide point first, so the horizontal
			// ratio is measured on the image as it looks after that correction.
			float3x3 pv = float3x3.CreatePerspectiveVertical((float)v, (float)width, (float)height);
			Point loc = pv.Transform(p);
			Point point2 = pv.Transform(point);
			Point loc2 = pv.Transform(p2);
			Point point3 = pv.Transform(p3);
			Point loc3 = pv.Transform(p4);
			Point loc4 = pv.Transform(p5);
			Point loc5 = pv.Transform(p6);
			Point loc6 = pv.Transform(p7);
			// The horizontal ratio compares the gap at the right edge to the gap at the left edge,
			// measured where the corrected horizontal guides meet both side edges.
			if (CollisionHelper.LineLineIntersect(loc3, loc4, r.TopLeft, r.BottomLeft, out Point leftStart) && CollisionHelper.LineLineIntersect(loc5, loc6, r.TopLeft, r.BottomLeft, out Point leftEnd) && CollisionHelper.LineLineIntersect(loc3, loc4, r.TopRight, r.BottomRight, out Point rightStart) && CollisionHelper.LineLineIntersect(loc5, loc6, r.TopRight, r.BottomRight, out Point rightEnd))
			{
				h = rightStart.Distance(rightEnd) / leftStart.Distance(leftEnd);
			}
			// The horizontal correction is then applied on top of the vertical one. Both are
			// needed before the shear is measured.
			float3x3 ph = float3x3.CreatePerspectiveHorizontal((float)h, (float)width, (float)height);
			Point point4 = ph.Transform(loc);
			Point point5 = ph.Transform(point2);
			Point point6 = ph.Transform(loc2);
			Point loc7 = ph.Transform(point3);
			Point point7 = ph.Transform(loc3);
			Point loc8 = ph.Transform(loc4);
			Point point8 = ph.Transform(loc5);
			Point loc9 = ph.Transform(loc6);
			Vector vector = point5 - point4;
			Vector vector2 = loc8 - point7;
			vector.Normalize();
			vector2.Normalize();
			// Shear is the amount by which the corrected first vertical and first horizontal
			// guides are not perpendicular. For example, an angle of 92 between them gives a shear
			// of -2.
			double shear = 0.0 - (Vector.AngleBetween(vector, vector2) - 90.0);
			// Skew is centred on the image middle, so the centre pixel stays in place.
			float3x3 pv2 = float3x3.CreateSkewRadians((float)shear, (float)shear, (float)width * 0.5f, (float)height * 0.5f);
			Point loc10 = pv2.Transform(point4);
			Point location = pv2.Transform(point5);
			Point loc11 = pv2.Transform(point6);
			Point loc12 = pv2.Transform(loc7);
			Point loc13 = pv2.Transform(point7);
			Point loc14 = pv2.Transform(loc8);
			Point loc15 = pv2.Transform(point8);
			Point loc16 = pv2.Transform(loc9);
			vector = location - loc10;
			vector.Normalize();
			_ = Vector.AngleBetween(vector, new Vector(0.0, 1.0)) - 90.0;
			Vertical = v;
			Horizontal = h;
			Shear = shear;
			Rotation = 0.0;
			Aspect = 1.0;
			return;
		}
		else if (vertical.Length == 2)
		{
			Point p19 = GetSettings().InverseTransformPoint(vertical[0].Start, width, height);
			Point p21 = GetSettings().InverseTransformPoint(vertical[0].End, width, height);
			Point p23 = GetSettings().InverseTransformPoint(vertical[1].Start, width, height);
			Point p25 = GetSettings().InverseTransformPoint(vertical[1].End, width, height);
			if (!CollisionHelper.LineLineIntersect(p19, p21, p23, p25, out Point it2))
			{
				return;
			}
			// The rotation points the line from the image centre to the vanishing point along the
			// vertical axis. Adding 90 turns an angle measured from X into one measured from the
			// downward Y axis.
			double angle = (it2 - r.Center()).AngleInDegrees() + 90.0;
			float3x3 pv3 = float3x3.CreateRotationRadians((float)(0.0 - angle.ToRadians()));
			Point p20 = pv3.Transform(p19);
			Point p22 = pv3.Transform(p23);
			Point loc17 = pv3.Transform(p21);
			Point loc18 = pv3.Transform(p25);
			if (!CollisionHelper.LineLineIntersect(p20, it2, r.TopLeft, r.TopRight, out Point p24) || !CollisionHelper.LineLineIntersect(p22, it2, r.TopLeft, r.TopRight, out Point p26) || !CollisionHelper.LineLineIntersect(p20, it2, r.BottomLeft, r.BottomRight, out Point p28) || !CollisionHelper.LineLineIntersect(p22, it2, r.BottomLeft, r.BottomRight, out Point p30))
			{
				return;
			}
			// Ratio of the bottom gap to the top gap of the two vertical guides, the same measure
			// as in the four-line case.
			double verticalRatio = p28.Distance(p30) / p24.Distance(p26);
			Vertical = verticalRatio;
			// Only the two-vertical case sets a rotation; the other cases reset it to 0.
			Rotation = 0.0 - angle;
			Aspect = 1.0;
			Shear = 0.0;
			Horizontal = 1.0;
			return;
		}
		if (horizontal.Length != 2)
		{
			return;
		}
		Point q = GetSettings().InverseTransformPoint(horizontal[0].Start, width, height);
		Point q1 = GetSettings().InverseTransformPoint(horizontal[0].End, width, height);
		Point q2 = GetSettings().InverseTransformPoint(horizontal[1].Start, width, height);
		Point q3 = GetSettings().InverseTransformPoint(horizontal[1].End, width, height);
		if (!CollisionHelper.LineLineIntersect(q, q1, q2, q3, out Point it3) || !CollisionHelper.LineLineIntersect(q, it3, r.TopLeft, r.BottomLeft, out Point p27) || !CollisionHelper.LineLineIntersect(q2, it3, r.TopLeft, r.BottomLeft, out Point p29) || !CollisionHelper.LineLineIntersect(q, it3, r.TopRight, r.BottomRight, out Point p31) || !CollisionHelper.LineLineIntersect(q2, it3, r.TopRight, r.BottomRight, out Point p32))
		{
			return;
		}
		// Ratio of the right-edge gap to the left-edge gap of the two horizontal guides. With only
		// horizontal guides, vertical is left at the identity value 1.
		double horizontalRatio = p31.Distance(p32) / p27.Distance(p29);
		float3x3 ph2 = default(float3x3);
		ph2.PerspectiveHorizontal((float)horizontalRatio, (float)width, (float)height);
		Vertical = 1.0;
		Rotation = 0.0;
		Aspect = 1.0;
		Shear = 0.0;
		Horizontal = horizontalRatio;
	}

	/// <summary>
	/// Mirrors the case split in OnApply. It returns true only when the guides in a group of
	/// exactly two meet somewhere.
	/// </summary>
	protected virtual bool CanApply(object parameter)
	{
		KeystoneLineViewModel[] vertical = base.Masks.Where((KeystoneLineViewModel l) => l.IsVertical).ToArray();
		KeystoneLineViewModel[] horizontal = base.Masks.Where((KeystoneLineViewModel l) => l.IsHorizontal).ToArray();
		if (vertical.Length == 2 && horizontal.Length == 2)
		{
			if (CollisionHelper.LineLineIntersect(vertical[0].Start, vertical[0].End, vertical[1].Start, vertical[1].End, out var _) & CollisionHelper.LineLineIntersect(horizontal[0].Start, horizontal[0].End, horizontal[1].Start, horizontal[1].End, out var _))
			{
				return true;
			}
		}
		else if (vertical.Length == 2)
		{
			if (CollisionHelper.LineLineIntersect(vertical[0].Start, vertical[0].End, vertical[1].Start, vertical[1].End, out var _))
			{
				return true;
			}
		}
		else if (horizontal.Length == 2 && CollisionHelper.LineLineIntersect(horizontal[0].Start, horizontal[0].End, horizontal[1].Start, horizontal[1].End, out var _))
		{
			return true;
		}
		return false;
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		ActiveView.IsKeystoneAdornerVisible = true;
	}

	protected override void OnDetach()
	{
		base.OnDetach();
		ActiveView.IsKeystoneAdornerVisible = false;
	}

	public Action CurrentAction
	{
		get
		{
			return _action;
		}
		set
		{
			if (_action != value)
			{
				_action = value;
				this.RaisePropertyChanged("CurrentAction");
			}
		}
	}

	/// <summary>
	/// Returns what a press at this point would do. The selected line is tested first, so its
	/// handles win over overlapping lines. Within each line the order is start, then end, then
	/// body.
	/// </summary>
	private Action Hit(Point point, out KeystoneLineViewModel item)
	{
		// The tolerance is 9 screen pixels turned into image units, so the hit area keeps the same
		// on-screen size at every zoom. For example, at zoom 2 it is 4.5.
		double tolerance = 9.0 / base.ActiveView.ZoomFactor;
		if (SelectedItem != null)
		{
			KeystoneLineViewModel model = SelectedItem;
			if (point.Distance(model.Start) < tolerance)
			{
				item = model;
				return Action.MoveStart;
			}
			if (point.Distance(model.End) < tolerance)
			{
				item = model;
				return Action.MoveEnd;
			}
			if (model.Segment.GetDistanceFromPoint(point) < tolerance)
			{
				item = model;
				return Action.Move;
			}
		}
		foreach (KeystoneLineViewModel model2 in base.Masks)
		{
			if (model2 == SelectedItem)
			{
				continue;
			}
			if (point.Distance(model2.Start) < tolerance)
			{
				item = model2;
				return Action.MoveStart;
			}
			if (point.Distance(model2.End) < tolerance)
			{
				item = model2;
				return Action.MoveEnd;
			}
			if (model2.Segment.GetDistanceFromPoint(point) < tolerance)
			{
				item = model2;
				return Action.Move;
			}
		}
		item = null;
		// A press off every line starts a new line, but only inside the image bounds.
		if (new Rect(0.0, 0.0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(point))
		{
			return Action.Create;
		}
		return Action.None;
	}

	protected override bool OnButtonDown(Point pointerPosition, int clickCount)
	{
		PointerPosition = pointerPosition;
		KeystoneLineViewModel item;
		CurrentAction = Hit(pointerPosition, out item);
		if (CurrentAction == Action.Create)
		{
			OnUnselect(null);
		}
		else if (CurrentAction != Action.None)
		{
			Select(item);
		}
		// Saves the line's ends at press time. Drags add the total pointer offset to these, not to
		// the live values, so error does not build up.
		if (item != null)
		{
			_start = item.Start;
			_end = item.End;
		}
		IsHoverLine = SelectedItem != null;
		return base.OnButtonDown(pointerPosition, clickCount);
	}

	protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
	{
		PointerPosition = dragCurrentPosition;
		Vector vector = dragCurrentPosition - dragStartPosition;
		if (CurrentAction == Action.Create)
		{
			if (base.IsShiftDown)
			{
				// With Shift held, the new line's direction snaps to fixed steps.
				vector = vector.Snap(24);
			}
			// The line is created on the first drag move rather than on press, so a plain click
			// never adds one.
			if (SelectedItem == null)
			{
				Point start = PointToNormalizedPoint(dragStartPosition);
				ActiveViewModel.BeginSettingsChanges("Create Border");
				OnCreate(null);
				KeystoneLineViewModel keystoneLineViewModel = base.Masks.Last();
				keystoneLineViewModel.Model.Start = start;
			}
			SelectedItem.End = dragStartPosition + vector;
			return true;
		}
		if (CurrentAction == Action.MoveStart)
		{
			SelectedItem.Start = _start + vector;
			return true;
		}
		if (CurrentAction == Action.MoveEnd)
		{
			SelectedItem.End = _end + vector;
			return true;
		}
		if (CurrentAction == Action.Move)
		{
			// Opens the undo group lazily, only for a whole-line move and only once per drag.
			if (!ActiveViewModel.IsInSettingsChanges)
			{
				ActiveViewModel.BeginSettingsChanges("Move Border");
			}
			SelectedItem.Start = _start + vector;
			SelectedItem.End = _end + vector;
			return true;
		}
		return base.OnDrag(dragStartPosition, dragCurrentPosition);
	}

	protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
	{
		PointerPosition = dragEndPosition;
		if (CurrentAction == Action.Create)
		{
			// A new line with zero length is discarded instead of committed.
			if (SelectedItem.Start != SelectedItem.End)
			{
				ActiveViewModel.EndSettingsChanges(true, true);
			}
			else
			{
				ActiveViewModel.EndSettingsChanges(false, true);
			}
		}
		else if (ActiveViewModel.IsInSettingsChanges)
		{
			ActiveViewModel.EndSettingsChanges(true, true);
		}
		CurrentAction = Action.None;
		// The correction is recomputed after every finished drag, whenever the guides allow it.
		if (CanApply(null))
		{
			OnApply(null);
		}
		return base.OnDragEnd(dragStartPosition, dragEndPosition);
	}

	protected override bool OnClickEnd(Point pointerPosition, int clickCount)
	{
		PointerPosition = pointerPosition;
		// A click without a drag after a press on empty space closes the pending change without
		// keeping it.
		if (CurrentAction == Action.Create)
		{
			ActiveViewModel.EndSettingsChanges(false, true);
		}
		CurrentAction = Action.None;
		return base.OnClickEnd(pointerPosition, clickCount);
	}

	public bool IsHoverLine
	{
		get
		{
			return _hoverLine;
		}
		set
		{
			if (_hoverLine != value)
			{
				_hoverLine = value;
				this.RaisePropertyChanged("IsHoverLine");
			}
		}
	}

	protected override bool OnHover(Point pointerPosition)
	{
		PointerPosition = pointerPosition;
		KeystoneLineViewModel item;
		Action hit = Hit(pointerPosition, out item);
		HoverItem = item;
		if (item != null)
		{
			if (hit != Action.Select)
			{
				if (hit == Action.Move || hit == Action.MoveStart || hit == Action.MoveEnd)
				{
					Cursor = ((!base.IsDragging) ? OtherCursors.Grab : OtherCursors.Grabbing);
				}
			}
			else
			{
				Cursor = Cursors.Hand;
			}
		}
		else
		{
			Cursor = ((hit == Action.Create) ? Cursors.Cross : null);
		}
		IsHoverLine = item != null;
		return true;
	}

	protected override bool OnHoverExit()
	{
		HoverItem = null;
		Cursor = null;
		IsHoverLine = false;
		return base.OnHoverExit();
	}

	public double Vertical
	{
		get
		{
			return GetSettings().Vertical;
		}
		set
		{
			if (GetSettings().Vertical != value)
			{
				GetSettings().Vertical = value;
			}
		}
	}

	public double Horizontal
	{
		get
		{
			return GetSettings().Horizontal;
		}
		set
		{
			if (GetSettings().Horizontal != value)
			{
				GetSettings().Horizontal = value;
			}
		}
	}

	public double Aspect
	{
		get
		{
			return GetSettings().Aspect;
		}
		set
		{
			if (GetSettings().Aspect != value)
			{
				GetSettings().Aspect = value;
			}
		}
	}

	public double Rotation
	{
		get
		{
			return GetSettings().Rotation;
		}
		set
		{
			if (GetSettings().Rotation != value)
			{
				GetSettings().Rotation = value;
			}
		}
	}

	public double Scale
	{
		get
		{
			return GetSettings().Scale;
		}
		set
		{
			if (GetSettings().Scale != value)
			{
				GetSettings().Scale = value;
			}
		}
	}

	public double X
	{
		get
		{
			return GetSettings().X;
		}
		set
		{
			if (GetSettings().X != value)
			{
				GetSettings().X = value;
			}
		}
	}

	public double Y
	{
		get
		{
			return GetSettings().Y;
		}
		set
		{
			if (GetSettings().Y != value)
			{
				GetSettings().Y = value;
				// Y raises its own change notification; the other settings properties here do not.
				this.RaisePropertyChanged("Y");
			}
		}
	}

	public double Shear
	{
		get
		{
			return GetSettings().Shear;
		}
		set
		{
			if (GetSettings().Shear != value)
			{
				GetSettings().Shear = value;
			}
		}
	}

	public double Horizon
	{
		get
		{
			return GetSettings().Horizon;
		}
		set
		{
			if (GetSettings().Horizon != value)
			{
				GetSettings().Horizon = value;
			}
		}
	}

	public double FocalLengthInFilm
	{
		get
		{
			return GetSettings().FocalLengthInFilm;
		}
		set
		{
			if (GetSettings().FocalLengthInFilm != value)
			{
				GetSettings().FocalLengthInFilm = value;
			}
		}
	}

	public double VerticalAngle
	{
		get
		{
			return GetSettings().VerticalAngle;
		}
		set
		{
			if (GetSettings().VerticalAngle != value)
			{
				GetSettings().VerticalAngle = value;
			}
		}
	}

	public bool IsUnconstrained
	{
		get
		{
			return GetSettings().IsUnconstrained;
		}
		set
		{
			if (GetSettings().IsUnconstrained != value)
			{
				GetSettings().IsUnconstrained = value;
			}
		}
	}
}
