/*
 * Builds the whole context bar in code, binding each element by property name to a
 * ContextBarViewModel that is also the DataContext. A stack panel holds the title, then a row of
 * subtitle, count, date and location lines. A last row holds the filters, the nested/flat folder
 * selector, the faces/photos selector and the web link, each shown or hidden by a visibility
 * property of the view model. Taps and selection changes of the selectors go to the view model's
 * handlers.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI
{
    /// <summary>
    /// The bar over the thumbnails: title, subtitle, count, dates and place of what is shown, the
    /// filters, the nested/flat folder switch, the faces view switch and the web album link.
    /// </summary>
    public sealed class ContextBar : UserControl
    {
        public ContextBar()
        {
            // The ViewModel initializer runs before this body, so it is set here. It becomes the
            // DataContext before any binding below is added.
            DataContext = ViewModel;
            // Gives the view model a reference back to this control.
            ViewModel.View = this;
            var vm = ViewModel;

            var title = new TextBlock { Style = (Style)Application.Current.Resources["SubtitleTextBlockStyle"] }
                .Bind(TextBlock.TextProperty, nameof(vm.TitleText))
                .Bind(TextBlock.ForegroundProperty, nameof(vm.SelectionBrush));
            var lines = BarBuilder.Row(
                new TextBlock().Bind(TextBlock.TextProperty, nameof(vm.SubTitleText)),
                new TextBlock().Bind(TextBlock.TextProperty, nameof(vm.CountText)),
                new TextBlock().Bind(TextBlock.TextProperty, nameof(vm.DateText)),
                new TextBlock().Bind(TextBlock.TextProperty, nameof(vm.LocationText)));

            FilterControl = new Filter().Bind(VisibilityProperty, nameof(vm.SubpanelFilterVisibility));
            HolidayFilterControl = new FilterHoliday().Bind(VisibilityProperty, nameof(vm.SubpanelFilterHolidayVisibility));

            // The two items share one Tapped handler, and only their Tag values, nested and flat,
            // tell them apart.
            FirstSelectorItem = new SelectorBarItem { Text = ResourceStrings.Thumbview.Nested_short, Tag = "nested" };
            SecondSelectorItem = new SelectorBarItem { Text = ResourceStrings.Thumbview.Flat_short, Tag = "flat" };
            FirstSelectorItem.Tapped += vm.OnFoldersLayoutTapped;
            SecondSelectorItem.Tapped += vm.OnFoldersLayoutTapped;
            var folders = new SelectorBar().Bind(VisibilityProperty, nameof(vm.SubpanelFolderVisibility));
            folders.Items.Add(FirstSelectorItem);
            folders.Items.Add(SecondSelectorItem);

            SecondarySelectorBar = new SelectorBar().Bind(VisibilityProperty, nameof(vm.SubpanelFacesVisibility));
            // The faces item starts selected.
            SecondarySelectorBar.Items.Add(new SelectorBarItem { Text = ResourceStrings.Tree.Faces, Tag = "faces", IsSelected = true });
            SecondarySelectorBar.Items.Add(new SelectorBarItem { Text = ResourceStrings.Tree.Photos, Tag = "photos" });
            // This selector reports through SelectionChanged, unlike the folder items, which
            // report taps.
            SecondarySelectorBar.SelectionChanged += vm.OnFacesViewModeChanged;

            var link = new HyperlinkButton()
                .Bind(ContentControl.ContentProperty, nameof(vm.UrlText))
                .Bind(HyperlinkButton.NavigateUriProperty, nameof(vm.UrlHref))
                .Bind(VisibilityProperty, nameof(vm.SubpanelWebalbumUploaded));

            var panel = new StackPanel { Margin = new Thickness(12, 6, 12, 6), Spacing = 2 };
            panel.Children.Add(title);
            panel.Children.Add(lines);
            // Sub-panels whose bound visibility is collapsed take no room in this row.
            panel.Children.Add(BarBuilder.Row(FilterControl, HolidayFilterControl, folders, SecondarySelectorBar, link));
            Content = panel;
        }

        public ContextBarViewModel ViewModel { get; } = new();

        public Filter FilterControl { get; }

        public FilterHoliday HolidayFilterControl { get; }

        public SelectorBarItem FirstSelectorItem { get; }

        public SelectorBarItem SecondSelectorItem { get; }

        public SelectorBar SecondarySelectorBar { get; }
    }
}
