using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class FlipViewItem : ContentControl
    {
        /// <summary>
        /// Right is the default until the owner assigns a state in UpdateStates.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
              "State", typeof(FlipViewState), typeof(FlipViewItem), new PropertyMetadata(FlipViewState.Right, (sender, args) => ((FlipViewItem)sender).OnStateChanged((FlipViewState)args.OldValue, (FlipViewState)args.NewValue)));

        static FlipViewItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipViewItem), new FrameworkPropertyMetadata(typeof(FlipViewItem)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Applies the current state without transitions, so a newly templated container starts
            // in place instead of animating.
            UpdateStates(false);
        }

        // When an item is being prepared to be added to the items control, the parent will try to
        // pass on itself using this method, that we intercept.
        internal static void SetOwnerFlipView(DependencyObject element, object item, FlipView owner)
        {
            var container = element as FlipViewItem;
            if (container == null)
            {
                return;
            }
            // Setting the owner field guarantees we made the correct choice to convert the passed in
            // element into a FlipViewItem.
            container.parentFlipView = owner;
        }

        /// <summary>
        /// Set in PrepareContainerForItemOverride of the owning FlipView.
        /// </summary>
        internal FlipView parentFlipView;

        private void UpdateStates(bool useTransitions)
        {
            // The template's visual state names must match the FlipViewState member names exactly,
            // or GoToState does nothing.
            VisualStateManager.GoToState(this, State.ToString(), useTransitions);
        }

        public event RoutedPropertyChangedEventHandler<FlipViewState> StateChanged;

        public FlipViewState State
        {
            get { return (FlipViewState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        protected virtual void OnStateChanged(FlipViewState oldValue, FlipViewState newValue)
        {
            if (StateChanged != null)
            {
                StateChanged(this, new RoutedPropertyChangedEventArgs<FlipViewState>(oldValue, newValue));
            }

            // Later state changes animate, unlike the initial one applied in OnApplyTemplate.
            UpdateStates(true);
        }
    }
}
