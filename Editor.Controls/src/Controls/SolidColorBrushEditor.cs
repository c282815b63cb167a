/*
 * Edits a SolidColorBrush through a spectrum control found in the template, keeping the brush's
 * color and the spectrum's color in step in both directions. When the template is applied, the
 * editor detaches from any previous part, looks up PART_SpectrumControl, subscribes to it and
 * pushes the current color. A change in the spectrum either recolors the current brush in place or
 * replaces Value with a new brush. A change to Value raises ValueChanged and then pushes the color
 * back to the spectrum. The isSettingSpectrum flag makes the editor ignore the spectrum's echo of
 * that push.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class SolidColorBrushEditor : Control
    {
        public static readonly DependencyProperty IsSolidProperty = DependencyProperty.Register(nameof(IsSolid), typeof(bool), typeof(SolidColorBrushEditor), new PropertyMetadata(false));
        public static readonly DependencyProperty ValueProperty    = DependencyProperty.Register(nameof(Value), typeof(SolidColorBrush), typeof(SolidColorBrushEditor), new FrameworkPropertyMetadata(null, ValuePropertyChanged));

        private SpectrumControl spectrumControl;
        /// <summary>
        /// True only while UpdateSpectumControl assigns the spectrum's value, so the ValueChanged
        /// that the assignment raises is not written back into Value.
        /// </summary>
        private bool            isSettingSpectrum = false;

        static SolidColorBrushEditor()
        {
            // The template must come from a style keyed by this type, and it is expected to
            // contain a SpectrumControl named PART_SpectrumControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SolidColorBrushEditor), new FrameworkPropertyMetadata(typeof(SolidColorBrushEditor)));
        }

        public SolidColorBrushEditor()
        {
        }

        public bool IsSolid
        {
            get { return (bool)GetValue(IsSolidProperty); }
            set { SetValue(IsSolidProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the old part so that a discarded template's spectrum cannot keep changing
            // Value after re-templating.
            if (spectrumControl != null)
                spectrumControl.ValueChanged -= SpectrumControl_ValueChanged;

            spectrumControl = GetTemplateChild("PART_SpectrumControl") as SpectrumControl;

            if (spectrumControl != null)
                spectrumControl.ValueChanged += SpectrumControl_ValueChanged;

            // Value may have been set before any template existed, so the new part is brought up
            // to date here.
            UpdateSpectumControl();
        }

        private void SpectrumControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            if (isSettingSpectrum)
                return;

            // A frozen brush throws if its Color is set, and a null Value has nothing to recolor,
            // so both cases get a fresh brush instead.
            if (Value != null && !Value.IsFrozen)
                Value.Color = e.NewValue;
            else
                Value = new SolidColorBrush(e.NewValue);
        }

        // ValueChanged Event
        private event RoutedPropertyChangedEventHandler<SolidColorBrush> valueChanged;

        /// <summary>
        /// Occurs when the Value property changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<SolidColorBrush> ValueChanged
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }

        public SolidColorBrush Value
        {
            get { return (SolidColorBrush)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((SolidColorBrushEditor)sender).OnValueChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }

        protected virtual void OnValueChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
            // Handlers run before the spectrum is updated, so during the event the spectrum still
            // shows the old color.
            if (valueChanged != null)
                valueChanged(this, new RoutedPropertyChangedEventArgs<SolidColorBrush>(oldValue, newValue));

            UpdateSpectumControl();
        }

        private void UpdateSpectumControl()
        {
            // A null Value or a missing part leaves the spectrum showing whatever color it last
            // had.
            if (Value == null || spectrumControl == null)
                return;

            isSettingSpectrum = true;

            spectrumControl.Value = Value.Color;

            isSettingSpectrum = false;
        }
    }
}
