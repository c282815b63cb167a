/*
 * Provides a filter dropdown whose toggle menu items pick favorites, edited items, photos, videos
 * and file-format groups. Each click runs MenuItem_Click, which first brings the two "all" toggles
 * in line with the specific toggles. It then folds the checked items into a FilterOption flag set
 * on the view model's filter, copies the filter's title to the view model, updates bindings and
 * passes the filter to DataContext.Instance.ChangeFilter. BackColor and ForeColor read the same
 * filter to highlight the control while any flag is set.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic.Models;
using uCoreServices;

namespace Calretec.WinUI;

public sealed partial class Filter : UserControl
{
    public Filter()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Holds the filter state that the color properties read and that every click rewrites; it is
    /// created once per control.
    /// </summary>
    readonly FilterViewModel viewModel = new FilterViewModel();
    public FilterViewModel ViewModel => this.viewModel;
    readonly String FILTERALL_TOOLTIP = ResourceStrings.Thumbview.All_items;
    readonly String FILTERDATES_TOOLTIP = ResourceStrings.Tree.Favorites;
    readonly String FILTEREDITED_TOOLTIP = ResourceStrings.Thumbview.Edited;
    readonly String FILTERPHOTOS_TOOLTIP = ResourceStrings.Thumbview.Photos;
    readonly String FILTERVIDEOS_TOOLTIP = ResourceStrings.Thumbview.Videos;
    readonly String FILTERFILTERBY_TOOLTIP = ResourceStrings.Filter.Filter_By;
    readonly String FILTERALLTYPES_TOOLTIP = ResourceStrings.Filter.File_types;
    readonly String FILTERALL_TEXT = ResourceStrings.Filter.All;
    readonly String FILTERBASIC_TEXT = ResourceStrings.Filter.Basic_formats;
    readonly String FILTERRAW_TEXT = ResourceStrings.Filter.RAW_formats;
    readonly String FILTERHEIC_TEXT = ResourceStrings.Filter.HEIC_formats;

    public SolidColorBrush BackColor 
    {
        get
        {
            // FilterOption.None means no restriction, so any set flag gives the accent highlight;
            // each read builds a new brush.
            if (this.ViewModel.filter.Filter != FilterOption.None)
                return new SolidColorBrush(Theme.Current.AccentFillColorSelectedTextBackgroundBrush);
            else
                return new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        }
    }

    public SolidColorBrush ForeColor
    {
        get
        {
            if (this.ViewModel.filter.Filter != FilterOption.None)
                return new SolidColorBrush(Theme.Current.TextOnAccentFillColorPrimaryBrush);
            else
                return new SolidColorBrush(Theme.Current.TextFillColorPrimaryBrush);
        }   
    }


    void MenuItem_Click(Object sender, RoutedEventArgs e)
    {
        ToggleMenuFlyoutItem? menuItem = (ToggleMenuFlyoutItem)sender;
        if (menuItem == (this.menuAllItems))
        {
            // Choosing "all items" clears every specific toggle, the format ones included, and
            // leaves "all file types" checked.
            this.menu5Stars.IsChecked = this.menuEdited.IsChecked = this.menuPhotos.IsChecked = this.menuVideos.IsChecked = this.menuFileTypesBasic.IsChecked = this.menuFileTypesRAW.IsChecked = this.menuFileTypesHeic.IsChecked = false;
            this.menuFileTypesAll.IsChecked = true;
        }
        else if (menuItem == menuFileTypesAll)
        {
            this.menuFileTypesBasic.IsChecked = this.menuFileTypesRAW.IsChecked = this.menuFileTypesHeic.IsChecked = false;
            this.menuFileTypesAll.IsChecked = true;
        }
        else if (menuItem.Tag != null && menuItem.Tag.ToString().StartsWith("FilterByFileType"))
        {
            // For format items, each "all" toggle is checked only when none of the toggles it
            // covers is checked. For example, unchecking the last of Basic, RAW and HEIC checks
            // "all file types" again.
            this.menuAllItems.IsChecked = !(this.menu5Stars.IsChecked || this.menuEdited.IsChecked || this.menuPhotos.IsChecked || this.menuVideos.IsChecked || this.menuFileTypesBasic.IsChecked || this.menuFileTypesRAW.IsChecked|| this.menuFileTypesHeic.IsChecked);
            this.menuFileTypesAll.IsChecked = !(this.menuFileTypesBasic.IsChecked || this.menuFileTypesRAW.IsChecked|| this.menuFileTypesHeic.IsChecked);
        }

        // The conditional operator binds looser than |, so a checked "all items" gives None
        // outright. Otherwise each checked item adds its flag; Photos and RAW, for example, give
        // Photos | RAW.
        this.ViewModel.filter.Filter = (this.menuAllItems.IsChecked ? FilterOption.None : (this.menu5Stars.IsChecked ? FilterOption.Favorites : FilterOption.None)
        | (this.menuEdited.IsChecked ? FilterOption.Edited : FilterOption.None)
        | (this.menuPhotos.IsChecked ? FilterOption.Photos : FilterOption.None)
        | (this.menuVideos.IsChecked ? FilterOption.Videos : FilterOption.None)
        | (this.menuFileTypesBasic.IsChecked ? FilterOption.Basic : FilterOption.None)
        | (this.menuFileTypesRAW.IsChecked ? FilterOption.RAW : FilterOption.None)
        | (this.menuFileTypesHeic.IsChecked ? FilterOption.Heic : FilterOption.None));

        // Clears the three format bits whenever "all file types" is checked, so the format group
        // then adds no restriction.
        if (this.menuFileTypesAll.IsChecked)
            this.ViewModel.filter.Filter = this.ViewModel.filter.Filter & ~FilterOption.Basic & ~FilterOption.RAW & ~FilterOption.Heic;

        
        this.ViewModel.FilterTitle = this.ViewModel.filter.Title;
        // Re-evaluates the compiled bindings, because the color properties raise no change
        // notification of their own.
        this.Bindings.Update();
        
        uCoreServices.DataContext.Instance.ChangeFilter(this.ViewModel.filter);
    }
}
