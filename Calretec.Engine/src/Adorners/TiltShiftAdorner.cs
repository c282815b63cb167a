/*
 * Draws the on-image handles for the tilt-shift tool in one of three styles: linear guide lines
 * with draggable points, radial circles with an optional red mask, or a brush cursor. The adorner
 * listens weakly to a fixed set of property names on the active TiltShiftBehavior. It copies each
 * changed value into a private field and invalidates, so OnRender redraws from those fields.
 * Swapping the behavior unhooks the old listeners, hooks the new ones and reloads every field. The
 * handle matching the behavior's CurrentAction is drawn with a bold pen.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;


namespace Calretec.Engine.Adorners
{
	/// <summary>
	/// Adorner used when drawing the outlines around the tilt-shift effects
	/// </summary>
	public class TiltShiftAdorner : AdornerBase
	{
		TiltShiftBehavior tiltShiftBehavior;
		/// <summary>
		/// Cached copies of the behavior's values, loaded together by InitTiltShift and refreshed
		/// one at a time by OnReceivePropertyChanged, so OnRender mostly draws from fields rather
		/// than the behavior.
		/// </summary>
		Point pt1, pt2, ptCenter;
		double ptMid, r1, fthr;
		bool isIdentity, showMask;
		TiltShiftBehavior.Action currentAction;
		Calretec.Imaging.TiltShiftStyle tiltShiftStyle;
		Point? pointerPos;
		double brushSize, brushFeather;
		bool isErase;

		public TiltShiftAdorner (EngineView view, UIElement adornedElement)
			: base (view, adornedElement)
		{
			// Hit testing is off so pointer input reaches the element underneath instead of
			// stopping at the overlay.
			IsHitTestVisible = false;
			// The as cast leaves the property null when the active tool is not a tilt-shift one,
			// and OnRender then draws nothing.
			TiltShiftBehavior = ActiveToolBehavior as TiltShiftBehavior;
		}

		protected override void OnActiveToolBehaviorChanged (ToolBehavior toolBehavior)
		{
			// A non-tilt-shift tool gives null here, which unhooks the listeners and clears the
			// drawing through the setter.
			TiltShiftBehavior = toolBehavior as TiltShiftBehavior;
		}

		public TiltShiftBehavior TiltShiftBehavior
		{
			get { return tiltShiftBehavior; }
			set
			{
				// WeakRemove reads the property, so it has to run before the field is replaced, or
				// the listeners on the old behavior would stay attached.
				if (tiltShiftBehavior != null)
 					WeakRemove ();
				tiltShiftBehavior = value;
				if (tiltShiftBehavior != null) {
					WeakAdd ();
					// Values are copied after the listeners are hooked, so a change made in
					// between is still picked up by a notification.
					InitTiltShift (); 
				}
				// Redraws even when set to null so the old handles disappear.
				InvalidateVisual ();
			}
		}
		
		/// <summary>
		/// Initializes the fields that must be kept in sync with TiltShiftBehavior.
		/// </summary>
		void InitTiltShift ()
		{
			pt1 = TiltShiftBehavior.StartPoint;
			pt2 = TiltShiftBehavior.EndPoint;
			ptMid = TiltShiftBehavior.MidPoint;
			ptCenter = TiltShiftBehavior.Center;
			r1 = TiltShiftBehavior.Radius;
			fthr = TiltShiftBehavior.Feather;
			
			currentAction = TiltShiftBehavior.CurrentAction;
			tiltShiftStyle = TiltShiftBehavior.TiltShiftStyle;
			
			showMask = TiltShiftBehavior.ShowMask;
			isIdentity = TiltShiftBehavior.IsIdentity;

			pointerPos = TiltShiftBehavior.PointerPosition;
			brushSize = TiltShiftBehavior.BrushSize;
			brushFeather = TiltShiftBehavior.BrushFeather;
			isErase = TiltShiftBehavior.IsErase;
		}

		#region INotifyPropertyChanged implementation on specific properties
		/// <summary>
		/// Each name here needs a matching case in OnReceivePropertyChanged and an entry in
		/// WeakRemove; a name added in only one place is either never refreshed or never unhooked.
		/// </summary>
		void WeakAdd ()
		{
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "StartPoint");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "EndPoint");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "MidPoint");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "Center");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "Radius");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "Feather");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "TiltShiftStyle");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "CurrentAction");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "IsIdentity");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "ShowMask");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "PointerPosition");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "BrushSize");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "BrushFeather");
			PropertyChangedEventManager.AddListener (TiltShiftBehavior, this, "IsErase");
		}

		void WeakRemove ()
		{
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "StartPoint");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "EndPoint");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "MidPoint");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "Center");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "Radius");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "Feather");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "TiltShiftStyle");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "CurrentAction");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "IsIdentity");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "ShowMask");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "PointerPosition");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "BrushSize");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "BrushFeather");
			PropertyChangedEventManager.RemoveListener (TiltShiftBehavior, this, "IsErase");
		}

		protected override bool OnReceivePropertyChanged (Object sender, string propertyName)
		{
			// The base class sees the change first; if it reports it handled, no field here is
			// touched.
			if (base.OnReceivePropertyChanged (sender, propertyName))
				return true;

			// Only the changed value is re-read from the behavior; an unmatched name still causes
			// a redraw and reports handled.
			switch (propertyName) {
			case "StartPoint":
				pt1 = TiltShiftBehavior.StartPoint;
				break;
			case "PointerPosition":
				pointerPos = TiltShiftBehavior.PointerPosition;
				break;
			case "BrushSize":
				brushSize = TiltShiftBehavior.BrushSize;
				break;
			case "BrushFeather":
				brushFeather = TiltShiftBehavior.BrushFeather;
				break;
			case "IsErase":
				isErase = TiltShiftBehavior.IsErase;
				break;
			case "EndPoint":
				pt2 = TiltShiftBehavior.EndPoint;
				break;
			case "MidPoint":
				ptMid = TiltShiftBehavior.MidPoint;
				break;
			case "Center":
				ptCenter = TiltShiftBehavior.Center;
				break;
			case "Radius":
				r1 = TiltShiftBehavior.Radius;
				break;
			case "Feather":
				fthr = TiltShiftBehavior.Feather;
				break;
			case "TiltShiftStyle":
				tiltShiftStyle = TiltShiftBehavior.TiltShiftStyle;
				break;
			case "CurrentAction":
				currentAction = TiltShiftBehavior.CurrentAction;
				break;
			case "IsIdentity":
				isIdentity = TiltShiftBehavior.IsIdentity;
				break;
			case "ShowMask":
				showMask = TiltShiftBehavior.ShowMask;
				break;
			}
			InvalidateVisual ();
			return true;
		}
		#endregion
		
		protected override void OnRender (DrawingContext dc)
		{
			if (TiltShiftBehavior == null)
				return;

			// Handle radius scales with InvZoomFactor: at 0.5 it is 3, at 2 it is 12.
			double r3 = 6 * InvZoomFactor;
			if (tiltShiftStyle == Calretec.Imaging.TiltShiftStyle.Linear) {
				// The guide lines run perpendicular to the pt1–pt2 axis; the unit perpendicular
				// scaled by 10000 makes each line reach far past the image in both directions.
				Vector delta = pt1 - pt2;
				Vector projection = delta.Perpendicular ();
				projection.Normalize ();
				var vecOffset = projection * 10000;
				Point ptMidLine = PointExtensions.Midpoint (pt1, pt2);
				// Both blur lines use the same ptMid factor, one toward each end point from the
				// midpoint of pt1 and pt2.
				var pt1MidLine = ptMidLine.Lerp (pt1, ptMid);
				var pt2MidLine = ptMidLine.Lerp (pt2, ptMid);
				
				// Draw the "S" lines
				dc.DrawLine (WhiteDashedPenShadow, pt1 - vecOffset, pt1 + vecOffset);
				// All shadow strokes are drawn before the white ones so each white line sits on
				// top of its shadow.
				dc.DrawLine (WhiteDashedPenShadow, pt2 - vecOffset, pt2 + vecOffset);
				
				// Draw a straight line between the points
				dc.DrawLine (WhitePenShadow, pt1, pt2);
				
				// Draw the blur lines
				dc.DrawLine (WhitePenShadow, pt1MidLine - vecOffset, pt1MidLine + vecOffset);
				dc.DrawLine (WhitePenShadow, pt2MidLine - vecOffset, pt2MidLine + vecOffset);
				
				// Only the line matching CurrentAction gets the bold pen, marking the handle being
				// dragged.
				dc.DrawLine (currentAction == TiltShiftBehavior.Action.MoveMidLine1 ? BoldWhitePen : WhitePen, pt1MidLine - vecOffset, pt1MidLine + vecOffset);
				dc.DrawLine (currentAction == TiltShiftBehavior.Action.MoveMidLine2 ? BoldWhitePen : WhitePen, pt2MidLine - vecOffset, pt2MidLine + vecOffset);
				
				// Draw the S lines
				dc.DrawLine (currentAction == TiltShiftBehavior.Action.MoveGradientStartLine ? BoldWhiteDashedPen : WhiteDashedPen, pt1 - vecOffset, pt1 + vecOffset);
				dc.DrawLine (currentAction == TiltShiftBehavior.Action.MoveGradientEndLine ? BoldWhiteDashedPen : WhiteDashedPen, pt2 - vecOffset, pt2 + vecOffset);

				// Draw a straight line between the points
				dc.DrawLine (WhitePen, pt1, pt2);
				
				// Draw the end point circles, with a shadow
				dc.DrawEllipse (ShadowBrush, WhitePenShadow, PointExtensions.Midpoint (pt1, pt2), r3, r3);
				// Filled shadow ellipses come first and plain outlines second, for the midpoint
				// handle (MoveGradient) and both end handles.
				dc.DrawEllipse (ShadowBrush, WhitePenShadow, pt1, r3, r3);
				dc.DrawEllipse (ShadowBrush, WhitePenShadow, pt2, r3, r3); 
				dc.DrawEllipse (null, currentAction == TiltShiftBehavior.Action.MoveGradient ? BoldWhitePen : WhitePen, PointExtensions.Midpoint (pt1, pt2), r3, r3);
				dc.DrawEllipse (null, currentAction == TiltShiftBehavior.Action.MoveGradientStartPoint ? BoldWhitePen : WhitePen, pt1, r3, r3);
				dc.DrawEllipse (null, currentAction == TiltShiftBehavior.Action.MoveGradientEndPoint ? BoldWhitePen : WhitePen, pt2, r3, r3);
				
			} else if (tiltShiftStyle == Calretec.Imaging.TiltShiftStyle.Radial) {
				EllipseGeometry circle1 = new EllipseGeometry (ptCenter, r1, r1, null);
				// Inner radius is r1 scaled by 1 - fthr: with r1 100 and fthr 0.25 it is 75.
				EllipseGeometry circle2 = new EllipseGeometry (ptCenter, r1 * (1 - fthr), r1 * (1 - fthr), null);
				
				// The gradient is transparent out to the inner circle and ramps to half-opaque red
				// at r1; with the default pad spread it stays that red across the rest of the
				// rectangle, which covers the whole render size.
				if (showMask)
				{
					// Draw the mask for the outer points that's hidden
				dc.DrawRectangle (new RadialGradientBrush (new GradientStopCollection {
					new GradientStop (Color.FromArgb (0, 255, 0, 0), 0),
						new GradientStop (Color.FromArgb (0x00, 0xFF, 0, 0), 1 - fthr),
						new GradientStop (Color.FromArgb (0x80, 0xFF, 0, 0), 1)
					}) { MappingMode = BrushMappingMode.Absolute,
						Center = ptCenter,
						GradientOrigin = ptCenter,
						RadiusX = r1,
						RadiusY = r1 }, null, new Rect(0,0, this.RenderSize.Width, this.RenderSize.Height));
				}
				
				// Draw the centre of the of the ellipse lines
				dc.DrawGeometry (null, WhiteDashedPenShadow, circle1);
				
				// Draw the feather region, unless if it's an "invalid" one
				if (fthr >= 0.01 && fthr <= 0.99) {
					// The inner circle is skipped when fthr is outside 0.01 to 0.99, where it
					// would nearly coincide with the outer circle or shrink to the centre.
					dc.DrawGeometry (null, WhitePenShadow, circle2);
				}
				
				dc.DrawGeometry (null, currentAction == TiltShiftBehavior.Action.RadialResize ? BoldWhiteDashedPen : WhiteDashedPen, circle1);
				if (fthr >= 0.01 && fthr <= 0.99) {
					dc.DrawGeometry (null, currentAction == TiltShiftBehavior.Action.RadialFeather ? BoldWhitePen : WhitePen, circle2);
				}
				
				// Draw the end point circle, with a shadow
				dc.DrawEllipse (ShadowBrush, WhitePenShadow, ptCenter, r3, r3);
				dc.DrawEllipse (null, currentAction == TiltShiftBehavior.Action.RadialMove ? BoldWhitePen : WhitePen, ptCenter, r3, r3);
			}
			else if (tiltShiftStyle == Calretec.Imaging.TiltShiftStyle.Brush)
			{
				// Nothing is drawn without a pointer position.
				if (pointerPos == null)
					return;

				// This local r1 hides the radial radius field and is fetched from the behavior on
				// every render instead of being cached.
				double r1 = TiltShiftBehavior.BrushRadius ();

				dc.DrawEllipse (new SolidColorBrush (Color.FromArgb (128, 0, 0, 0)), null, 
                   pointerPos.Value, r3, r3);

				// Pen width is 1 / ZoomFactor; the horizontal bar is always drawn and the vertical
				// one only when not erasing, giving a plus for painting and a minus for erasing.
				dc.DrawLine (
					new Pen (Brushes.White, 1 / ZoomFactor), 
				     new Point (pointerPos.Value.X - r3 * 0.8, pointerPos.Value.Y), 
				     new Point (pointerPos.Value.X + r3 * 0.8, pointerPos.Value.Y)
				);

				if (!isErase)
					dc.DrawLine (
						new Pen (Brushes.White, 1 / ZoomFactor), 
						new Point (pointerPos.Value.X, pointerPos.Value.Y - r3 * 0.8), 
						new Point (pointerPos.Value.X, pointerPos.Value.Y + r3 * 0.8)
					);

				dc.DrawEllipse (null, WhitePenShadow, pointerPos.Value, r1, r1);
				dc.DrawEllipse (null, WhitePen, pointerPos.Value, r1, r1);

				// With zero feather there is no outer ring.
				if (brushFeather.IsZero())
					return;

				// The outer ring adds r1 × 0.65 × brushFeather: r1 20 with brushFeather 1 gives
				// 33, with 0.5 gives 26.5.
				var r2 = r1 + r1 * 0.65f * brushFeather;
				// PushOpacity must stay paired with the Pop below, or later drawing would stay
				// half transparent.
				dc.PushOpacity (0.5);
				dc.DrawEllipse (null, WhitePenShadow, pointerPos.Value, r2, r2);
				dc.DrawEllipse (null, WhitePen, pointerPos.Value, r2, r2);
				dc.Pop ();
			}
		}
	}
}
