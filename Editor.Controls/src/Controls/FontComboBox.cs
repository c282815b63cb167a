/*
 * A font combo box that lists installed font families through one static collection shared by
 * every instance. The collection is built once, skipping families whose first typeface is a symbol
 * font, cannot be read, or throws. It is sorted by source name and also sets the default font.
 * Value follows the hovered item during browsing, the selected item on selection, and an exact
 * text match on Enter or focus loss. Each selection moves that family to the top above a single
 * Separator, so recently used fonts collect first for all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class FontComboBox : HoverComboBox
    {
        public class FontFamilyComparer :IComparer<FontFamily>
        {
            /// <summary>
            /// Orders by Source using string.CompareTo, which is culture-sensitive.
            /// </summary>
            public int Compare(FontFamily x, FontFamily y)
            {
                return x.Source.CompareTo(y.Source);
            }
        }

        private bool preventUpdate;
        static ObservableCollection<object> fontFamilies;

        static FontComboBox()
        {
            // Must run before ValueProperty is registered, because its default value reads
            // DefaultFontFamily, which PreloadFonts sets.
            PreloadFonts();
            ValueProperty = DependencyProperty.Register(nameof(Value),
                typeof(FontFamily), typeof(FontComboBox),
                new PropertyMetadata(DefaultFontFamily, OnValueChanged));
        }

        public FontComboBox()
        {
            ItemsSource = fontFamilies;
        }

        public static readonly DependencyProperty ValueProperty;

        static FontFamily defFontFamily;

        public static FontFamily DefaultFontFamily
        {
            get => defFontFamily;
            set => defFontFamily = value;
        }

        public static void PreloadFonts()
        {
            // Runs only once; later calls reuse the shared collection.
            if (fontFamilies != null)
                return;

            List<FontFamily> families = [];
            FontFamily family = null;
            FontFamily nullFamily = null;

            foreach (var item in Fonts.SystemFontFamilies)
            {
                if (!FontIsUnsupported(item))
                    families.Add(item);

                // Remembers the first family matching this literal as the fallback default.
                if (nullFamily == null
                    && item.ToString() == "微软雅黑")
                    nullFamily = item;

                if (family == null
                    && item.ToString() == "Microsoft YaHei UI")
                    family = item;
            }

            // If neither name matched, DefaultFontFamily stays null.
            if (family == null)
                family = nullFamily;

            families.Sort(new FontFamilyComparer());
            DefaultFontFamily = family;
            fontFamilies = new ObservableCollection<object>(families);
        }

        /// <summary>
        /// Only the first typeface is checked. It reports the font as unsupported if no glyph
        /// typeface is available, reports the Symbol flag if one is, and treats any exception as
        /// unsupported. A family with no typefaces counts as supported.
        /// </summary>
        private static bool FontIsUnsupported(FontFamily family)
        {
            if (family.Source == "<EOF>")
                return true;

            try
            {
                foreach (var item in family.GetTypefaces())
                {
                    if (item.TryGetGlyphTypeface(out var glyphTypeface))
                        return glyphTypeface.Symbol;

                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

        public ObservableCollection<object> FontFamilies => fontFamilies;

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // 下拉打开时不处理丢失焦点操作
            if (IsDropDownOpen)
                return;

            AutoValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Focus();
                // If focus did not land on the control itself, the typed text is resolved here.
                if (!IsFocused)
                    AutoValue();
            }

            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);

            if (preventUpdate)
                return;

            preventUpdate = true;
            // While browsing, Value previews the hovered family; when the hover clears, it falls
            // back to SelectedItem, or to null.
            Value = newValue == null ?
                SelectedItem == null ? null : (FontFamily)SelectedItem :
                (FontFamily)newValue;
            preventUpdate = false;
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Turned off during browsing and turned back on when the drop-down closes.
            IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            if (SelectedItem != null)
            {
                Value = (FontFamily)SelectedItem;

                var binding = GetBindingExpression(TextProperty);
                if (binding != null)
                    SetBinding(TextProperty, binding.ParentBinding);
            }
            else
            {
                AutoValue();

                var binding = GetBindingExpression(TextProperty);
                if (binding != null)
                    SetBinding(TextProperty, binding.ParentBinding);
            }

            IsTextSearchEnabled = true;
            Focus();
        }

        private void AutoValue()
        {
            // The match is exact and case-sensitive against Source; if nothing matches, Value is
            // left unchanged.
            var setValue = fontFamilies.Where(Predicate).FirstOrDefault();
            if (setValue != null)
                Value = (FontFamily)setValue;

            if (IsDropDownOpen)
                return;

            var binding = GetBindingExpression(TextProperty);
            if (binding == null)
                return;
            // Attaching the same binding again pulls Text back from its source, so unmatched typed
            // text is replaced.
            SetBinding(TextProperty, binding.ParentBinding);
        }

        public event RoutedPropertyChangedEventHandler<FontFamily> ValueChanged;

        public FontFamily Value
        {
            get => (FontFamily)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
            ((FontComboBox)sender).OnValueChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);

        protected virtual void OnValueChanged(FontFamily oldValue, FontFamily newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontFamily>(oldValue, newValue));
            UpdateValueToSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Null selections, such as those cleared by UpdateValueToSelectedItem, do not change
            // Value.
            if (SelectedItem == null || preventUpdate)
                return;

            preventUpdate = true;
            Value = (FontFamily)SelectedItem;
            // Example: with [A, B, C], selecting C gives [Sep, A, B, C] and then [C, Sep, A, B];
            // selecting A next gives [A, C, Sep, B]. The guard keeps the Move from starting this
            // again.
            if (!fontFamilies.Any(_ => _ is Separator))
                fontFamilies.Insert(0, new Separator());
            fontFamilies.Move(fontFamilies.IndexOf(Value), 0);
            preventUpdate = false;
        }

        private void UpdateValueToSelectedItem()
        {
            if (preventUpdate)
                return;

            preventUpdate = true;
            // A Value that is not in the list, such as one set from outside, clears the selection
            // instead of adding it.
            if (Value != null && fontFamilies.Contains(Value))
                SelectedItem = Value;
            else
                SelectedItem = null;
            preventUpdate = false;
        }

        private bool Predicate(object obj) => obj is FontFamily family && family.Source == Text;
    }
}
