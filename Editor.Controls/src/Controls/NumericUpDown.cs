using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Calretec.Controls.Primitives;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents a control that provides a visual representation of an integral value that is to be modified.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Indicator", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Track", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Increase", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Decrease", Type = typeof(RepeatButton))]
    [TemplateVisualState(GroupName = "IncrementalButtonStates", Name = "IncrementEnabled")]
    [TemplateVisualState(GroupName = "IncrementalButtonStates", Name = "IncrementDisabled")]
    [TemplateVisualState(GroupName = "DecrementalButtonStates", Name = "DecrementEnabled")]
    [TemplateVisualState(GroupName = "DecrementalButtonStates", Name = "DecrementDisabled")]
    [TemplatePart(Name = "PART_Slider", Type = typeof(Slider))]
    public class NumericUpDown : IntRangeBase
    {
        /// <summary>
        /// Identifies the DragOrientation dependency property.
        /// </summary>
        public static readonly DependencyProperty DragOrientationProperty =
            DependencyProperty.Register(
                "DragOrientation", typeof(Orientation), typeof(NumericUpDown),
                new PropertyMetadata(Orientation.Horizontal)
            );

        /// <summary>
        /// Identifies the ValueFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueFormatProperty =
            DependencyProperty.Register(
                "ValueFormat", typeof(string), typeof(NumericUpDown),
                new PropertyMetadata("0", OnValueFormatChanged)
            );

        /// <summary>
        /// Identifies the ValueBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueBarVisibilityProperty =
            DependencyProperty.Register(
                "ValueBarVisibility", typeof(Visibility), typeof(NumericUpDown),
                new PropertyMetadata(Visibility.Visible, OnValueBarVisibilityChanged)
            );

        /// <summary>
        /// Identifies the IsEditing dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register(
                "IsEditing", typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(false, OnIsEditingChanged)
            );

        /// <summary>
        /// Identifies the IsDragging dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(false, OnIsDraggingChanged) { BindsTwoWayByDefault = false });

        /// <summary>
        /// Identifies the TextAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                "TextAlignment", typeof(TextAlignment), typeof(NumericUpDown),
                new PropertyMetadata(TextAlignment.Right)
            );

        /// <summary>
        /// Identifies the HasSlider dependency property.
        /// </summary>
        public static readonly DependencyProperty HasSliderProperty =
            DependencyProperty.Register(
                "HasSlider", typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Identifies the RangeBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeBrushProperty =
            DependencyProperty.Register(
                "RangeBrush", typeof(Brush), typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Identifies the Content dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(
                "Content", typeof(object), typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Identifies the ProgressBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressBrushProperty =
            DependencyProperty.Register(
                "ProgressBrush", typeof(Brush), typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Identifies the SelectAllOnGotFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectAllOnGotFocusProperty =
            DependencyProperty.Register(
                "SelectAllOnGotFocus", typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(true)
            );

        /// <summary>
        /// Identifies the SliderStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderStyleProperty =
            DependencyProperty.Register(
                "SliderStyle", typeof(Style), typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Identifies the UpDownStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty UpDownStyleProperty =
            DependencyProperty.Register(
                "UpDownStyle", typeof(Style), typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Identifies the TextBoxMinWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty TextBoxMinWidthProperty =
            DependencyProperty.Register(
                "TextBoxMinWidth", typeof(int), typeof(NumericUpDown),
                new PropertyMetadata(60)
            );

        /// <summary>
        /// Identifies the SliderMinWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMinWidthProperty =
            DependencyProperty.Register(
                "SliderMinWidth", typeof(int), typeof(NumericUpDown),
                new PropertyMetadata(100)
            );

        /// <summary>
        /// Identifies the DefaultValue dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register(
                "DefaultValue", typeof(int), typeof(NumericUpDown),
                new PropertyMetadata(0)
            );

        /// <summary>
        /// Points the default style key at this type, so the control gets its template from the
        /// theme style written for NumericUpDown.
        /// </summary>
        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown),
                new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        bool _settingText;
        /// <summary>
        /// This flag is never set in this class. While it is true, UpdateValueBarWidth fills the
        /// whole track.
        /// </summary>
        bool _draggingThumb;
        bool _dragged;
        SliderWithDraggingEvents _slider;
        Panner _panner;
        FrameworkElement _indicator;
        FrameworkElement _track;
        RepeatButton _increase;
        RepeatButton _decrease;
        TextBox _textBox;
        RoutedPropertyChangedEventHandler<bool> _isDraggingChanged;

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the parts of the previous template first. Otherwise, when
            // a template is applied again, old elements would stay wired up, and a reused element
            // would get duplicate handlers.
            if (_track != null)
                _track.SizeChanged -= OnTrackSizeChanged;

            if (_increase != null)
                _increase.Click -= OnIncreaseClick;

            if (_decrease != null)
                _decrease.Click -= OnDecreaseClick;

            if (_textBox != null)
            {
                _textBox.GotFocus -= OnTextBoxGotFocus;
                _textBox.LostFocus -= OnTextBoxLostFocus;
                _textBox.KeyDown -= OnTextBoxKeyDown;
                _textBox.PreviewMouseLeftButtonDown -= OnTextBoxMouseButtonDown;
            }

            if (_slider != null)
            {
                _slider.ThumbDragStarted -= OnThumbDragStarted;
                _slider.ThumbDragCompleted -= OnThumbDragCompleted;
                _slider.ThumbDoubleClick -= OnThumbDoubleClick;
            }

            if (_panner != null)
            {
                _panner.DragStarted -= OnDragStarted;
                _panner.DragDelta -= OnDragDelta;
                _panner.DragCompleted -= OnDragCompleted;
            }

            // Each part is optional. A template without a given part leaves that field null, and
            // every use checks for null.
            _panner = GetTemplateChild("PART_Panner") as Panner;
            _track = GetTemplateChild("PART_Track") as FrameworkElement;
            _indicator = GetTemplateChild("PART_Indicator") as FrameworkElement;
            _increase = GetTemplateChild("PART_Increase") as RepeatButton;
            _decrease = GetTemplateChild("PART_Decrease") as RepeatButton;
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            // Only a SliderWithDraggingEvents is picked up. A plain Slider in PART_Slider resolves
            // to null, and its thumb events are not wired.
            _slider = GetTemplateChild("PART_Slider") as SliderWithDraggingEvents;

            if (_slider != null)
            {
                _slider.ThumbDragStarted += OnThumbDragStarted;
                _slider.ThumbDragCompleted += OnThumbDragCompleted;
                _slider.ThumbDoubleClick += OnThumbDoubleClick;
            }

            if (_increase != null)
                _increase.Click += OnIncreaseClick;

            if (_decrease != null)
                _decrease.Click += OnDecreaseClick;

            if (_track != null)
                _track.SizeChanged += OnTrackSizeChanged;

            if (_textBox != null)
            {
                _textBox.GotFocus += OnTextBoxGotFocus;
                _textBox.LostFocus += OnTextBoxLostFocus;
                _textBox.KeyDown += OnTextBoxKeyDown;
                _textBox.PreviewMouseLeftButtonDown += OnTextBoxMouseButtonDown;
            }

            if (_panner != null)
            {
                _panner.DragStarted += OnDragStarted;
                _panner.DragDelta += OnDragDelta;
                _panner.DragCompleted += OnDragCompleted;
            }

            // The text box is bound to Value on every template application, so it shows the
            // current value right away.
            RefreshTextBox(true);
        }

        bool UpdateValueForDelta(double amount)
        {
            // A zero or negative width would divide by zero or flip the direction, so the drag is
            // ignored until the track has been laid out.
            if (_track == null || _track.ActualWidth <= 0)
                return false;

            // Maps a pixel drag onto the value range in proportion to the track width, then clamps
            // to [Minimum, Maximum]. For example, Minimum 0, Maximum 100 and a 200-pixel track
            // turn a 50-pixel drag into +25. The cast truncates toward zero, so a drag worth less
            // than one unit changes nothing; a slow drag that arrives as many small deltas may
            // never move the value.
            Value = (int)Math.Max(Math.Min(Value + (Maximum - Minimum) * (amount / _track.ActualWidth), Maximum),
                Minimum);
            return true;
        }

        void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            IsDragging = true;
            // Capturing the mouse keeps delta events coming when the pointer leaves the panner
            // during a drag. OnDragCompleted releases the capture.
            Mouse.Capture(sender as IInputElement);
            _dragged = false;
        }

        void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // This is set on the first delta so that OnDragCompleted can tell a drag from a plain
            // click.
            _dragged = true;
            UpdateValueForDelta(DragOrientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange);
        }

        void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsDragging = false;
            Mouse.Capture(null);

            // A real drag has already updated Value through OnDragDelta, so there is nothing more
            // to do.
            if (_dragged)
                return;

            // A press and release on the panner with no movement counts as a click. It switches
            // the control to keyboard editing instead of changing the value.
            IsEditing = true;
            // This assumes the template supplies PART_TextBox whenever it supplies PART_Panner.
            _textBox.Focus();
        }

        void OnThumbDoubleClick(object sender, EventArgs e)
        {
            // If DefaultValue was never set anywhere, a double click leaves Value as it is.
            if (GetValue(DefaultValueProperty) == DependencyProperty.UnsetValue)
                return;

            Value = DefaultValue;
        }

        void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsDragging = false;
        }

        void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            IsDragging = true;
        }

        void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            IsEditing = true;
            _textBox.SelectAll();
        }

        void OnTextBoxMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While the text box already has focus, clicks pass through so the caret can be placed
            // normally.
            if (_textBox.IsKeyboardFocusWithin)
                return;

            // The first click is marked handled so it only moves focus. That keeps the SelectAll
            // from GotFocus instead of letting the click place a caret.
            e.Handled = true;
            _textBox.Focus();
        }

        void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            CommitTextBoxValue();
            IsEditing = false;
        }

        void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // Moving focus to the control itself takes it away from the text box. The text box's
            // LostFocus handler then commits the typed value.
            Focus();

            // If the control took focus, LostFocus has already committed the value and ended
            // editing, so doing it again here is not needed.
            if (IsFocused)
                return;

            // This path runs only when the control could not take focus. The value is committed
            // directly so that Enter still applies the typed text.
            CommitTextBoxValue();
            IsEditing = false;
        }

        void CommitTextBoxValue()
        {
            // Text that does not parse as an integer is dropped, and Value stays as it was. Parsed
            // numbers are clamped into [Minimum, Maximum] rather than rejected.
            if (int.TryParse(_textBox.Text, out int value))
                Value = Math.Max(Math.Min(value, Maximum), Minimum);

            // Binding the text again to the same binding throws away what the user typed and shows
            // the current Value. This also undoes unparsable input. It assumes
            // RefreshTextBox(true) has already set a binding; without one, GetBindingExpression
            // returns null.
            _textBox.SetBinding(TextBox.TextProperty, _textBox.GetBindingExpression(TextBox.TextProperty).ParentBinding);
        }

        void OnIncreaseClick(object sender, RoutedEventArgs e)
        {
            IncreaseValue(SmallChange);
        }

        void OnDecreaseClick(object sender, RoutedEventArgs e)
        {
            IncreaseValue(-SmallChange);
        }

        void IncreaseValue(int amount)
        {
            // The sum is taken before clamping, so int overflow is possible only when Value is
            // close to int.MaxValue or int.MinValue.
            int value = Value + amount;
            // Moving focus off the text box commits or drops any pending typed text before the
            // step is applied.
            Focus();

            // The step result is clamped into [Minimum, Maximum], so pressing a step button at a
            // limit leaves the value unchanged.
            Value = Math.Min(Math.Max(value, Minimum), Maximum);
            RefreshTextBox(false);
        }

        void RefreshTextBox(bool readOnly)
        {
            if (_textBox == null)
                return;

            if (readOnly)
            {
                // The binding is one-way in practice: a TextBox Text binding defaults to two-way,
                // but Value is written only through CommitTextBoxValue. FallbackValue covers the
                // case where the path cannot be resolved.
                var binding = new Binding
                {
                    Path = new PropertyPath("Value"),
                    Source = this,
                    FallbackValue = "0"
                };
                _textBox.SetBinding(TextBox.TextProperty, binding);
            }
            else
            {
                // This reuses the existing binding, so it requires that a binding was installed
                // earlier through the readOnly branch.
                _textBox.SetBinding(TextBox.TextProperty, _textBox.GetBindingExpression(TextBox.TextProperty).ParentBinding);
            }
        }

        /// <summary>
        /// Gets or sets the interaction direction for mouse drag move operations of the parent control.
        /// </summary>
        public Orientation DragOrientation
        {
            get => (Orientation)GetValue(DragOrientationProperty);
            set => SetValue(DragOrientationProperty, value);
        }

        /// <summary>
        /// Gets or sets a formatting string used to convert the value of <see cref="IntRangeBase.Value" />
        /// to string representation.
        /// </summary>
        public string ValueFormat
        {
            get => (string)GetValue(ValueFormatProperty);
            set => SetValue(ValueFormatProperty, value);
        }

        static void OnValueFormatChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)o).OnValueFormatChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Invoked whenever the value of the <see cref="ValueFormat" /> property has changed.
        /// </summary>
        /// <param name="oldValue">The old value of <see cref="ValueFormat" />.</param>
        /// <param name="newValue">The new value of <see cref="ValueFormat" />.</param>
        protected virtual void OnValueFormatChanged(string oldValue, string newValue)
        {
            UpgradeTextFromValue();
        }

        /// <summary>
        /// Gets or sets a value that represents the visibility of an indication line on the slider.
        /// </summary>
        public Visibility ValueBarVisibility
        {
            get => (Visibility)GetValue(ValueBarVisibilityProperty);
            set => SetValue(ValueBarVisibilityProperty, value);
        }

        static void OnValueBarVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)o).OnValueBarVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        /// <summary>
        /// Invoked whenever the value of the <see cref="ValueBarVisibility" /> property has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="ValueBarVisibility" /> property.</param>
        /// <param name="newValue">The new value of the <see cref="ValueBarVisibility" /> property.</param>
        protected virtual void OnValueBarVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
            UpdateValueBarWidth();
        }


        /// <inheritdoc />
        protected override void OnValueChanged(int oldValue, int newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            UpdateValueBarWidth();

            // While UpgradeTextFromValue is writing the text, this guard skips formatting the text
            // a second time from the same change.
            if (_settingText)
                return;

            UpgradeTextFromValue();
        }

        /// <inheritdoc />
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            if (!SelectAllOnGotFocus || IsEditing)
                return;

            // Focus on the control itself is forwarded to the text box with its text selected. The
            // IsEditing check stops this from running again when focus comes back during editing.
            // _textBox must exist here.
            IsEditing = true;
            _textBox.Focus();
            _textBox.SelectAll();
        }

        void UpgradeTextFromValue()
        {
            if (_textBox == null)
                return;

            // The flag stays set only while the text is being written, so that OnValueChanged can
            // tell this update from the user's own edits.
            _settingText = true;
            // ValueFormat is a standard or custom .NET numeric format string. The default "0"
            // shows the integer with no separators.
            _textBox.Text = Value.ToString(ValueFormat);
            _settingText = false;
        }

        void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateValueBarWidth();
        }

        void UpdateValueBarWidth()
        {
            if (_track == null || _indicator == null)
                return;

            double minimum = Minimum;
            double maximum = Maximum;
            double value = Value;

            // The ratio stays in [0, 1] only while Value lies within the range, and it scales the
            // track width. For example, Minimum 10, Maximum 20, Value 15 on a 120-pixel track
            // gives a width of 60. An empty range (maximum == minimum) would divide by zero, so it
            // is shown as a full bar.
            _indicator.Width = (_draggingThumb || maximum == minimum ? 1 : (value - minimum) / (maximum - minimum)) * _track.ActualWidth;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is editing the value by keyboard.This is a dependency property.
        /// </summary>
        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }

        static void OnIsEditingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)o).OnIsEditingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Invoked whenever the value of the <see cref="IsEditing" /> property has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="IsEditing" /> property.</param>
        /// <param name="newValue">The new value of the <see cref="IsEditing" /> property.</param>
        protected virtual void OnIsEditingChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Occurs when the value of the <see cref="IsDragging" /> property is changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsDraggingChanged
        {
            add => _isDraggingChanged += value;
            remove => _isDraggingChanged -= value;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the user is dragging the indication thumb. This is a dependency
        /// property.
        /// </summary>
        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }

        static void OnIsDraggingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)o).OnIsDraggingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Invoked whenever the value of the <see cref="IsDragging" /> property has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="IsDragging" /> property.</param>
        /// <param name="newValue">The new value of the <see cref="IsDragging" /> property.</param>
        protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
        {
            // Raised only through the CLR event and not as a routed event, so handlers must attach
            // directly to this control.
            _isDraggingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// Gets or sets the alignment of the text box that contains the control's value.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a slider has been included in the control.
        /// </summary>
        public bool HasSlider
        {
            get => (bool)GetValue(HasSliderProperty);
            set => SetValue(HasSliderProperty, value);
        }

        /// <summary>
        /// Gets or sets a brush that describes the fill of the range track for the slider.
        /// </summary>
        public Brush RangeBrush
        {
            get => (Brush)GetValue(RangeBrushProperty);
            set => SetValue(RangeBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the content for the <see cref="NumericUpDown" />.
        /// </summary>
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Gets or sets a brush that describes the fill of the progress track for the slider.
        /// </summary>
        public Brush ProgressBrush
        {
            get => (Brush)GetValue(ProgressBrushProperty);
            set => SetValue(ProgressBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether all value will be selected when control is focused.
        /// </summary>
        public bool SelectAllOnGotFocus
        {
            get => (bool)GetValue(SelectAllOnGotFocusProperty);
            set => SetValue(SelectAllOnGotFocusProperty, value);
        }

        /// <summary>
        /// Gets or sets the style for the <see cref="Slider" /> element.
        /// </summary>
        public Style SliderStyle
        {
            get => (Style)GetValue(SliderStyleProperty);
            set => SetValue(SliderStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the style of the <see cref="NumericUpDown" /> text box.
        /// </summary>
        public Style UpDownStyle
        {
            get => (Style)GetValue(UpDownStyleProperty);
            set => SetValue(UpDownStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the minimum width of the text box.
        /// </summary>
        public int TextBoxMinWidth
        {
            get => (int)GetValue(TextBoxMinWidthProperty);
            set => SetValue(TextBoxMinWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the minimum width of the <see cref="Slider" /> element.
        /// </summary>
        public int SliderMinWidth
        {
            get => (int)GetValue(SliderMinWidthProperty);
            set => SetValue(SliderMinWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the default <see cref="IntRangeBase.Value" /> of the <see cref="NumericUpDown" />.
        /// </summary>
        public int DefaultValue
        {
            get => (int)GetValue(DefaultValueProperty);
            set => SetValue(DefaultValueProperty, value);
        }
    }
}
