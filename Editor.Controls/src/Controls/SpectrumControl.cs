/*
 * Turns a mouse press and drag over a template part into a colour: the pointer's horizontal
 * position picks the hue and its vertical position the brightness. OnApplyTemplate hooks the
 * part's mouse events. A press captures the mouse, and each move while captured calls Pick, which
 * maps the point to a Color through FromHueBrightness and sets Value. Every change of Value, from
 * a drag or from code, raises the bubbling ValueChanged event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// Picks a colour from a spectrum: across the PART_Spectrum element the hue runs from 0 to 360,
    /// down it the brightness from full to none, at full saturation. Value is the picked colour.
    /// </summary>
    [TemplatePart(Name = "PART_Spectrum", Type = typeof(FrameworkElement))]
    public class SpectrumControl : Control
    {
        /// <summary>
        /// Binds two-way by default, so a drag writes the picked colour back to its bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(Color), typeof(SpectrumControl), new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(SpectrumControl));

        /// <summary>
        /// The current PART_Spectrum element, or null when the template has none. The mouse
        /// handlers only run through events hooked on it.
        /// </summary>
        private FrameworkElement spectrum;

        static SpectrumControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpectrumControl), new FrameworkPropertyMetadata(typeof(SpectrumControl)));
        }

        public event RoutedPropertyChangedEventHandler<Color> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public Color Value
        {
            get { return (Color)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Handlers come off the old part first, so a replaced template does not leave the
            // previous element still driving Value.
            if (this.spectrum != null)
            {
                this.spectrum.MouseLeftButtonDown -= this.OnSpectrumMouseDown;
                this.spectrum.MouseMove -= this.OnSpectrumMouseMove;
                this.spectrum.MouseLeftButtonUp -= this.OnSpectrumMouseUp;
            }
            base.OnApplyTemplate();
            this.spectrum = GetTemplateChild("PART_Spectrum") as FrameworkElement;
            if (this.spectrum != null)
            {
                this.spectrum.MouseLeftButtonDown += this.OnSpectrumMouseDown;
                this.spectrum.MouseMove += this.OnSpectrumMouseMove;
                this.spectrum.MouseLeftButtonUp += this.OnSpectrumMouseUp;
            }
        }

        private void OnSpectrumMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps MouseMove events coming while the pointer is outside the element, so a
            // drag past the edges still picks a colour, clamped to the border.
            this.spectrum.CaptureMouse();
            this.Pick(e.GetPosition(this.spectrum));
            e.Handled = true;
        }

        private void OnSpectrumMouseMove(object sender, MouseEventArgs e)
        {
            if (this.spectrum.IsMouseCaptured)
                this.Pick(e.GetPosition(this.spectrum));
        }

        private void OnSpectrumMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.spectrum.ReleaseMouseCapture();
        }

        private void Pick(Point p)
        {
            // Max(1, ...) keeps the divisions defined when the part has not been laid out and its
            // size is still zero.
            double width = Math.Max(1, this.spectrum.ActualWidth);
            double height = Math.Max(1, this.spectrum.ActualHeight);
            // Example: on a 200 by 100 part, a point at (50, 25) gives hue 0.25 × 360 = 90 and
            // brightness 1 − 0.25 = 0.75. Points outside the part are clamped to the 0 to 1 range
            // first.
            double hue = Math.Min(Math.Max(p.X / width, 0), 1) * 360;
            double brightness = 1 - Math.Min(Math.Max(p.Y / height, 0), 1);
            this.Value = FromHueBrightness(hue, brightness);
        }

        internal static Color FromHueBrightness(double hue, double brightness)
        {
            // hue % 360 turns 360, the right edge, into 0, so both edges give red. h runs from 0
            // to below 6, one sextant per 60 degrees, and x ramps the middle channel within that
            // sextant. Example: hue 90 gives h = 1.5 and x = 0.5, which takes the second branch.
            // With brightness 0.75 the result is R round(95.625) = 96, G round(191.25) = 191, B 0.
            double h = (hue % 360) / 60;
            double x = 1 - Math.Abs(h % 2 - 1);
            double r, g, b;
            if (h < 1) { r = 1; g = x; b = 0; }
            else if (h < 2) { r = x; g = 1; b = 0; }
            else if (h < 3) { r = 0; g = 1; b = x; }
            else if (h < 4) { r = 0; g = x; b = 1; }
            else if (h < 5) { r = x; g = 0; b = 1; }
            else { r = 1; g = 0; b = x; }
            return Color.FromRgb((byte)Math.Round(r * brightness * 255), (byte)Math.Round(g * brightness * 255), (byte)Math.Round(b * brightness * 255));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumControl)d).RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, ValueChangedEvent));
        }
    }
}
