/*
 * An Expander that runs optional commands when it expands, collapses or has its header button
 * clicked, passing the Header each time. It also keeps the header text in a semicolon-separated
 * CollapsedGroups list on a GroupedListView: the text is added on collapse and removed on expand.
 * Visual states follow IsExpanded. When the template is applied they are set without animation. On
 * later toggles they use the animated or the non-animated states, as StyleService.GetIsAnimated
 * reports for this element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class ClickableExpander : Expander
    {
        /// <summary>
        /// Each command is tested with CanExecute(Header) before Execute(Header), so a command that
        /// refuses the header is skipped without error.
        /// </summary>
        public static readonly DependencyProperty ExpandedCommandProperty = DependencyProperty.Register(nameof(ExpandedCommand), typeof(ICommand), typeof(ClickableExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty ClickedCommandProperty = DependencyProperty.Register(nameof(ClickedCommand), typeof(ICommand), typeof(ClickableExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty CollapsedCommandProperty = DependencyProperty.Register(nameof(CollapsedCommand), typeof(ICommand), typeof(ClickableExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty IsClickableProperty = DependencyProperty.Register(nameof(IsClickable), typeof(bool), typeof(ClickableExpander), new PropertyMetadata(true));

        /// <summary>
        /// When null, expanding and collapsing still run the commands but leave the collapsed-group
        /// list untouched.
        /// </summary>
        private GroupedListView groupedListView;
        static ClickableExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickableExpander), new FrameworkPropertyMetadata(typeof(ClickableExpander)));
        }

        public ClickableExpander()
        {
            // Hooked in the constructor so the collapsed-group bookkeeping runs for every toggle,
            // whether it comes from the user or from IsExpanded being set in code.
            Expanded += OnExpanded;
            Collapsed += OnCollapsed;
        }

        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            if (CollapsedCommand != null && CollapsedCommand.CanExecute(Header))
            {
                CollapsedCommand.Execute(Header);
            }

            if (groupedListView == null) return;
            var key = (string)Header;
            if (key == null) return;
            // Empty entries are dropped, so a stored value of ";;A" yields just "A". A key that is
            // already present is not added twice: with "A;B", collapsing "A" rewrites "A;B", while
            // collapsing "C" gives "A;B;C".
            var keys = new List<string>(groupedListView.CollapsedGroups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            if (!keys.Contains(key))
            {
                keys.Add(key);
            }
            groupedListView.CollapsedGroups = string.Join(";", keys);
        }
        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            if (ExpandedCommand != null && ExpandedCommand.CanExecute(Header))
            {
                ExpandedCommand.Execute(Header);
            }

            if (groupedListView == null) return;
            var key = (string)Header;
            if (key == null) return;
            // Expanding removes the header text, so with "A;B" expanding "A" stores "B". A key
            // that is absent leaves the list as it was.
            var keys = new List<string>(groupedListView.CollapsedGroups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            if (keys.Contains(key))
            {
                keys.Remove(key);
            }
            groupedListView.CollapsedGroups = string.Join(";", keys);
        }

        /// <summary>
        /// Walks up the visual tree recursively and returns the first element, starting with the
        /// given one, whose type equals the given type or derives from it. It returns null when the
        /// root is passed without a match. Each FrameworkElement on the way has its template
        /// applied first.
        /// </summary>
        public static Visual GetAncestorByType(Visual element, Type type)
        {
            if (element == null) return null;
            if (element.GetType() == type || element.GetType().IsSubclassOf(type)) return element;
            if (element is FrameworkElement) (element as FrameworkElement).ApplyTemplate();
            return GetAncestorByType(VisualTreeHelper.GetParent(element) as Visual, type);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The click handler is hooked only when the template supplies a PART_Header that is a
            // Button; other templates get no header click behaviour.
            if (GetTemplateChild("PART_Header") is Button headerButton)
            {
                headerButton.Click += HeaderButton_Click;
            }

            // The first visual state always matches IsExpanded without animation, so a control
            // created already expanded does not animate open when it loads.
            OnAnimationChanged(false);
        }

        /// <summary>
        /// Maps the pair (animated, IsExpanded) to one of four state names. For example, collapsing
        /// with animation on goes to "Collapsed", and collapsing with animation off goes to
        /// "CollapsedWithoutAnimation".
        /// </summary>
        private void OnAnimationChanged(bool isAnimated)
        {
            if (isAnimated)
            {
                if (IsExpanded == true)
                {
                    VisualStateManager.GoToState(this, "Expanded", false);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Collapsed", false);
                }
            }
            else
            {
                if (IsExpanded == true)
                {
                    VisualStateManager.GoToState(this, "ExpandedWithoutAnimation", false);
                }
                else
                {
                    VisualStateManager.GoToState(this, "CollapsedWithoutAnimation", false);
                }
            }
        }


        private void HeaderButton_Click(object sender, RoutedEventArgs e)
        {
            // ClickedCommand runs before the Click event is raised, so command handlers see the
            // click first.
            if (ClickedCommand != null && ClickedCommand.CanExecute(Header))
            {
                ClickedCommand.Execute(Header);
            }

            Click?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Click;



        protected override void OnExpanded()
        {
            // The base call raises the Expanded event and with it the command and list updates,
            // before the visual state changes.
            base.OnExpanded();
            OnAnimationChanged(StyleService.GetIsAnimated(this));
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            OnAnimationChanged(StyleService.GetIsAnimated(this));
        }

        public ICommand ExpandedCommand { get => (ICommand)GetValue(ExpandedCommandProperty); set => SetValue(ExpandedCommandProperty, value); }
        public ICommand ClickedCommand { get => (ICommand)GetValue(ClickedCommandProperty); set => SetValue(ClickedCommandProperty, value); }
        public ICommand CollapsedCommand { get => (ICommand)GetValue(CollapsedCommandProperty); set => SetValue(CollapsedCommandProperty, value); }
        public bool IsClickable { get => (bool)GetValue(IsClickableProperty); set => SetValue(IsClickableProperty, value); }
    }
}
