/*
 * Extends ListView for an ICollectionView with groups, and keeps which groups are collapsed as a
 * semicolon-separated name list in CollapsedGroups. OnApplyTemplate must run first: it finds the
 * template's scroll viewer and the floating header expander, measures that header's height, and
 * adds GroupStyleProp to GroupStyle. As the list scrolls, the floating header shows the topmost
 * group, mirrors its collapsed state, and is pushed up as the next group's header approaches.
 * Expanding or collapsing through that header edits CollapsedGroups, and in solo mode
 * UpdateSoloState rewrites the list so that only one group stays expanded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls;

public class GroupedListView : ListView
{
    static GroupedListView()
    {
        // The empty-string default keeps the Split and Contains calls on CollapsedGroups from
        // seeing null, unless a caller assigns null.
        CollapsedGroupsProperty = DependencyProperty.Register(nameof(CollapsedGroups), typeof(string), typeof(GroupedListView),
            new PropertyMetadata(string.Empty, OnCollapsedGroupsChanged));
        IsInSoloModeProperty = DependencyProperty.Register(nameof(IsInSoloMode), typeof(bool), typeof(GroupedListView),
            new PropertyMetadata(false, OnIsInSoloModeChanged));
        IsAnimatedProperty = DependencyProperty.Register(nameof(IsAnimated), typeof(bool), typeof(GroupedListView),
            new PropertyMetadata(true, OnIsAnimatedChanged));
        GroupStylePropProperty = DependencyProperty.Register(nameof(GroupStyleProp), typeof(GroupStyle), typeof(GroupedListView),
            new PropertyMetadata(null, OnGroupStylePropChanged));
        // FadeLength and ShadowLength are written on every scroll by OnItemsListScrollChanged;
        // these are only their starting values.
        FadeFactorProperty = DependencyProperty.Register(nameof(FadeFactor), typeof(double), typeof(GroupedListView), new PropertyMetadata(1.0, OnFadeFactorChanged));
        FadeLengthProperty = DependencyProperty.Register(nameof(FadeLength), typeof(double), typeof(GroupedListView), new PropertyMetadata(30.0, OnFadeLengthChanged));
        ShadowLengthProperty = DependencyProperty.Register(nameof(ShadowLength), typeof(double), typeof(GroupedListView), new PropertyMetadata(10.0, OnShadowLengthChanged));
        DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupedListView), new FrameworkPropertyMetadata(typeof(GroupedListView)));
    }

    public GroupedListView()
    {
    }

    private bool inProgress;

    public event RoutedPropertyChangedEventHandler<string> CollapsedGroupsChanged;

    public static readonly DependencyProperty CollapsedGroupsProperty;

    public string CollapsedGroups
    {
        get { return (string)GetValue(CollapsedGroupsProperty); }
        set { SetValue(CollapsedGroupsProperty, value); }
    }

    private static void OnCollapsedGroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnCollapsedGroupsChanged((string)e.OldValue, (string)e.NewValue);
    }

    /// <summary>
    /// Raised after every change of CollapsedGroups, including those made by UpdateSoloState and by
    /// the collapse and expand helpers.
    /// </summary>
    protected virtual void OnCollapsedGroupsChanged(string oldValue, string newValue)
    {
        if (CollapsedGroupsChanged == null) return;
        CollapsedGroupsChanged(this, new RoutedPropertyChangedEventArgs<string>(oldValue, newValue));
    }

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);
        // A new source brings a new set of groups, so the solo choice is recomputed for it.
        UpdateSoloState();
    }

    #region Mouse wheel handling

    /// <summary>
    /// Once the template's scroll viewer exists, every wheel step moves a fixed 48 units; only the
    /// sign of Delta is used.
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        if (scrollViewer != null)
        {
            if (e.Delta < 0)
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 48);
            else
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 48);
            // Marking the preview event handled stops the ScrollViewer from also scrolling by its
            // own amount.
            e.Handled = true;
        }
        base.OnPreviewMouseWheel(e);
    }

    #endregion

    #region Solo mode

    public static readonly DependencyProperty IsInSoloModeProperty;

    public bool IsInSoloMode
    {
        get { return (bool)GetValue(IsInSoloModeProperty); }
        set { SetValue(IsInSoloModeProperty, value); }
    }

    private static void OnIsInSoloModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnIsInSoloModeChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    protected virtual void OnIsInSoloModeChanged(bool oldValue, bool newValue)
    {
        UpdateSoloState();
    }

    private List<string> GetGroupNames()
    {
        var groupNames = new List<string>();
        ICollectionView collectionView = ItemsSource as ICollectionView;
        if (collectionView != null && collectionView.Groups != null)
            foreach (var group in collectionView.Groups)
            {
                // Group objects are read through reflection of a property named "Name". Names that
                // are null or not strings are skipped.
                string name = group.GetType().GetProperty("Name").GetValue(group, null) as string;
                if (name != null) groupNames.Add(name);
            }
        return groupNames;
    }

    private void UpdateSoloState(string clickedName = null)
    {
        // GroupStyle.Count is 1 only after OnApplyTemplate has added GroupStyleProp, so solo state
        // is not applied before the template is.
        if (!IsInSoloMode || GroupStyle.Count != 1 || !(ItemsSource is ICollectionView))
            return;
        List<string> groupNames = GetGroupNames();
        // The group to keep open is the clicked one if given, otherwise the first group whose name
        // does not occur in the CollapsedGroups text, otherwise the first group. For groups A, B,
        // C with "A" collapsed and no click, B stays open and the list becomes "A;C".
        string expandedGroupName = groupNames.FirstOrDefault(IsNotInCollapsedText);
        if (!String.IsNullOrEmpty(clickedName))
            groupNames.Remove(clickedName);
        else
        if (!String.IsNullOrEmpty(expandedGroupName))
            groupNames.Remove(expandedGroupName);
        else
        if (groupNames.Count > 0)
            groupNames.RemoveAt(0);
        // With no groups, this writes an empty string.
        CollapsedGroups = String.Join(";", groupNames);
    }

    #endregion
    #region Animated mode

    public static readonly DependencyProperty IsAnimatedProperty;

    public bool IsAnimated
    {
        get { return (bool)GetValue(IsAnimatedProperty); }
        set { SetValue(IsAnimatedProperty, value); }
    }

    private static void OnIsAnimatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnIsAnimatedChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    protected virtual void OnIsAnimatedChanged(bool oldValue, bool newValue)
    {
    }

    #endregion
    #region GroupListView GroupStyle

    public static readonly DependencyProperty GroupStylePropProperty;

    public GroupStyle GroupStyleProp
    {
        get { return (GroupStyle)GetValue(GroupStylePropProperty); }
        set { SetValue(GroupStylePropProperty, value); }
    }

    private static void OnGroupStylePropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnGroupStylePropChanged((GroupStyle)e.OldValue, (GroupStyle)e.NewValue);
    }

    protected virtual void OnGroupStylePropChanged(GroupStyle oldValue, GroupStyle newValue)
    {
    }

    #endregion

    /// <summary>
    /// Template part "ItemsListScrollViewer"; it is null when the template lacks the part, and then
    /// scroll and wheel handling are off.
    /// </summary>
    private ScrollViewer scrollViewer;

    private ClickableExpander listViewHeader;

    /// <summary>
    /// Height of the floating header holding one line of text, measured in OnApplyTemplate and used
    /// to push the header up.
    /// </summary>
    private double listHeaderHeight;

    #region Implementation of custom controls

    public override void OnApplyTemplate()
    {
        // Detaching from the previous scroll viewer keeps a re-applied template from leaving a
        // handler on the old one.
        if (scrollViewer != null)
            scrollViewer.ScrollChanged -= OnItemsListScrollChanged;

        base.OnApplyTemplate();

        scrollViewer = GetTemplateChild("ItemsListScrollViewer") as ScrollViewer;
        listViewHeader = GetTemplateChild("HeaderExpander") as ClickableExpander;

        if (scrollViewer != null)
            scrollViewer.ScrollChanged += OnItemsListScrollChanged;

        // Calculate size of a "empty" header 
        if (listViewHeader != null)
        {
            // Measuring with placeholder text under a 300 by 100 constraint gives the height of a
            // one-line header. The header is then cleared until scrolling assigns a group name.
            listViewHeader.Header = "__default_group__";
            listViewHeader.Measure(new Size(300, 100));
            listHeaderHeight = listViewHeader.DesiredSize.Height;
            listViewHeader.Header = null;

            listViewHeader.Expanded += HandleExpanded;
            listViewHeader.Collapsed += HandleCollapsed;
            listViewHeader.Click += HandleClickGroup;
        }

        // Solo mode depends on this style being the only entry in GroupStyle.
        GroupStyle.Add(GroupStyleProp);

        UpdateSoloState();
    }

    /// <summary>
    /// Set while the scroll handler syncs IsExpanded, so HandleExpanded and HandleCollapsed do not
    /// write that sync back into CollapsedGroups.
    /// </summary>
    bool internalChange;

    private void HandleExpanded(object sender, RoutedEventArgs e)
    {
        if (internalChange) return;
        this.ExpandGroupInternal(listViewHeader.Header as string);
    }

    private void HandleCollapsed(object sender, RoutedEventArgs e)
    {
        if (internalChange) return;
        this.CollapseGroupInternal(listViewHeader.Header as string);
    }

    private event GroupEventHandler clickGroup;

    public event GroupEventHandler GroupClicked
    {
        add { clickGroup += value; }
        remove { clickGroup -= value; }
    }

    private void HandleClickGroup(object sender, EventArgs e)
    {
        // Copying the delegate before the null test keeps an unsubscribe between the test and the
        // call from causing a null invocation.
        var h = clickGroup;
        if (h != null) h(this, new GroupEventArgs(listViewHeader.Header as string));
    }

    internal bool InCollapsedGroups(string name)
    {
        // Returns true for a null or empty name, or when the name is not an entry of the list.
        // With "A;B", "C" gives true and "A" gives false.
        if (string.IsNullOrEmpty(name)) return true;
        return !CollapsedGroups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(name);
    }

    internal void CollapseGroupInternal(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        // RemoveEmptyEntries turns an empty string into an empty list and drops stray separators.
        // Rejoining therefore writes a tidy list: adding "B" to "A;" gives "A;B".
        List<string> groups = new List<string>(CollapsedGroups.Split
            (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        // A name already listed is left alone, so the list holds no duplicates and no change is
        // raised.
        if (groups.Contains(name)) return;
        groups.Add(name);
        CollapsedGroups = String.Join(";", groups);
    }

    internal void ExpandGroupInternal(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        List<string> groups = new List<string>(CollapsedGroups.Split
            (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        if (groups.Contains(name))
        {
            groups.Remove(name);
            CollapsedGroups = String.Join(";", groups);
        }
        // In solo mode, expanding a group collapses all the others, making it the one open group.
        if (IsInSoloMode)
            UpdateSoloState(name);
    }

    public static Visual GetDescendantByType(Visual element, Type type)
    {
        if (element == null)
            return null;

        // Matches the exact type or any subclass of it, and returns the element itself if it
        // matches.
        if (element.GetType() == type || element.GetType().IsSubclassOf(type))
            return element;

        Visual foundElement = null;
        // Applying the template first makes its children exist before they are walked, even for an
        // element not yet shown.
        if (element is FrameworkElement)
            (element as FrameworkElement).ApplyTemplate();

        // The search is depth-first and returns the first match in child order, or null if there
        // is none.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            foundElement = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);

            if (foundElement != null)
                break;
        }

        return foundElement;
    }

    /// <summary>
    /// Returns null with foundGroup null when the group is missing or its container is not generated,
    /// for example while virtualized off-screen.
    /// </summary>
    public Expander GetExpander(string name, out object foundGroup)
    {
        ICollectionView collectionView = this.ItemsSource as ICollectionView;
        if (collectionView != null && collectionView.Groups != null)
            foreach (var group in collectionView.Groups)
                if (group.GetType().GetProperty("Name").GetValue(group, null) as string == name)
                {
                    // The container of the group item is searched for its first Expander. A group
                    // with the same name but no container is passed over and the loop goes on.
                    UIElement container = ItemContainerGenerator.ContainerFromItem(group) as UIElement;
                    if (container != null)
                    {
                        Expander expander = GetDescendantByType(container, typeof(Expander)) as Expander;
                        foundGroup = group;
                        return expander;
                    }
                }
        foundGroup = null;
        return null;
    }

    public void CollapseGroup(string name)
    {
        CollapseGroupInternal(name);
    }

    public void ExpandGroup(string name)
    {
        ExpandGroupInternal(name);
    }

    public void ClickGroup(string name)
    {
        // Raises GroupClicked with the given name without touching the floating header or
        // CollapsedGroups.
        var h = clickGroup;
        if (h != null) h(this, new GroupEventArgs(name));
    }

    #endregion

    #region Dependencies

    public static readonly DependencyProperty FadeFactorProperty;

    public double FadeFactor
    {
        get { return (double)GetValue(FadeFactorProperty); }
        set { SetValue(FadeFactorProperty, value); }
    }

    private static void OnFadeFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnFadeFactorChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnFadeFactorChanged(double oldValue, double newValue)
    {
    }

    public static readonly DependencyProperty FadeLengthProperty;

    public double FadeLength
    {
        get { return (double)GetValue(FadeLengthProperty); }
        set { SetValue(FadeLengthProperty, value); }
    }

    private static void OnFadeLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnFadeLengthChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnFadeLengthChanged(double oldValue, double newValue)
    {
    }

    public static readonly DependencyProperty ShadowLengthProperty;

    public double ShadowLength
    {
        get { return (double)GetValue(ShadowLengthProperty); }
        set { SetValue(ShadowLengthProperty, value); }
    }

    private static void OnShadowLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as GroupedListView).OnShadowLengthChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnShadowLengthChanged(double oldValue, double newValue)
    {
    }

    #endregion

    /// <summary>
    /// Picks the group whose top is nearest to the viewport top without being below it. The next
    /// group's distance then sets how far the floating header is pushed up and how long its fade
    /// is.
    /// </summary>
    private void OnItemsListScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        ICollectionView collectionView = ItemsSource as ICollectionView;
        if (scrollViewer == null || listViewHeader == null || collectionView == null || collectionView.Groups == null) return;

        double offset;
        object topGroup = null;
        double topOffset = 0;
        double dh = 0;
        foreach (var group in collectionView.Groups)
        {
            UIElement container = ItemContainerGenerator.ContainerFromItem(group) as UIElement;
            if (container != null)
            {
                // The container's Y offset relative to the scroll viewer; it is negative once the
                // group's top has scrolled above the viewport.
                offset = (((container).TransformToAncestor(scrollViewer) as MatrixTransform).Matrix.OffsetY);
                // The first generated container always starts as topGroup; later ones replace it
                // while their offset lies between the current topOffset and 0.
                if (topGroup == null || offset > topOffset && offset <= 0)
                {
                    topGroup = group;
                    topOffset = offset;
                    // The fade grows with how far the top group has scrolled past, up to 30. A
                    // topOffset of -12 gives 12 and a ShadowLength of 4; -50 gives 30 and 10.
                    FadeLength = Math.Min(30, -topOffset);
                    ShadowLength = FadeLength/3;
                }
                else if (topGroup != null)
                {
                    // The first group that does not replace topGroup is the next one below, and
                    // the loop ends there. With listHeaderHeight 24, d is 22. An offset of 10
                    // pushes the header up by 12 with no fade. An offset of 40 gives a fade of 18.
                    // An offset of 60 falls back to the top-group rule.
                    double d = listHeaderHeight - 2;
                    if (offset < d)
                    {
                        dh = -(d - offset);
                        FadeLength = 0;
                    }
                    else
                        FadeLength = offset >= d + 30 ? Math.Min(30, -topOffset) : offset - d;
                    ShadowLength = FadeLength / 3;
                    break;
                }
            }
        }
        // No generated container means no group is in view, so the header keeps its last state.
        if (topGroup == null) return;
        {
            string name = topGroup.GetType().GetProperty("Name").GetValue(topGroup, null) as string;
            listViewHeader.Header = name;
            // The flag brackets only the IsExpanded write, the one assignment that raises Expanded
            // or Collapsed.
            internalChange = true;
            // Groups without a name are shown expanded.
            listViewHeader.IsExpanded = string.IsNullOrEmpty(name) || !CollapsedGroups.Contains(name);
            // At offset 0 the first group's own header is in view, so the floating one is Hidden,
            // which keeps its layout slot.
            listViewHeader.Visibility = e.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
            internalChange = false;
            // dh stays 0 unless a next group is closer than the header height.
            listViewHeader.RenderTransform = new TranslateTransform(0, dh);
        }
    }

    /// <summary>
    /// Tests the raw CollapsedGroups text with string.Contains, instead of splitting it into
    /// entries as InCollapsedGroups does.
    /// </summary>
    private bool IsNotInCollapsedText(string name)
    {
        return !CollapsedGroups.Contains(name);
    }
}
