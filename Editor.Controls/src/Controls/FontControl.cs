/*
 * Mirrors the character formatting of the current selection in every RichTexts editor as bindable
 * dependency properties, and applies edits to those properties back onto each selection. Update
 * reads each formatting value through GetPropertyValue and stores it while _ignorePropertyChange
 * is raised, so the change callbacks do not write the value straight back. A user edit reaches a
 * callback, which applies the value to every selection between OnContentChanging and
 * OnContentChanged. The font and size combo boxes and the colour pickers are template parts:
 * opening one saves each selection as XAML bytes in _selection, and setting font size, font family
 * or foreground to null loads those bytes back. Font sizes are shown multiplied by
 * FontSizeMultiplier and stored divided by it.
 */
namespace Calretec.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Every formatting property except the two picker flags and FontSizeMultiplier follows one
    /// pattern: a static callback casts and forwards to a protected virtual handler, and that
    /// handler does nothing while _ignorePropertyChange is set.
    /// </summary>
    public class FontControl : BaseRichTextControl
    {
        /// <summary>
        /// Defaults to false. Its change callback only raises IsForegroundPickerOpenChanged; it
        /// does not open or close any picker.
        /// </summary>
        public static readonly DependencyProperty IsForegroundPickerOpenProperty = DependencyProperty.Register(
            nameof(IsForegroundPickerOpen),
            typeof(bool),
            typeof(FontControl),
            new PropertyMetadata(false, OnIsForegroundPickerOpenChanged));

        public static readonly DependencyProperty IsBackgroundPickerOpenProperty = DependencyProperty.Register(
            nameof(IsBackgroundPickerOpen),
            typeof(bool),
            typeof(FontControl),
            new PropertyMetadata(false, OnIsBackgroundPickerOpenChanged));

        /// <summary>
        /// Factor between the size shown in the size box and the size stored in the document;
        /// defaults to 1.0, so by default the two are equal.
        /// </summary>
        public static readonly DependencyProperty FontSizeMultiplierProperty = DependencyProperty.Register(
            nameof(FontSizeMultiplier),
            typeof(double),
            typeof(FontControl),
            new PropertyMetadata(1.0, OnFontSizeMultiplierChanged));

        /// <summary>
        /// Null when GetPropertyValue reports UnsetValue for the selection. Setting it to null from
        /// the UI loads the saved selection instead of applying a size.
        /// </summary>
        public static readonly DependencyProperty CurrentFontSizeProperty = DependencyProperty.Register(
            nameof(CurrentFontSize),
            typeof(double?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnCurrentFontSizePropertyChanged));

        public static readonly DependencyProperty CurrentFontFamilyProperty = DependencyProperty.Register(
            nameof(CurrentFontFamily),
            typeof(FontFamily),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnCurrentFontFamilyPropertyChanged));

        /// <summary>
        /// The six bool? flags use null for the UnsetValue case. A user may only set true or false;
        /// null is accepted only while Update runs under the guard.
        /// </summary>
        public static readonly DependencyProperty IsBoldProperty = DependencyProperty.Register(
            nameof(IsBold),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsBoldPropertyChanged));

        public static readonly DependencyProperty IsItalicProperty = DependencyProperty.Register(
            nameof(IsItalic),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsItalicPropertyChanged));

        public static readonly DependencyProperty IsUnderlineProperty = DependencyProperty.Register(
            nameof(IsUnderline),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsUnderlinePropertyChanged));

        public static readonly DependencyProperty IsStrikethroughProperty = DependencyProperty.Register(
            nameof(IsStrikethrough),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsStrikethroughPropertyChanged));

        public static readonly DependencyProperty IsSubscriptProperty = DependencyProperty.Register(
            nameof(IsSubscript),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsSubscriptPropertyChanged));

        public static readonly DependencyProperty IsSuperscriptProperty = DependencyProperty.Register(
            nameof(IsSuperscript),
            typeof(bool?),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnIsSuperscriptPropertyChanged));

        /// <summary>
        /// Null here either mirrors UnsetValue or, when set from the UI, asks for the saved
        /// selection to be loaded back.
        /// </summary>
        public static readonly DependencyProperty CurrentForegroundProperty = DependencyProperty.Register(
            nameof(CurrentForeground),
            typeof(Brush),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnCurrentForegroundPropertyChanged));

        public static readonly DependencyProperty CurrentBackgroundProperty = DependencyProperty.Register(
            nameof(CurrentBackground),
            typeof(Brush),
            typeof(FontControl),
            new FrameworkPropertyMetadata(null, OnCurrentBackgroundPropertyChanged));
        /// <summary>
        /// Template parts found by name in OnApplyTemplate; each stays null if the template lacks
        /// that part or it has a different type, and every use checks for null first.
        /// </summary>
        private FontComboBox? _fontComboBox;

        private FontSizeComboBox? _sizeComboBox;

        private FontColorPicker? _foregroundPicker;

        private BrushPicker? _backgroundPicker;

        private BrushPicker? _borderColorPicker;

        /// <summary>
        /// One XAML snapshot per entry of RichTexts, in enumeration order. Restores pair snapshot i
        /// with the i-th editor, so the set and order of RichTexts must match the moment the
        /// snapshot was taken. Empty means there is nothing to restore.
        /// </summary>
        private List<byte[]> _selection = new List<byte[]>();
        /// <summary>
        /// Backing delegates for the two custom events; they are invoked directly, not raised as
        /// routed events.
        /// </summary>
        private RoutedPropertyChangedEventHandler<bool>? _isForegroundPickerOpenChanged;
        private RoutedPropertyChangedEventHandler<bool>? _isBackgroundPickerOpenChanged;

        /// <summary>
        /// Points the default style key at FontControl, so the theme style for this type, and the
        /// named parts it holds, is applied.
        /// </summary>
        static FontControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FontControl),
                new FrameworkPropertyMetadata(typeof(FontControl)));
        }

        public FontControl()
        {
        }

        /// <summary>
        /// Pulls every formatting value from the selection into the matching property. Each
        /// UpdateCurrent* call assigns a property, which fires its change callback, so the guard
        /// below must stay raised for the whole sequence or each read would be applied back onto
        /// the text.
        /// </summary>
        protected override void Update()
        {
            // Every formatting change handler returns at once while this is true.
            _ignorePropertyChange = true;
            UpdateCurrentIsBold();
            UpdateCurrentIsItalic();
            UpdateCurrentIsUnderline();
            UpdateCurrentIsStrikethrough();
            UpdateCurrentIsSubscript();
            UpdateCurrentIsSuperscript();
            UpdateCurrentFontSize();
            UpdateCurrentFontFamily();
            UpdateCurrentForeground();
            UpdateCurrentBackground();
            // Cleared only at the end, so an exception in any step leaves the guard raised.
            _ignorePropertyChange = false;
        }

        /// <summary>
        /// Can run more than once when the template is replaced, so the previous parts are detached
        /// before the new ones are looked up; otherwise an old combo box would keep its binding and
        /// handlers and still edit the text.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_fontComboBox != null)
            {
                // Removes the two-way binding set further down, so the old combo box no longer
                // writes CurrentFontFamily.
                _fontComboBox.ClearValue(FontComboBox.ValueProperty);
                _fontComboBox.DropDownOpened -= DropDownOpenedHandler;
                _fontComboBox.DropDownClosed -= DropDownClosedHandler;
            }

            if (_sizeComboBox != null)
            {
                _sizeComboBox.ClearValue(FontSizeComboBox.ValueProperty);
                _sizeComboBox.DropDownOpened -= SizeDropDownOpenedHandler;
                _sizeComboBox.DropDownClosed -= SizeDropDownClosedHandler;
            }

            if (_foregroundPicker != null)
            {
                _foregroundPicker.IsDropDownOpenChanged -= ForegroundPickerIsDropDownOpenChangedHandler;
                ClearValue(IsForegroundPickerOpenProperty);
            }

            if (_borderColorPicker != null)
            {
                _borderColorPicker.IsDropDownOpenChanged -= ForegroundPickerIsDropDownOpenChangedHandler;
                ClearValue(IsForegroundPickerOpenProperty);
            }

            if (_backgroundPicker != null)
            {
                _backgroundPicker.IsDropDownOpenChanged -= ForegroundPickerIsDropDownOpenChangedHandler;
                ClearValue(IsBackgroundPickerOpenProperty);
            }

            // Looked up by fixed part names; a missing or mistyped part gives null and its wiring
            // is skipped.
            _fontComboBox = GetTemplateChild("ComboFontFamily") as FontComboBox;
            _sizeComboBox = GetTemplateChild("ComboFontSize") as FontSizeComboBox;
            _foregroundPicker = GetTemplateChild("PickerForeground") as FontColorPicker;
            _backgroundPicker = GetTemplateChild("PickerBackground") as BrushPicker;
            _borderColorPicker = GetTemplateChild("PickerBorderColor") as BrushPicker;

            if (_fontComboBox != null)
            {
                // Two-way: Update pushes the selection's family into the box, and a choice in the
                // box flows back through OnCurrentFontFamilyChanged onto the text.
                _fontComboBox.SetBinding(
                    FontComboBox.ValueProperty,
                    new Binding(nameof(CurrentFontFamily))
                    {
                        Source = this,
                        Mode = BindingMode.TwoWay
                    });

                // Opening the drop-down saves the selection so that a null value can load it back
                // later; closing drops the saved copy.
                _fontComboBox.DropDownOpened += DropDownOpenedHandler;
                _fontComboBox.DropDownClosed += DropDownClosedHandler;
            }

            if (_sizeComboBox != null)
            {
                _sizeComboBox.SetBinding(
                    FontSizeComboBox.ValueProperty,
                    new Binding(nameof(CurrentFontSize))
                    {
                        Source = this,
                        Mode = BindingMode.TwoWay
                    });

                _sizeComboBox.DropDownOpened += SizeDropDownOpenedHandler;
                _sizeComboBox.DropDownClosed += SizeDropDownClosedHandler;
            }

            if (_foregroundPicker != null)
            {
                // The open/closed handler keeps _selection in step with the drop-down, and the
                // one-way binding below copies the picker's IsDropDownOpen into the flag, which
                // raises the public event.
                _foregroundPicker.IsDropDownOpenChanged += ForegroundPickerIsDropDownOpenChangedHandler;
                SetBinding(
                    IsForegroundPickerOpenProperty,
                    new Binding(ColorPicker.IsDropDownOpenProperty.Name)
                    {
                        Source = _foregroundPicker,
                    });
            }

            if (_backgroundPicker != null)
            {
                _backgroundPicker.IsDropDownOpenChanged += ForegroundPickerIsDropDownOpenChangedHandler;
                SetBinding(
                    IsForegroundPickerOpenProperty,
                    new Binding(ColorPicker.IsDropDownOpenProperty.Name)
                    {
                        Source = _backgroundPicker,
                    });
            }

            if (_borderColorPicker != null)
            {
                _borderColorPicker.IsDropDownOpenChanged += ForegroundPickerIsDropDownOpenChangedHandler;
                SetBinding(
                    IsBackgroundPickerOpenProperty,
                    new Binding(ColorPicker.IsDropDownOpenProperty.Name)
                    {
                        Source = _borderColorPicker,
                    });
            }
        }

        /// <summary>
        /// Custom accessors keep subscribers in the private delegate field, which
        /// OnIsForegroundPickerOpenChanged invokes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsForegroundPickerOpenChanged
        {
            add => _isForegroundPickerOpenChanged += value;
            remove => _isForegroundPickerOpenChanged -= value;
        }

        public bool IsForegroundPickerOpen
        {
            get => (bool)GetValue(IsForegroundPickerOpenProperty);
            set => SetValue(IsForegroundPickerOpenProperty, value);
        }

        private static void OnIsForegroundPickerOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsForegroundPickerOpenChanged(
                (bool)e.OldValue,
                (bool)e.NewValue);
        }

        /// <summary>
        /// Overrides can react to the flag; the event fires only when the value actually changes,
        /// because WPF skips the callback for an equal value.
        /// </summary>
        protected virtual void OnIsForegroundPickerOpenChanged(bool oldValue, bool newValue)
        {
            _isForegroundPickerOpenChanged?.Invoke(
                this,
                new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        public event RoutedPropertyChangedEventHandler<bool> IsBackgroundPickerOpenChanged
        {
            add => _isBackgroundPickerOpenChanged += value;
            remove => _isBackgroundPickerOpenChanged -= value;
        }

        public bool IsBackgroundPickerOpen
        {
            get => (bool)GetValue(IsBackgroundPickerOpenProperty);
            set => SetValue(IsBackgroundPickerOpenProperty, value);
        }

        private static void OnIsBackgroundPickerOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsBackgroundPickerOpenChanged(
                (bool)e.OldValue,
                (bool)e.NewValue);
        }

        protected virtual void OnIsBackgroundPickerOpenChanged(bool oldValue, bool newValue)
        {
            _isBackgroundPickerOpenChanged?.Invoke(
                this,
                new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// Shared by the picker parts. Opening saves each selection as XAML; closing only empties
        /// _selection.
        /// </summary>
        private void ForegroundPickerIsDropDownOpenChangedHandler(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Cleared before the open check, so a close discards the earlier snapshot and an open
            // never appends to a stale one.
            _selection.Clear();

            if (!e.NewValue)
            {
                return;
            }

            // One entry per editor, added in the same order that the restore loops walk RichTexts.
            foreach (var richText in RichTexts)
            {
                using (var stream = new MemoryStream())
                {
                    // The last argument asks the save to keep text elements, so loading these
                    // bytes later puts back the saved formatting along with the text.
                    richText.SourceElement.Selection.Save(stream, DataFormats.Xaml, true);

                    _selection.Add(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Closing the font drop-down ends its preview window; from here on a null family has
        /// nothing to load.
        /// </summary>
        private void DropDownClosedHandler(object? sender, EventArgs e)
        {
            _selection.Clear();
        }

        /// <summary>
        /// Same capture as the picker handler: clear, then one XAML byte array per editor.
        /// </summary>
        private void DropDownOpenedHandler(object? sender, EventArgs e)
        {
            _selection.Clear();

            foreach (RichText richText in RichTexts)
            {
                using (var stream = new MemoryStream())
                {
                    richText.SourceElement.Selection.Save(stream, DataFormats.Xaml, true);

                    _selection.Add(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Closing the size drop-down discards the saved selection.
        /// </summary>
        private void SizeDropDownClosedHandler(object? sender, EventArgs e)
        {
            _selection.Clear();
        }

        /// <summary>
        /// Snapshot taken when the size list opens, so a null size can load the selection as it was
        /// before.
        /// </summary>
        private void SizeDropDownOpenedHandler(object? sender, EventArgs e)
        {
            _selection.Clear();

            foreach (var richText in RichTexts)
            {
                using ( var stream = new MemoryStream())
                {
                    richText.SourceElement.Selection.Save(stream, DataFormats.Xaml, true);

                    _selection.Add(stream.ToArray());
                }
            }
        }

        public double FontSizeMultiplier
        {
            get => (double)GetValue(FontSizeMultiplierProperty);
            set => SetValue(FontSizeMultiplierProperty, value);
        }

        private static void OnFontSizeMultiplierChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnFontSizeMultiplierChanged(
                (double)e.OldValue,
                (double)e.NewValue);
        }

        /// <summary>
        /// The shown size depends on this factor, so a new factor rereads the selection and
        /// recomputes CurrentFontSize.
        /// </summary>
        protected virtual void OnFontSizeMultiplierChanged(double oldValue, double newValue)
        {
            Update();
        }

        public double? CurrentFontSize
        {
            get => (double?)GetValue(CurrentFontSizeProperty);
            set => SetValue(CurrentFontSizeProperty, value);
        }

        public static void OnCurrentFontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnCurrentFontSizeChanged(
                (double?)e.OldValue,
                (double?)e.NewValue);
        }

        /// <summary>
        /// Either applies a concrete size to every selection, or, for null, loads the saved
        /// selection back.
        /// </summary>
        protected virtual void OnCurrentFontSizeChanged(double? oldValue, double? newValue)
        {
            // Set during Update, so a size read from the text is not written back to it.
            if (_ignorePropertyChange)
            {
                return;
            }

            OnContentChanging(nameof(CurrentFontSize));

            // Null with an empty _selection changes nothing in the text, but OnContentChanging and
            // OnContentChanged still run.
            if (newValue == null)
            {
                if (_selection.Count > 0)
                {
                    var i = 0;
                    foreach (var richText in RichTexts)
                    {
                        // Load replaces the selected content with the saved XAML, which brings
                        // back its earlier formatting.
                        using (var stream = new MemoryStream(_selection[i]))
                        {
                            richText.SourceElement.Selection.Load(stream, DataFormats.Xaml);
                        }

                        i++;
                    }
                }
            }
            else
            {
                // Turns the shown size back into a stored one. With FontSizeMultiplier 1.5,
                // picking 24 stores 24 / 1.5 = 16, and UpdateCurrentFontSize later shows 16 × 1.5
                // = 24 again.
                foreach (var richText in RichTexts)
                {
                    richText.SourceElement.Selection.ApplyPropertyValue(
                        TextElement.FontSizeProperty,
                        newValue.Value / FontSizeMultiplier);
                }
            }

            OnContentChanged();
        }

        public FontFamily CurrentFontFamily
        {
            get => (FontFamily)GetValue(CurrentFontFamilyProperty);
            set => SetValue(CurrentFontFamilyProperty, value);
        }

        public static void OnCurrentFontFamilyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnCurrentFontFamilyChanged(
                (FontFamily)e.OldValue,
                (FontFamily)e.NewValue);
        }

        /// <summary>
        /// Same shape as the size handler: a family is applied as given; null loads the saved
        /// selection if one exists.
        /// </summary>
        protected virtual void OnCurrentFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            OnContentChanging(nameof(CurrentFontFamily));

            if (newValue == null)
            {
                if (_selection.Count > 0)
                {
                    var i = 0;
                    foreach (var richText in RichTexts)
                    {
                        using (var stream = new MemoryStream(_selection[i]))
                        {
                            richText.SourceElement.Selection.Load(stream, DataFormats.Xaml);
                        }
                        i++;
                    }
                }
            }
            else
            {
                // The FontFamily instance is applied unchanged, without scaling or copying.
                foreach ( var richText in RichTexts)
                {
                    richText.SourceElement.Selection.ApplyPropertyValue(
                        TextElement.FontFamilyProperty,
                        newValue);
                }
            }

            OnContentChanged();
        }

        public bool? IsBold
        {
            get => (bool?)GetValue(IsBoldProperty);
            set => SetValue(IsBoldProperty, value);
        }

        public static void OnIsBoldPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsBoldChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        /// <summary>
        /// Only true or false may come from the UI; null is valid only under the guard, where this
        /// method has already returned.
        /// </summary>
        protected virtual void OnIsBoldChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            // Thrown after the property has already taken the null value, and before
            // OnContentChanging, so the text stays unchanged.
            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsBold));
            foreach (var richText in RichTexts)
            {
                // False writes FontWeights.Normal explicitly rather than clearing the weight.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    TextElement.FontWeightProperty,
                    newValue == true ? FontWeights.Bold : FontWeights.Normal);
            }

            OnContentChanged();
        }

        public bool? IsItalic
        {
            get => (bool?)GetValue(IsItalicProperty);
            set => SetValue(IsItalicProperty, value);
        }

        public static void OnIsItalicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsItalicChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        protected virtual void OnIsItalicChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsItalic));
            foreach (var richText in RichTexts)
            {
                // False writes FontStyles.Normal to the selection.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    TextElement.FontStyleProperty,
                    newValue == true ? FontStyles.Italic : FontStyles.Normal);
            }

            OnContentChanged();
        }

        public bool? IsUnderline
        {
            get => (bool?)GetValue(IsUnderlineProperty);
            set => SetValue(IsUnderlineProperty, value);
        }

        public static void OnIsUnderlinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsUnderlineChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        /// <summary>
        /// Underline and strikethrough share TextDecorationsProperty, so setting one replaces the
        /// other in the text; the flags are then kept consistent by hand.
        /// </summary>
        protected virtual void OnIsUnderlineChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsUnderline));
            foreach (var richText in RichTexts)
            {
                // False clears every decoration on the selection, including a strikethrough.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    Inline.TextDecorationsProperty,
                    newValue == true ? TextDecorations.Underline : null);
            }

            // The text no longer has a strikethrough, so the flag is lowered under the guard;
            // without it OnIsStrikethroughChanged would apply null and remove the underline just
            // set.
            if (newValue.Value)
            {
                _ignorePropertyChange = true;
                IsStrikethrough = false;
                _ignorePropertyChange = false;
            }

            OnContentChanged();
        }

        public bool? IsStrikethrough
        {
            get => (bool?)GetValue(IsStrikethroughProperty);
            set => SetValue(IsStrikethroughProperty, value);
        }

        public static void OnIsStrikethroughPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsStrikethroughChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        protected virtual void OnIsStrikethroughChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsStrikethrough));
            foreach (var richText in RichTexts)
            {
                // As with underline, false removes every decoration from the selection.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    Inline.TextDecorationsProperty,
                    newValue == true ? TextDecorations.Strikethrough : null);
            }

            // Mirrors the underline case: lower IsUnderline without letting its callback clear the
            // strikethrough just applied.
            if (newValue.Value)
            {
                _ignorePropertyChange = true;
                IsUnderline = false;
                _ignorePropertyChange = false;
            }

            OnContentChanged();
        }

        public bool? IsSubscript 
        {
            get => (bool?)GetValue(IsSubscriptProperty);
            set => SetValue(IsSubscriptProperty, value);
        }

        public static void OnIsSubscriptPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsSubscriptChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        /// <summary>
        /// Subscript and superscript share BaselineAlignmentProperty, so setting one in the text
        /// replaces the other; the other flag is left as it is until the next Update.
        /// </summary>
        protected virtual void OnIsSubscriptChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsSubscript));
            foreach (var richText in RichTexts)
            {
                // False resets the alignment to Baseline, which also removes a superscript.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    Inline.BaselineAlignmentProperty,
                    newValue == true ? BaselineAlignment.Subscript : BaselineAlignment.Baseline);
            }

            OnContentChanged();
        }

        public bool? IsSuperscript { 
            get => (bool?)GetValue(IsSuperscriptProperty);
            set => SetValue(IsSuperscriptProperty, value);
        }

        public static void OnIsSuperscriptPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnIsSuperscriptChanged(
                (bool?)e.OldValue,
                (bool?)e.NewValue);
        }

        protected virtual void OnIsSuperscriptChanged(bool? oldValue, bool? newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            if (newValue == null)
            {
                throw new ArgumentException("Value cannot be null.");
            }

            OnContentChanging(nameof(IsSuperscript));
            foreach (var richText in RichTexts)
            {
                // True sets Superscript; false writes Baseline, which also removes a subscript.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    Inline.BaselineAlignmentProperty,
                    newValue == true ? BaselineAlignment.Superscript : BaselineAlignment.Baseline);
            }

            OnContentChanged();
        }

        public Brush? CurrentForeground 
        {
            get => (Brush?)GetValue(CurrentForegroundProperty);
            set
            {
                try
                {
                    SetValue(CurrentForegroundProperty, value);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void OnCurrentForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnCurrentForegroundChanged(
                (Brush)e.OldValue,
                (Brush)e.NewValue);
        }

        /// <summary>
        /// A brush is applied as a copy; null loads the saved selection, and is rejected when no
        /// selection was saved.
        /// </summary>
        protected virtual void OnCurrentForegroundChanged(Brush oldValue, Brush newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            OnContentChanging(nameof(CurrentForeground));

            if (newValue == null)
            {
                // Null here means restore, so with no saved selection there is nothing to do and
                // the value is refused.
                if (_selection.Count <= 0)
                {
                    throw new ArgumentException("Value cannot be null.");
                }

                var i = 0;
                foreach (var richText in RichTexts)
                {
                    using ( var stream = new MemoryStream(_selection[i])) 
                    {
                        richText.SourceElement.Selection.Load(stream, DataFormats.Xaml);
                    }

                    i++;
                }
            }
            else
            {
                foreach (RichText richText in RichTexts)
                {
                    // CloneCurrentValue gives each editor its own copy of the brush, separate from
                    // the instance held by this property and the picker.
                    richText.SourceElement.Selection.ApplyPropertyValue(
                        TextElement.ForegroundProperty,
                        newValue.CloneCurrentValue());
                }
            }

            OnContentChanged();
        }

        public Brush? CurrentBackground 
        {
            get => (Brush?)GetValue(CurrentBackgroundProperty);
            set => SetValue(CurrentBackgroundProperty, value);
        }

        public static void OnCurrentBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontControl)d).OnCurrentBackgroundChanged(
                (Brush)e.OldValue,
                (Brush)e.NewValue);
        }

        /// <summary>
        /// Unlike foreground, null is applied directly: the background is cleared from each
        /// selection, and no saved selection is loaded.
        /// </summary>
        protected virtual void OnCurrentBackgroundChanged(Brush oldValue, Brush newValue)
        {
            if (_ignorePropertyChange)
            {
                return;
            }

            OnContentChanging(nameof(CurrentBackground));
            foreach (var richText in RichTexts)
            {
                // The null-conditional passes null through as the value to apply; otherwise each
                // editor gets its own brush copy.
                richText.SourceElement.Selection.ApplyPropertyValue(
                    TextElement.BackgroundProperty,
                    newValue?.CloneCurrentValue());
            }

            OnContentChanged();
        }

        /// <summary>
        /// Each UpdateCurrent* helper follows the same rule: UnsetValue gives null, a value of the
        /// expected type gives the mapped value, and any other result leaves the property as it
        /// was.
        /// </summary>
        private void UpdateCurrentIsBold()
        {
            var value = GetPropertyValue(TextElement.FontWeightProperty);
            // Compared by reference with the UnsetValue sentinel; this branch is what produces the
            // null third state.
            if (value == DependencyProperty.UnsetValue)
            {
                IsBold = null;
                return;
            }

            if (value is FontWeight fontWeight)
            {
                // Only exactly Bold counts as bold; SemiBold or Black give false.
                IsBold = fontWeight == FontWeights.Bold;
            }
        }

        private void UpdateCurrentIsItalic()
        {
            var value = GetPropertyValue(TextElement.FontStyleProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                IsItalic = null;
                return;
            }

            if (value is FontStyle fontStyle)
            {
                IsItalic = fontStyle == FontStyles.Italic;
            }
        }

        private void UpdateCurrentIsUnderline()
        {
            var value = GetPropertyValue(Inline.TextDecorationsProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                IsUnderline = null;
                return;
            }

            if (value is TextDecorationCollection textDecorationCollection)
            {
                // Compared with ==, so the result depends on the collection matching
                // TextDecorations.Underline under that operator.
                IsUnderline = textDecorationCollection == TextDecorations.Underline;
            }
        }

        private void UpdateCurrentIsStrikethrough()
        {
            var value = GetPropertyValue(Inline.TextDecorationsProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                IsStrikethrough = null;
                return;
            }

            if (value is TextDecorationCollection textDecorationCollection)
            {
                // Reads the same decoration value as the underline check; at most one of the two
                // comparisons can be true for a given collection.
                IsStrikethrough = textDecorationCollection == TextDecorations.Strikethrough;
            }
        }

        private void UpdateCurrentIsSubscript()
        {
            var value = GetPropertyValue(Inline.BaselineAlignmentProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                IsSubscript = null;
                return;
            }

            if (value is BaselineAlignment baselineAlignment)
            {
                // Superscript or Baseline gives false here.
                IsSubscript = baselineAlignment == BaselineAlignment.Subscript;
            }
        }

        private void UpdateCurrentIsSuperscript()
        {
            var value = GetPropertyValue(Inline.BaselineAlignmentProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                IsSuperscript = null;
                return;
            }

            if (value is BaselineAlignment baselineAlignment)
            {
                IsSuperscript = baselineAlignment == BaselineAlignment.Superscript;
            }
        }

        /// <summary>
        /// Shown size is the stored size times FontSizeMultiplier. A stored 16 with a multiplier of
        /// 1.5 shows as 24.
        /// </summary>
        private void UpdateCurrentFontSize()
        {
            var value = GetPropertyValue(TextElement.FontSizeProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                CurrentFontSize = null;
                return;
            }

            if (value is double size)
            {
                // A non-double result, other than UnsetValue, leaves CurrentFontSize unchanged.
                CurrentFontSize = size * FontSizeMultiplier;
            }
        }

        private void UpdateCurrentFontFamily()
        {
            var value = GetPropertyValue(TextElement.FontFamilyProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                CurrentFontFamily = null;
                return;
            }

            if (value is FontFamily fontFamily)
            {
                // The family from the selection is stored unchanged; the two-way binding then
                // updates the combo box.
                CurrentFontFamily = fontFamily;
            }
        }

        private void UpdateCurrentForeground()
        {
            var value = GetPropertyValue(TextElement.ForegroundProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                CurrentForeground = null;
                return;
            }

            if (value is Brush brush)
            {
                // A copy is stored so the property does not share the brush instance with the
                // document.
                CurrentForeground = brush.CloneCurrentValue();
            }
        }

        private void UpdateCurrentBackground()
        {
            var value = GetPropertyValue(TextElement.BackgroundProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                CurrentBackground = null;
                return;
            }

            if (value is Brush brush)
            {
                // Copied for the same reason as the foreground brush.
                CurrentBackground = brush.CloneCurrentValue();
            }
        }

        /// <summary>
        /// Holds a XAML string with start and end TextPointers, which together describe some
        /// content and a selection range within it.
        /// </summary>
        public class SavedContent
        {
            public SavedContent()
            {
            }

            public string? Xaml { get; set; }

            public TextPointer? SelectionStart { get; set; }

            public TextPointer? SelectionEnd { get; set; }
        }
    }
}
