/*
 * Draws the radial filter tool's masks over the engine view: an ellipse with handles for the
 * selected mask, a tinted gradient for the hovered one, and a dot at the centre of every other
 * mask. Fields copy the behavior's selected item, hover item, mask flags and current action.
 * SubscribeRadialFilterBehavior fills these fields, and weak listeners route later changes through
 * OnReceivePropertyChanged. Changes to the collection, to any mask or to a watched property all
 * call InvalidateVisual, so OnRender redraws from these fields.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners;

	public class RadialFilterAdorner : AdornerBase
	{
		#region [====== Fields ======]

		/// <summary>
		/// Active radial filter behavior, or null when another tool is active, in which case
		/// nothing is drawn.
		/// </summary>
		private RadialFilterBehavior _radialFilterBehavior;
		private ObservableCollection<RadialFilterInfoViewModel> _radialFilters;
		/// <summary>
		/// _showMask and _isIdentity are read together: when either one is set, the selected mask
		/// also gets its gradient tint.
		/// </summary>
		private bool _showMask;
		private bool _isIdentity;
		private RadialFilterInfoViewModel _selectedRadialFilter;
		private RadialFilterInfoViewModel _hoverRadialFilter;
		/// <summary>
		/// The drag action in progress; the handle whose action matches it is outlined with the
		/// bold pen.
		/// </summary>
		private RadialFilterBehavior.Action _currentAction;

		#endregion

		#region [====== Constructors ======]

		public RadialFilterAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			IsHitTestVisible = false;

			//	Obtenemos referencia al comportamiento de desenfoque activo en la vista:
			RadialFilterBehavior = ActiveToolBehavior as RadialFilterBehavior;
		}
		#endregion

		#region[====== Methods ======]

		protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
		{
			// A tool that is not a RadialFilterBehavior gives null, which unsubscribes the
			// previous behavior.
			RadialFilterBehavior = toolBehavior as RadialFilterBehavior;
		}
		#endregion

		#region [====== Properties ======]

		public RadialFilterBehavior RadialFilterBehavior
		{
			get => _radialFilterBehavior;
			set
			{
				// Unsubscribing before the field changes removes the listeners from the old
				// behavior, because UnsubscribeRadialFilterBehavior reads this property.
				if (_radialFilterBehavior != null)
					UnsubscribeRadialFilterBehavior();

				_radialFilterBehavior = value;

				if (_radialFilterBehavior != null)
					SubscribeRadialFilterBehavior();

				InvalidateVisual();
			}
		}

		public ObservableCollection<RadialFilterInfoViewModel> RadialFilters
		{
			get => _radialFilters;
			set
			{
				// An unchanged collection returns early, so its handlers are not attached twice.
				if (_radialFilters == value)
					return;

				//	Deselecciona la colección de máscaras anterior:
				if (_radialFilters != null)
				{
					_radialFilters.CollectionChanged -= ElementsCollectionChanged;

					foreach (var radialFilterInfoViewModel in _radialFilters)
					{
						radialFilterInfoViewModel.PropertyChanged -= ElementPropertyChanged;
					}
				}
				_radialFilters = value;
				RaisePropertyChanged(nameof(RadialFilters));

				if (_radialFilters == null)
					return;

				//	Nos subscribimos a /elementos cambiantes en máscaras actual:
				_radialFilters.CollectionChanged += ElementsCollectionChanged;
				// Each mask already in the collection gets a handler, so edits to it redraw the
				// adorner.
				foreach (var radialFilterInfoViewModel in _radialFilters)
				{
					radialFilterInfoViewModel.PropertyChanged += ElementPropertyChanged;
				}
			}
		}
		#endregion

		#region [====== Event Handlers ======]

		private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Items are cast to NotificationObject, so each added item must derive from
					// it.
					foreach (NotificationObject item in e.NewItems)
					{
						item.PropertyChanged += ElementPropertyChanged;
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (NotificationObject item in e.OldItems)
					{
						item.PropertyChanged -= ElementPropertyChanged;
					}
					break;
			}

			// Every collection change triggers a redraw, whichever action it reports.
			InvalidateVisual();
		}

		private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}
		#endregion

		private void SubscribeRadialFilterBehavior()
		{
			// Current values are copied before listening, so the first render is correct without
			// waiting for a notification.
			RadialFilters = RadialFilterBehavior.Masks;
			_selectedRadialFilter = RadialFilterBehavior.SelectedItem;
			_showMask = RadialFilterBehavior.ShowMask;
			_isIdentity = RadialFilterBehavior.IsIdentity;
			_hoverRadialFilter = RadialFilterBehavior.HoverItem;
			_currentAction = RadialFilterBehavior.CurrentAction;

			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.Masks));
			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.SelectedItem));
			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.ShowMask));
			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.IsIdentity));
			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.HoverItem));
			PropertyChangedEventManager.AddListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.CurrentAction));
		}

		private void UnsubscribeRadialFilterBehavior()
		{
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.Masks));
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.SelectedItem));
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.ShowMask));
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.IsIdentity));
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.HoverItem));
			PropertyChangedEventManager.RemoveListener(RadialFilterBehavior, this, nameof(RadialFilterBehavior.CurrentAction));
		}

		protected override bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			if (base.OnReceivePropertyChanged(sender, propertyName))
				return true;

			if (propertyName == nameof(RadialFilterBehavior.Masks))
			{
				RadialFilters = RadialFilterBehavior.Masks;
			}
			else if (propertyName == nameof(RadialFilterBehavior.ShowMask))
			{
				_showMask = RadialFilterBehavior.ShowMask;
			}
			else if (propertyName == nameof(RadialFilterBehavior.IsIdentity))
			{
				_isIdentity = RadialFilterBehavior.IsIdentity;
			}
			else if (propertyName == nameof(RadialFilterBehavior.SelectedItem))
			{
				_selectedRadialFilter = RadialFilterBehavior.SelectedItem;
			}
			else if (propertyName == nameof(RadialFilterBehavior.HoverItem))
			{
				_hoverRadialFilter = RadialFilterBehavior.HoverItem;
			}
			else if (propertyName == nameof(RadialFilterBehavior.CurrentAction))
			{
				_currentAction = RadialFilterBehavior.CurrentAction;
			}

			// Any other name, even one not listed above, still triggers a redraw and is reported
			// as handled.
			InvalidateVisual();
			return true;
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (RadialFilterBehavior == null)
				return;

			// Handle radii are scaled by InvZoomFactor; at 0.5 the cross handles have radius 3 and
			// the hover dot has radius 3.5.
			var crossLineSize = 6 * InvZoomFactor;
			var hoverLineSize = 7 * InvZoomFactor;

			foreach (var radialFilterInfo in RadialFilters)
			{
				var center = radialFilterInfo.Center;

				// Selection is tested first, so a mask that is both selected and hovered is drawn
				// as selected.
				if (_selectedRadialFilter == radialFilterInfo)
				{
					// The outline and the gradient share one rotation by Angle degrees about the
					// centre, so the two line up.
					var transform = new RotateTransform(radialFilterInfo.Angle, center.X, center.Y);
					var ellipse = new EllipseGeometry(center, radialFilterInfo.RadiusX, radialFilterInfo.RadiusY, transform);

					if (_showMask || _isIdentity)
					{
						// The feather sets where the fade starts and how far it reaches. With
						// Feather 0.5, radiusD is 0.5 and radiusR is 1.325, and radiusOpacity is
						// -0.65*0.25 + 1.65*0.5 = 0.6625. The first stop therefore sits at 0.6625
						// / 1.325 = 0.5 of a gradient that reaches 1.325 times the radii. Feather
						// 0 puts both stops at 1, a hard edge at the ellipse; Feather 1 puts the
						// first stop at 0 and spreads the fade to 1.65 times the radii.
						var radiusD = 1 - radialFilterInfo.Feather;
						var radiusR = 1 + 0.65f * radialFilterInfo.Feather;

						var radiusOpacity = -0.65f * radiusD * radiusD + 1.65f * radiusD;

						// Half-opaque red fades to transparent going outward; InvertMask swaps the
						// two alphas, so the tint lies outside the ellipse instead.
						var brush = new RadialGradientBrush(new GradientStopCollection
						{
							new GradientStop(Color.FromArgb(radialFilterInfo.InvertMask ? (byte) 0 : (byte) 0x80, 0xff, 0, 0), radiusOpacity/radiusR),
							new GradientStop(Color.FromArgb(radialFilterInfo.InvertMask ? (byte) 0x80 : (byte) 0, 0xff, 0, 0), 1),
						})
						{
							// Absolute mapping puts Center and the radii in drawing coordinates,
							// so the gradient lines up with the ellipse itself rather than with
							// the rectangle it fills.
							MappingMode = BrushMappingMode.Absolute,
							Center = center,
							GradientOrigin = center,
							RadiusX = radialFilterInfo.RadiusX * radiusR,
							RadiusY = radialFilterInfo.RadiusY * radiusR,
							Transform = transform
						};
						// The rectangle spans the whole render area, so an inverted tint can cover
						// everything outside the ellipse.
						dc.DrawRectangle(brush, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));
					}
					// The shadow pen is drawn first and the white pen on top, so the white stroke
					// lies over its shadow.
					dc.DrawGeometry(null, WhitePenShadow, ellipse);
					dc.DrawGeometry(null, WhitePen, ellipse);

					// Each handle is first filled and stroked in the shadow style, and the
					// outlines drawn next go on top of it.
					dc.DrawEllipse(ShadowBrush , WhitePenShadow, center, crossLineSize, crossLineSize);
					dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilterInfo.LeftPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilterInfo.TopPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilterInfo.RightPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilterInfo.BottomPoint, crossLineSize, crossLineSize);

					// A handle's outline turns bold only while its own drag action is the current
					// one; for example, MoveGradientLeftPoint bolds the left handle alone.
					dc.DrawEllipse(null, _currentAction == RadialFilterBehavior.Action.MoveGradient ? BoldWhitePen : WhitePen, center, crossLineSize, crossLineSize);
					dc.DrawEllipse(null, _currentAction == RadialFilterBehavior.Action.MoveGradientLeftPoint ? BoldWhitePen : WhitePen, radialFilterInfo.LeftPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(null, _currentAction == RadialFilterBehavior.Action.MoveGradientTopPoint ? BoldWhitePen : WhitePen, radialFilterInfo.TopPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(null, _currentAction == RadialFilterBehavior.Action.MoveGradientRightPoint ? BoldWhitePen : WhitePen, radialFilterInfo.RightPoint, crossLineSize, crossLineSize);
					dc.DrawEllipse(null, _currentAction == RadialFilterBehavior.Action.MoveGradientBottomPoint ? BoldWhitePen : WhitePen, radialFilterInfo.BottomPoint, crossLineSize, crossLineSize);
				}
				else if (radialFilterInfo == _hoverRadialFilter)
				{
					// The hovered mask always shows its gradient, whatever ShowMask says, but it
					// gets no outline or edge handles.
					var transform = new RotateTransform(radialFilterInfo.Angle, center.X, center.Y);

					var radiusD = 1 - radialFilterInfo.Feather;
					var radiusR = 1 + 0.65f * radialFilterInfo.Feather;

					var radiusOpacity = -0.65f * radiusD * radiusD + 1.65f * radiusD;

					var brush = new RadialGradientBrush(new GradientStopCollection
						{
							new GradientStop(Color.FromArgb(radialFilterInfo.InvertMask ? (byte) 0 : (byte) 0x80, 0xff, 0, 0), radiusOpacity/radiusR),
							new GradientStop(Color.FromArgb(radialFilterInfo.InvertMask ? (byte) 0x80 : (byte) 0, 0xff, 0, 0), 1),
						})
					{
						MappingMode = BrushMappingMode.Absolute,
						Center = center,
						GradientOrigin = center,
						RadiusX = radialFilterInfo.RadiusX * radiusR,
						RadiusY = radialFilterInfo.RadiusY * radiusR,
						Transform = transform
					};
					dc.DrawRectangle(brush, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));

					dc.DrawEllipse(null, WhitePenShadow, center, hoverLineSize, hoverLineSize);
					// A filled white dot of the larger hover size marks the hovered mask's centre.
					dc.DrawEllipse(Brushes.White, WhitePen, center, hoverLineSize, hoverLineSize);

				}
				else
				{
					// Masks that are neither selected nor hovered show only a small filled white
					// dot at the centre.
					dc.DrawEllipse(null, WhitePenShadow, center, crossLineSize, crossLineSize);
					dc.DrawEllipse(Brushes.White, WhitePen, center, crossLineSize, crossLineSize);
				}
			}
		}
	}
