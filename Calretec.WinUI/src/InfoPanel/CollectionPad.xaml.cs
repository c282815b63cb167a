/*
 * Info-panel user control for collection details that receives its InfoPanelViewModel later
 * through Init rather than through its constructor, then binds to it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;
using uCoreServices;
using uCoreServices.Jobs;
using uStorage;
using uStorage.Data;

namespace Calretec.WinUI.InfoPanel
{
    public sealed partial class CollectionPad : UserControl
    {
        public CollectionPad()
        {
            this.InitializeComponent();
        }

        public InfoPanelViewModel ViewModel { get; private set; }

        private void SetViewModel(InfoPanelViewModel m)
        {
            ViewModel = m;
        }

        public void Init(InfoPanelViewModel m)
        {
            SetViewModel(m);
            // The property is set first, so ViewModel already holds the new model when DataContext
            // changes.
            this.DataContext = this.ViewModel;
        }
    }
}
