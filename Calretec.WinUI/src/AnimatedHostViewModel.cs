/*
 * Holds layout state for a right panel and a lower panel; CommunityToolkit's generator turns each
 * field into a public property that raises change notifications for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;

namespace Calretec.WinUI;

public partial class AnimatedHostViewModel: ObservableObject
{
    #region Right

    /// <summary>
    /// Left at its default, Visible, so the right panel starts shown.
    /// </summary>
    [ObservableProperty] private Visibility rightPanelVisibility;
    [ObservableProperty] private GridLength rightPanelWidth = new GridLength(200);
    [ObservableProperty] private int rightPanelMaxWidth;

    #endregion

    #region Low

    /// <summary>
    /// The lower panel starts hidden, unlike the right one.
    /// </summary>
    [ObservableProperty] private Visibility lowPanelVisibility = Visibility.Collapsed;
    [ObservableProperty] private GridLength lowPanelHeight = new GridLength(150);
    [ObservableProperty] private int lowPanelMaxHeight = 10000;

    #endregion
}
