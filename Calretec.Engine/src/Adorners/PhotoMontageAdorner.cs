/*
 * Draws the selection and hover decoration for photo montage elements over the engine view,
 * following whichever PhotoMontageBehavior is the active tool. Setting PhotoMontageBehavior
 * detaches from the old behavior, pulls its Masks into Elements and its state into fields, and
 * registers weak property-change listeners for the names that OnReceivePropertyChanged answers.
 * Elements keeps the collection's change handler and each item's PropertyChanged handler in step
 * with the contents, using the attachedElements copy when a Reset gives no old items. Every change
 * ends in InvalidateVisual. OnRender then draws each element inside its own render transform, with
 * handles and a rotation knob for the selected one and a dashed outline for the hovered one.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using System.Windows.Media;
namespace Calretec.Engine.Adorners;

public class PhotoMontageAdorner : AdornerBase {
	public PhotoMontageAdorner(Calretec.Engine.Views.EngineView view, UIElement adornedElement) : base(view, adornedElement){
		// Takes no hits, so pointer input passes through this adorner to the elements below it.
		IsHitTestVisible = false;
		// Goes through the property setter, so the behavior's state is read and its listeners
		// registered straight away; a tool that is not a PhotoMontageBehavior gives null and
		// nothing is attached.
		PhotoMontageBehavior = ActiveToolBehavior as PhotoMontageBehavior;
		var converter = new PathFigureCollectionConverter();
		// Each path string is parsed with the invariant culture, and its figures are copied one by
		// one into a geometry owned by this adorner.
		foreach(var pf in converter.ConvertFromInvariantString("F0M10,10L0,10 0,6 6,6 6,0 10,0z M10,0z") as PathFigureCollection)knobGeometry.Figures.Add(pf);
		foreach(var pf in converter.ConvertFromInvariantString("F0M8.99999,1L8.99999,0 7.49999,0 7.49999,1.5 8.99999,1.5z M8.99999,1.5L8.99999,1 7.99999,1 7.99999,2 8.49999,2 8.49999,2.5 8.99999,2.5z M8.99999,2.5L8.99999,3 7.49999,3 7.49999,1.5 8.49999,1.5 8.49999,2 8.99999,2z M8.49999,2L8.49999,1.5 7.99999,1.5 7.99999,1 8.99999,1 8.99999,1.5 8.49999,1.5z M8.99999,0z") as PathFigureCollection)rotKnobGeometry.Figures.Add(pf);
		// The centre is taken from the figures as parsed, so the glyph turns 90 degrees about its
		// own middle and keeps its place.
		rotKnobGeometry.Transform = new RotateTransform(90, rotKnobGeometry.Bounds.Center().X, rotKnobGeometry.Bounds.Center().Y);
		foreach(var pf in converter.ConvertFromInvariantString("F0M5.99999,4.10001L5.99999,3.19999 1.49999,3.19999 1.49999,1.69999 4.49999,1.69999 4.49999,0.699999 5.99999,0.699999 5.99999,2.19999 7.49999,2.19999 7.49999,4.10001z") as PathFigureCollection)rotKnob2Geometry.Figures.Add(pf);
	}

	/// <summary>
	/// Called when the view switches tools; the setter takes care of detaching from the previous
	/// behavior.
	/// </summary>
	protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior) {
		PhotoMontageBehavior = toolBehavior as PhotoMontageBehavior;
	}

	/// <summary>
	/// Order matters: Detach must run while the field still holds the old behavior, so that
	/// RemoveListener targets the same source AddListener used.
	/// </summary>
	public PhotoMontageBehavior PhotoMontageBehavior{
		get => photoMontageBehavior;
		set{
			if(photoMontageBehavior is not null)Detach();
			photoMontageBehavior = value;
			if(photoMontageBehavior is not null)Attach();
			InvalidateVisual();
		}
	}

	public ObservableCollection<MontageElementInfoViewModel> Elements { get => elements; 
		set {
			// Assigning the same collection again returns early, so handlers are never added
			// twice.
			if (elements == value) return;
			if(elements is not null){
				elements.CollectionChanged -= Attach;
				foreach(MontageElementInfoViewModel viewModel in elements)viewModel.PropertyChanged -= Attach;
			}
			elements = value;
			// A fresh copy rather than the collection itself, so later removals cannot alter the
			// list of items whose handlers must be taken off.
			attachedElements = value is null ? new() : new(value);
			RaisePropertyChanged(nameof(Elements));
			// A null collection leaves nothing subscribed and the snapshot empty.
			if(elements is null)return;
			foreach(MontageElementInfoViewModel viewModel in elements)viewModel.PropertyChanged += Attach;
			elements.CollectionChanged += Attach;
		}
	}

	/// <summary>
	/// Keeps per-item PropertyChanged subscriptions matching the collection's contents, then
	/// refreshes the snapshot and redraws.
	/// </summary>
	void Attach(object? sender, NotifyCollectionChangedEventArgs e) {
			switch (e.Action) {
			case NotifyCollectionChangedAction.Add:
				// Every action but Move changes per-item subscriptions; Move only redraws.
				foreach(NotificationObject item in e.NewItems!){
					item.PropertyChanged += Attach;
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				foreach(MontageElementInfoViewModel viewModel in e.OldItems!){
					// A removed element's Visual is also taken out of this adorner's Children.
					Children.Remove(viewModel.Visual);
					viewModel.PropertyChanged -= Attach;
				}
				break;
			case NotifyCollectionChangedAction.Replace:
				foreach(MontageElementInfoViewModel viewModel in e.OldItems!)viewModel.PropertyChanged -= Attach;
				foreach(MontageElementInfoViewModel viewModel in e.NewItems!)viewModel.PropertyChanged += Attach;
				break;
			case NotifyCollectionChangedAction.Reset:
				// A Reset from Clear carries no OldItems, so the elements subscribed before it are
				// taken from the copy kept of them.
				foreach(MontageElementInfoViewModel viewModel in attachedElements)viewModel.PropertyChanged -= Attach;
				break;
			default:
				break;
			}
			// Rebuilt after every action, so the next Reset unsubscribes exactly the items present
			// after this change.
			attachedElements = new(elements!);
			InvalidateVisual();
		}

		/// <summary>
		/// Any property change on an element leads only to a redraw.
		/// </summary>
		void Attach(object? sender, PropertyChangedEventArgs e) {
			InvalidateVisual();
		}

	/// <summary>
	/// Needs PhotoMontageBehavior to be non-null; the setter calls it only then. Detach does not
	/// touch Elements, so the switch between collections happens here through the Elements setter.
	/// </summary>
	void Attach() {
		Elements = PhotoMontageBehavior.Masks;
		selectedItem = PhotoMontageBehavior.SelectedItem;
		identity = PhotoMontageBehavior.IsIdentity;
		hoverItem = PhotoMontageBehavior.HoverItem;
		actionType = PhotoMontageBehavior.CurrentAction;
		cursorPos = PhotoMontageBehavior.PointerPosition;
		cropRect = PhotoMontageBehavior.CropRect;
		// The seven names registered here match those removed in Detach and those handled in
		// OnReceivePropertyChanged; adding one means editing all three.
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.Masks));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.IsIdentity));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.SelectedItem));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.HoverItem));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.CurrentAction));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.PointerPosition));
		PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.CropRect));
	}

	/// <summary>
	/// Must run before the field is replaced, as the setter does, since it removes listeners from
	/// the current PhotoMontageBehavior.
	/// </summary>
	void Detach() {
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.Masks));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.IsIdentity));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.SelectedItem));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.HoverItem));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.CurrentAction));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.PointerPosition));
		PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.CropRect));
	}

	/// <summary>
	/// If the base class consumes the notification, nothing here runs. Otherwise the named value is
	/// copied again from the behavior, and a Masks change resubscribes through the Elements setter.
	/// Every name, matched or not, ends in a redraw and is reported as handled.
	/// </summary>
	protected override bool OnReceivePropertyChanged(object? sender, string? propertyName) {
		if (base.OnReceivePropertyChanged(sender, propertyName)) {
			return true;
		}
		if (propertyName == nameof(PhotoMontageBehavior.Masks)) {
			Elements = PhotoMontageBehavior.Masks;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.IsIdentity)) {
			identity = PhotoMontageBehavior.IsIdentity;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.SelectedItem)) {
			selectedItem = PhotoMontageBehavior.SelectedItem;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.HoverItem)) {
			hoverItem = PhotoMontageBehavior.HoverItem;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.CurrentAction)) {
			actionType = PhotoMontageBehavior.CurrentAction;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.PointerPosition)) {
			cursorPos = PhotoMontageBehavior.PointerPosition;
		}
		else if(propertyName == nameof(PhotoMontageBehavior.CropRect)) {
			cropRect = PhotoMontageBehavior.CropRect;
		}
		InvalidateVisual();
		return true;
	}

		/// <summary>
		/// Draws nothing when no photo montage tool is active. Selection, hover and action are read
		/// fresh from the behavior here, not from the fields.
		/// </summary>
		protected override void OnRender(DrawingContext dc) {
			if (PhotoMontageBehavior is null)return;
			var selectedItem = PhotoMontageBehavior.SelectedItem;
			var hoverItem = PhotoMontageBehavior.HoverItem;
			var actionType = PhotoMontageBehavior.CurrentAction;
			// Every size is multiplied by InvZoomFactor; with InvZoomFactor 0.5, the handles are
			// 4.5 units wide, the knob radius is 6 and its centre sits 15 units right of the edge.
			var shear = new Vector(30 * InvZoomFactor, 0);
			var borderOffset2 = 9 * InvZoomFactor;
			// Corner squares sit outside the bounds. At InvZoomFactor 1, the top-left square moves
			// by (-9,-9) so its far corner meets the rectangle's corner, top-right moves by
			// (0,-9), bottom-left by (-9,0), and bottom-right needs no offset.
			var borderOffset = new Vector(-borderOffset2, -borderOffset2);
			var borderOffset4 = new Vector(0, -borderOffset2);
			var borderOffset6 = new Vector(-borderOffset2, 0);
			var borderSize = 9 * InvZoomFactor;
			// Half a handle's width, used to centre the edge-midpoint handles; at InvZoomFactor 1
			// the top handle starts 4.5 left of TopCenter and 9 above it.
			var corretionVector = borderOffset2 * 0.5;
			var borderSize2 = new Size(borderSize, borderSize);
			var knobSize = 12 * InvZoomFactor;
			foreach (var item in Elements) {
				var b = item.Bounds;
				// Bounds are drawn in the element's own space under its render transform; the Pop
				// at the end of each pass keeps pushes and pops balanced.
				dc.PushTransform(new MatrixTransform(item.GetEffectiveRenderTransform()));
				// A selected element gets the full set of handles even if it is also the hover
				// item; the hover outline appears only on an unselected element.
				if(selectedItem == item){
					dc.DrawRectangle(null, WhitePenShadow, b);
					// An edge is drawn bold when the current action moves it, so MoveTopLeft bolds
					// both the top and the left edge.
					var bottomEdge = actionType is Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottom or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomLeft or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomRight;
					var topEdge = actionType is Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTop or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopLeft or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopRight;
					var leftEdge = actionType is Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveLeft or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomLeft or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopLeft;
					var rightEdge = actionType is Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveRight or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomRight or Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopRight;
					dc.DrawLine(topEdge ? BoldWhitePen : WhitePen, b.TopLeft, b.TopRight);
					dc.DrawLine(rightEdge ? BoldWhitePen : WhitePen, b.TopRight, b.BottomRight);
					dc.DrawLine(bottomEdge ? BoldWhitePen : WhitePen, b.BottomRight, b.BottomLeft);
					dc.DrawLine(leftEdge ? BoldWhitePen : WhitePen, b.TopLeft, b.BottomLeft);
					// First pass: filled shadow squares for the eight handles plus the knob
					// circle, which the outline pass below draws over in the same places.
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.TopLeft + borderOffset, borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.TopRight + borderOffset4, borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.BottomLeft + borderOffset6, borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.BottomRight, borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.TopCenter() + new Vector(-corretionVector, -borderOffset2), borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.BottomCenter() + new Vector(-corretionVector, 0), borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.MiddleLeft() + new Vector(-borderOffset2, -corretionVector), borderSize2));
					dc.DrawRectangle(ShadowBrush, WhitePenShadow, new Rect(b.MiddleRight() + new Vector(0, -corretionVector), borderSize2));
					dc.DrawEllipse(ShadowBrush, WhitePenShadow, b.MiddleRight() + shear, knobSize, knobSize);
					// Second pass outlines the same eight squares, with the bold pen only on the
					// handle whose action is exactly the current one.
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopLeft ? BoldWhitePen : WhitePen,		new Rect(b.TopLeft + borderOffset, borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTopRight ? BoldWhitePen : WhitePen,	new Rect(b.TopRight + borderOffset4, borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomLeft ? BoldWhitePen : WhitePen,	new Rect(b.BottomLeft + borderOffset6, borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottomRight ? BoldWhitePen : WhitePen,	new Rect(b.BottomRight, borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveTop ? BoldWhitePen : WhitePen,		new Rect(b.TopCenter() + new Vector(-corretionVector, -borderOffset2), borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveBottom ? BoldWhitePen : WhitePen,	new Rect(b.BottomCenter() + new Vector(-corretionVector, 0), borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveLeft ? BoldWhitePen : WhitePen,		new Rect(b.MiddleLeft() + new Vector(-borderOffset2, -corretionVector), borderSize2));
					dc.DrawRectangle(null, actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.MoveRight ? BoldWhitePen : WhitePen,		new Rect(b.MiddleRight() + new Vector(0, -corretionVector), borderSize2));

					// Fits the glyph's bounds uniformly into a 16 by 16 box. The matrix is then
					// shifted back by half the fitted width and height and scaled by
					// InvZoomFactor.
					var glyphBounds = rotKnobGeometry.Bounds.GetStretchedRectAndMatrix(new Rect(0, 0, 16, 16), Stretch.Uniform, out var matrix);
					matrix.Translate(-glyphBounds.Width * 0.5, -glyphBounds.Height * 0.5);
					matrix.Scale(InvZoomFactor, InvZoomFactor);

					var knobOffset = Matrix.Identity;
					// Position the glyph at the knob centre. With matrix * knobOffset, the
					// sizing is applied before this translation.
					knobOffset.Translate(b.Right + shear.X, b.MiddleRight().Y + shear.Y);

					// While rotating, the knob fills white with a bold outline and the glyph turns
					// black to stand out on the fill; otherwise a white glyph sits on the shadow
					// circle drawn earlier.
					dc.DrawEllipse(
						actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.Rotate ? Brushes.White : null, 
						actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.Rotate ? BoldWhitePen : WhitePen,		
						b.MiddleRight() + shear, knobSize, knobSize);
					dc.DrawGeometry(
						actionType == Calretec.Engine.Tools.Behaviors.PhotoMontageBehavior.Action.Rotate ? Brushes.Black : Brushes.White, null,		
						rotKnobGeometry.TransformGeometry(new MatrixTransform(matrix * knobOffset)));
				}
				else if(hoverItem == item){
					// Shadow pen first, then the dashed pen over it on the same rectangle.
					dc.DrawRectangle(null, WhiteDashedPenShadow, b);
					dc.DrawRectangle(null, WhiteDashedPen, b);
				}
				dc.Pop();
			}

		}

	/// <summary>
	/// Backing field for PhotoMontageBehavior; null while the active tool is of another kind.
	/// </summary>
	PhotoMontageBehavior? photoMontageBehavior;
	ObservableCollection<MontageElementInfoViewModel>? elements;
	/// <summary>
	/// Items whose PropertyChanged is currently subscribed; rebuilt on every collection change.
	/// </summary>
	List<MontageElementInfoViewModel> attachedElements = new();
	/// <summary>
	/// Values copied from the behavior in Attach and kept current by OnReceivePropertyChanged.
	/// </summary>
	bool identity;
	MontageElementInfoViewModel? selectedItem;
	MontageElementInfoViewModel? hoverItem;
	PhotoMontageBehavior.Action actionType;
	Point? cursorPos;
	Rect cropRect;
	/// <summary>
	/// Geometries filled once in the constructor from path strings.
	/// </summary>
	PathGeometry knobGeometry = new PathGeometry();
	PathGeometry rotKnobGeometry = new PathGeometry();
	PathGeometry rotKnob2Geometry = new PathGeometry();
}
