/*
 * Lays out Control children so that neighbours overlap by one unit. Each child that is not the
 * first visible one gets a negative margin on its leading edge: the left edge when Orientation is
 * Horizontal, the top edge otherwise. A child is processed when it is added if it is already
 * loaded, or else on its first Loaded event. Its original margin goes into savedMargins first and
 * is restored when the child is removed. Corner radii for the first and last visible children are
 * derived from GetOldCornerRadius(Control) and passed to SetOldCornerRadius(Control, ...). Only
 * the child being added is processed, so siblings keep what was applied when they loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class GroupStackPanel : StackPanel
{
    public GroupStackPanel()
    {
    }

    /// <summary>
    /// Keyed by child element and held per panel, so each control is recorded once while it is a
    /// child; adding an already-recorded control again would throw in Dictionary.Add.
    /// </summary>
    private Dictionary<UIElement, Thickness> savedMargins = new Dictionary<UIElement, Thickness>();

    private Dictionary<UIElement, CornerRadius> savedCornerRadii = new Dictionary<UIElement, CornerRadius>();

    public static readonly DependencyProperty OldMarginProperty = DependencyProperty.RegisterAttached("OldMargin", typeof(Thickness), typeof(GroupStackPanel),
            new UIPropertyMetadata(new Thickness(), OnOldMarginChanged));

    public static readonly DependencyProperty OldCornerRadiusProperty = DependencyProperty.RegisterAttached("OldCornerRadius", typeof(CornerRadius), typeof(GroupStackPanel),
            new UIPropertyMetadata(new CornerRadius(), OnOldCornerRadiusChanged));

    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
    {
        base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        // Children that are not Controls, such as plain panels, are ignored and keep their
        // margins.
        if (visualAdded != null && visualAdded is Control)
        {
            Control control = visualAdded as Control;
            // An unloaded control is deferred to its Loaded event, and
            // HandleNewControlOnOtherControls unsubscribes from that event after one run.
            if (control.IsLoaded)
                HandleControlOnOtherControls(control);
            else
                control.Loaded += HandleNewControlOnOtherControls;
        }
        if (visualRemoved == null || !(visualRemoved is Control))
            return;
        Control removedControl = visualRemoved as Control;
        // Detaching here stops a control that is removed before it loads from being processed
        // later for a panel it no longer belongs to.
        removedControl.Loaded -= HandleNewControlOnOtherControls;
        // Only a recorded control has its margin restored; one removed before loading keeps
        // whatever margin it has. Remove on a missing key does nothing.
        if (savedMargins.TryGetValue(removedControl, out Thickness margin))
            removedControl.Margin = margin;
        savedMargins.Remove(removedControl);
        savedCornerRadii.Remove(removedControl);
    }

    private CornerRadius GetOldCornerRadius(Control item)
    {
        return default;
    }

    private void SetOldCornerRadius(Control item, CornerRadius value)
    {
    }

    private bool IsFirstVisibleItem(Control item)
    {
        // IndexOf gives -1 for a control that is not a child, so the loop is skipped and the
        // control counts as first. Collapsed and Hidden siblings are both passed over.
        int index = Children.IndexOf(item);
        for (int i = 0; i < index; i++)
        {
            if (Children[i].Visibility == Visibility.Visible)
                return false;
        }
        return true;
    }

    private bool IsLastVisibleItem(Control item)
    {
        // Scans the children after the control. With children [A visible, B collapsed, C visible],
        // B is not last because C is visible.
        int start = Children.IndexOf(item) + 1;
        for (int i = start; i < Children.Count; i++)
        {
            if (Children[i].Visibility == Visibility.Visible)
                return false;
        }
        return true;
    }

    private void HandleControlOnOtherControls(Control control)
    {
        // With a Control argument this call binds to the private instance overload, not to the
        // static DependencyObject accessor.
        CornerRadius oldCornerRadius = GetOldCornerRadius(control);
        savedMargins.Add(control, control.Margin);
        savedCornerRadii.Add(control, oldCornerRadius);
        // The first visible control keeps its margin and only its top corners; every later control
        // gets the overlap margin instead.
        if (IsFirstVisibleItem(control))
            SetOldCornerRadius(control, new CornerRadius(oldCornerRadius.TopLeft, oldCornerRadius.TopRight, 0, 0));
        else
        {
            if (Orientation == Orientation.Horizontal)
                control.Margin = new Thickness(-1, 0, 0, 0);
            else
                control.Margin = new Thickness(0, -1, 0, 0);
            // Middle controls stop here with only the margin changed. The last visible one keeps
            // only its bottom corners, given in CornerRadius order: topLeft, topRight,
            // bottomRight, bottomLeft.
            if (!IsLastVisibleItem(control))
                return;
            SetOldCornerRadius(control, new CornerRadius(0, 0, oldCornerRadius.BottomRight, oldCornerRadius.BottomLeft));
        }
    }

    private void HandleNewControlOnOtherControls(object sender, RoutedEventArgs e)
    {
        Control control = (Control)sender;
        // Unsubscribing before handling means a control is processed once per subscription even if
        // it loads again.
        control.Loaded -= HandleNewControlOnOtherControls;
        HandleControlOnOtherControls(control);
    }

    public static Thickness GetOldMargin(DependencyObject obj)
    {
        return (Thickness)obj.GetValue(OldMarginProperty);
    }

    public static void SetOldMargin(DependencyObject obj, Thickness value)
    {
        obj.SetValue(OldMarginProperty, value);
    }

    private static void OnOldMarginChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
    }

    public static CornerRadius GetOldCornerRadius(DependencyObject obj)
    {
        return (CornerRadius)obj.GetValue(OldCornerRadiusProperty);
    }

    public static void SetOldCornerRadius(DependencyObject obj, CornerRadius value)
    {
        obj.SetValue(OldCornerRadiusProperty, value);
    }

    private static void OnOldCornerRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
    }
}
