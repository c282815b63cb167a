/*
 * Wraps a pattern list and a brush editor from its template and republishes their Picked events as
 * its own Picked, with this control as the sender. Value changes raise ValueChanged with the old
 * and new brush. IsSolid is only stored for the template. OnApplyTemplate looks the parts up by
 * name and removes handlers from the previous parts before attaching to the new ones, so a
 * reapplied template does not raise Picked twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
	public class BrushControl : Control
    {
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Brush), typeof(BrushControl), new PropertyMetadata(null, OnValueChanged));
		public static readonly DependencyProperty IsSolidProperty = DependencyProperty.Register("IsSolid", typeof(bool), typeof(BrushControl), new FrameworkPropertyMetadata(false));

		private BrushListBox PatternsListBox;
		private BrushEditor BrushEditor;

		private EventHandler ItemPicked;
		private RoutedPropertyChangedEventHandler<Brush> ItemValueChanged;

		static BrushControl() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushControl), new FrameworkPropertyMetadata(typeof(BrushControl)));
		}
		public BrushControl() : base() {
		}
		public override void OnApplyTemplate() {
			//Detach the old handlers
			if (PatternsListBox != null)
				PatternsListBox.Picked -= OnItemPicked;
			if (BrushEditor != null)
				BrushEditor.Picked -= OnItemPicked;

			base.OnApplyTemplate();
		   
			//Get the new controls
			PatternsListBox = GetTemplateChild("PatternsListBox") as BrushListBox;
			BrushEditor = GetTemplateChild("BrushEditor") as BrushEditor;

			//Link the new handlers
			if (PatternsListBox != null)
				PatternsListBox.Picked += OnItemPicked;
			if (BrushEditor != null)
				BrushEditor.Picked += OnItemPicked;
		}

		#region Picked

		/// <summary>
		/// Replaces the part's sender and arguments, so subscribers see this control and
		/// EventArgs.Empty whichever part was picked.
		/// </summary>
		private void OnItemPicked(object sender, EventArgs e) {
			if (ItemPicked != null)
				ItemPicked(this, EventArgs.Empty);
		}

		public event EventHandler Picked {
			add { ItemPicked += value; }
			remove { ItemPicked -= value; }
		}

		private void OnFillTypeChanged(object sender, SelectionChangedEventArgs e) {
			if (ItemPicked != null)
				ItemPicked(this, EventArgs.Empty);
		}

		#endregion
		#region Changed

		public event RoutedPropertyChangedEventHandler<Brush> ValueChanged {
			add { ItemValueChanged += value; }
			remove { ItemValueChanged -= value; }
		}

		#endregion

		public Brush Value {
			get { return (Brush)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((BrushControl)d).OnValueChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}

		/// <summary>
		/// Runs for every change the property system reports, including changes made by bindings,
		/// not only calls to the setter.
		/// </summary>
		protected virtual void OnValueChanged(Brush oldValue, Brush newValue) {
			if (ItemValueChanged != null)
				ItemValueChanged(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));
		}

		public bool IsSolid {
			get { return (bool)GetValue(IsSolidProperty); }
			set { SetValue(IsSolidProperty, value); }
		}
	}
}
