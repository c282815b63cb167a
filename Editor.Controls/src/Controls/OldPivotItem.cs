/*
 * Page container for OldPivot. Its Pivot state of Left, Center or Right picks a visual state of
 * the same name. Disabling a selected page asks the parent pivot to select the next page.
 */
using Calretec.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	[StyleTypedPropertyAttribute(Property = "HeaderContainerStyle", StyleTargetType = typeof(ContentPresenter))]
	public class OldPivotItem : HeaderedContentControl
	{
        static OldPivotItem()
		{
			// Pages start as Right until their pivot assigns a state.
			PivotProperty = DependencyProperty.Register(nameof(Pivot), typeof(PivotState), typeof(OldPivotItem), new PropertyMetadata(PivotState.Right, OnPivotChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(OldPivotItem), new FrameworkPropertyMetadata(typeof(OldPivotItem)));
		}

		public OldPivotItem()
		{
			this.IsEnabledChanged += this.OnItemIsEnabledChanged;
		}

		/// <summary>
		/// Reacts only when the page becomes disabled and its pivot is still enabled.
		/// </summary>
		void OnItemIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if(IsEnabled || this.m_Pivot == null || !this.m_Pivot.IsEnabled)
				return;

			this.m_Pivot.HeaderClicked(this);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateVisualState(false);
		}

		/// <summary>
		/// Set by the pivot when it prepares this container. It stays null for a page that was
		/// never prepared.
		/// </summary>
		internal OldPivot m_Pivot;
		internal static void OnPrepareContainerForItem(DependencyObject element, object item, OldPivot parent)
		{
			OldPivotItem hsi = element as OldPivotItem;
			if (hsi == null)
				return;

			hsi.m_Pivot = parent;
		}

		private void UpdateVisualState(bool useTransitions)
		{
			// The state name is the enum member name, so the template needs states named Left,
			// Center and Right.
			VisualStateManager.GoToState(this, this.Pivot.ToString(), useTransitions);
		}

        #region Event PivotChanged

        public event RoutedPropertyChangedEventHandler<PivotState> PivotChanged;

		#endregion

		#region DependencyProperty Pivot

		public static readonly DependencyProperty PivotProperty;

		public PivotState Pivot
		{
			get { return (PivotState)GetValue(PivotProperty); }
			set { SetValue(PivotProperty, value); }
		}

		static void OnPivotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((OldPivotItem)d).OnPivotChanged((PivotState)e.OldValue, (PivotState)e.NewValue);
		}

		/// <summary>
		/// PivotChanged fires before the animated state change. PivotHeader uses it to refresh
		/// IsSelected.
		/// </summary>
		protected virtual void OnPivotChanged(PivotState oldValue, PivotState newValue)
		{
			if (this.PivotChanged != null)
				this.PivotChanged(this, new RoutedPropertyChangedEventArgs<PivotState>(oldValue, newValue));
			UpdateVisualState(true);
		}

		#endregion
	}
}
