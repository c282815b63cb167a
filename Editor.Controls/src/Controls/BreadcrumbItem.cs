/*
 * Container for one breadcrumb entry that reports its overflow state to the owning
 * BreadcrumbItemsControl. When IsOverflow changes, the item passes the new value and itself to the
 * parent, which adds or removes the item's Content in its shared overflow list. OverflowItems
 * reads that same list back through the parent. The parent reference is set by SetParent during
 * container preparation, so both paths rely on that having happened first.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Calretec.Core.Shell;
using Calretec.Core.Shell.Interop;

using Calretec.Core.Controls;

namespace Calretec.Controls {
	public class BreadcrumbItem : ContentControl {
		public static readonly DependencyProperty IsOverflowProperty = DependencyProperty.Register("IsOverflow", typeof(bool), typeof(BreadcrumbItem), new PropertyMetadata(false, OnIsOverflowChanged));
		internal BreadcrumbItemsControl ParentBreadcrumbItemsControl;

		static BreadcrumbItem() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbItem), new FrameworkPropertyMetadata(typeof(BreadcrumbItem)));
		}

		public bool IsOverflow {
			get { return (bool)GetValue(IsOverflowProperty); }
			set { SetValue(IsOverflowProperty, value); }
		}

		private static void OnIsOverflowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BreadcrumbItem)d).OnIsOverflowChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnIsOverflowChanged(bool oldValue, bool newValue) {
			ParentBreadcrumbItemsControl.SetIsOverflow(newValue, this);
		}

		public ReadOnlyObservableCollection<object> OverflowItems {
			get { return ParentBreadcrumbItemsControl.OverflowItems; }
		}

		internal void SetParent(object item, BreadcrumbItemsControl parent) {
			ParentBreadcrumbItemsControl = parent;
		}
	}
}
