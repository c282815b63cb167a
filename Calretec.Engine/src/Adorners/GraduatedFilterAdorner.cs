/*
 * Draws selection handles and translucent red gradient previews for the graduated filters held by
 * the active GraduatedFilterBehavior. Setting the behavior property disconnects from the previous
 * behavior, copies its mask collection and display state into fields, and registers weak listeners
 * for those property names. OnReceivePropertyChanged later refreshes the matching field and
 * requests a redraw, while each mask item redraws on any change of its own. OnRender reads only
 * the cached fields and draws full controls for the selected item, a preview for the hovered one
 * and a dot for the rest.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;
using Calretec.Imaging;

namespace Calretec.Engine.Adorners
{
	public class GraduatedFilterAdorner : AdornerBase
	{
		private GraduatedFilterBehavior m_graduatedFilterBehavior;
		private System.Collections.ObjectModel.ObservableCollection<GraduatedFilterInfoViewModel> m_graduatedFilters;
		
		private bool m_showMask;
		private bool m_isIdentity;
		private GraduatedFilterInfoViewModel m_selectedItem;
		private GraduatedFilterInfoViewModel m_hoverItem;
		private GraduatedFilterBehavior.Action m_currentAction;

		public GraduatedFilterAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			IsHitTestVisible = false;
			// Picks up a behavior that is already active when the adorner is created; the as cast
			// yields null for any other tool, so OnRender has nothing to draw.
			GraduatedFilterBehavior = ActiveToolBehavior as GraduatedFilterBehavior;
		}

		protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
		{
			GraduatedFilterBehavior = toolBehavior as GraduatedFilterBehavior;
		}

		public GraduatedFilterBehavior GraduatedFilterBehavior
		{
			get => m_graduatedFilterBehavior;
			// OnDisconnect must run before the field changes, because it removes listeners from
			// the behavior the property still returns; reversing the order would leave the old
			// behavior notifying this adorner.
			set
			{
				if (m_graduatedFilterBehavior != null)
					OnDisconnect();

				m_graduatedFilterBehavior = value;

				if (m_graduatedFilterBehavior != null)
					OnConnect();
				
				InvalidateVisual();
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<GraduatedFilterInfoViewModel> GraduatedFilters
		{
			get => m_graduatedFilters;

			// Returning early for the current instance keeps items from being subscribed twice;
			// handlers move from the old collection and its items to the new ones, and null leaves
			// nothing subscribed.
			set
			{
				if (m_graduatedFilters == value)
					return;

				if (m_graduatedFilters != null)
				{
					m_graduatedFilters.CollectionChanged -= OnLayerCollectionChanged;

					foreach (var mask in m_graduatedFilters)
						mask.PropertyChanged -= OnMaskPropertyChanged;
				}

				m_graduatedFilters = value;
				RaisePropertyChanged("GraduatedFilters");

				if (m_graduatedFilters == null)
					return;

				m_graduatedFilters.CollectionChanged += OnLayerCollectionChanged;

				foreach (var mask in m_graduatedFilters)
					mask.PropertyChanged += OnMaskPropertyChanged;
			}
		}

		/// <summary>
		/// Only Add and Remove move per-item handlers, but every action, Reset included, still
		/// redraws; each item is cast to NotificationObject, so another item type throws here.
		/// </summary>
		private void OnLayerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (NotificationObject mask in e.NewItems)
						mask.PropertyChanged += OnMaskPropertyChanged;
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (NotificationObject mask in e.OldItems)
						mask.PropertyChanged -= OnMaskPropertyChanged;
					break;
			}

			InvalidateVisual();
		}

		private void OnMaskPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}

		/// <summary>
		/// The fields are filled before the listeners are added, so the redraw that follows the
		/// connection already sees the behavior's current state.
		/// </summary>
		private void OnConnect()
		{
			GraduatedFilters = GraduatedFilterBehavior.Masks;

			m_showMask = GraduatedFilterBehavior.ShowMask;
			m_isIdentity = GraduatedFilterBehavior.IsIdentity;
			m_selectedItem = GraduatedFilterBehavior.SelectedItem;
			m_hoverItem = GraduatedFilterBehavior.HoverItem;
			m_currentAction = GraduatedFilterBehavior.CurrentAction;
			
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.Masks));
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.ShowMask));
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.IsIdentity));
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.SelectedItem));
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.HoverItem));
			PropertyChangedEventManager.AddListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.CurrentAction));
		}

		private void OnDisconnect()
		{
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.Masks));
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.ShowMask));
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.IsIdentity));
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.SelectedItem));
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.HoverItem));
			PropertyChangedEventManager.RemoveListener(GraduatedFilterBehavior, this, nameof(GraduatedFilterBehavior.CurrentAction));
		}

		/// <summary>
		/// The base class gets first chance at each event and, if it handles it, no redraw happens
		/// here; otherwise a matching name refreshes its field, and every name ends in a redraw
		/// reported as handled.
		/// </summary>
		protected override bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			if (base.OnReceivePropertyChanged(sender, propertyName))
				return true;

			if (propertyName == nameof(GraduatedFilterBehavior.Masks))
			{
				GraduatedFilters = GraduatedFilterBehavior.Masks;
			}
			else if (propertyName == nameof(GraduatedFilterBehavior.SelectedItem))
			{
				m_selectedItem = GraduatedFilterBehavior.SelectedItem;
			}
			else if (propertyName == nameof(GraduatedFilterBehavior.ShowMask))
			{
				m_showMask = GraduatedFilterBehavior.ShowMask;
			}
			else if (propertyName == nameof(GraduatedFilterBehavior.IsIdentity))
			{
				m_isIdentity = GraduatedFilterBehavior.IsIdentity;
			}
			else if (propertyName == nameof(GraduatedFilterBehavior.HoverItem))
			{
				m_hoverItem = GraduatedFilterBehavior.HoverItem;
			}
			else if (propertyName == nameof(GraduatedFilterBehavior.CurrentAction))
			{
				m_currentAction = GraduatedFilterBehavior.CurrentAction;
			}

			InvalidateVisual();
			return true;
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (GraduatedFilterBehavior == null)
				return;

			const double crossScale = 6;
			
			foreach (var maskInfo in GraduatedFilters)
			{
				var startPoint = maskInfo.StartPoint;
				var endPoint = maskInfo.EndPoint;
				var center = maskInfo.Center;

				// Sizes are in element units scaled by InvZoomFactor; with InvZoomFactor 0.5,
				// crossSize is 3, control 3.5 and arrowLen 5.
				var crossSize = crossScale * InvZoomFactor;
				var control = 7 * InvZoomFactor;
				var arrowLen = 10 * InvZoomFactor;
				var white = Brushes.White;

				if (m_selectedItem == maskInfo)
				{
					// d is the normalized Perpendicular of the end-to-start vector; scaled by 1e4
					// it makes the start and end points the midpoints of segments 2e4 units long
					// that mark the gradient's two limits.
					var d = (startPoint - endPoint).Perpendicular();
					d.Normalize();

					var lineOffset = d * 1e4;

					dc.DrawLine(WhitePenShadow, startPoint - lineOffset, startPoint + lineOffset);
					dc.DrawLine(WhitePenShadow, endPoint - lineOffset, endPoint + lineOffset);
	
					dc.DrawEllipse(null, WhitePenShadow, center, crossSize, crossSize);
					DrawArrow(dc, Matrix.Identity, startPoint, endPoint, null, WhitePenShadow, arrowLen);

					if (maskInfo.FilterType == GraduatedFilterType.Radial)
					{
						// This overlay runs from transparent at the start point to alpha 128 at
						// the end point across the whole RenderSize; the brush's default Pad
						// spread keeps alpha 128 beyond the end. Drawn after the shadows but
						// before the handles, it tints only the shadows.
						if (m_showMask || m_isIdentity)
						{
							var gradientBrush = new LinearGradientBrush(new GradientStopCollection
							{
								new GradientStop(Color.FromArgb(0, 255, 0, 0), 0),
								new GradientStop(Color.FromArgb(128, 255, 0, 0), 1)
							})
							{
								StartPoint = startPoint,
								EndPoint = endPoint,
								MappingMode = BrushMappingMode.Absolute
							};
							
							dc.DrawRectangle(gradientBrush, null, new Rect(RenderSize));
						}
					}
					
					// The part matching the current drag action gets a black fill and the bold
					// pen: the head for MoveGradientEndPoint, the tail for MoveGradientStartPoint,
					// the centre ring for MoveGradient and each boundary line for its line action.
					var isMovingArrowHeads = m_currentAction == GraduatedFilterBehavior.Action.MoveGradientEndPoint;
					DrawArrowHead(dc, Matrix.Identity, startPoint, endPoint, isMovingArrowHeads ? Brushes.Black : white, isMovingArrowHeads ? BoldWhitePen : WhitePen, arrowLen);

					DrawArrowBody(dc, Matrix.Identity, startPoint, endPoint, WhitePen, arrowLen);

					var isMovingArrowTails = m_currentAction == GraduatedFilterBehavior.Action.MoveGradientStartPoint;
					DrawArrowTail(dc, Matrix.Identity, startPoint, endPoint, isMovingArrowTails ? Brushes.Black : white, isMovingArrowTails ? BoldWhitePen : WhitePen, arrowLen);

					var isMoving = m_currentAction == GraduatedFilterBehavior.Action.MoveGradient;
					dc.DrawEllipse(isMoving ? Brushes.Black : white, isMoving ? BoldWhitePen : WhitePen, center, crossSize, crossSize);

					dc.DrawEllipse(Brushes.Black, null, center, 5 * InvZoomFactor, 5 * InvZoomFactor);

					dc.DrawLine(m_currentAction == GraduatedFilterBehavior.Action.MoveGradientStartLine ? BoldWhitePen : WhitePen, startPoint - lineOffset, startPoint + lineOffset);
					dc.DrawLine(m_currentAction == GraduatedFilterBehavior.Action.MoveGradientEndLine ? BoldWhitePen : WhitePen, endPoint - lineOffset, endPoint + lineOffset);
				}
				else if (m_hoverItem == maskInfo)
				{
					if (maskInfo.FilterType == GraduatedFilterType.Radial)
					{
						var middlePoint = startPoint.Lerp(endPoint, maskInfo.MidPoint);
						
						// Transparent at the start, alpha 64 at MidPoint and alpha 128 at the end;
						// with MidPoint 0.25, half strength is reached a quarter of the way along.
						var gradientBrush = new LinearGradientBrush(new GradientStopCollection
						{
							new GradientStop(Color.FromArgb(0, 255, 0, 0), 0),
							new GradientStop(Color.FromArgb(64, 255, 0, 0), maskInfo.MidPoint),
							new GradientStop(Color.FromArgb(128, 255, 0, 0), 1)
						})
						{
							StartPoint = startPoint,
							EndPoint = endPoint,
							MappingMode = BrushMappingMode.Absolute
						};
						
						dc.DrawRectangle(gradientBrush, null, new Rect(RenderSize));
					}
					else if (maskInfo.FilterType == GraduatedFilterType.Linear)
					{
						var middlePoint = startPoint.Lerp(endPoint, maskInfo.MidPoint);
						
						// Peaks at alpha 128 at MidPoint and fades to transparent at both ends;
						// MidPoint 0.5 puts the peak halfway between the points.
						var gradientBrush = new LinearGradientBrush(new GradientStopCollection
						{
							new GradientStop(Color.FromArgb(0, 255, 0, 0), 0),
							new GradientStop(Color.FromArgb(128, 255, 0, 0), maskInfo.MidPoint),
							new GradientStop(Color.FromArgb(0, 255, 0, 0), 1)
						}) 
						{
							StartPoint = startPoint,
							EndPoint = endPoint,
							MappingMode = BrushMappingMode.Absolute
						};

						dc.DrawRectangle(gradientBrush, null, new Rect(RenderSize));
					}
					else if (maskInfo.FilterType == GraduatedFilterType.Band)
					{
						// Holds alpha 128 on a plateau centred at 0.5 whose width is MidPoint:
						// MidPoint 0.4 gives stops at 0.3 and 0.7, 0 collapses it to one peak, and
						// 1 fills the whole span.
						var gradientBrush = new LinearGradientBrush(new GradientStopCollection
						{
							new GradientStop(Color.FromArgb(0, 255, 0, 0), 0),
							new GradientStop(Color.FromArgb(128, 255, 0, 0), 0.5 - maskInfo.MidPoint * 0.5),
							new GradientStop(Color.FromArgb(128, 255, 0, 0), 0.5 + maskInfo.MidPoint * 0.5),
							new GradientStop(Color.FromArgb(0, 255, 0, 0), 1)
						})
						{
							StartPoint = startPoint,
							EndPoint = endPoint,
							MappingMode = BrushMappingMode.Absolute
						};
						
						dc.DrawRectangle(gradientBrush, null, new Rect(RenderSize));
					}
					
					dc.DrawEllipse(null, WhitePenShadow, center, control, control);
					dc.DrawEllipse(white, WhitePen, center, control, control);
				}
				else
				{
					// Selection is tested before hover, so an item that is both draws as selected.
					dc.DrawEllipse(null, WhitePenShadow, center, crossSize, crossSize);
					dc.DrawEllipse(white, WhitePen, center, crossSize, crossSize);
				}
			}
		}
	}
}
