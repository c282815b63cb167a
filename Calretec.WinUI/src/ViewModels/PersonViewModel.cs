/*
 * Wraps an optional face record for display in WinUI. The constructor stores it and, when one is
 * given, starts loading a 64-pixel-wide thumbnail from a local file, or shows a placeholder if
 * that file is absent. Computed properties derive a tooltip and two opposite visibility values
 * from whether a face is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using uStorage.Data;
using uStorage.ViewModel;
using Windows.Storage;
using Microsoft.UI.Xaml;
using System.Threading.Tasks;

namespace Calretec.WinUI.ViewModels
{
    [ObservableObject]
    public partial class PersonViewModel
    {
        [ObservableProperty] private BitmapImage? faceImage;
        [ObservableProperty] public Visibility placeholderVisibility = Visibility.Collapsed;
        [ObservableProperty] public Visibility placeholderTextVisibility = Visibility.Collapsed;

        private FaceViewModel? face;


        public PersonViewModel(FaceViewModel? fvm)
        {
            Face = fvm;
            // The task is discarded, so the constructor returns before the image is set.
            if (fvm != null) _ = LoadFaceImageAsync();
        }


        public async Task LoadFaceImageAsync()
        {
            // Face! assumes a face is set; the constructor only calls this when it is.
            if (File.Exists(Face!.PersonCoverSmallThumbnailUrl))
            {
                var thumb = new BitmapImage();
                // Only the width is set, so the decoded height follows the image's aspect ratio.
                thumb.DecodePixelWidth = 64;
                using (FileStream fst = File.OpenRead(Face.PersonCoverSmallThumbnailUrl))
                    await thumb.SetSourceAsync(fst.AsRandomAccessStream());
                // Assigning through the generated property raises change notification for
                // bindings.
                FaceImage = thumb;
            }
            else this.PlaceholderVisibility = Visibility.Visible;
        }




        public FaceViewModel? Face
        {
            get => face;
            set
            {
                face = value;
            }
        }

        /// <summary>
        /// Joins the person name and the bracketed source description, skipping either one that is
        /// null. For example, a person named "Ann" with the description "Camera" gives "Ann,
        /// (Camera)". An empty description is dropped.
        /// </summary>
        public string? FaceToolTip => this.Face == null ? null : string.Join(", ", new string?[] {
            this.Face.Person?.Name, this.Face.Face.Source.Description() is var fsd && fsd.Length > 0? "(" + fsd + ")" :null
        }.Where(st => st != null));
        
        public Visibility Visibility => Face == null? Visibility.Collapsed:Visibility.Visible;

        /// <summary>
        /// This is the reverse of Visibility: it is visible only when no face is set.
        /// </summary>
        public Visibility ButtonVisibility => Face != null? Visibility.Collapsed: Visibility.Visible;

    }
}
