/*
 * Shows a path as breadcrumb items, wrapping each item in a BreadcrumbItem linked back to this
 * control, and offers a text box for typing a path instead. Keyboard focus on the template's edit
 * box drives IsEditing. Gaining focus fills the box with the last item's FullName. Losing focus,
 * which Enter causes, raises PathChanged if the text differs and then IsEditingChanged. Containers
 * report their overflow state into overflowItems_, which OverflowItems exposes read-only.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calretec.Core.Shell;
using Calretec.Helpers;

using Calretec.Core.Controls;

namespace Calretec.Controls {
	public class BreadcrumbItemsControl : ItemsControl {
		public static readonly DependencyProperty RootItemProperty = DependencyProperty.Register("RootItem", typeof(object), typeof(BreadcrumbItemsControl), new PropertyMetadata(null, OnRootItemChanged));
		public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(BreadcrumbItemsControl), new PropertyMetadata(false, OnIsEditingChanged));
		public static readonly DependencyProperty IsInFavoritesProperty = DependencyProperty.Register("IsInFavorites", typeof(bool), typeof(BreadcrumbItemsControl), new PropertyMetadata(false));

		public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(BreadcrumbItemsControl), new PropertyMetadata(null));

		private TextBox editTextBox;
		private ObservableCollection<UIElement> additionalElements;
		private RoutedPropertyChangedEventHandler<bool> ItemIsEditingChanged;
		private PropertyChangedEventHandler<string> ItemPathChanged;

		/// <summary>
		/// Holds the Content of each container whose IsOverflow is true, appended in the order they
		/// turned on, with one entry per content value because SetIsOverflow checks Contains first.
		/// </summary>
		internal ObservableCollection<object> overflowItems_ = new ObservableCollection<object>();

		static BreadcrumbItemsControl() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbItemsControl), new FrameworkPropertyMetadata(typeof(BreadcrumbItemsControl)));
		}

		public BreadcrumbItemsControl() : base() {
		}

		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is BreadcrumbItem;
		}

		protected override DependencyObject GetContainerForItemOverride() {
			return new BreadcrumbItem();
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Unhooks the previous template's text box before looking up the new one, so a
			// reapplied template does not leave the old box driving IsEditing.
			if (editTextBox != null) {
				editTextBox.KeyDown -= OnEditTextBoxKeyDown;
				editTextBox.GotKeyboardFocus -= OnEditTextBoxGotFocus;
				editTextBox.LostKeyboardFocus -= OnEditTextBoxLostFocus;
			}
			editTextBox = GetTemplateChild("PathEditTextBox") as TextBox;
			if (editTextBox == null)
				return;
			editTextBox.KeyDown += OnEditTextBoxKeyDown;
			editTextBox.GotKeyboardFocus += OnEditTextBoxGotFocus;
			editTextBox.LostKeyboardFocus += OnEditTextBoxLostFocus;
		}

		private void OnEditTextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e) {
			IsEditing = true;
		}

		private void OnEditTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e) {
			IsEditing = false;
		}

		private void OnEditTextBoxKeyDown(object sender, KeyEventArgs e) {
			if (e.Key != Key.Enter)
				return;
			// Clearing focus runs OnEditTextBoxLostFocus, which ends editing and so commits the
			// typed path through OnIsEditingChanged.
			Keyboard.ClearFocus();
		}

		public object RootItem {
			get { return GetValue(RootItemProperty); }
			set { SetValue(RootItemProperty, value); }
		}

		private static void OnRootItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BreadcrumbItemsControl)d).OnRootItemChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnRootItemChanged(object oldValue, object newValue) {
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			base.PrepareContainerForItemOverride(element, item);
			if (element is not BreadcrumbItem crumb)
				return;
			// Links each generated container to this control so its IsOverflow changes reach
			// SetIsOverflow and its OverflowItems reads this control's list.
			crumb.SetParent(item, this);
		}

		/// <summary>
		/// Adds or removes the container's Content. The Contains checks make repeated reports
		/// no-ops: true twice for the same item leaves one entry, and false for an item not in the
		/// list changes nothing.
		/// </summary>
		internal void SetIsOverflow(bool isOverflowItem, BreadcrumbItem containerItem) {
			if (isOverflowItem) {
				if (overflowItems_.Contains(containerItem.Content))
					return;
				overflowItems_.Add(containerItem.Content);
			} else {
				if (!overflowItems_.Contains(containerItem.Content))
					return;
				overflowItems_.Remove(containerItem.Content);
			}
		}

		public ReadOnlyObservableCollection<object> OverflowItems {
			// Each read builds a new read-only wrapper over the same overflowItems_, so later
			// changes stay visible through any wrapper obtained earlier.
			get { return new ReadOnlyObservableCollection<object>(overflowItems_); }
		}

		public event RoutedPropertyChangedEventHandler<bool> IsEditingChanged {
			add { ItemIsEditingChanged += value; }
			remove { ItemIsEditingChanged -= value; }
		}
		public bool IsEditing {
			get { return (bool)GetValue(IsEditingProperty); }
			set { SetValue(IsEditingProperty, value); }
		}

		private static void OnIsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BreadcrumbItemsControl)d).OnIsEditingChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// Entering edit mode seeds the box with the last item's FullName. On leaving, PathChanged
		/// fires only if the text now differs from that name, so pressing Enter without typing
		/// raises nothing. IsEditingChanged follows in both directions.
		/// </summary>
		protected virtual void OnIsEditingChanged(bool oldValue, bool newValue) {
			if (newValue) {
				if (editTextBox != null) {
					editTextBox.Text = (Items[Items.Count - 1] as IListerDirectory).FullName;
				}
			} else {
				if (editTextBox != null && editTextBox.Text != (Items[Items.Count - 1] as IListerDirectory).FullName)

					ItemPathChanged?.Invoke(this, new PropertyChangedEventArgs<string>("Path", editTextBox.Text));
			}

			ItemIsEditingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}



		public event PropertyChangedEventHandler<string> PathChanged {
			add { ItemPathChanged += value; }
			remove { ItemPathChanged -= value; }
		}
		public ObservableCollection<UIElement> AddIns {
			get {
				if (additionalElements == null)
					additionalElements = new ObservableCollection<UIElement>();
				return additionalElements;
			}
		}

		public bool IsInFavorites {
			get { return (bool)GetValue(IsInFavoritesProperty); }
			set { SetValue(IsInFavoritesProperty, value); }
		}

		public ContextMenu DropDown {
			get { return (ContextMenu)GetValue(DropDownProperty); }
			set { SetValue(DropDownProperty, value); }
		}
	}
}
