/*
 * Right after loading its XAML, collapses three menu items and a separator in both the main and
 * the "more" groups, so none of them show unless something later changes their visibility.
 */
namespace Engine.Views;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using Engine;
using Calretec.Controls;

public partial class MainMenu : System.Windows.Controls.UserControl
{
    public MainMenu()
    {
        this.InitializeComponent();
        
        this.moreItem1.Visibility = 
        this.mainItem1.Visibility = Visibility.Collapsed;

        this.moreItem2.Visibility =
        this.mainItem2.Visibility = Visibility.Collapsed;
        
        this.moreItem3.Visibility =
        this.mainItem3.Visibility = Visibility.Collapsed;
        
        this.moreSeparator.Visibility =
        this.mainSeparator.Visibility = Visibility.Collapsed;
    }
}
