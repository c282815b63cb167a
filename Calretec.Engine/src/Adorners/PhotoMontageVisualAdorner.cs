/*
 * Shows the photo-montage tool's state over the engine view: it draws the rendering engine's
 * background bitmap and hosts a clipped Canvas that holds each montage element's Visual. When the
 * active tool changes, the PhotoMontageBehavior setter removes the old Canvas and listeners and
 * builds new ones. The Elements setter and ElementsCollectionChanged then keep the Canvas children
 * in step with the behavior's Masks collection. Any collection change, element change or watched
 * behavior property change ends in InvalidateVisual, so OnRender redraws from the current state.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calretec.Controls;
using Calretec.Engine.Models;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.Adorners
{
	public class PhotoMontageVisualAdorner : AdornerBase, IDropTarget
	{
		#region [====== Fields ======]

		/// <summary>
		/// Active photo-montage behavior, or null when another kind of tool is active; its Masks
		/// and SelectedBackdrop drive what is shown.
		/// </summary>
		private PhotoMontageBehavior _photoMontageBehavior;
		/// <summary>
		/// Canvas sized to the selected backdrop. It exists only while a behavior is set, being
		/// created in SubscribePhotoMontageBehavior and dropped in UnsubscribePhotoMontageBehavior,
		/// and the Elements setter adds and removes element visuals on it.
		/// </summary>
		private Canvas _visual;
		private ObservableCollection<MontageElementInfoViewModel> _elements;
		/// <summary>
		/// Copy of the elements attached at the last change, kept so a Reset, which reports no old
		/// items, can still detach them.
		/// </summary>
		private List<MontageElementInfoViewModel> _attachedElements = new();

		private PathGeometry _geometryRotateArrows = new();
		private PathGeometry _geometryMoveArrows = new();
		private PathGeometry _geometryResizeArrows = new();
		#endregion

		#region [====== Constructors ======]

		public PhotoMontageVisualAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			// The adorner takes no mouse input, so clicks reach the view beneath it.
			IsHitTestVisible = false;

			//	Obtenemos referencia al comportamiento de montaje fotográfico activo en la vista:
			PhotoMontageBehavior = ActiveToolBehavior as PhotoMontageBehavior;

			var converter = new PathFigureCollectionConverter();
			foreach (var figure in
			converter.ConvertFromInvariantString("F1 M13.001,11.001L17,15L13,19L13,10.001ZM11.001,13L2,13L6,17L11.001,17L11.001,21L21.996,10.001L11,0L11.001,6L2,6L6,2L11.001,2Z")
			as PathFigureCollection)
				_geometryRotateArrows.Figures.Add(figure);

			foreach (var figure in
			converter.ConvertFromInvariantString("F1 M11.001,5C14.866,5,18.001,8.134,18.001,12C18.001,15.866,14.866,19,11.001,19C8.898,19,7.031,18.071,5.752,16.617L8.587,16L4.001,12.622L1.414,18.379L3.588,17.734C4.998,20.138,7.614,21.764,10.6,21.764C14.628,21.764,17.947,18.753,18.441,14.863L16.346,13.861C15.855,16.479,13.556,18.465,10.8,18.465C8.133,18.465,5.938,16.539,5.526,14.011L9.825,13.891L9.825,10.047L5.41,10.661C6.421,7.28,9.522,4.8,13.2,4.8C13.738,4.8,14.262,4.861,14.766,4.962L16.488,2.81C15.508,2.407,14.437,2.2,13.292,2.2C8.669,2.2,4.822,5.591,4.1,10.026L2,11.344C2.648,7.837,5.432,5,9.401,5Z")
			as PathFigureCollection)
				_geometryMoveArrows.Figures.Add(figure);

			// Turns the move arrows a quarter turn about the centre of their own bounds, so the
			// shape turns in place.
			var rotation = new RotateTransform(90, _geometryMoveArrows.Bounds.Center().X, _geometryMoveArrows.Bounds.Center().Y);
			_geometryMoveArrows.Transform = rotation;

			foreach (var figure in
			converter.ConvertFromInvariantString("F1 M12,5L16,9L13,9L13,15L16,15L18,12L21.996,16L17,21L17,18L7,18L7,21L2,16L5.998,12L8,15L11,15L11,9L8,9ZM12.004,0L22,10L12,20L5,13L5,11L19,11L19,13Z")
			as PathFigureCollection)
				_geometryResizeArrows.Figures.Add(figure);
		}
		#endregion

		#region[====== Methods ======]

		/// <summary>
		/// Called when the view switches tools; a tool that is not a PhotoMontageBehavior gives
		/// null, which removes the Canvas and every listener.
		/// </summary>
		protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
		{
			PhotoMontageBehavior = toolBehavior as PhotoMontageBehavior;
		}
		#endregion

		#region [====== Properties ======]

		public PhotoMontageBehavior PhotoMontageBehavior
		{
			get => _photoMontageBehavior;
			set
			{
				// The old behavior is unsubscribed before the field changes, because
				// UnsubscribePhotoMontageBehavior reads this property to remove its listeners and
				// release its Canvas. Setting the same behavior again still rebuilds the Canvas.
				if (_photoMontageBehavior != null)
					UnsubscribePhotoMontageBehavior();

				_photoMontageBehavior = value;

				if (_photoMontageBehavior != null)
					SubscribePhotoMontageBehavior();

				InvalidateVisual();
			}
		}

		public ObservableCollection<MontageElementInfoViewModel> Elements
		{
			get => _elements;
			set
			{
				// For the same collection there is nothing to rewire, and returning early keeps
				// handlers from being attached twice.
				if (_elements == value)
					return;

				//	Deselecciona la colección de máscaras anterior:
				if (_elements != null)
				{
					_elements.CollectionChanged -= ElementsCollectionChanged;

					foreach (var montageElementInfoViewModel in _elements)
					{
						_visual.Children.Remove(montageElementInfoViewModel.Visual);
						montageElementInfoViewModel.PropertyChanged -= ElementPropertyChanged;
					}
				}
				_elements = value;
				// The copy follows the new collection at once, so a Reset arriving before any
				// other change still detaches the right items; null gives an empty list.
				_attachedElements = value is null ? new() : new(value);
				RaisePropertyChanged(nameof(Elements));

				if (_elements == null)
					return;

				// This needs _visual to exist, which is why SubscribePhotoMontageBehavior creates
				// the Canvas before assigning Elements.
				foreach (var montageElementInfoViewModel in _elements)
				{
					_visual.Children.Add(montageElementInfoViewModel.Visual);
					montageElementInfoViewModel.PropertyChanged += ElementPropertyChanged;
				}

				//	Nos subscribimos a /elementos cambiantes en máscaras actual:
				_elements.CollectionChanged += ElementsCollectionChanged;
			}
		}
		#endregion

		#region [====== Event Handlers ======]

		private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Inserting at NewStartingIndex keeps the Canvas children in the collection's
					// order: for two items added at index 2, the first goes to child 2 and the
					// second to child 3. Later children are drawn on top, so this order is also
					// the stacking order.
					var index = e.NewStartingIndex;
					foreach (MontageElementInfoViewModel item in e.NewItems)
					{
						_visual.Children.Insert(index++, item.Visual);
						item.PropertyChanged += ElementPropertyChanged;
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (MontageElementInfoViewModel item in e.OldItems)
					{
						_visual.Children.Remove(item.Visual);
						item.PropertyChanged -= ElementPropertyChanged;
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					// A Reset from Clear carries no OldItems, so the elements attached before it
					// are taken from the copy kept of them.
					foreach (var item in _attachedElements)
					{
						_visual.Children.Remove(item.Visual);
						item.PropertyChanged -= ElementPropertyChanged;
					}
					break;

				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
					// A replace or a move is handled as a removal followed by an insertion at the
					// new index, and the handlers are detached and attached again along the way.
					foreach (MontageElementInfoViewModel item in e.OldItems)
					{
						_visual.Children.Remove(item.Visual);
						item.PropertyChanged -= ElementPropertyChanged;
					}
					var idx = e.NewStartingIndex;
					foreach (MontageElementInfoViewModel item in e.NewItems)
					{
						_visual.Children.Insert(idx++, item.Visual);
						item.PropertyChanged += ElementPropertyChanged;
					}
					break;
			}
			// Refreshed after every action, so the next Reset sees exactly the elements attached
			// now.
			_attachedElements = new(_elements);

			InvalidateVisual();
		}

		private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}

		#endregion

		private void SubscribePhotoMontageBehavior()
		{
			// The Canvas takes the size that the tool settings give for the selected backdrop's
			// file name.
			var backgroundSize = PhotoMontageBehavior.ToolSettings.GetBackgroundSize(PhotoMontageBehavior.SelectedBackdrop.FullName);
			_visual = new Canvas { Width = backgroundSize.Width, Height = backgroundSize.Height, ClipToBounds = true};
			Children.Add(_visual);
			// Assigning Elements here attaches the behavior's current masks at once, before any
			// change notification arrives.
			Elements = PhotoMontageBehavior.Masks;

			// Weak listeners for the two behavior properties that OnReceivePropertyChanged
			// handles.
			PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.Masks));
			PropertyChangedEventManager.AddListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.SelectedBackdrop));
		}

		private void UnsubscribePhotoMontageBehavior()
		{
			PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.Masks));
			PropertyChangedEventManager.RemoveListener(PhotoMontageBehavior, this, nameof(PhotoMontageBehavior.SelectedBackdrop));

			// Elements is cleared first, while _visual still exists, because its setter removes
			// each element's visual from the Canvas and detaches its handler. Only after that is
			// the Canvas removed and dropped.
			Elements = null;
			Children.Remove(_visual);
			_visual.Children.Clear();
			_visual = null;
		}

		protected override bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			// Notifications that the base class handles stop here; any other name is treated as
			// handled after a redraw.
			if (base.OnReceivePropertyChanged(sender, propertyName))
				return true;

			if (propertyName == nameof(PhotoMontageBehavior.Masks))
			{
				// A new Masks collection is rewired through the Elements setter, which also
				// detaches the old one.
				Elements = PhotoMontageBehavior.Masks;
			}
			else if (propertyName == nameof(PhotoMontageBehavior.SelectedBackdrop))
			{
				// A null backdrop leaves the Canvas at its previous size.
				if (PhotoMontageBehavior.SelectedBackdrop is not null)
				{
					var backgroundSize = PhotoMontageBehavior.ToolSettings.GetBackgroundSize(PhotoMontageBehavior.SelectedBackdrop.FullName);
					_visual.Width = backgroundSize.Width;
					_visual.Height = backgroundSize.Height;
				}
			}
			InvalidateVisual();
			return true;
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (PhotoMontageBehavior == null)
				return;

			// The engine must be a RenderingEngineCutter8, because the cast throws for any other
			// type; with no background image nothing is drawn.
			IppMemoryBitmap background = ((RenderingEngineCutter8)ViewModel.RenderingEngine).BackgroundImage;
			if (background == null)
				return;

			//	Obtiene tamaño de la imagen de fondo seleccionada:
			var backgroundSize = PhotoMontageBehavior.ToolSettings.GetBackgroundSize(PhotoMontageBehavior.SelectedBackdrop?.FullName);

			// The bitmap is drawn at its pixel size from the origin; a 4000 by 3000 image fills
			// the rect from (0,0) to (4000,3000).
			var rect = new Rect(0, 0, background.PixelWidth, background.PixelHeight);
			dc.DrawRectangle(new ImageBrush(background), null, rect);
		}

		#region [ IDropTarget ]

		public bool CanDrop(DragDropOptions options) => true;

		public void OnDropInfo(DragDropOptions options)
		{
		}
		#endregion

	}
}
