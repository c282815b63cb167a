/*
 * Keeps at most one TextBoxFormatValidationHandler per TextBox or PasswordBox, stored in a private
 * attached property and driven by changes of Format. The first non-Any format creates and attaches
 * the handler. A later change makes the existing handler check the text again, and a return to Any
 * detaches the handler and clears it from the element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// The attached properties a TextBoxFormatValidationHandler reads. Setting Format on a TextBox
    /// or PasswordBox attaches a handler that checks the text as it changes and marks the border
    /// with InvalidBrush while it does not fit.
    /// </summary>
    public static class TextBoxValidation
    {
        /// <summary>
        /// Any is the default and means no handler. OnFormatChanged only runs when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached("Format", typeof(ValidTextBoxFormats), typeof(TextBoxValidation), new PropertyMetadata(ValidTextBoxFormats.Any, OnFormatChanged));

        public static readonly DependencyProperty ValidBrushProperty = DependencyProperty.RegisterAttached("ValidBrush", typeof(Brush), typeof(TextBoxValidation), new PropertyMetadata(null));

        public static readonly DependencyProperty InvalidBrushProperty = DependencyProperty.RegisterAttached("InvalidBrush", typeof(Brush), typeof(TextBoxValidation), new PropertyMetadata(Brushes.Red));

        /// <summary>
        /// Private, so only this class creates or removes the handler that an element holds.
        /// </summary>
        private static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached("Handler", typeof(TextBoxFormatValidationHandler), typeof(TextBoxValidation), new PropertyMetadata(null));

        /// <summary>
        /// The getters are extension methods on DependencyObject, so a handler can read the
        /// settings from the control it checks.
        /// </summary>
        public static ValidTextBoxFormats GetFormat(this DependencyObject element) => (ValidTextBoxFormats)element.GetValue(FormatProperty);

        public static void SetFormat(DependencyObject element, ValidTextBoxFormats value) => element.SetValue(FormatProperty, value);

        public static Brush GetValidBrush(this DependencyObject element) => (Brush)element.GetValue(ValidBrushProperty);

        public static Brush GetInvalidBrush(this DependencyObject element) => (Brush)element.GetValue(InvalidBrushProperty);

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Format set on any other element type is stored but has no effect.
            if (!(d is TextBox) && !(d is PasswordBox))
                return;
            TextBoxFormatValidationHandler handler = (TextBoxFormatValidationHandler)d.GetValue(HandlerProperty);
            if ((ValidTextBoxFormats)e.NewValue == ValidTextBoxFormats.Any)
            {
                handler?.Detach();
                d.ClearValue(HandlerProperty);
                return;
            }

            if (handler == null)
            {
                handler = new TextBoxFormatValidationHandler();
                d.SetValue(HandlerProperty, handler);
                handler.Attach((Control)d);
            }
            else
            {
                // The attached handler stays in place and checks the text again, so the border
                // matches the new format at once.
                handler.ValidateAndMarkTextBox();
            }
        }
    }
}
