/*
 * A templated ring control that switches between two visual states according to IsActive and
 * passes size-derived measurements to its template. Each instance gets its own
 * ProgressRingTemplateSettings object, and the template binds to it through TemplateSettings. When
 * the template is applied, a Grid part's SizeChanged event recomputes those settings from the
 * grid's shorter side. IsActive changes go through a static callback to OnIsActiveChanged, which
 * moves to the matching state with transitions, while OnApplyTemplate sets the first state without
 * them.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public class ProgressRing : System.Windows.Controls.ContentControl
    {
        public static readonly System.Windows.DependencyProperty IsActiveProperty = System.Windows.DependencyProperty.Register(ap.mb(411681953), typeof(bool), typeof(ProgressRing), new System.Windows.PropertyMetadata(false, IsActiveChanged));
        public static readonly System.Windows.DependencyProperty TemplateSettingsProperty
            = System.Windows.DependencyProperty.Register(nameof(TemplateSettings), typeof(ProgressRingTemplateSettings), typeof(ProgressRing), new PropertyMetadata(null));
        public static readonly System.Windows.DependencyProperty ContentPlacementProperty
            = System.Windows.DependencyProperty.Register(nameof(ContentPlacement), typeof(PlacementMode), typeof(ProgressRing), new PropertyMetadata(PlacementMode.Bottom));

        static ProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressRing), new FrameworkPropertyMetadata(typeof(ProgressRing)));
        }

        public ProgressRing()
        {
            // Created per instance rather than as the registered default (null), so rings never
            // share one mutable settings object.
            TemplateSettings = new ProgressRingTemplateSettings();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no such part or it is not a Grid, no handler is attached and the
            // settings keep their zero defaults.
            if (GetTemplateChild(ap.mb(411688767)) is Grid templateOverlay)
            {
                templateOverlay.SizeChanged += TemplateOverlay_SizeChanged;
            }

            // The template was just built, so the state for the current IsActive value is applied
            // at once, without animation.
            UpdateStates(false);
        }

        private void TemplateOverlay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Update short side length
            TemplateSettings.MaxSideLength = Math.Min(e.NewSize.Width, e.NewSize.Height);
            // Worked example: a 200 by 120 grid gives MaxSideLength 120, EllipseDiameter 12 and a
            // top offset of 48.
            TemplateSettings.EllipseDiameter = TemplateSettings.MaxSideLength * 0.1;
            TemplateSettings.EllipseOffset = new Thickness(0, TemplateSettings.MaxSideLength * 0.4, 0, 0);
        }

        private void UpdateStates(bool useTransitions)
        {
            // The first state name is used when IsActive is true and the second when it is false.
            VisualStateManager.GoToState(this, IsActive ? ap.mb(411688794) : ap.mb(411688747), useTransitions);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        /// <summary>
        /// Registered as the IsActive change callback. It forwards to the virtual method so
        /// subclasses can react to the change.
        /// </summary>
        private static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).OnIsActiveChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Runs after the new value is stored, so UpdateStates reads the updated IsActive.
        /// </summary>
        protected virtual void OnIsActiveChanged(bool oldValue, bool newValue)
        {
            UpdateStates(useTransitions: true);
        }

        public ProgressRingTemplateSettings TemplateSettings
        {
            get => (ProgressRingTemplateSettings)GetValue(TemplateSettingsProperty);
            set => SetValue(TemplateSettingsProperty, value);
        }

        public PlacementMode ContentPlacement
        {
            get => (PlacementMode)GetValue(ContentPlacementProperty);
            set => SetValue(ContentPlacementProperty, value);
        }
    }

    public class ProgressRingTemplateSettings : DependencyObject
    {
        public ProgressRingTemplateSettings()
        {

        }

        /// <summary>
        /// These are dependency properties so template bindings refresh whenever the size handler
        /// writes them. The two double properties start at zero, and EllipseOffset starts as an
        /// empty Thickness.
        /// </summary>
        public static readonly DependencyProperty EllipseDiameterProperty
            = System.Windows.DependencyProperty.Register(nameof(EllipseDiameter), typeof(double), typeof(ProgressRingTemplateSettings), new PropertyMetadata(0D));
        public static readonly DependencyProperty MaxSideLengthProperty
            = System.Windows.DependencyProperty.Register(nameof(MaxSideLength), typeof(double), typeof(ProgressRingTemplateSettings), new PropertyMetadata(0D));
        public static readonly DependencyProperty EllipseOffsetProperty
            = System.Windows.DependencyProperty.Register(nameof(EllipseOffset), typeof(Thickness), typeof(ProgressRingTemplateSettings), new PropertyMetadata(new Thickness()));

        public double EllipseDiameter
        {
            get => (double)GetValue(EllipseDiameterProperty);
            set => SetValue(EllipseDiameterProperty, value);
        }

        public double MaxSideLength
        {
            get => (double)GetValue(MaxSideLengthProperty);
            set => SetValue(MaxSideLengthProperty, value);
        }

        public Thickness EllipseOffset
        {
            get => (Thickness)GetValue(EllipseOffsetProperty);
            set => SetValue(EllipseOffsetProperty, value);
        }
    }
}
