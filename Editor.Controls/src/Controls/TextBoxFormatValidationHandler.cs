/*
 * Validates the text of one attached TextBox or PasswordBox against the format flags read from
 * that control, and shows the result through its border brush and tooltip. Attach hooks the change
 * event, saves the control's original brush and tooltip, and validates once. Each later edit
 * revalidates, and Detach unhooks the events. Checks run in the order non-empty, numeric, then
 * email, and the first failure marks the control invalid. If every check passes, the saved
 * appearance is restored.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class TextBoxFormatValidationHandler
    {
        TextBox? textBox;
        PasswordBox? passwordBox;
        /// <summary>
        /// Captured at Attach so MarkValid can put the control back as it was.
        /// </summary>
        Brush? originalBrush;
        object? originalToolTip;

        public TextBoxFormatValidationHandler()
        {
        }

        internal void Detach()
        {
            if (textBox != null)
            {
                textBox.TextChanged -= TextChanged;
                textBox = null;
            }

            if (passwordBox == null)
                return;
            passwordBox.PasswordChanged -= TextChanged;
            passwordBox = null;
        }

        /// <summary>
        /// Attaching the control that is already attached returns without revalidating. Attaching a
        /// different control of the same kind detaches the previous one first.
        /// </summary>
        internal void Attach(Control control)
        {
            if (control is TextBox box)
            {
                if (textBox == box)
                    return;
                if (textBox != null)
                    Detach();
                textBox = box;
                textBox.TextChanged += TextChanged;
                originalBrush = textBox.BorderBrush;
                originalToolTip = textBox.ToolTip;
            }
            else if (control is PasswordBox passwordBox)
            {
                if (passwordBox == this.passwordBox)
                    return;
                if (this.passwordBox != null)
                    Detach();
                this.passwordBox = passwordBox;
                this.passwordBox.PasswordChanged += TextChanged;
                originalBrush = passwordBox.BorderBrush;
                originalToolTip = passwordBox.ToolTip;
            }

            ValidateAndMarkTextBox();
        }

        void TextChanged(object sender, RoutedEventArgs e)
        {
            ValidateAndMarkTextBox();
        }

        void TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAndMarkTextBox();
        }

        internal void ValidateAndMarkTextBox()
        {
            DependencyObject? visual = textBox;
            visual ??= passwordBox;
            var format = visual!.GetFormat();
            var password = textBox != null ? textBox.Text : passwordBox!.Password;

            var nonEmptyValidationRequired = (format & ValidTextBoxFormats.NonEmpty) != 0;
            var isEmpty = string.IsNullOrWhiteSpace(password);

            bool emailsValidationRequired = (format & ValidTextBoxFormats.List) != 0;

            if (nonEmptyValidationRequired && isEmpty)
            {
                MarkInvalid(Properties.StringTable.Validation_Empty);
                return;
            }

            if ((format & ValidTextBoxFormats.Number) > 0 && !isEmpty && !IsNumeric())
            {
                MarkInvalid();
                return;
            }

            if ((format & ValidTextBoxFormats.Email) > 0 && !isEmpty)
            {
                if (emailsValidationRequired)
                {
                    foreach (var email in password.Split(new[] { ',', ';' }))
                        if (!IsEmailValid(email.Trim()))
                        {
                            MarkInvalid(Properties.StringTable.Validation_EmailsNotValid);
                            return;
                        }
                }
                else if (!IsEmailValid(password))
                {
                    MarkInvalid(Properties.StringTable.Validation_EmailNotValid);
                    return;
                }
            }

            MarkValid();
        }

        public static bool IsEmailValid(string inputEmail)
        {
            bool isValid = true;
            if (!new Regex(@"^(([^<>()\[\].,;:\s@\""]+(\.[^<>()\[\].,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$").IsMatch(inputEmail))
            {
                isValid = false;
            }
            return isValid;
        }

        bool IsNumeric()
        {
            // double.TryParse uses the current culture, so decimal and group separators follow the
            // user's locale.
            return double.TryParse(textBox != null ? textBox.Text : passwordBox!.Password, out _);
        }

        protected virtual void MarkValid()
        {
            DependencyObject? visual = textBox;
            visual ??= passwordBox;
            visual!.GetValidBrush();

            if (textBox != null)
            {
                textBox.BorderBrush = originalBrush;
                textBox.ToolTip = originalToolTip;
            }

            if (passwordBox == null)
                return;
            passwordBox.BorderBrush = originalBrush;
        }

        /// <summary>
        /// The tooltip is replaced only when a message is given. The numeric failure passes none,
        /// so the control's existing tooltip stays.
        /// </summary>
        protected virtual void MarkInvalid(string? message = null)
        {
            DependencyObject? visual = textBox;
            visual ??= passwordBox;
            Brush brush = visual!.GetInvalidBrush();

            if (textBox != null)
            {
                textBox.BorderBrush = brush;

                if (!String.IsNullOrEmpty(message))
                    textBox.ToolTip = message;
            }

            if (passwordBox == null)
                return;
            passwordBox.BorderBrush = brush;
        }
    }
}
