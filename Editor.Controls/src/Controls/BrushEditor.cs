/*
 * Edits one Brush by routing Value to either a solid-color or a gradient sub-editor through a
 * two-way binding, and keeps FillType in step with the kind of brush held. Changing Value rebinds
 * the matching editor and recomputes FillType. Changing FillType from outside swaps Value for a
 * stored brush of the new kind, after saving a copy of the outgoing brush as LastSolidColorBrush
 * or LastGradientBrush. The settingFillType flag stops the recomputation from feeding back into
 * that swap, and SetEditor expects both template parts to be present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class BrushEditor : Control
	{
		/// <summary>
		/// These read-only dependency properties mirror the remembered brushes and can be written
		/// only through the private keys, which the LastSolidColorBrush and LastGradientBrush
		/// setters use, so the template can bind to them.
		/// </summary>
		private static readonly DependencyPropertyKey LastSolidColorBrushKey = DependencyProperty.RegisterReadOnly("LastSolidColorBrush",
			typeof(Brush), typeof(BrushEditor), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty LastSolidColorBrushProperty = LastSolidColorBrushKey.DependencyProperty;

		private static readonly DependencyPropertyKey LastGradientBrushKey = DependencyProperty.RegisterReadOnly("LastGradientBrush",
			typeof(Brush), typeof(BrushEditor), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty LastGradientBrushProperty = LastGradientBrushKey.DependencyProperty;

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Brush), typeof(BrushEditor), new FrameworkPropertyMetadata(null, OnValueChanged));
        public static readonly DependencyProperty FillTypeProperty = DependencyProperty.Register("FillType", typeof(FillType), typeof(BrushEditor), new FrameworkPropertyMetadata(FillType.Unset, OnFillTypeChanged));
		public static readonly DependencyProperty IsSolidProperty = DependencyProperty.Register("IsSolid", typeof(bool), typeof(BrushEditor), new PropertyMetadata(false, OnIsSolidChanged));

		private SolidColorBrushEditor solidEditor;
		private GradientBrushEditor gradientEditor;

		/// <summary>
		/// True only while SetFillType writes FillType, so OnFillTypeChanged ignores that write
		/// instead of replacing Value.
		/// </summary>
		private bool settingFillType;

		private Brush lastSolidColorBrush;
		private Brush lastGradientBrush;

		private EventHandler ItemPicked;

		static BrushEditor() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushEditor), new FrameworkPropertyMetadata(typeof(BrushEditor)));
		}
		/// <summary>
		/// Seeds the remembered brushes so that switching to Solid or Gradient has something to
		/// copy: red, and a horizontal black-to-white gradient across the vertical middle.
		/// </summary>
		public BrushEditor() : base() {
			LinearGradientBrush gbrush = new LinearGradientBrush() { StartPoint = new Point(0.0, 0.5), EndPoint = new Point(1.0, 0.5) };
			gbrush.GradientStops.Add(new GradientStop(Colors.Black, 0.0));
			gbrush.GradientStops.Add(new GradientStop(Colors.White, 1.0));

			LastSolidColorBrush = new SolidColorBrush(Colors.Red);
			LastGradientBrush = gbrush;
		}

		public Brush LastSolidColorBrush {
			get { return lastSolidColorBrush; }
			set {
				// Skips reference-equal assignments; otherwise keeps the field and the read-only
				// dependency property identical.
				if (lastSolidColorBrush == value)
					return;

				lastSolidColorBrush = value;
				SetValue(LastSolidColorBrushKey, lastSolidColorBrush);
			}
		}
		public Brush LastGradientBrush {
			get { return lastGradientBrush; }
			set {
				if (lastGradientBrush == value)
					return;
		   
				lastGradientBrush = value;
				SetValue(LastGradientBrushKey, lastGradientBrush);
			}
		}


		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Clears the bindings on the old parts before replacing them, so an old editor stops
			// writing back into Value.
			if (solidEditor != null)
			    solidEditor.ClearValue(SolidColorBrushEditor.ValueProperty);
			if (gradientEditor != null)
			    gradientEditor.ClearValue(GradientBrushEditor.ValueProperty);
   
			if (solidEditor != null)
				solidEditor.ValueChanged -= OnSolidColorBrushChanged;
			if (gradientEditor != null)
				gradientEditor.ValueChanged -= OnGradientBrushChanged;
		   
			solidEditor = GetTemplateChild("PART_SolidColorEditor") as SolidColorBrushEditor;
			gradientEditor = GetTemplateChild("PART_GradientEditor") as GradientBrushEditor;

			SetEditor();

			if (solidEditor != null)
				solidEditor.ValueChanged += OnSolidColorBrushChanged;
			if (gradientEditor != null)
				gradientEditor.ValueChanged += OnGradientBrushChanged;
		}

		private void OnGradientBrushChanged(object sender, RoutedPropertyChangedEventArgs<GradientBrush> e) {
		}

		private void OnSolidColorBrushChanged(object sender, RoutedPropertyChangedEventArgs<SolidColorBrush> e) {
		}

		private void OnItemPicked(object sender, EventArgs e) {
			if (ItemPicked != null)
				ItemPicked(this, EventArgs.Empty);
		}

		public event EventHandler Picked {
			add { ItemPicked += value; }
			remove { ItemPicked -= value; }
		}

		public event RoutedPropertyChangedEventHandler<Brush> ValueChanged;

		public Brush Value {
			get { return (Brush)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BrushEditor)d).OnValueChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}

		/// <summary>
		/// ValueChanged is raised before the equality check. When the brush really changed, the
		/// editors are rebound, but only once the template has supplied solidEditor, and then
		/// FillType is recomputed.
		/// </summary>
		protected virtual void OnValueChanged(Brush oldValue, Brush newValue) {
			if (ValueChanged != null)
				ValueChanged(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));

			if (oldValue == newValue)
				return;

			if (solidEditor != null)
				SetEditor();

			SetFillType();
		}

        public FillType FillType {
            get { return (FillType)GetValue(FillTypeProperty); }
            set { SetValue(FillTypeProperty, value); }
        }
		private static void OnFillTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BrushEditor)d).OnFillTypeChanged((FillType)e.OldValue, (FillType)e.NewValue);
		}

		protected virtual void OnFillTypeChanged(FillType oldValue, FillType newValue) {
			if (settingFillType)
				return;

			// The outgoing kind's brush is saved as a CloneCurrentValue copy, then Value is set
			// from the saved brush for the new kind. For example, going from Solid to Gradient
			// stores the current solid brush and restores the remembered gradient. A new value of
			// Other or Unset leaves Value unchanged.
			switch (oldValue) {
				case FillType.Solid:
					LastSolidColorBrush = Value.CloneCurrentValue();
					break;
				case FillType.Gradient:
					LastGradientBrush = Value.CloneCurrentValue();
					break;
			}

			switch (newValue) {
				case FillType.NoFill:
					Value = null;
					break;
				case FillType.Solid:
					Value = LastSolidColorBrush.CloneCurrentValue();
					break;
				case FillType.Gradient:
					Value = LastGradientBrush.CloneCurrentValue();
					break;
			}
		}

        /// <summary>
        /// Maps Value to a FillType. Null gives Solid when IsSolid is set and NoFill otherwise.
        /// SolidColorBrush gives Solid, any GradientBrush gives Gradient, and other brushes such as
        /// ImageBrush give Other.
        /// </summary>
        private void SetFillType() {
            settingFillType = true;
            FillType = Value == null ? (IsSolid ? FillType.Solid : FillType.NoFill) : (Value is SolidColorBrush ? FillType.Solid : (Value is GradientBrush ? FillType.Gradient : FillType.Other));
            settingFillType = false;
        }

        private void ClearEditors() {
            gradientEditor.ClearValue(GradientBrushEditor.ValueProperty);
            solidEditor.ClearValue(SolidColorBrushEditor.ValueProperty);
        }

        /// <summary>
        /// Binds Value two-way to the editor matching the brush kind and clears the other editor. A
        /// null Value binds the solid editor when IsSolid is set and clears both editors otherwise.
        /// Brushes of other kinds leave both editors as they were.
        /// </summary>
        private void SetEditor() {
            if (Value == null) {
                if (IsSolid) {
                    gradientEditor.ClearValue(GradientBrushEditor.ValueProperty);
                    solidEditor.SetBinding(SolidColorBrushEditor.ValueProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
                } else {
                    ClearEditors();
                }
            } else if (Value is SolidColorBrush) {
                gradientEditor.ClearValue(GradientBrushEditor.ValueProperty);
                solidEditor.SetBinding(SolidColorBrushEditor.ValueProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
            } else if (Value is GradientBrush) {
                solidEditor.ClearValue(SolidColorBrushEditor.ValueProperty);
                gradientEditor.SetBinding(GradientBrushEditor.ValueProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
            }
        }

		public bool IsSolid {
			get { return (bool)GetValue(IsSolidProperty); }
			set { SetValue(IsSolidProperty, value); }
		}
		private static void OnIsSolidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BrushEditor)d).OnIsSolidChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnIsSolidChanged(bool oldValue, bool newValue) {
		}
    }
}
