/*
 * Lets the user draw, select and drag guide lines over the image and turns them into keystone
 * correction values in the shared settings. Pointer handlers call Hit to pick an action on button
 * down, copy the hit line's endpoints into _start and _end, and then apply drag offsets to those
 * copies. Creating or moving a line runs inside a settings-change transaction on the active view
 * model. When a drag ends and CanApply finds two intersecting vertical and/or horizontal guides,
 * OnApply computes vertical, horizontal, shear and rotation values and writes them through the
 * properties that forward to GetSettings().
 */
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
	/// <summary>
	/// The pointer gesture in progress: Hit produces it on button down and on hover, and OnDrag
	/// reads it to decide what the drag changes.
	/// </summary>
	public enum Action
	{
		None,
		Create,
		Select,
		Move,
		MoveStart,
		MoveEnd
	}

	/// <summary>
	/// View-space endpoints of the hit line, captured at button down; OnDrag adds the total drag
	/// vector to these fixed copies, so each drag event sets positions from the same origin instead
	/// of adding up offsets.
	/// </summary>
	private Point _start;

	private Point _end;

	private Action _action;

	private bool _hoverLine;

	/// <summary>
	/// Wired to OnApply, and enabled through CanApply only while an intersecting pair of guides
	/// exists.
	/// </summary>
	public RelayCommandOld ApplyCommand { get; }

	public KeystoneBehavior(ToolBehaviorContext toolContext) : base(toolContext)
	{
		ApplyCommand = new RelayCommandOld((object parameter) => OnApply(parameter), (object parameter) => CanApply(parameter));
	}

	public double GetAngle(Vector vector)
	{
		return DoubleExtensions.ToDegrees(Math.Atan2(vector.Y, vector.X));
	}

	/// <summary>
	/// Returns the tilt of a segment from its nearest axis. The vector is flipped toward positive X
	/// or positive Y so the drawing direction does not change the sign, and a vertical-leaning
	/// vector is measured against 90 degrees. Example: start (0,0) and current (1,10) give
	/// atan2(10,1) ≈ 84.29, minus 90 ≈ -5.71; current (-1,-10) is flipped to (1,10) and gives the
	/// same result. A tie such as (5,5) takes the vertical branch.
	/// </summary>
	public double GetAngle(Point start, Point current)
	{
		Vector vector = current - start;
		return !(Math.Abs(vector.X) > Math.Abs(vector.Y)) ? (GetAngle((vector.Y < 0.0) ? (-vector) : vector) - 90.0) : GetAngle((vector.X < 0.0) ? (-vector) : vector);
	}

	/// <summary>
	/// The guide counts pick the case: two vertical and two horizontal, exactly two vertical, or
	/// two horizontal with any other vertical count. Guide endpoints are mapped through
	/// InverseTransformPoint into a space of the original width by height before anything is
	/// measured. If any line intersection fails, the method returns without changing the settings.
	/// </summary>
	protected virtual void OnApply(object parameter)
	{
		// Masks are split by their dominant direction; a line whose X and Y extents are equal
		// counts as horizontal.
		KeystoneLineViewModel[] vertical = base.Masks.Where((KeystoneLineViewModel l) => l.IsVertical).ToArray();
		KeystoneLineViewModel[] horizontal = base.Masks.Where((KeystoneLineViewModel l) => l.IsHorizontal).ToArray();
		double height = ActiveViewModel.OriginalPixelHeightWithOrientation;
		double width = ActiveViewModel.OriginalPixelWidthWithOrientation;
		// Image bounds in original pixels; the guides are cut against the edges of this rectangle.
		Rect r = new Rect(0.0, 0.0, width, height);
		if (vertical.Length == 2 && horizontal.Length == 2)
		{
			Point v0Start = GetSettings().InverseTransformPoint(vertical[0].Start, width, height);
			Point v0End = GetSettings().InverseTransformPoint(vertical[0].End, width, height);
			Point v1Start = GetSettings().InverseTransformPoint(vertical[1].Start, width, height);
			Point v1End = GetSettings().InverseTransformPoint(vertical[1].End, width, height);
			Point h0Start = GetSettings().InverseTransformPoint(horizontal[0].Start, width, height);
			Point h0End = GetSettings().InverseTransformPoint(horizontal[0].End, width, height);
			Point h1Start = GetSettings().InverseTransformPoint(horizontal[1].Start, width, height);
			Point h1End = GetSettings().InverseTransformPoint(horizontal[1].End, width, height);
			Point verticalVanishingPoint;
			Point horizontalVanishingPoint;
			// The single & evaluates both intersections, so both vanishing points are filled
			// before the test; if either pair does not intersect, nothing is applied.
			if (!(CollisionHelper.LineLineIntersect(v0Start, v0End, v1Start, v1End, out verticalVanishingPoint) & CollisionHelper.LineLineIntersect(h0Start, h0End, h1Start, h1End, out horizontalVanishingPoint)))
			{
				return;
			}
			// Extends each vertical guide toward verticalVanishingPoint and cuts it with the top
			// and bottom image edges. The ratio of the bottom gap to the top gap is the vertical
			// keystone.
			if (!CollisionHelper.LineLineIntersect(v0Start, verticalVanishingPoint, r.TopLeft, r.TopRight, out Point topStart) || !CollisionHelper.LineLineIntersect(v1Start, verticalVanishingPoint, r.TopLeft, r.TopRight, out Point topEnd) || !CollisionHelper.LineLineIntersect(v0Start, verticalVanishingPoint, r.BottomLeft, r.BottomRight, out Point bottomStart) || !CollisionHelper.LineLineIntersect(v1Start, verticalVanishingPoint, r.BottomLeft, r.BottomRight, out Point bottomEnd))
			{
				return;
			}
			// Example: guides that cross the bottom edge 800 apart and the top edge 400 apart give
			// v = 2.
			double v = bottomStart.Distance(bottomEnd) / topStart.Distance(topEnd);
			// h keeps this 0 if any horizontal guide fails to meet the left or right edge after
			// the vertical correction.
			double h = 0.0;
			// The horizontal guides are measured only after this vertical correction, so all eight
			// endpoints are carried through each stage in turn.
			float3x3 verticalCorrection = float3x3.CreatePerspectiveVertical((float)v, (float)width, (float)height);
			Point v0StartAfterVertical = verticalCorrection.Transform(v0Start);
			Point v0EndAfterVertical = verticalCorrection.Transform(v0End);
			Point v1StartAfterVertical = verticalCorrection.Transform(v1Start);
			Point v1EndAfterVertical = verticalCorrection.Transform(v1End);
			Point h0StartAfterVertical = verticalCorrection.Transform(h0Start);
			Point h0EndAfterVertical = verticalCorrection.Transform(h0End);
			Point h1StartAfterVertical = verticalCorrection.Transform(h1Start);
			Point h1EndAfterVertical = verticalCorrection.Transform(h1End);
			if (CollisionHelper.LineLineIntersect(h0StartAfterVertical, h0EndAfterVertical, r.TopLeft, r.BottomLeft, out Point leftStart) && CollisionHelper.LineLineIntersect(h1StartAfterVertical, h1EndAfterVertical, r.TopLeft, r.BottomLeft, out Point leftEnd) && CollisionHelper.LineLineIntersect(h0StartAfterVertical, h0EndAfterVertical, r.TopRight, r.BottomRight, out Point rightStart) && CollisionHelper.LineLineIntersect(h1StartAfterVertical, h1EndAfterVertical, r.TopRight, r.BottomRight, out Point rightEnd))
			{
				// Right gap over left gap, so for example gaps of 300 and 600 give h = 0.5.
				h = rightStart.Distance(rightEnd) / leftStart.Distance(leftEnd);
			}
			float3x3 horizontalCorrection = float3x3.CreatePerspectiveHorizontal((float)h, (float)width, (float)height);
			Point v0StartCorrected = horizontalCorrection.Transform(v0StartAfterVertical);
			Point v0EndCorrected = horizontalCorrection.Transform(v0EndAfterVertical);
			Point v1StartCorrected = horizontalCorrection.Transform(v1StartAfterVertical);
			Point v1EndCorrected = horizontalCorrection.Transform(v1EndAfterVertical);
			Point h0StartCorrected = horizontalCorrection.Transform(h0StartAfterVertical);
			Point h0EndCorrected = horizontalCorrection.Transform(h0EndAfterVertical);
			Point h1StartCorrected = horizontalCorrection.Transform(h1StartAfterVertical);
			Point h1EndCorrected = horizontalCorrection.Transform(h1EndAfterVertical);
			// Only the first vertical guide and the first horizontal guide determine the shear.
			Vector verticalDirection = v0EndCorrected - v0StartCorrected;
			Vector horizontalDirection = h0EndCorrected - h0StartCorrected;
			verticalDirection.Normalize();
			horizontalDirection.Normalize();
			// Vector.AngleBetween returns a signed angle in degrees, so a right angle gives shear
			// 0 and, for example, 92 gives -2: the departure from perpendicular with the sign
			// reversed.
			double shear = 0.0 - (Vector.AngleBetween(verticalDirection, horizontalDirection) - 90.0);
			float3x3 skew = float3x3.CreateSkewRadians((float)shear, (float)shear, (float)width * 0.5f, (float)height * 0.5f);
			Point v0StartSkewed = skew.Transform(v0StartCorrected);
			Point v0EndSkewed = skew.Transform(v0EndCorrected);
			Point v1StartSkewed = skew.Transform(v1StartCorrected);
			Point v1EndSkewed = skew.Transform(v1EndCorrected);
			Point h0StartSkewed = skew.Transform(h0StartCorrected);
			Point h0EndSkewed = skew.Transform(h0EndCorrected);
			Point h1StartSkewed = skew.Transform(h1StartCorrected);
			Point h1EndSkewed = skew.Transform(h1EndCorrected);
			verticalDirection = v0EndSkewed - v0StartSkewed;
			verticalDirection.Normalize();
			_ = Vector.AngleBetween(verticalDirection, new Vector(0.0, 1.0)) - 90.0;
			// Settings are written only after every stage has run; in this case rotation is set to
			// 0 and aspect to 1.
			Vertical = v;
			Horizontal = h;
			Shear = shear;
			Rotation = 0.0;
			Aspect = 1.0;
			return;
		}
		else if (vertical.Length == 2)
		{
			// With only vertical guides, the direction of the vanishing point from the image
			// centre gives a rotation, and the gap ratio at the top and bottom edges gives the
			// vertical value; horizontal is reset to 1 and shear to 0.
			Point v0Start = GetSettings().InverseTransformPoint(vertical[0].Start, width, height);
			Point v0End = GetSettings().InverseTransformPoint(vertical[0].End, width, height);
			Point v1Start = GetSettings().InverseTransformPoint(vertical[1].Start, width, height);
			Point v1End = GetSettings().InverseTransformPoint(vertical[1].End, width, height);
			if (!CollisionHelper.LineLineIntersect(v0Start, v0End, v1Start, v1End, out Point verticalVanishingPoint))
			{
				return;
			}
			// Adding 90 makes a direction measured as -90 degrees give an angle of 0, which means
			// no rotation.
			double angle = (verticalVanishingPoint - r.Center()).AngleInDegrees() + 90.0;
			// The matrix rotates by the negated angle, and Rotation is later stored with that same
			// negated sign.
			float3x3 rotationMatrix = float3x3.CreateRotationRadians((float)(0.0 - angle.ToRadians()));
			Point v0StartRotated = rotationMatrix.Transform(v0Start);
			Point v1StartRotated = rotationMatrix.Transform(v1Start);
			Point v0EndRotated = rotationMatrix.Transform(v0End);
			Point v1EndRotated = rotationMatrix.Transform(v1End);
			if (!CollisionHelper.LineLineIntersect(v0StartRotated, verticalVanishingPoint, r.TopLeft, r.TopRight, out Point topStart) || !CollisionHelper.LineLineIntersect(v1StartRotated, verticalVanishingPoint, r.TopLeft, r.TopRight, out Point topEnd) || !CollisionHelper.LineLineIntersect(v0StartRotated, verticalVanishingPoint, r.BottomLeft, r.BottomRight, out Point bottomStart) || !CollisionHelper.LineLineIntersect(v1StartRotated, verticalVanishingPoint, r.BottomLeft, r.BottomRight, out Point bottomEnd))
			{
				return;
			}
			// Bottom gap over top gap, e.g. 600 and 400 give 1.5.
			double verticalRatio = bottomStart.Distance(bottomEnd) / topStart.Distance(topEnd);
			Vertical = verticalRatio;
			Rotation = 0.0 - angle;
			Aspect = 1.0;
			Shear = 0.0;
			Horizontal = 1.0;
			return;
		}
		// Reached when there are not exactly two vertical guides; this case needs exactly two
		// horizontal ones, and any other count leaves the settings unchanged.
		if (horizontal.Length != 2)
		{
			return;
		}
		Point guide0Start = GetSettings().InverseTransformPoint(horizontal[0].Start, width, height);
		Point guide0End = GetSettings().InverseTransformPoint(horizontal[0].End, width, height);
		Point guide1Start = GetSettings().InverseTransformPoint(horizontal[1].Start, width, height);
		Point guide1End = GetSettings().InverseTransformPoint(horizontal[1].End, width, height);
		// Both guides are extended to their shared vanishing point and cut with the left and right
		// image edges.
		if (!CollisionHelper.LineLineIntersect(guide0Start, guide0End, guide1Start, guide1End, out Point vanishingPoint) || !CollisionHelper.LineLineIntersect(guide0Start, vanishingPoint, r.TopLeft, r.BottomLeft, out Point left0) || !CollisionHelper.LineLineIntersect(guide1Start, vanishingPoint, r.TopLeft, r.BottomLeft, out Point left1) || !CollisionHelper.LineLineIntersect(guide0Start, vanishingPoint, r.TopRight, r.BottomRight, out Point right0) || !CollisionHelper.LineLineIntersect(guide1Start, vanishingPoint, r.TopRight, r.BottomRight, out Point right1))
		{
			return;
		}
		// Example: a gap of 450 at the right edge and 300 at the left gives 1.5.
		double horizontalRatio = right0.Distance(right1) / left0.Distance(left1);
		float3x3 correction = default(float3x3);
		correction.PerspectiveHorizontal((float)horizontalRatio, (float)width, (float)height);
		// Only Horizontal comes from the guides here; the other values are reset.
		Vertical = 1.0;
		Rotation = 0.0;
		Aspect = 1.0;
		Shear = 0.0;
		Horizontal = horizontalRatio;
	}

	/// <summary>
	/// Follows the same case selection as OnApply, but tests intersections on the view-space Start
	/// and End values and computes no edge cuts, so OnApply can still stop early after this returns
	/// true.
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

	/// <summary>
	/// The keystone adorner stays visible for as long as the behavior is attached, and OnDetach
	/// hides it again.
	/// </summary>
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

	/// <summary>
	/// A change is raised only when the value actually differs.
	/// </summary>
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
	/// Finds what a pointer position would act on. The tolerance is 9 divided by the zoom factor,
	/// so at zoom 3 a point within 3 units counts as a hit. The selected line is tested first, so
	/// it wins over lines that overlap it. For each line the endpoints are tested before the body,
	/// so a press near an end moves only that end. item is null for Create and None, and Create
	/// also requires the point to lie inside the pixel bounds.
	/// </summary>
	private Action Hit(Point point, out KeystoneLineViewModel item)
	{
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
		// The remaining lines are checked in Masks order, and the first match wins.
		foreach (KeystoneLineViewModel other in base.Masks)
		{
			if (other == SelectedItem)
			{
				continue;
			}
			if (point.Distance(other.Start) < tolerance)
			{
				item = other;
				return Action.MoveStart;
			}
			if (point.Distance(other.End) < tolerance)
			{
				item = other;
				return Action.MoveEnd;
			}
			if (other.Segment.GetDistanceFromPoint(point) < tolerance)
			{
				item = other;
				return Action.Move;
			}
		}
		item = null;
		if (new Rect(0.0, 0.0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(point))
		{
			return Action.Create;
		}
		return Action.None;
	}

	/// <summary>
	/// Create clears the selection so that the first drag event makes a new line; any other hit
	/// selects the line.
	/// </summary>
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
		// Stores the hit line's endpoints as the fixed origins that OnDrag offsets.
		if (item != null)
		{
			_start = item.Start;
			_end = item.End;
		}
		IsHoverLine = SelectedItem != null;
		return base.OnButtonDown(pointerPosition, clickCount);
	}

	/// <summary>
	/// Offsets use the whole vector from the drag start, not the last step.
	/// </summary>
	protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
	{
		PointerPosition = dragCurrentPosition;
		Vector vector = dragCurrentPosition - dragStartPosition;
		if (CurrentAction == Action.Create)
		{
			// With Shift held, the drag vector is passed through Snap(24) before it is used.
			if (base.IsShiftDown)
			{
				vector = vector.Snap(24);
			}
			// The line is created on the first drag event, so a plain click adds nothing. Its
			// start is written to the model in normalized form, while End is set through the view
			// model, which does the conversion.
			if (SelectedItem == null)
			{
				Point start = PointToNormalizedPoint(dragStartPosition);
				ActiveViewModel.BeginSettingsChanges("Create Border");
				OnCreate(null);
				// The last entry of Masks is taken as the line that OnCreate just added.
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
			// Move opens a "Move Border" change only once per drag, and later drag events reuse
			// it.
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

	/// <summary>
	/// Closes the open settings change and then applies the correction automatically if the guides
	/// allow it, so editing a guide updates the values without invoking ApplyCommand.
	/// </summary>
	protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
	{
		PointerPosition = dragEndPosition;
		if (CurrentAction == Action.Create)
		{
			// A zero-length line ends the change with false as the first argument; any other line
			// ends it with true.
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
		if (CanApply(null))
		{
			OnApply(null);
		}
		return base.OnDragEnd(dragStartPosition, dragEndPosition);
	}

	/// <summary>
	/// A click without a drag in Create mode ends the change with false.
	/// </summary>
	protected override bool OnClickEnd(Point pointerPosition, int clickCount)
	{
		PointerPosition = pointerPosition;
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

	/// <summary>
	/// Updates the hover item and the cursor: grab or grabbing over a line depending on IsDragging,
	/// a cross over empty image area, and the default cursor elsewhere.
	/// </summary>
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

	/// <summary>
	/// Clears all hover state when the pointer leaves.
	/// </summary>
	protected override bool OnHoverExit()
	{
		HoverItem = null;
		Cursor = null;
		IsHoverLine = false;
		return base.OnHoverExit();
	}

	/// <summary>
	/// Each of these properties reads and writes GetSettings() directly and writes only when the
	/// value differs; of these, only Y raises PropertyChanged from this class.
	/// </summary>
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
