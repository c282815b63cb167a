/*
 * Draws the keystone guide lines and their end-point handles held by the active KeystoneBehavior.
 * The behavior, its line collection and their items are wired the same way as for graduated
 * filters: cached selection, hover and action fields, weak listeners on the behavior, and per-item
 * handlers that redraw on any change. OnRender makes two passes, first each non-empty segment plus
 * dashed extensions clipped to the adorned element, then the handles, so every handle is painted
 * above every line.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners
{
	public class KeystoneAdorner : AdornerBase
	{
		private KeystoneBehavior m_keystoneBehavior;
		private System.Collections.ObjectModel.ObservableCollection<KeystoneLineViewModel> m_keystoneLines;
		private KeystoneLineViewModel m_selectedItem;
		private KeystoneLineViewModel m_hoverItem;
		private KeystoneBehavior.Action m_currentAction;

		public KeystoneAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			IsHitTestVisible = false;
			KeystoneBehavior = ActiveToolBehavior as KeystoneBehavior;
		}

		protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
		{
			KeystoneBehavior = toolBehavior as KeystoneBehavior;
		}

		public KeystoneBehavior KeystoneBehavior
		{
			get => m_keystoneBehavior;
			// Listeners are removed before the field is replaced, because OnDisconnect reads the
			// property; null makes OnRender return at once.
			set
			{
				if (m_keystoneBehavior != null)
					OnDisconnect();

				m_keystoneBehavior = value;

				if (m_keystoneBehavior != null)
					OnConnect();

				InvalidateVisual();
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<KeystoneLineViewModel> KeystoneLines
		{
			get => m_keystoneLines;

			set
			{
				// Returning early for the same collection keeps items from being subscribed twice;
				// handlers move from the old collection and its items to the new ones.
				if (m_keystoneLines == value)
					return;

				if (m_keystoneLines != null)
				{
					m_keystoneLines.CollectionChanged -= OnLayerCollectionChanged;

					foreach (var line in m_keystoneLines)
						line.PropertyChanged -= OnKeystoneItemPropertyChanged;
				}

				m_keystoneLines = value;
				RaisePropertyChanged("KeystoneLines");

				if (m_keystoneLines == null)
					return;

				m_keystoneLines.CollectionChanged += OnLayerCollectionChanged;

				foreach (var line in m_keystoneLines)
					line.PropertyChanged += OnKeystoneItemPropertyChanged;
			}
		}

		/// <summary>
		/// Only Add and Remove move per-item handlers; every action, Reset included, still redraws.
		/// </summary>
		private void OnLayerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (NotificationObject mask in e.NewItems)
						mask.PropertyChanged += OnKeystoneItemPropertyChanged;
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (NotificationObject mask in e.OldItems)
						mask.PropertyChanged -= OnKeystoneItemPropertyChanged;
					break;
			}

			InvalidateVisual();
		}

		private void OnKeystoneItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}

		private void OnConnect()
		{
			KeystoneLines = KeystoneBehavior.Masks;
			m_selectedItem = KeystoneBehavior.SelectedItem;
			m_hoverItem = KeystoneBehavior.HoverItem;
			m_currentAction = KeystoneBehavior.CurrentAction;

			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, nameof(KeystoneBehavior.Masks));
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, nameof(KeystoneBehavior.SelectedItem));
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, nameof(KeystoneBehavior.HoverItem));
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, nameof(KeystoneBehavior.CurrentAction));
			// These nine names have no branch in OnReceivePropertyChanged, so their changes only
			// cause a redraw.
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "TopLine");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "RightLine");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "BottomLine");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "LeftLine");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "MarginLeft");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "MarginTop");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "MarginRight");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "MarginBottom");
			PropertyChangedEventManager.AddListener(KeystoneBehavior, this, "MarginLocked");
		}

		private void OnDisconnect()
		{
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, nameof(KeystoneBehavior.Masks));
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, nameof(KeystoneBehavior.SelectedItem));
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, nameof(KeystoneBehavior.HoverItem));
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, nameof(KeystoneBehavior.CurrentAction));
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "TopLine");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "RightLine");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "BottomLine");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "LeftLine");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "MarginLeft");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "MarginTop");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "MarginRight");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "MarginBottom");
			PropertyChangedEventManager.RemoveListener(KeystoneBehavior, this, "MarginLocked");
		}

		/// <summary>
		/// Once the base class declines the event, a matching name refreshes its field; every name
		/// reaching this point redraws and is reported as handled.
		/// </summary>
		protected override bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			if (base.OnReceivePropertyChanged(sender, propertyName))
				return true;

			if (propertyName == nameof(KeystoneBehavior.Masks))
			{
				KeystoneLines = KeystoneBehavior.Masks;
			}
			else if (propertyName == nameof(KeystoneBehavior.SelectedItem))
			{
				m_selectedItem = KeystoneBehavior.SelectedItem;
			}
			else if (propertyName == nameof(KeystoneBehavior.HoverItem))
			{
				m_hoverItem = KeystoneBehavior.HoverItem;
			}
			else if (propertyName == nameof(KeystoneBehavior.CurrentAction))
			{
				m_currentAction = KeystoneBehavior.CurrentAction;
			}

			InvalidateVisual();
			return true;
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (KeystoneBehavior == null)
				return;

			const double crossScale = 6;
			var crossSize = crossScale * InvZoomFactor;
			var halfCrossSize = crossSize * 0.5;

			// The adorned element's bounds at the origin, used to clip the extended lines.
			var elementRect = new Rect(new Point(0, 0), AdornedElement.RenderSize);
			
			foreach (var maskInfo in KeystoneLines)
			{
				// && binds tighter than ||, so a line is highlighted when hovered, or when
				// selected while the action is Move.
				var isSelected = m_currentAction == KeystoneBehavior.Action.Move && m_selectedItem == maskInfo || m_hoverItem == maskInfo;

				var d = maskInfo.End - maskInfo.Start;

				// A zero-length line has no direction to normalize, so neither it nor its
				// extensions are drawn; its handles still appear in the second pass.
				if (d.LengthSquared <= 0)
					continue;

				d.Normalize();

				// l and r reach 1e6 units beyond each end along the line; with Start (0,0) and End
				// (10,0), l is (-1e6,0) and r is (1e6+10,0).
				var l = maskInfo.Start - d * 1e6;
				var r = maskInfo.End + d * 1e6;
		
				// The solid segment is drawn before the bounds test, so it shows even when the
				// extended line misses the element.
				dc.DrawLine(WhitePenShadow, maskInfo.Start, maskInfo.End);
				dc.DrawLine(isSelected ? BoldWhitePen : WhitePen, maskInfo.Start, maskInfo.End);

				// RectLineIntersect takes l and r by ref, so it can replace them with new ends
				// against elementRect; a false result skips both dashed extensions.
				if (!System.CollisionHelper.RectLineIntersect(elementRect, ref l, ref r))
					continue;

				// The dashed extension towards l is drawn only when Start's fraction along l to r
				// is strictly between 0 and 1; the same test below covers End and r.
				var closestPointLeft = System.CollisionHelper.ClosestPointFractionLengthOnLineSegment(maskInfo.Start, l, r);

				if (closestPointLeft > 0 && closestPointLeft < 1)
				{
					dc.DrawLine(WhiteDashedPenShadow, l, maskInfo.Start);
					dc.DrawLine(isSelected ? BoldWhiteDashedPen : WhiteDashedPen, l, maskInfo.Start);
				}
		
				var closestPointRight = System.CollisionHelper.ClosestPointFractionLengthOnLineSegment(maskInfo.End, l, r);

				if (closestPointRight > 0 && closestPointRight < 1)
				{
					dc.DrawLine(WhiteDashedPenShadow, maskInfo.End, r);
					dc.DrawLine(isSelected ? BoldWhiteDashedPen : WhiteDashedPen, maskInfo.End, r);
				}
			}

			foreach (var maskInfo in KeystoneLines)
			{
				if (m_selectedItem == maskInfo)
				{
					// The selected line gets full-size handles, and the end dragged under
					// MoveStart or MoveEnd is filled black with the bold pen.
					var start = m_currentAction == KeystoneBehavior.Action.MoveStart;
					var end = m_currentAction == KeystoneBehavior.Action.MoveEnd;

					dc.DrawEllipse(null, WhitePenShadow, maskInfo.Start, crossSize, crossSize);
					dc.DrawEllipse(null, WhitePenShadow, maskInfo.End, crossSize, crossSize);

					dc.DrawEllipse(start ? Brushes.Black : Brushes.White, start ? BoldWhitePen : WhitePen, maskInfo.Start, crossSize, crossSize);
					dc.DrawEllipse(end ? Brushes.Black : Brushes.White, end ? BoldWhitePen : WhitePen, maskInfo.End, crossSize, crossSize);
				}
				else
				{
					// Other lines get half-size handles: at InvZoomFactor 1 crossSize is 6, so the
					// radius is 3.
					dc.DrawEllipse(null, WhitePenShadow, maskInfo.Start, halfCrossSize, halfCrossSize);
					dc.DrawEllipse(null, WhitePenShadow, maskInfo.End, halfCrossSize, halfCrossSize);

					dc.DrawEllipse(Brushes.White, WhitePen, maskInfo.Start, halfCrossSize, halfCrossSize);
					dc.DrawEllipse(Brushes.White, WhitePen, maskInfo.End, halfCrossSize, halfCrossSize);
				}
			}
		}
	}
}
