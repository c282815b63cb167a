/*
 * Cycles through items one at a time, putting the selected container in the Center visual state,
 * earlier ones in Left and later ones in Right. The Next and Previous routed commands change
 * SelectedIndex. The SelectedIndex and SelectedItem callbacks look up the matching FlipViewItem
 * container and hand it to SetSelectedContainer. That method stores the container, moves keyboard
 * focus, writes both properties back and recomputes every container's state. Writing the
 * properties back re-enters the callbacks, which stop at SetSelectedContainer's equality check.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class FlipView : ItemsControl
    {
        private static readonly RoutedCommand _nextCommand = new RoutedCommand("Next", typeof(FlipView));

        private static readonly RoutedCommand _previousCommand = new RoutedCommand("Previous", typeof(FlipView));

        /// <summary>
        /// Runs once per type, so every FlipView shares one executed handler and one can-execute
        /// handler for both commands; each handler tells the commands apart by comparing e.Command.
        /// </summary>
        static FlipView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));            

            ExecutedRoutedEventHandler executed = OnExecutedProxy;
            CanExecuteRoutedEventHandler canExecute = OnCanExecute;

            CommandHelpers.RegisterCommandHandler(typeof(FlipView), PreviousCommand, executed, canExecute);
            CommandHelpers.RegisterCommandHandler(typeof(FlipView), NextCommand, executed, canExecute);
        }
        
        private static void OnExecutedProxy(object sender, ExecutedRoutedEventArgs e)
        {
            var control = sender as FlipView;
            if (e.Command == NextCommand)
            {
                // Next moves forward and wraps past the end. For example, with 3 items, index 2
                // becomes 3, which is not below Count, so it resets to 0. With no items and index
                // -1, it becomes 0.
                var newIndex = control.SelectedIndex + 1;
                if (newIndex >= control.Items.Count)
                {
                    newIndex = 0;
                }
                control.SelectedIndex = newIndex;
            }
            else if(e.Command == PreviousCommand)
            {
                // Previous moves back and wraps below zero. For example, with 3 items, index 0
                // becomes -1 and resets to 2. With no items it resets to Count - 1, which is -1,
                // the no-selection value.
                var newIndex = control.SelectedIndex - 1;
                if (newIndex < 0)
                {
                    newIndex = control.Items.Count - 1;
                }
                control.SelectedIndex = newIndex;
            }
        }

        /// <summary>
        /// Defaults to disabled, so a command other than Next or Previous is never enabled. Next
        /// needs a later item and Previous an earlier one; with 3 items, index 2 disables Next and
        /// index 0 disables Previous.
        /// </summary>
        private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FlipView control = sender as FlipView;

            e.CanExecute = false;

            if (e.Command == NextCommand)
            {
                e.CanExecute = control.SelectedIndex < control.Items.Count - 1;
            }
            else if(e.Command == PreviousCommand)
            {
                e.CanExecute = control.SelectedIndex > 0;
            }
        }

        public static RoutedCommand PreviousCommand
        {
            get
            {
                return _previousCommand;
            }
        }
        public static RoutedCommand NextCommand
        {
            get
            {
                return _nextCommand;
            }
        }

        /// <summary>
        /// Defaults to true. The change callback forwards old and new values to the virtual
        /// OnShowArrowsChanged, which derived classes can override.
        /// </summary>
        public static readonly DependencyProperty ShowArrowsProperty = DependencyProperty.Register(
              "ShowArrows", typeof(bool), typeof(FlipView), new PropertyMetadata(true, (sender, args) => ((FlipView)sender).OnShowArrowsChanged((bool)args.OldValue, (bool)args.NewValue)));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private object _storedItem;

        /// <summary>
        /// Items that are already FlipViewItem serve as their own containers. Any other item is
        /// remembered in _storedItem, and GetContainerForItemOverride wraps it in a new
        /// FlipViewItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            bool isItem = item is FlipViewItem;
            if (!isItem) 
                _storedItem = item;
            return isItem;
        }

        /// <summary>
        /// Assigns states in index order, switching from Left to Right once the selected container
        /// is passed. For example, 4 items with index 2 selected give Left, Left, Center, Right.
        /// With no selected container, every item gets Left.
        /// </summary>
        private void UpdateStates()
        {
            var itemCount = Items.Count;
            var state = FlipViewState.Left;
            for (var i = 0; i < itemCount; i++)
            {
                // Indexes without a FlipViewItem container are skipped and keep their current
                // state.
                var container = this.SafeContainerFromIndex(i) as FlipViewItem;
                if (container != null)
                {
                    if (container == _selectedContainer)
                    {
                        container.State = FlipViewState.Center;
                        state = FlipViewState.Right;
                    }
                    else
                    {
                        container.State = state;
                    }
                }
            }
        }

        // The current source of truth about which container is currently selected.
        private FlipViewItem _selectedContainer;

        internal FlipViewItem GetSelectedContainer()
        {
            return _selectedContainer;
        }

        internal void SetSelectedContainer(FlipViewItem newContainer)
        {
            // If the requested container is already selected, do nothing.
            if (_selectedContainer == newContainer)
            {
                return;
            }

            // Store whether we should restore focus to the new value
            bool newSelectionHasFocus = false;

            // Before a new item is selected, the keyboard focus has to be removed from the previous selection.
            // Otherwise, XAML binding complains keyboard focus is out of sync in 2-way binding mode.
            if (_selectedContainer != null)
            {
                // Focus is handed on only if the old container held keyboard focus, so a selection
                // change never pulls focus into the control on its own.
                newSelectionHasFocus = _selectedContainer.IsKeyboardFocused;
            }

            _selectedContainer = newContainer;

            if ((_selectedContainer != null) && (newSelectionHasFocus))
            {
                // Immediately give the keyboard focus to the newly selected item.
                Keyboard.Focus(_selectedContainer);
            }

            // Setting these properties fires their callbacks, which find this same container and
            // return at the equality check above. When the container is null, SelectedIndex
            // becomes -1.
            SelectedItem = (_selectedContainer == null) ? null : _selectedContainer.Content;
            SelectedIndex = (_selectedContainer == null) ? -1 : this.ItemContainerGenerator.IndexFromContainer(_selectedContainer);

            // Update the state of all containers based on new selection
            UpdateStates();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FlipViewItem();
        }
        /// <summary>
        /// Lets each container record this control as its owner through SetOwnerFlipView, after the
        /// base class has applied the item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            FlipViewItem.SetOwnerFlipView(element, item, this);
        }

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        protected virtual void OnShowArrowsChanged(bool oldValue, bool newValue)
            {
         }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
              "SelectedItem", typeof(object), typeof(FlipView), new PropertyMetadata(null, (sender, args) => ((FlipView)sender).OnSelectedItemChanged(args.OldValue, args.NewValue)));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Raises SelectedItemChanged before resolving the container, so handlers run even when no
        /// matching container is found.
        /// </summary>
        protected virtual void OnSelectedItemChanged(object oldValue, object newValue)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
            }
            if (newValue == null)
            {
                SetSelectedContainer(null);
                return;
            }
            // To avoid extra logic, we assume SelectedItem is a valid item already, and attempt
            // to find the container associated to it in the item generator.
            var newContainer = this.ItemContainerGenerator.ContainerFromItem(newValue) as FlipViewItem;
            // If the item has no generated container yet, the selected container and item states
            // stay as they were.
            if (newContainer == null)
                return;
            SetSelectedContainer(newContainer);
        }

        public event RoutedPropertyChangedEventHandler<int> SelectedIndexChanged;

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
              "SelectedIndex", typeof(int), typeof(FlipView), new PropertyMetadata(-1, (sender, args) => ((FlipView)sender).OnSelectedIndexChanged((int)args.OldValue, (int)args.NewValue)));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// An index of -1, the default, means no selection and clears the selected container.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(int oldValue, int newValue)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));
            }
            if (newValue == -1)
            {
                SetSelectedContainer(null);
                return;
            }
            // To avoid extra logic, we assume SelectedIndex is a valid index already, and attempt
            // to find the container associated to it in the item generator.
            var newContainer = this.SafeContainerFromIndex(newValue) as FlipViewItem;
            // If there is no FlipViewItem at this index, the selected container is left unchanged,
            // and SelectedIndex keeps the new value without any state update.
            if (newContainer == null)
                return;
            SetSelectedContainer(newContainer);
        }

    }
}
