using System.Windows;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// Keeps an expander's expanded state in step with the state stored by the enclosing
    /// GroupedListView, keyed by GroupName.
    /// </summary>
    public class PersistGroupExpandedStateBehavior : Microsoft.Xaml.Behaviors.Behavior<ClickableExpander>
    {
        private GroupedListView glvControl = null;
        /// <summary>
        /// Reentrancy guard. It is set while this behavior changes state, so the resulting
        /// Expanded, Collapsed or change events do not echo back.
        /// </summary>
        private bool isUpdating = false;

        public PersistGroupExpandedStateBehavior() { }

        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(object), typeof(PersistGroupExpandedStateBehavior), new PropertyMetadata(null));
        public object GroupName
        {
            get { return GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }


        protected override void OnAttached()
        {
            base.OnAttached();

            // Attached during template loading, the expander is not in the visual tree yet, so
            // the list view is looked for, and the stored state restored, once it is loaded.
            if (!AssociatedObject.IsLoaded && FindGroupedListView() == null)
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                return;
            }

            // The stored state is restored before the handlers are attached, so the restore itself
            // is not written back to the list view.
            bool? isExpanded = GetIsExpanded();

            if (isExpanded != null)
            {
                AssociatedObject.IsExpanded = isExpanded.Value;
            }

            AssociatedObject.Expanded  += Expanded;
            AssociatedObject.Collapsed += Collapsed;
            AssociatedObject.Click     += AssociatedObject_Click;
        }

        protected override void OnDetaching()
        {

            AssociatedObject.Loaded    -= AssociatedObject_Loaded;
            AssociatedObject.Expanded  -= Expanded;
            AssociatedObject.Collapsed -= Collapsed;
            AssociatedObject.Click     -= AssociatedObject_Click;
            if (glvControl != null)
                glvControl.CollapsedGroupsChanged -= new RoutedPropertyChangedEventHandler<string>(this.OnCollapsedGroupsChanged);
            // A later attach finds its own list view and subscribes to it again.
            glvControl = null;
            base.OnDetaching();
        }

        /// <summary>
        /// Walks the visual tree upward from the expander, so the expander must be inside a
        /// GroupedListView when attached or, if not yet in the visual tree then, when loaded.
        /// </summary>
        private GroupedListView FindGroupedListView()
        {
            DependencyObject ucp = AssociatedObject;
            while ((ucp != null) && !(ucp is GroupedListView))
            {
                ucp = VisualTreeHelper.GetParent(ucp);
            }
            if (ucp == null) return null;
            return ucp as GroupedListView;
        }
        /// <summary>
        /// Finds and caches the list view on the first call after attaching and subscribes to its
        /// changes once. Null means no stored state for this group.
        /// </summary>
        private bool? GetIsExpanded()
        {
            if (glvControl==null)
            {
                glvControl = FindGroupedListView();

                if(glvControl ==null)
                {
                    throw new System.Exception("EEEERRRROORRRRRRRRR");
                }

                // OnDetaching removes this subscription again.
                glvControl.CollapsedGroupsChanged += new RoutedPropertyChangedEventHandler<string>(this.OnCollapsedGroupsChanged);
            }
            return glvControl.InCollapsedGroups(this.GroupName as string);
        }

        private void OnCollapsedGroupsChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            bool? isExpanded = GetIsExpanded();
            // Skips changes caused by this behavior's own UpdateGroupState, which would otherwise
            // set IsExpanded back while it is being changed.
            if (!isExpanded.HasValue || this.isUpdating)
            {
                return;
            }
            this.isUpdating = true;
            this.AssociatedObject.IsExpanded = isExpanded.Value;
            this.isUpdating = false;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e) { AssociatedObject.Loaded -= AssociatedObject_Loaded; OnAttached(); }
        private void Collapsed(object sender, RoutedEventArgs e) { UpdateGroupState(false); }
        private void Expanded(object sender, RoutedEventArgs e) {  UpdateGroupState(true);}
        private void AssociatedObject_Click(object sender, System.EventArgs e) { glvControl.ClickGroup(GroupName as string); }
        /// <summary>
        /// The parameter is true for expand and false for collapse.
        /// </summary>
        private void UpdateGroupState(bool expand)
        {
            if (isUpdating)return;
            isUpdating = true;
            if (expand) glvControl.ExpandGroup(GroupName as string);
            else       glvControl.CollapseGroup(GroupName as string);
            isUpdating = false;
        }
    }

}
