using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace Calretec.WinUI.LibraryNavigation;

/// <summary>
/// The navigation tree's TreeViewItem.
///
/// Caption rows refuse pointer, tap and key handling outright, so the item never enters its
/// hover or pressed states; other rows flip <see cref="IsCaption"/> to False and keep the normal
/// behaviour.
/// </summary>
public sealed class NavigationRowItem : TreeViewItem
{
    /// <summary>
    /// The derived type would otherwise look for a style keyed by its own type and get no default
    /// template.
    /// </summary>
    public NavigationRowItem()
    {
        // Keep the standard TreeViewItem style.
        DefaultStyleKey = typeof(TreeViewItem);
    }

    /// <summary>True while this container hosts a caption row.</summary>
    public static readonly DependencyProperty IsCaptionProperty =
        DependencyProperty.Register(nameof(IsCaption), typeof(bool), typeof(NavigationRowItem),
            new PropertyMetadata(false));

    /// <summary>
    /// The value is set per container. Since containers are recycled, it has to be set again each
    /// time a row is bound.
    /// </summary>
    public bool IsCaption
    {
        get => (bool)GetValue(IsCaptionProperty);
        set => SetValue(IsCaptionProperty, value);
    }

    // A refused event is not marked Handled, so it keeps bubbling to the TreeView and beyond.
    protected override void OnPointerEntered(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerEntered(e); }
    /// <summary>
    /// Skipping the base handlers keeps the visual state from leaving Normal, so a caption never
    /// shows hover or pressed.
    /// </summary>
    protected override void OnPointerExited(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerExited(e); }
    protected override void OnPointerMoved(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerMoved(e); }
    protected override void OnPointerPressed(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerPressed(e); }
    protected override void OnPointerReleased(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerReleased(e); }
    protected override void OnPointerCanceled(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerCanceled(e); }
    protected override void OnPointerCaptureLost(PointerRoutedEventArgs e) { if (!IsCaption) base.OnPointerCaptureLost(e); }
    /// <summary>
    /// Taps and double taps are refused as well, so a caption cannot be selected or expanded by
    /// touch.
    /// </summary>
    protected override void OnTapped(TappedRoutedEventArgs e) { if (!IsCaption) base.OnTapped(e); }
    protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e) { if (!IsCaption) base.OnDoubleTapped(e); }
    /// <summary>
    /// Only KeyDown is refused, and key-up events still reach the base class.
    /// </summary>
    protected override void OnKeyDown(KeyRoutedEventArgs e) { if (!IsCaption) base.OnKeyDown(e); }
}
