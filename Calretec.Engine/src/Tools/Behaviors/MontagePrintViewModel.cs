using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Core.MVVM;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Preview state of a photo montage: the elements show unless a transition hides them.
    /// </summary>
    public class MontagePrintViewModel : NotificationObject
    {
        private bool _isTransitionVisible = true;
        private BitmapSource _thumbnail;

        public bool IsTransitionVisible
        {
            get => _isTransitionVisible;
            set => SetAndRaisePropertyChanged(ref _isTransitionVisible, value);
        }

        public BitmapSource Thumbnail
        {
            get => _thumbnail;
            set => SetAndRaisePropertyChanged(ref _thumbnail, value);
        }
    }

    public partial class PhotoMontageBehavior
    {
        private MontagePrintViewModel _previewViewModel;

        /// <summary>The preview state the element visuals bind to; one per behaviour.</summary>
        public MontagePrintViewModel GetPreviewViewModel() => _previewViewModel ??= new MontagePrintViewModel();
    }

    public partial class MontageElementInfoViewModel
    {
        /// <summary>A new visual of the element for rendering the montage output.</summary>
        public FrameworkElement GetRenderVisual() => CreateVisual();
    }
}
