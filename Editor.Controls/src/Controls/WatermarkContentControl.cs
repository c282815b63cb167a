/*
 * Shows a watermark over a hosted PasswordBox, TextBox or RichTextBox by moving the control
 * between two visual states, depending on whether the child's text counts as empty.
 * OnContentChanged moves event subscriptions from the old child to the new one, and the child's
 * text, password and focus events all lead into UpdateState. At most one of the three child fields
 * is set at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
	public sealed class WatermarkContentControl : ContentControl
	{
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(ap.mb(411632905), typeof(object), typeof(WatermarkContentControl), new PropertyMetadata(null));
		public static readonly DependencyProperty WatermarkTemplateProperty = DependencyProperty.Register(ap.mb(411632953), typeof(DataTemplate), typeof(WatermarkContentControl), new PropertyMetadata(null));
		/// <summary>
		/// The default is black at alpha 127 of 255, about half opacity; this brush lives in the
		/// metadata, so it is one instance shared by every control that does not set its own.
		/// </summary>
		public static readonly DependencyProperty WatermarkBrushProperty = DependencyProperty.Register(ap.mb(411632929), typeof(Brush), typeof(WatermarkContentControl), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(127, 0, 0, 0))));

		static WatermarkContentControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkContentControl), new FrameworkPropertyMetadata(typeof(WatermarkContentControl)));
		}

		/// <summary>
		/// Tracks focus of a TextBox or RichTextBox child only; no focus handlers are attached to a
		/// PasswordBox.
		/// </summary>
		private bool isFocused = false;
		private PasswordBox passwordBox;
		private TextBox textBox;
		private RichTextBox richTextBox;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateState(false);
		}

		/// <summary>
		/// Picks the state from whichever child field is set; with no child, isEmpty stays false
		/// and the non-empty state is used. A focused TextBox holding "  " counts as not empty, so
		/// the watermark stays hidden while spaces are typed, but once focus leaves, the same text
		/// counts as empty. A PasswordBox is empty only when its password is empty, whatever the
		/// focus.
		/// </summary>
		private void UpdateState(bool useTransitions)
		{
			bool isEmpty = false;
			if (passwordBox != null)
				isEmpty = String.IsNullOrEmpty(passwordBox.Password);
			else if (textBox != null)
				isEmpty = isFocused ? String.IsNullOrEmpty(textBox.Text) : String.IsNullOrWhiteSpace(textBox.Text);
			else if (richTextBox != null)
				isEmpty = isFocused ? String.IsNullOrEmpty(richTextBox.Text()) : String.IsNullOrWhiteSpace(richTextBox.Text());
			VisualStateManager.GoToState(this, isEmpty ? ap.mb(411632963) : ap.mb(411632974), useTransitions);
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			// Unsubscribes through the stored field rather than through oldContent, which relies
			// on that field having been set from this same object when it arrived as newContent.
			if (oldContent != null)
			{
				if (oldContent is PasswordBox)
				{
					passwordBox.PasswordChanged -= OnPasswordChanged;
					passwordBox = null;
				}
				else if (oldContent is TextBox)
				{
					textBox.TextChanged -= OnTextBoxTextChanged;
					textBox.GotFocus -= OnChildGotFocus;
					textBox.LostFocus -= OnChildLostFocus;
					textBox = null;
				}
				else if (oldContent is RichTextBox)
				{
					richTextBox.TextChanged -= OnRichTextBoxTextChanged;
					richTextBox.GotFocus -= OnChildGotFocus;
					richTextBox.LostFocus -= OnChildLostFocus;
					richTextBox = null;
				}
			}
			// A new child always starts as unfocused; focus is picked up only from its next
			// GotFocus event.
			isFocused = false;
			if (newContent != null)
			{
				if (newContent is PasswordBox)
				{
					passwordBox = (PasswordBox)newContent;
					passwordBox.PasswordChanged += OnPasswordChanged;
				}
				else if (newContent is TextBox)
				{
					textBox = (TextBox)newContent;
					textBox.TextChanged += OnTextBoxTextChanged;
					textBox.GotFocus += OnChildGotFocus;
					textBox.LostFocus += OnChildLostFocus;
				}
				else if (newContent is RichTextBox)
				{
					richTextBox = (RichTextBox)newContent;
					richTextBox.TextChanged += OnRichTextBoxTextChanged;
					richTextBox.GotFocus += OnChildGotFocus;
					richTextBox.LostFocus += OnChildLostFocus;
				}
				else
					throw new NotImplementedException();
			}
			UpdateState(true);
		}

		private void OnChildGotFocus(object sender, RoutedEventArgs e)
		{
			isFocused = true;
			UpdateState(true);
		}

		private void OnChildLostFocus(object sender, RoutedEventArgs e)
		{
			isFocused = false;
			UpdateState(true);
		}

		private void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			UpdateState(true);
		}

		private void OnRichTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateState(true);
		}

		private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateState(true);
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
	}
}
