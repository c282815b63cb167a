/*
 * Provides a holiday filter dropdown whose toggle menu items choose which holiday groups are
 * shown. Every click copies the five group toggles into the view model's filter and passes it to
 * DataContext.Instance.HolidaysFilterChange. BackColor and ForeColor highlight the control
 * whenever the filter's All is false.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic.Models;

namespace Calretec.WinUI;

public sealed partial class FilterHoliday : UserControl
{
    public FilterHoliday()
    {
        this.InitializeComponent();
    }

    readonly FilterHolidayViewModel viewModel = new();
    public FilterHolidayViewModel ViewModel => this.viewModel;

    readonly String FILTERHOLIDAY_TOOLTIP = ResourceStrings.Tree.Holidays;
    readonly String FILTERALLHOLIDAY_TEXT = ResourceStrings.Holidays.Show;
    readonly String FILTERHOLIDAYCHRISTIAN_TEXT = ResourceStrings.Holidays.Christian;
    readonly String FILTERHOLIDAYHALLOWEEN_TEXT = ResourceStrings.Holidays.Halloween;
    readonly String FILTERHOLIDAYHEBREW_TEXT = ResourceStrings.Holidays.Hebrew;
    readonly String FILTERHOLIDAYUS_TEXT = ResourceStrings.Holidays.US_National;
    readonly String FILTERHOLIDAYVALENTINE_TEXT = ResourceStrings.Holidays.Valentine;
    readonly String FILTERHOLIDAYMISCELANOUS_TEXT = ResourceStrings.Holidays.Miscelanous;

    public SolidColorBrush BackColor
    {
        get
        {
            // Highlights the control while the filter reports that not all holidays are shown;
            // each read builds a new brush.
            if (!this.ViewModel.filter.All)
                return new SolidColorBrush(Theme.Current.AccentFillColorSelectedTextBackgroundBrush);
            else
                return new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        }
    }

    public SolidColorBrush ForeColor
    {
        get
        {
            if (!this.ViewModel.filter.All)
                return new SolidColorBrush(Theme.Current.TextOnAccentFillColorPrimaryBrush);
            else
                return new SolidColorBrush(Theme.Current.TextFillColorPrimaryBrush);
        }
    }

    void MenuItem_Click(Object sender, RoutedEventArgs e)
    {
        // The handler ignores which item was clicked and copies every group toggle each time, so
        // the filter matches the whole menu before it is sent.
        this.ViewModel.filter.Christian = this.menuChristian.IsChecked;
        this.ViewModel.filter.Halloween = this.menuHalloween.IsChecked;
        this.ViewModel.filter.Hebrew = this.menuHebrew.IsChecked;
        this.ViewModel.filter.USNational = this.menuUS.IsChecked;
        this.ViewModel.filter.Valentyne = this.menuValentyne.IsChecked;

        uCoreServices.DataContext.Instance.HolidaysFilterChange(this.ViewModel.filter);
    }
}
