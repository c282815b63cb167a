/*
 * Implements a numeric input control on top of RangeBase that shows Value in a text box. The user
 * can change it by typing, clicking increase and decrease buttons, dragging across an indicator
 * bar, or moving a slider. OnApplyTemplate looks up the named template parts and wires their
 * events to handlers here. Every route ends by writing a clamped Value, whose change callback
 * redraws the bar width and rewrites the text. An optional IValueConverter, usually installed by
 * choosing a UnitScope, formats Value and parses typed text and step sizes back; without one,
 * ValueFormat and the current culture are used. Editing state follows focus: the text box gaining
 * focus sets IsEditing, losing it commits the text, and Enter hands focus back to the control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Calretec.Controls.Converters;
using Calretec.Controls.Primitives;

namespace Calretec.Controls
{
    /// <summary>
    /// A RangeBase whose template supplies named parts; OnApplyTemplate attaches handlers only to
    /// the parts it actually finds, leaving the other fields null.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Indicator", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Track", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Increase", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Decrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Slider", Type = typeof(Slider))]
    public class Spinner : RangeBase
    {
        /// <summary>
        /// Dependency property identifiers, all registered in the static constructor, where their
        /// defaults and change callbacks are set.
        /// </summary>
        public static readonly DependencyProperty ScaledBrushSizeProperty;
        public static readonly DependencyProperty HasBrushAdornerProperty;
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty EnableAltDraggingProperty;
        public static readonly DependencyProperty IsEditingProperty;
        public static readonly DependencyProperty IsDraggingProperty;
        public static readonly DependencyProperty RangeBrushProperty;
        public static readonly DependencyProperty ConverterProperty;
        public static readonly DependencyProperty ValueFormatProperty;
        public static readonly DependencyProperty ValueBarVisibilityProperty;
        public static readonly DependencyProperty ValueBarBrushProperty;
        public static readonly DependencyProperty HasSliderProperty;
        public static readonly DependencyProperty TextAlignmentProperty;
        public static readonly DependencyProperty DragOrientationProperty;
        public static readonly DependencyProperty SelectAllOnGotFocusProperty;
        public static readonly DependencyProperty AlwaysShowSignProperty;
        public static readonly DependencyProperty UnitScopeProperty;
        public static readonly DependencyProperty SliderStyleProperty;
        public static readonly DependencyProperty UpDownStyleProperty;
        public static readonly DependencyProperty TextBoxMinWidthProperty;
        public static readonly DependencyProperty SliderMinWidthProperty;
        public static readonly DependencyProperty DefaultValueProperty;

        /// <summary>
        /// Set false when a panner drag starts and true once any DragDelta arrives;
        /// OnPannerDragCompleted reads it to tell a click from a drag.
        /// </summary>
        private bool isDragCompleted;
        /// <summary>
        /// True between the slider thumb's drag-started and drag-completed events; one of the two
        /// inputs from which IsDragging is computed.
        /// </summary>
        private bool isSliderDragging;
        /// <summary>
        /// Whether Alt was held at the last slider key event; with EnableAltDragging on, IsDragging
        /// stays false unless this is true.
        /// </summary>
        private bool isAltKeyPressed;
        /// <summary>
        /// Set when Enter is pressed in the text box so that the GotFocus which follows on the
        /// control does not start editing again; cleared as soon as that GotFocus is handled.
        /// </summary>
        private bool isClearFocusRequested;
        /// <summary>
        /// Filled from PART_Slider; valueSlider reads the same part, and each of the two fields
        /// holds it only when the part is of that field's type.
        /// </summary>
        private Panner panner;
        /// <summary>
        /// The element whose ActualWidth is the full length of the value bar; used both to scale
        /// pixel drags into value changes and to size the track.
        /// </summary>
        private FrameworkElement indicator;
        /// <summary>
        /// The bar fill; its Width is set to the fraction of the range that Value covers, times the
        /// indicator width.
        /// </summary>
        private FrameworkElement track;
        private RepeatButton increaseButton;
        private RepeatButton decreaseButton;
        private TextBox inputTextBox;
        private SliderWithDraggingEvents valueSlider;

        /// <summary>
        /// Registers every property. Change callbacks forward old and new values to virtual
        /// On...Changed methods, so subclasses can react by overriding them.
        /// </summary>
        static Spinner()
        {
            ScaledBrushSizeProperty = DependencyProperty.Register(nameof(ScaledBrushSize), typeof(double), typeof(Spinner), new PropertyMetadata(0.0, new PropertyChangedCallback((obj, args) => ((Spinner) obj).OnScaledBrushSizeChanged((double) args.OldValue, (double) args.NewValue))));
            HasBrushAdornerProperty = DependencyProperty.Register(nameof (HasBrushAdorner), typeof (bool), typeof (Spinner), new PropertyMetadata(false));
            TextProperty = DependencyProperty.Register(nameof (Text), typeof (string), typeof (Spinner), new PropertyMetadata((object) null));
            EnableAltDraggingProperty = DependencyProperty.Register(nameof (EnableAltDragging), typeof (bool), typeof (Spinner), new PropertyMetadata(false,
                (obj, args) => ((Spinner) obj).OnEnableAltDraggingChanged((bool) args.OldValue, (bool) args.NewValue)));
            IsEditingProperty = DependencyProperty.Register(nameof (IsEditing), typeof (bool), typeof (Spinner), new PropertyMetadata(false,
                (obj, args) => ((Spinner) obj).OnIsEditingChanged((bool) args.OldValue, (bool) args.NewValue)));
            // BindsTwoWayByDefault is false, so a binding on IsDragging needs an explicit Mode to
            // carry the control's own drag state back to its source.
            IsDraggingProperty = DependencyProperty.Register(nameof (IsDragging), typeof (bool), typeof (Spinner), new FrameworkPropertyMetadata(false,
                new PropertyChangedCallback((obj, args) => ((Spinner) obj).OnIsDraggingChanged((bool) args.OldValue, (bool) args.NewValue)))
            {
                BindsTwoWayByDefault = false
            });
            RangeBrushProperty = DependencyProperty.Register(nameof (RangeBrush), typeof (Brush), typeof (Spinner), new PropertyMetadata((object) null));
            ConverterProperty = DependencyProperty.Register(nameof (Converter), typeof (IValueConverter), typeof (Spinner), new PropertyMetadata(null,
                (obj, args) => ((Spinner) obj).OnConverterChanged((IValueConverter) args.OldValue, (IValueConverter) args.NewValue)));
            // The default format shows up to eight decimals with trailing zeros dropped: 2.5 gives
            // "2.5" and -0.125 gives "-0.125". It is used only when Converter is null.
            ValueFormatProperty = DependencyProperty.Register(nameof (ValueFormat), typeof (string), typeof (Spinner), new PropertyMetadata("0.########;-0.########",
                (obj, args) => ((Spinner) obj).OnValueFormatChanged((string) args.OldValue, (string) args.NewValue)));
            ValueBarVisibilityProperty = DependencyProperty.Register(nameof (ValueBarVisibility), typeof (Visibility), typeof (Spinner), new PropertyMetadata(Visibility.Visible,
                (obj, args) => ((Spinner) obj).OnValueBarVisibilityChanged((Visibility) args.OldValue, (Visibility) args.NewValue)));
            ValueBarBrushProperty = DependencyProperty.Register(nameof (ValueBarBrush), typeof (Brush), typeof (Spinner), new PropertyMetadata((object) null));
            HasSliderProperty = DependencyProperty.Register(nameof (HasSlider), typeof (bool), typeof (Spinner), new PropertyMetadata(false));
            TextAlignmentProperty = DependencyProperty.Register(nameof (TextAlignment), typeof (TextAlignment), typeof (Spinner), new PropertyMetadata(TextAlignment.Right));
            DragOrientationProperty = DependencyProperty.Register(nameof (DragOrientation), typeof (Orientation), typeof (Spinner), new PropertyMetadata(Orientation.Horizontal));
            SelectAllOnGotFocusProperty = DependencyProperty.Register(nameof (SelectAllOnGotFocus), typeof (bool), typeof (Spinner), new PropertyMetadata(true));
            AlwaysShowSignProperty = DependencyProperty.Register(nameof (AlwaysShowSign), typeof (bool), typeof (Spinner), new PropertyMetadata(false,
                (obj, args) => ((Spinner) obj).OnAlwaysShowSignChanged((bool) args.OldValue, (bool) args.NewValue)));
            // Changing UnitScope replaces Converter and step sizes through OnInputScopeChanged.
            UnitScopeProperty = DependencyProperty.Register(nameof (UnitScope), typeof (SpinnerUnitScope), typeof (Spinner), new PropertyMetadata(SpinnerUnitScope.Default,
                (obj, args) => ((Spinner) obj).OnInputScopeChanged((SpinnerUnitScope) args.OldValue, (SpinnerUnitScope) args.NewValue)));
            SliderStyleProperty = DependencyProperty.Register(nameof (SliderStyle), typeof (Style), typeof (Spinner), new PropertyMetadata((object) null));
            UpDownStyleProperty = DependencyProperty.Register(nameof (UpDownStyle), typeof (Style), typeof (Spinner), new PropertyMetadata((object) null));
            // Defaults of 60 and 100 for the text box and slider minimum widths.
            TextBoxMinWidthProperty = DependencyProperty.Register(nameof (TextBoxMinWidth), typeof (int), typeof (Spinner), new PropertyMetadata(60));
            SliderMinWidthProperty = DependencyProperty.Register(nameof (SliderMinWidth), typeof (int), typeof (Spinner), new PropertyMetadata(100));
            // DefaultValue is what a slider thumb double-click restores; its default is 0.
            DefaultValueProperty = DependencyProperty.Register(nameof (DefaultValue), typeof (double), typeof (Spinner), new PropertyMetadata(0.0));
            // Points the default style key at Spinner, so the control looks up its own theme
            // template rather than RangeBase's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (Spinner), new FrameworkPropertyMetadata(typeof (Spinner)));
        }

        /// <summary>
        /// Can run more than once when the template is replaced, so it first detaches every handler
        /// from the previous parts, then looks the parts up again and attaches to the new ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detaching before the fields are reassigned keeps parts from an earlier template from
            // firing into this control.
            if (this.indicator != null) this.indicator.SizeChanged -= new SizeChangedEventHandler(this.OnIndicatorSizeChanged);
            if (this.increaseButton != null) this.increaseButton.Click -= new RoutedEventHandler(this.OnIncreaseButtonClick);
            if (this.decreaseButton != null) this.decreaseButton.Click -= new RoutedEventHandler(this.OnDecreaseButtonClick);
            if (this.inputTextBox != null)
            {
                this.inputTextBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this.OnInputTextBoxPreviewMouseLeftButtonDown);
                this.inputTextBox.GotFocus -= new RoutedEventHandler(this.OnGotFocus);
                this.inputTextBox.LostFocus -= new RoutedEventHandler(this.OnLostFocus);
                this.inputTextBox.KeyDown -= new KeyEventHandler(this.OnInputTextBoxKeyDown);
                this.inputTextBox.TextChanged -= new TextChangedEventHandler(this.OnInputBoxTextChanged);
            }
            if (this.panner != null)
            {
                this.panner.DragStarted -= new DragStartedEventHandler(this.OnPannerDragStarted);
                this.panner.DragDelta -= new DragDeltaEventHandler(this.OnPannerDragDelta);
                this.panner.DragCompleted -= new DragCompletedEventHandler(this.OnPannerDragCompleted);
            }
            if (this.valueSlider != null)
            {
                this.valueSlider.ThumbDragStarted -= new SliderWithDraggingEvents.ThumbDragStartedHandler(this.OnSliderDraggingStarted);
                this.valueSlider.ThumbDragCompleted -= new SliderWithDraggingEvents.ThumbDragCompletedHandler(this.OnSliderDraggingCompleted);
                this.valueSlider.ThumbDoubleClick -= new EventHandler(this.OnSliderDblClick);
                this.valueSlider.KeyDown -= new KeyEventHandler(this.OnSliderKeyDown);
                this.valueSlider.KeyUp -= new KeyEventHandler(this.OnSliderKeyUp);
            }
            // PART_Slider is read twice, as Panner and as SliderWithDraggingEvents; each cast
            // yields null unless the part is of that type, and that decides whether the pan-drag
            // or the slider handlers get attached.
            this.panner = this.GetTemplateChild("PART_Slider") as Panner;
            this.indicator = this.GetTemplateChild("PART_Indicator") as FrameworkElement;
            this.track = this.GetTemplateChild("PART_Track") as FrameworkElement;
            // The buttons are RepeatButtons, so holding one down fires Click repeatedly and steps
            // Value each time.
            this.increaseButton = this.GetTemplateChild("PART_Increase") as RepeatButton;
            this.decreaseButton = this.GetTemplateChild("PART_Decrease") as RepeatButton;
            this.inputTextBox = this.GetTemplateChild("PART_TextBox") as TextBox;
            this.valueSlider = this.GetTemplateChild("PART_Slider") as SliderWithDraggingEvents;
            if (this.valueSlider != null)
            {
                this.valueSlider.ThumbDragStarted += new SliderWithDraggingEvents.ThumbDragStartedHandler(this.OnSliderDraggingStarted);
                this.valueSlider.ThumbDragCompleted += new SliderWithDraggingEvents.ThumbDragCompletedHandler(this.OnSliderDraggingCompleted);
                this.valueSlider.ThumbDoubleClick += new EventHandler(this.OnSliderDblClick);
                this.valueSlider.KeyDown += new KeyEventHandler(this.OnSliderKeyDown);
                this.valueSlider.KeyUp += new KeyEventHandler(this.OnSliderKeyUp);
            }
            if (this.increaseButton != null) this.increaseButton.Click += new RoutedEventHandler(this.OnIncreaseButtonClick);
            if (this.decreaseButton != null) this.decreaseButton.Click += new RoutedEventHandler(this.OnDecreaseButtonClick);
            if (this.indicator != null) this.indicator.SizeChanged += new SizeChangedEventHandler(this.OnIndicatorSizeChanged);
            if (this.inputTextBox != null)
            {
                this.inputTextBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.OnInputTextBoxPreviewMouseLeftButtonDown);
                this.inputTextBox.GotFocus += new RoutedEventHandler(this.OnGotFocus);
                this.inputTextBox.LostFocus += new RoutedEventHandler(this.OnLostFocus);
                this.inputTextBox.KeyDown += new KeyEventHandler(this.OnInputTextBoxKeyDown);
                this.inputTextBox.TextChanged += new TextChangedEventHandler(this.OnInputBoxTextChanged);
            }
            if (this.panner != null)
            {
                this.panner.DragStarted += new DragStartedEventHandler(this.OnPannerDragStarted);
                this.panner.DragDelta += new DragDeltaEventHandler(this.OnPannerDragDelta);
                this.panner.DragCompleted += new DragCompletedEventHandler(this.OnPannerDragCompleted);
            }
            // Parses whatever the new text box holds and rewrites it from Value, so the box shows
            // formatted text as soon as the template is applied.
            this.UpdateValueBasedOnText();
        }

        /// <summary>
        /// Mirrors every text box change into the Text property, including rewrites made by
        /// UpdateEditText. Text has no change callback, so setting it from outside does not update
        /// the box.
        /// </summary>
        private void OnInputBoxTextChanged(object sender, TextChangedEventArgs e) => Text = inputTextBox.Text;

        public double ScaledBrushSize
        {
            get => (double) this.GetValue(Spinner.ScaledBrushSizeProperty);
            set => this.SetValue(ScaledBrushSizeProperty, value);
        }

        /// <summary>
        /// Empty hook for ScaledBrushSize changes; it has no effect unless a subclass overrides it.
        /// </summary>
        protected virtual void OnScaledBrushSizeChanged(double oldValue, double newValue)
        {
        }

        public bool HasBrushAdorner
        {
            get => (bool) this.GetValue(Spinner.HasBrushAdornerProperty);
            set => this.SetValue(Spinner.HasBrushAdornerProperty, value);
        }

        public string Text
        {
            get => (string) this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Restores DefaultValue when the slider thumb is double-clicked; the UnsetValue check
        /// returns early whenever GetValue reports the property as unset.
        /// </summary>
        private void OnSliderDblClick(object sender, EventArgs e)
        {
            if (GetValue(DefaultValueProperty) == DependencyProperty.UnsetValue) return;
            Value = DefaultValue;
        }

        /// <summary>
        /// Key events re-evaluate IsDragging because pressing or releasing Alt can change it
        /// mid-drag. Example: with EnableAltDragging true and the thumb being dragged, releasing
        /// Alt gives false and pressing it again gives true.
        /// </summary>
        private void OnSliderKeyUp(object sender, KeyEventArgs e)
        {
            this.isAltKeyPressed = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
            IsDragging = this.isSliderDragging && (!EnableAltDragging || this.isAltKeyPressed);
        }

        /// <summary>
        /// Same evaluation as OnSliderKeyUp. Both read Keyboard.Modifiers rather than the key in
        /// the event, so any key event refreshes the Alt state.
        /// </summary>
        private void OnSliderKeyDown(object sender, KeyEventArgs e)
        {
            this.isAltKeyPressed = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
            IsDragging = this.isSliderDragging && (!EnableAltDragging || this.isAltKeyPressed);
        }

        /// <summary>
        /// Clearing isSliderDragging first makes the expression below false, so IsDragging always
        /// ends false when the thumb is released.
        /// </summary>
        private void OnSliderDraggingCompleted(object sender, DragCompletedEventArgs e)
        {
            this.isSliderDragging = false;
            IsDragging = this.isSliderDragging && (!EnableAltDragging || this.isAltKeyPressed);
        }

        /// <summary>
        /// With EnableAltDragging off, IsDragging becomes true at once; with it on, only if Alt was
        /// held at the last slider key event.
        /// </summary>
        private void OnSliderDraggingStarted(object sender, DragStartedEventArgs e)
        {
            this.isSliderDragging = true;
            IsDragging = this.isSliderDragging && (!EnableAltDragging || this.isAltKeyPressed);
        }

        public bool EnableAltDragging
        {
            get => (bool) this.GetValue(EnableAltDraggingProperty);
            set => this.SetValue(EnableAltDraggingProperty, value);
        }

        /// <summary>
        /// Recomputes IsDragging so that toggling EnableAltDragging during a drag takes effect
        /// immediately.
        /// </summary>
        protected virtual void OnEnableAltDraggingChanged(bool oldValue, bool newValue) =>
            IsDragging = this.isSliderDragging && (!this.EnableAltDragging || this.isAltKeyPressed);

        /// <summary>
        /// Turns a drag distance into a new Value clamped to Minimum..Maximum. With the value bar
        /// visible, the distance is in pixels, and dragging the full indicator width covers the
        /// whole range: range 0..100, width 200 and delta 50 give +25. A missing or zero-width
        /// indicator changes nothing, which also avoids dividing by zero. With the bar hidden, each
        /// unit of delta adds one SmallChange: SmallChange 0.1 and delta 10 give +1.
        /// </summary>
        private void UpdateValue(double deltaValue)
        {
            if (ValueBarVisibility == Visibility.Visible)
            {
                if (this.indicator != null && this.indicator.ActualWidth > 0)
                {
                    Value = Math.Max(Math.Min(Value + (Maximum - Minimum) * (deltaValue / this.indicator.ActualWidth), Maximum), Minimum);
                    return;
                }

                return;
            }

            double smallChange = SmallChange;
            // With a converter, SmallChange is passed through ConvertFromInvariantString as
            // invariant-culture text, and the double it returns is used as the per-unit step.
            if (Converter != null) smallChange = Converter.ConvertFromInvariantString<double>(smallChange.ToString(CultureInfo.InvariantCulture));
            Value = Math.Max(Math.Min(Value + deltaValue * smallChange, Maximum), Minimum);
        }

        private void OnFocusInputTextBox(object sender, RoutedEventArgs e) => this.inputTextBox.Focus();

        /// <summary>
        /// Both buttons step by SmallChange through Modify, which applies any converter and, for
        /// log scales, snaps to the step grid.
        /// </summary>
        private void OnIncreaseButtonClick(object sender, RoutedEventArgs e) => this.Change(SmallChange);

        private void OnDecreaseButtonClick(object sender, RoutedEventArgs e) => this.Change(-SmallChange);

        /// <summary>
        /// Resets the move flag so that a press ending with no DragDelta counts as a click.
        /// </summary>
        private void OnPannerDragStarted(object sender, DragStartedEventArgs e) => this.isDragCompleted = false;

        /// <summary>
        /// Any movement marks the gesture as a drag; DragOrientation decides whether horizontal or
        /// vertical travel drives UpdateValue.
        /// </summary>
        private void OnPannerDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.isDragCompleted = true;
            this.UpdateValue(DragOrientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange);
        }

        /// <summary>
        /// A gesture with no DragDelta is treated as a click. It enters edit mode and moves focus
        /// to the text box, whose GotFocus handler selects all the text.
        /// </summary>
        private void OnPannerDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.isDragCompleted) return;
            IsEditing = true;
            this.inputTextBox.Focus();
        }

        private void OnIndicatorSizeChanged(object sender, SizeChangedEventArgs e) => this.UpdateIndicatorUI();

        /// <summary>
        /// Handles focus arriving at the control itself. After Enter in the text box the flag is
        /// consumed and nothing else happens, so the control keeps focus once OnLostFocus has
        /// committed the text. Otherwise, when SelectAllOnGotFocus is on and no edit is running,
        /// focus is forwarded into the text box in edit mode. The event is marked handled in both
        /// branches.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (this.isClearFocusRequested)
            {
                this.isClearFocusRequested = false;
                e.Handled = true;
            }
            else
            {
                if (SelectAllOnGotFocus && !IsEditing)
                {
                    IsEditing = true;
                    inputTextBox.Focus();
                }

                e.Handled = true; 
            }
        }

        /// <summary>
        /// GotFocus of the text box: sets IsEditing if needed and selects the whole text either
        /// way, so typing replaces the shown value.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (!IsEditing)
            {
                IsEditing = true;
                this.inputTextBox.SelectAll();
            }
            else
                this.inputTextBox.SelectAll();
        }

        /// <summary>
        /// On the first click into an unfocused box, the press is marked handled and focus is set
        /// directly. The TextBox then does not place a caret over the selection made by the
        /// GotFocus handler; later clicks pass through normally.
        /// </summary>
        private void OnInputTextBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.inputTextBox.IsKeyboardFocusWithin) return;
            e.Handled = true;
            this.inputTextBox.Focus();
        }

        /// <summary>
        /// Commits on leaving the box: the text is parsed into Value and reformatted before
        /// IsEditing drops to false.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateValueBasedOnText();
            IsEditing = false;
        }

        /// <summary>
        /// Only Enter is acted on. Focusing the control takes focus from the box, which runs
        /// OnLostFocus to commit; the flag keeps the following OnGotFocus from starting a new edit.
        /// </summary>
        private void OnInputTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            this.isClearFocusRequested = true;
            this.Focus();
        }

        /// <summary>
        /// Parses the text through the converter, or with CurrentCulture when there is none, and
        /// clamps the result. Text that does not parse leaves Value unchanged. Either way the box
        /// is rewritten from Value, which discards the bad input.
        /// </summary>
        private void UpdateValueBasedOnText()
        {
            // Without a text box there is nothing to parse or rewrite, as before a template has
            // been applied.
            if (this.inputTextBox == null) return;
            // Both converter branches call ConvertBack with CurrentUICulture and accept the result
            // only if it is a double; anything else, null included, leaves Value untouched.
            if (this.Converter != null)
            {
                if (this.Converter is LogValueConverter)
                {
                    if (this.Converter.ConvertBack(this.inputTextBox.Text, typeof (double), null, CultureInfo.CurrentUICulture) is double number)
                        Value = Math.Max(Math.Min(number, Maximum), Minimum);
                }
                else if (this.Converter.ConvertBack(this.inputTextBox.Text, typeof (double), null, CultureInfo.CurrentUICulture) is double number)
                    Value = Math.Max(Math.Min(number, Maximum), Minimum);
            }
            else if (double.TryParse(this.inputTextBox.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out double result))
                Value = Math.Max(Math.Min(result, Maximum), Minimum);
            // Needed even when Value did not change, because the property callback behind
            // OnValueChanged does not run for an equal value. Only this call then replaces
            // rejected or unnormalized text such as "abc" or "2.50".
            UpdateEditText();
        }

        /// <summary>
        /// Returns its argument unchanged; Modify passes every clamped result through it.
        /// </summary>
        private double GetModifiedValue(double value) => value;

        /// <summary>
        /// Applies a signed step from the buttons. For a LogValueConverter, Value is an exponent
        /// and the step works on Base raised to Value, which is the number shown. Other converters
        /// translate the step through ConvertBack first. A step that is zero or NaN, or a result
        /// equal to the current value, changes nothing and does not take focus.
        /// </summary>
        private void Modify(double values)
        {
            double current;
            double v = values;
            if (Converter != null)
            {
                // Minimum, Maximum and Value are exponents here, so all three are raised to Base
                // to get the shown number and its bounds.
                if (Converter is LogValueConverter logConverter)
                {
                    double originalValue = Value;
                    current = Math.Pow(logConverter.Base, originalValue);

                    double absValue = Math.Abs(values);
                    double minVal = Math.Pow(logConverter.Base, Minimum);
                    double maxVal = Math.Pow(logConverter.Base, Maximum);

                    double newValue = Math.Max(minVal, Math.Min(maxVal, current + values));

                    // The step also acts as a grid: an off-grid value moves to the nearest
                    // multiple in the step's direction instead of by a full step. With Base 10 and
                    // Value 0.5, current is about 3.1623; a step of +0.01 gives ceil(316.23)*0.01
                    // = 3.17, and Value becomes log10(3.17), about 0.5011. A value already on the
                    // grid moves by the full step.
                    if (absValue > 0)
                    {
                        double floor = Math.Floor(current / absValue) * absValue;
                        double ceil = Math.Ceiling(current / absValue) * absValue;

                        if (current > floor && values < 0) newValue = Math.Max(minVal, floor);
                        else if (current < ceil && values > 0) newValue = Math.Min(maxVal, ceil);
                    }

                    // Converts back with log(x)/log(Base) after clamping once more to the bounds.
                    // Focus is requested before Value is written and the text refreshed.
                    if (newValue != current)
                    {
                        this.Focus();
                        Value = Math.Log(Math.Max(Math.Min(newValue, maxVal), minVal)) / Math.Log(logConverter.Base);
                        UpdateEditText();
                    }

                    return;
                }
                // The step's invariant-culture text goes through ConvertBack and the result is
                // cast to double, which throws if the converter returns anything else. v keeps the
                // raw step, so a NaN in either form stops the method below.
                values = (double) Converter.ConvertBack(values.ToString(CultureInfo.InvariantCulture), typeof (double), null, CultureInfo.CurrentUICulture);
            }

            if (values == 0 || double.IsNaN(values) || double.IsNaN(v)) return;
            current = Value;
            // Clamping happens before the equality check, so a press at a bound leaves Value,
            // focus and text alone: Value 10, Maximum 10 and step +1 give 10, and the method
            // returns.
            double newVal = GetModifiedValue(Math.Max(Minimum, Math.Min(Maximum, current + values)));
            if (newVal == current) return;
            this.Focus();
            Value = Math.Max(Math.Min(newVal, Maximum), Minimum);
            UpdateEditText();
        }

        private void Change(double deltaValue) => this.Modify(deltaValue);

        /// <summary>
        /// Private overload taking a double; calls with a DependencyProperty argument still resolve
        /// to DependencyObject.SetValue. It clamps, then rewrites the text.
        /// </summary>
        private void SetValue(double actValue)
        {
            Value = Math.Max(Math.Min(actValue, Maximum), Minimum);
            UpdateEditText();
        }

        /// <summary>
        /// Every Value change, from any source including bindings, redraws the bar and rewrites the
        /// text. This also replaces what the user is typing if Value changes during an edit.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateIndicatorUI();
            UpdateEditText();
        }

        /// <summary>
        /// Formats Value with the converter and CurrentUICulture, or with ValueFormat in the
        /// current culture when there is no converter. Setting the box text raises TextChanged,
        /// which copies the result into the Text property.
        /// </summary>
        private void UpdateEditText()
        {
            if (this.inputTextBox == null) return;
            if (this.Converter != null)
                this.inputTextBox.Text = (string) this.Converter.Convert(Value, typeof (string), null, CultureInfo.CurrentUICulture);
            else
                this.inputTextBox.Text = Value.ToString(ValueFormat);
        }

        /// <summary>
        /// Sets the fill width to Value's share of the range times the indicator width: range
        /// 0..10, Value 2.5 and width 200 give 50. An empty range, where Maximum equals Minimum,
        /// draws full width; a hidden bar gets width 0.
        /// </summary>
        private void UpdateIndicatorUI()
        {
            if (this.indicator == null || this.track == null) return;
            if (this.ValueBarVisibility == Visibility.Visible)
                track.Width = ((Maximum == Minimum ? 1.0 : (Value - Minimum) / (Maximum - Minimum)) * indicator.ActualWidth);
            else
                this.track.Width = 0.0;
        }

        public bool IsEditing
        {
            get => (bool) this.GetValue(Spinner.IsEditingProperty);
            set => this.SetValue(Spinner.IsEditingProperty, value);
        }

        /// <summary>
        /// Empty hook for subclasses; this class sets IsEditing from its focus and drag handlers.
        /// </summary>
        protected virtual void OnIsEditingChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Raised from OnIsDraggingChanged with the old and new values; the sender is this control.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsDraggingChanged;

        public bool IsDragging
        {
            get => (bool) this.GetValue(Spinner.IsDraggingProperty);
            set => this.SetValue(Spinner.IsDraggingProperty, value);
        }

        /// <summary>
        /// Called by the IsDragging property callback, which runs only when the value actually
        /// changes, so recomputing the same value repeatedly raises nothing.
        /// </summary>
        protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
        {
            if (this.IsDraggingChanged == null) return;
            this.IsDraggingChanged(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        public Brush RangeBrush
        {
            get => (Brush) this.GetValue(Spinner.RangeBrushProperty);
            set => this.SetValue(Spinner.RangeBrushProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter) this.GetValue(Spinner.ConverterProperty);
            set => this.SetValue(Spinner.ConverterProperty, value);
        }

        /// <summary>
        /// Pushes AlwaysShowSign into a UnitConverter so its sign display matches. When a converter
        /// replaces none, the box still holds ValueFormat output; that text is parsed through the
        /// new converter before being reformatted. In every other case only the reformat runs.
        /// </summary>
        protected virtual void OnConverterChanged(IValueConverter oldValue, IValueConverter newValue)
        {
            if (this.Converter is UnitConverter)
                ((UnitConverter) this.Converter).ShowPlusForPositiveValue = AlwaysShowSign;
            if (oldValue == null) UpdateValueBasedOnText();
            UpdateEditText();
        }

        public string ValueFormat
        {
            get => (string) this.GetValue(Spinner.ValueFormatProperty);
            set => this.SetValue(ValueFormatProperty, value);
        }

        /// <summary>
        /// Reformats the text at once in the new format.
        /// </summary>
        protected virtual void OnValueFormatChanged(string oldValue, string newValue) => this.UpdateEditText();

        public Visibility ValueBarVisibility
        {
            get => (Visibility) this.GetValue(Spinner.ValueBarVisibilityProperty);
            set => this.SetValue(Spinner.ValueBarVisibilityProperty, value);
        }

        /// <summary>
        /// Recomputes the track width, so hiding the bar collapses the fill to 0.
        /// </summary>
        protected virtual void OnValueBarVisibilityChanged(Visibility oldValue, Visibility newValue) => this.UpdateIndicatorUI();

        public Brush ValueBarBrush
        {
            get => (Brush) this.GetValue(ValueBarBrushProperty);
            set => this.SetValue(ValueBarBrushProperty, value);
        }

        public bool HasSlider
        {
            get => (bool) this.GetValue(HasSliderProperty);
            set => this.SetValue(Spinner.HasSliderProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment) this.GetValue(TextAlignmentProperty);
            set => this.SetValue(Spinner.TextAlignmentProperty, value);
        }

        public Orientation DragOrientation
        {
            get => (Orientation) this.GetValue(DragOrientationProperty);
            set => this.SetValue(Spinner.DragOrientationProperty, value);
        }

        public bool SelectAllOnGotFocus
        {
            get => (bool) this.GetValue(SelectAllOnGotFocusProperty);
            set => this.SetValue(Spinner.SelectAllOnGotFocusProperty, value);
        }

        public bool AlwaysShowSign
        {
            get => (bool) this.GetValue(AlwaysShowSignProperty);
            set => this.SetValue(Spinner.AlwaysShowSignProperty, value);
        }

        /// <summary>
        /// Only a UnitConverter has the sign option; with any other converter, or none, this
        /// property has no effect.
        /// </summary>
        protected virtual void OnAlwaysShowSignChanged(bool oldValue, bool newValue)
        {
            if (!(this.Converter is UnitConverter)) return;
            ((UnitConverter) this.Converter).ShowPlusForPositiveValue = newValue;
        }

        public SpinnerUnitScope UnitScope
        {
            get => (SpinnerUnitScope) this.GetValue(UnitScopeProperty);
            set => this.SetValue(UnitScopeProperty, value);
        }

        /// <summary>
        /// Installs a converter preset for the scope, with its default unit, format string and the
        /// unit names it accepts. It then sets SmallChange and, for some scopes, LargeChange,
        /// Minimum or Maximum. Setting Converter runs OnConverterChanged, which reformats the text.
        /// Values a scope leaves out are not reset, so a Minimum set by TemperatureKelvin stays
        /// after switching to another scope.
        /// </summary>
        protected virtual void OnInputScopeChanged(SpinnerUnitScope oldValue, SpinnerUnitScope newValue)
        {
            switch (newValue)
            {
                case SpinnerUnitScope.Default:
                    // Removes the converter so the text uses ValueFormat and the current culture
                    // again; SmallChange and the bounds keep their last values.
                    this.Converter = null;
                    break;
                case SpinnerUnitScope.Percent:
                    this.Converter = new UnitConverter("%", "F3")
                    {
                        Conversions = {
                {
                  "%",
                  0.01
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.Angle:
                    // LargeChange 15 is set here and for AngleInt, and by no other scope.
                    this.Converter = new UnitConverter("deg", "F2")
                    {
                        Conversions = {
                {
                  "deg",
                  1.0
                },
                {
                  "°",
                  1.0
                },
                {
                  "rad",
                  57.29577951308232
                }
              }
                    };
                    this.SmallChange = 1.0;
                    this.LargeChange = 15.0;
                    break;
                // TimeSeconds and TimeMinutes share one unit table and differ only in default unit
                // and SmallChange.
                case SpinnerUnitScope.TimeSeconds:
                    this.Converter = new UnitConverter("s", "T")
                    {
                        Conversions = {
                {
                  "ms",
                  0.001
                },
                {
                  "s",
                  1.0
                },
                {
                  "min",
                  60.0
                },
                {
                  "h",
                  3600.0
                },
                {
                  "hr",
                  3600.0
                }
              }
                    };
                    this.SmallChange = 0.1;
                    break;
                case SpinnerUnitScope.TimeMinutes:
                    this.Converter = new UnitConverter("min", "T")
                    {
                        Conversions = {
                {
                  "ms",
                  0.001
                },
                {
                  "s",
                  1.0
                },
                {
                  "min",
                  60.0
                },
                {
                  "h",
                  3600.0
                },
                {
                  "hr",
                  3600.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.TimeFrames:
                    this.Converter = new UnitConverter("fr", "T")
                    {
                        Conversions = {
                {
                  "fr",
                  1.0
                },
                {
                  "ms",
                  0.025
                },
                {
                  "s",
                  25.0
                },
                {
                  "min",
                  1500.0
                },
                {
                  "h",
                  90000.0
                },
                {
                  "hr",
                  90000.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.Length:
                    this.Converter = new UnitConverter("px", "T")
                    {
                        Conversions = {
                {
                  "px",
                  1.0
                },
                {
                  "pt",
                  96.0
                },
                {
                  "cm",
                  37.79527559055118
                },
                {
                  "pc",
                  1.3333333333333333
                },
                {
                  "mm",
                  3.779527559055118
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                // RegionInfo.CurrentRegion.IsMetric picks the default unit: cm in metric regions,
                // pt otherwise. Both branches use the same table and step.
                case SpinnerUnitScope.LengthMetricOrInch:
                    if (RegionInfo.CurrentRegion.IsMetric)
                    {
                        this.Converter = new UnitConverter("cm", "T")
                        {
                            Conversions = {
                  {
                    "px",
                    1.0
                  },
                  {
                    "pt",
                    96.0
                  },
                  {
                    "cm",
                    37.79527559055118
                  },
                  {
                    "pc",
                    1.3333333333333333
                  },
                  {
                    "mm",
                    3.779527559055118
                  }
                }
                        };
                        this.SmallChange = 1.0;
                        break;
                    }
                    this.Converter = new UnitConverter("pt", "T")
                    {
                        Conversions = {
                {
                  "px",
                  1.0
                },
                {
                  "pt",
                  96.0
                },
                {
                  "cm",
                  37.79527559055118
                },
                {
                  "pc",
                  1.3333333333333333
                },
                {
                  "mm",
                  3.779527559055118
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.LengthCm:
                    this.Converter = new UnitConverter("cm", "T")
                    {
                        Conversions = {
                {
                  "pt",
                  2.54
                },
                {
                  "cm",
                  1.0
                },
                {
                  "mm",
                  0.1
                }
              }
                    };
                    this.SmallChange = 0.5;
                    break;
                case SpinnerUnitScope.LengthInch:
                    this.Converter = new UnitConverter("pt", "T")
                    {
                        Conversions = {
                {
                  "pt",
                  1.0
                },
                {
                  "cm",
                  0.3937007874015748
                },
                {
                  "mm",
                  0.03937007874015748
                }
              }
                    };
                    this.SmallChange = 0.25;
                    break;
                case SpinnerUnitScope.Pixels:
                    this.Converter = new UnitConverter("px", "I")
                    {
                        Conversions = {
                {
                  "px",
                  1.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.PixelsFraction:
                    this.Converter = new UnitConverter("px", "F3")
                    {
                        Conversions = {
                {
                  "px",
                  1.0
                }
              }
                    };
                    this.SmallChange = 0.1;
                    break;
                case SpinnerUnitScope.Exposure:
                    this.Converter = new UnitConverter("ev", "F2")
                    {
                        Conversions = {
                {
                  "ev",
                  1.0
                }
              }
                    };
                    this.SmallChange = 0.1;
                    break;
                // Sets the range 2000..50000 together with a step of 100.
                case SpinnerUnitScope.TemperatureKelvin:
                    this.Converter = new UnitConverter("K", "I")
                    {
                        Conversions = {
                {
                  "K",
                  1.0
                }
              }
                    };
                    this.SmallChange = 100.0;
                    this.Minimum = 2000.0;
                    this.Maximum = 50000.0;
                    break;
                // Unitless presets pass null as the unit and differ by format string and step.
                case SpinnerUnitScope.Float1:
                    this.Converter = new UnitConverter(null, "F3");
                    this.SmallChange = 0.1;
                    break;
                case SpinnerUnitScope.Float2:
                    this.Converter = new UnitConverter(null, "F2");
                    this.SmallChange = 0.1;
                    break;
                case SpinnerUnitScope.Int:
                    this.Converter = new UnitConverter(null, "I");
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.PercentInt:
                    this.Converter = new UnitConverter("%", "I")
                    {
                        Conversions = {
                {
                  "%",
                  0.01
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.AngleInt:
                    this.Converter = new UnitConverter("deg", "I")
                    {
                        Conversions = {
                {
                  "deg",
                  1.0
                },
                {
                  "°",
                  1.0
                },
                {
                  "rad",
                  57.29577951308232
                }
              }
                    };
                    this.SmallChange = 1.0;
                    this.LargeChange = 15.0;
                    break;
                case SpinnerUnitScope.ResolutionPpi:
                    this.Converter = new UnitConverter("ppi", "I")
                    {
                        Conversions = {
                {
                  "ppc",
                  2.54
                },
                {
                  "ppi",
                  1.0
                },
                {
                  "ppm",
                  0.3937007874015748
                },
                {
                  "dpi",
                  1.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.ResolutionPpc:
                    this.Converter = new UnitConverter("dpi", "I")
                    {
                        Conversions = {
                {
                  "ppc",
                  2.54
                },
                {
                  "ppi",
                  2.54
                },
                {
                  "ppm",
                  1.0
                },
                {
                  "dpi",
                  1.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.Megapixels:
                    this.Converter = new UnitConverter("mpix", "I")
                    {
                        Conversions = {
                {
                  "mpix",
                  1.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    break;
                case SpinnerUnitScope.Decibel:
                    this.Converter = new UnitConverter("dB", "F2")
                    {
                        Conversions = {
                {
                  "dB",
                  1.0
                }
              }
                    };
                    this.SmallChange = 1.0;
                    this.Minimum = 0.0;
                    this.Maximum = 100.0;
                    break;
                // Uses ZoomValueConverter, a different converter type, with the same % factor as
                // Percent.
                case SpinnerUnitScope.ZoomSlider:
                    var zoomConverter = new ZoomValueConverter();
                    zoomConverter.Conversions.Add("%", 0.01);
                    Converter = zoomConverter;
                    SmallChange = 1;
                    break;
                // AlphaChannel and ColorChannel set Maximum to 255 and leave Minimum as it was.
                case SpinnerUnitScope.AlphaChannel:
                    this.Converter = new UnitConverter("%", "I")
                    {
                        Conversions = {
                {
                  "%",
                  2.55
                }
              }
                    };
                    this.SmallChange = 1.0;
                    this.Maximum = 255.0;
                    break;
                case SpinnerUnitScope.ColorChannel:
                    this.Converter = new UnitConverter(null, "I");
                    this.SmallChange = 1.0;
                    this.Maximum = 255.0;
                    break;
                // Log scopes install a LogValueConverter, which sends Modify and
                // UpdateValueBasedOnText down their log paths. SmallChange 0.01 then serves as the
                // snapping grid in the shown value's space.
                case SpinnerUnitScope.Log10:
                    var logConverter10 = new LogValueConverter("%", "F2", 10.0);
                    logConverter10.Conversions.Add("%", 0.01);
                    Converter = logConverter10;
                    SmallChange = 0.01;
                    break;
                case SpinnerUnitScope.Log8:
                    var logConverter8 = new LogValueConverter("%", "F2", 8.0);
                    logConverter8.Conversions.Add("%", 0.01);
                    Converter = logConverter8;
                    SmallChange = 0.01;
                    break;
                case SpinnerUnitScope.Log8_4:
                    // Compared with Log8, passes an extra 4.0 argument to the LogValueConverter
                    // constructor.
                    var logConverter8_4 = new LogValueConverter("%", "F2", 8.0, 4.0);
                    logConverter8_4.Conversions.Add("%", 0.01);
                    Converter = logConverter8_4;
                    SmallChange = 0.01;
                    break;
                case SpinnerUnitScope.Log4:
                    var logConverter4 = new LogValueConverter("%", "F2", 4.0);
                    logConverter4.Conversions.Add("%", 0.01);
                    Converter = logConverter4;
                    SmallChange = 0.01;
                    break;
            }
        }

        public Style SliderStyle
        {
            get => (Style) this.GetValue(SliderStyleProperty);
            set => this.SetValue(SliderStyleProperty, value);
        }

        public Style UpDownStyle
        {
            get => (Style) this.GetValue(UpDownStyleProperty);
            set => this.SetValue(UpDownStyleProperty, value);
        }

        public int TextBoxMinWidth
        {
            get => (int) this.GetValue(TextBoxMinWidthProperty);
            set => this.SetValue(Spinner.TextBoxMinWidthProperty, value);
        }

        public int SliderMinWidth
        {
            get => (int) this.GetValue(SliderMinWidthProperty);
            set => this.SetValue(Spinner.SliderMinWidthProperty, value);
        }

        /// <summary>
        /// Value restored by a slider thumb double-click through OnSliderDblClick.
        /// </summary>
        public double DefaultValue
        {
            get => (double) this.GetValue(Spinner.DefaultValueProperty);
            set => this.SetValue(Spinner.DefaultValueProperty, value);
        }
    }
}
