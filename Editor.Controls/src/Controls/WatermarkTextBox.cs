/*
 * Extends TextBox with a watermark state, optional select-all on focus or on the first text
 * change, a delete button, and a flag that reports whether vertical scrolling is possible. Focus
 * events set isFocused and call UpdateState, which chooses between two visual states using the
 * same emptiness rule as WatermarkContentControl. UpdateMode decides whether the Text binding is
 * pushed to its source on each change, on Enter, or both. Template parts are looked up in
 * OnApplyTemplate and rewired every time the template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
	public class WatermarkTextBox : TextBox
	{
		public static readonly DependencyProperty IsVerticalScrollBarVisibleProperty = DependencyProperty.Register(ap.mb(411633009), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
		/// <summary>
		/// OnKeyDown and OnTextChanged each test one flag of this value with a bitwise AND, so a
		/// combined value enables both behaviours.
		/// </summary>
		public static readonly DependencyProperty UpdateModeProperty = DependencyProperty.Register(ap.mb(411633042), typeof(TextUpdateMode), typeof(WatermarkTextBox), new PropertyMetadata(TextUpdateMode.OnLostFocus));
		public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.Register(ap.mb(411684567), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
		public static readonly DependencyProperty SelectAllOnInitializedProperty = DependencyProperty.Register(ap.mb(411633027), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(ap.mb(411632905), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null));
		public static readonly DependencyProperty WatermarkTemplateProperty = DependencyProperty.Register(ap.mb(411632953), typeof(DataTemplate), typeof(WatermarkTextBox), new PropertyMetadata(null));
		public static readonly DependencyProperty WatermarkBrushProperty = DependencyProperty.Register(ap.mb(411632929), typeof(Brush), typeof(WatermarkTextBox), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(127, 0, 0, 0))));
		public static readonly DependencyProperty InvalidBorderBrushProperty = DependencyProperty.Register(ap.mb(411633056), typeof(Brush), typeof(WatermarkTextBox), new PropertyMetadata(null));
		public static readonly DependencyProperty TextVisibleOnFocusOnlyProperty = DependencyProperty.Register(ap.mb(411633097), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
		public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(ap.mb(411694871), typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));
		public static readonly DependencyProperty HasDeleteButtonProperty = DependencyProperty.Register(ap.mb(411633134), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));

		static WatermarkTextBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
		}

		/// <summary>
		/// Cleared after the first TextChanged, so SelectAllOnInitialized acts only once per
		/// instance.
		/// </summary>
		private bool isFirstTextChange = true;
		private bool isFocused = false;
		private ScrollViewer scrollViewer;
		private Button deleteButton;
		
		public WatermarkTextBox()
		{
			this.TextChanged += OnTextChanged;
			this.GotFocus += HandleGotFocus;
			this.GotKeyboardFocus += HandleGotKeyboardFocus;
			this.LostKeyboardFocus += HandleLostKeyboardFocus;
			this.LostFocus += HandleLostFocus;
			this.PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
		}

		/// <summary>
		/// When select-all on focus is on and the box is not yet focused, the click is swallowed
		/// and focus is set directly. This stops the mouse-down from placing the caret and undoing
		/// the selection queued by the focus handlers. Once the box is focused, clicks pass through
		/// and position the caret as usual.
		/// </summary>
		private void HandlePreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (!SelectAllOnGotFocus || this.IsKeyboardFocusWithin)
				return;

			e.Handled = true;
			this.Focus();
		}

		/// <summary>
		/// BeginInvoke queues the select-all on the dispatcher, so it runs after the current focus
		/// change finishes rather than inside it.
		/// </summary>
		private void HandleGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
		{
			if (SelectAllOnGotFocus)
				Application.Current.Dispatcher.BeginInvoke(FocusAndSelectAll);
			UpdateState(true);
		}

		/// <summary>
		/// GotFocus and GotKeyboardFocus can both fire for a single focus change, and each queues
		/// its own select-all; selecting all twice gives the same result.
		/// </summary>
		private void HandleGotFocus(object sender, RoutedEventArgs e)
		{
			isFocused = true;
			if(SelectAllOnGotFocus)
				Application.Current.Dispatcher.BeginInvoke(SelectAllText);
			UpdateState(true);
		}

		/// <summary>
		/// Both lost-focus events clear isFocused, so whichever arrives first already switches
		/// UpdateState to the rule where whitespace counts as empty.
		/// </summary>
		private void HandleLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
		{
			isFocused = false;
			UpdateState(true);
		}

		private void HandleLostFocus(object sender, RoutedEventArgs e)
		{
			isFocused = false;
			UpdateState(true);
		}

		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Only Return with the OnEnterPressed flag set writes the text back; the
			// null-conditional call skips boxes whose Text is not bound.
			if (e.Key != System.Windows.Input.Key.Return || (UpdateMode & TextUpdateMode.OnEnterPressed) == 0)
				return;

			GetBindingExpression(TextProperty)?.UpdateSource();
		}

		protected virtual void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (isFirstTextChange)
			{
				if (SelectAllOnInitialized)
					Application.Current.Dispatcher.BeginInvoke(FocusAndSelectAllOnInitialized);
				isFirstTextChange = false;
			}

			// With the OnTextChanged flag set, every edit is written to the bound source; the
			// watermark state is refreshed on each change either way.
			if ((UpdateMode & TextUpdateMode.OnTextChanged) != 0)
				GetBindingExpression(TextProperty)?.UpdateSource();

			UpdateState(true);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Handlers are first detached from the previous template's parts, because
			// OnApplyTemplate runs again whenever the template is replaced, and the old parts
			// would otherwise keep calling into this control.
			if (scrollViewer != null)
				scrollViewer.SizeChanged -= OnScrollViewerSizeChanged;
			if (deleteButton != null)
				deleteButton.Click -= OnDeleteButtonClick;
			// Reset so that a template without a scroll viewer reports no scroll bar.
			IsVerticalScrollBarVisible = false;

			scrollViewer = GetTemplateChild(ap.mb(411632660)) as ScrollViewer;
			deleteButton = GetTemplateChild(ap.mb(411632641)) as Button;
			if (deleteButton != null)
				deleteButton.Click += OnDeleteButtonClick;
			if (scrollViewer != null)
			{
				scrollViewer.SizeChanged += OnScrollViewerSizeChanged;
				// ScrollableHeight is the extent height minus the viewport height, so any positive
				// value means the content overflows vertically; it is rechecked only when the
				// viewer's size changes.
				IsVerticalScrollBarVisible = scrollViewer.ScrollableHeight > 0;
			}

			UpdateState(false);
		}

		private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
		{
			// Clear empties Text, which raises TextChanged and so refreshes the watermark and, in
			// OnTextChanged mode, the binding.
			Clear();
		}

		private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
		{
			ScrollViewer viewer = (ScrollViewer)sender;
			IsVerticalScrollBarVisible = viewer.ScrollableHeight > 0;
		}

		public bool IsVerticalScrollBarVisible
		{
			get => (bool)GetValue(IsVerticalScrollBarVisibleProperty);
			// The internal setter leaves the value under the control's own logic; code outside
			// this assembly can read it but not set it.
			internal set => SetValue(IsVerticalScrollBarVisibleProperty, value);
		}

		private void UpdateState(bool useTransitions)
		{
			// Example: "  " while focused is not empty and keeps the text state; after focus is
			// lost the same text is treated as empty and the watermark returns.
			VisualStateManager.GoToState(this, (isFocused ? String.IsNullOrEmpty(Text) : String.IsNullOrWhiteSpace(Text)) ? ap.mb(411632963) : ap.mb(411632974), useTransitions);
		}

		public TextUpdateMode UpdateMode
		{
			get => (TextUpdateMode)GetValue(UpdateModeProperty);
			set => SetValue(UpdateModeProperty, value);
		}

		public bool SelectAllOnGotFocus
		{
			get => (bool)GetValue(SelectAllOnGotFocusProperty);
			set => SetValue(SelectAllOnGotFocusProperty, value);
		}

		public bool SelectAllOnInitialized
		{
			get => (bool)GetValue(SelectAllOnInitializedProperty);
			set => SetValue(SelectAllOnInitializedProperty, value);
		}

		public object Watermark
		{
			get => GetValue(WatermarkProperty);
			set => SetValue(WatermarkProperty, value);
		}

		public DataTemplate WatermarkTemplate
		{
			get => (DataTemplate)GetValue(WatermarkTemplateProperty);
			set => SetValue(WatermarkTemplateProperty, value);
		}

		public Brush WatermarkBrush
		{
			get => (Brush)GetValue(WatermarkBrushProperty);
			set => SetValue(WatermarkBrushProperty, value);
		}

		public Brush InvalidBorderBrush
		{
			get => (Brush)GetValue(InvalidBorderBrushProperty);
			set => SetValue(InvalidBorderBrushProperty, value);
		}

		public bool TextVisibleOnFocusOnly
		{
			get => (bool)GetValue(TextVisibleOnFocusOnlyProperty);
			set => SetValue(TextVisibleOnFocusOnlyProperty, value);
		}

		public string PlaceholderText
		{
			get => (string)GetValue(PlaceholderTextProperty);
			set => SetValue(PlaceholderTextProperty, value);
		}

		public bool HasDeleteButton
		{
			get => (bool)GetValue(HasDeleteButtonProperty);
			set => SetValue(HasDeleteButtonProperty, value);
		}

		private void FocusAndSelectAll()
		{
			Focus();
			SelectAll();
		}

		private void SelectAllText()
		{
			SelectAll();
		}

		private void FocusAndSelectAllOnInitialized()
		{
			Focus();
			SelectAll();
		}
	}
}
