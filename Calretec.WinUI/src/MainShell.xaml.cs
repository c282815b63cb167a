/*
 * Lays out the application shell as four Grid regions: top bar, toolbar, left panel and centre
 * pane. Each region is filled by its own Set method, which replaces whatever the region held. The
 * shell creates its own MainShellViewModel as DataContext for binding the left panel's visibility
 * and size. When a NavigationBar is the top bar's first child, its interactive regions are exposed
 * so the window's title bar can leave them clickable.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Calretec.BusinessLogic;
using Calretec.Models;
using System;
using System.Collections.Generic;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.AccessCache;
using CommunityToolkit.WinUI.Controls;

namespace Calretec.WinUI
{
    public sealed partial class MainShell : UserControl
    {
        public MainShell()
        {
            this.InitializeComponent();
            DataContext = new MainShellViewModel();
            Loaded += MainShell_Loaded;
        }
        public MainShellViewModel Model => DataContext as MainShellViewModel;
		public FrameworkElement TitleBarArea => topbarArea;
		public IReadOnlyList<FrameworkElement> TitleBarInteractiveRegions
		{
			get
			{
				// Any other top-bar content yields an empty list, so callers never receive null.
				if (topbarArea.Children.Count > 0 &&
					topbarArea.Children[0] is Calretec.WinUI.NavigationBar navigationBar)
				{
					return navigationBar.InteractiveRegions;
				}
				return Array.Empty<FrameworkElement>();
			}
		}
		/// <summary>
		/// Only horizontal padding is changed; top and bottom stay zero.
		/// </summary>
		public void SetTitleBarInset(double left, double right)
		{
			topbarArea.Padding = new Thickness(left, 0, right, 0);
		}
		public void SetTopbar(UIElement content)
        {
            SetGridContent(topbarArea, content);
        }
        public void SetToolbar(UIElement content)
        {
            SetGridContent(toolbarArea, content);
        }
        public void SetLeftPanel(UIElement content)
        {
            SetGridContent(leftPanelArea, content);
        }
        public void SetCenterContent(UIElement content)
        {
            SetGridContent(centralPane, content);
		}
		/// <summary>
		/// Clearing first keeps each region to a single child.
		/// </summary>
		static void SetGridContent(Grid grid, UIElement content)
		{
			grid.Children.Clear();
			grid.Children.Add(content);
		}
		private void MainShell_Loaded(object sender, RoutedEventArgs e)
		{
            // Walks up from the shell itself and stops at the nearest ScrollViewer, taking it out
            // of the tab order; ancestors further up are left alone.
            for (DependencyObject? d = this; d != null; d = VisualTreeHelper.GetParent(d))
            {
                if (d is ScrollViewer sv)
                {
                    sv.IsTabStop = false;
                    break;
                }
            }
		}
	}

	public partial class MainShellViewModel : ObservableObject
	{
		/// <summary>
		/// The toolkit generates public LeftPanelVisibility, LeftPanelWidth and LeftPanelMaxWidth
		/// properties that raise change notifications. Visibility starts at Visible, the enum's
		/// default, and width starts at 200 pixels.
		/// </summary>
		[ObservableProperty]
		private Visibility _leftPanelVisibility;
		[ObservableProperty]
		private GridLength _leftPanelWidth = new GridLength(200);
		[ObservableProperty]
		private int _leftPanelMaxWidth = 10000;
		public MainShellViewModel()
		{
		}
	}
}
