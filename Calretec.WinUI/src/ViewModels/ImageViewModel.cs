using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using Windows.UI;
using CommunityToolkit.Mvvm.ComponentModel;
using GraphicProcessor;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using Calretec.WinUI;
using uCoreServices;
using uPhoto;
using uPhoto.Controls;
using uStorage.Data;
using uStorage.ViewModel;
using WinRT;
using Color = Windows.UI.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rotation = GraphicProcessor.Rotation;

namespace Calretec.WinUI.ViewModels;

[GeneratedBindableCustomProperty]
public partial class ImageViewModel : BaseViewModel<Calretec.WinUI.ImageView, ImageViewModel>
{
    public Color                             BackgroundColor     = Theme.Current.SolidBackgroundFillColorTertiaryBrush;
    public OrthoView.OrthoHitInfo HitTest             = new OrthoView.OrthoHitInfo();
    public int                    BlockSize           = BasicConstant.OrthoQuadSize;
    public OrthoState        CurrentFrame        = new OrthoState();
    public Dictionary<int, Bitmap> _helper             = new Dictionary<int, Bitmap>();
    public ImageViewMode            OrthoMainMode;
    public OrthoViewMode                OrthoSubMode;
    public FaceViewModel                 HighlightFace;
    public GLRect                       RenamingFace;
    public PersonsDropdown              _personsDropdown;
    public OrthoView.OrthoHitInfo _ortoHitTest;
    public              bool           _traverseKeyPressed = false;
    public Calretec.ViewModels.DrawFlags DrawFlags = new Calretec.ViewModels.DrawFlags()
        {
            Faces_ShowFullPhotos = true
        };

    [ObservableProperty] private string       slideshowIntervalText    = FormatSlideshowInterval(10000);
    [ObservableProperty] private string       slideshowButtonGlyph     = "\uF5B0";
    [ObservableProperty] private Visibility slideshowPanelVisibility = Visibility.Collapsed;
    [ObservableProperty] private Visibility mediaPlayerGridVisibility = Visibility.Collapsed;
    [ObservableProperty] private Thickness  slideshowPanelMargin     = new Thickness(0, 0, 0, 20);

    public bool                              mbMouseDown;
    public Point                             moMouseDownPoint;
    public Point                             moMouseCurrentPoint;
    public Point                             moMouseDown;
    private Point                             shift = new Point(0, 0);
    // The scale the picture is drawn at (view pixels to a picture pixel); 0 fits it in the view.
    public double                            Scale;
    public Size                              NormalizedSize;
    public Size                              CurrentImageSize;

    public bool                        Locked;
    public List<GLRect>           Faces;
    public List<OrthoView.PersonItem> Persons;
    public bool                        ResizingFace;
    public bool                        MovingFace;
    public GLRect                ResizingFaceObj;
    public Point                 MovingFacePoint;
    protected readonly         CompositeDisposable    Subscriptions = new CompositeDisposable();
    public Action? OnSlideshowForward;
    public Action? OnSlideshowBackward;
    public Action? OnSlideshowBegin;
    public Action? OnSlideshowStartPause;
    public Action? OnSlideshowExit;
    public Action<int>? OnSlideshowInterval;


    public ImageViewModel(Type viewType, uState state) : base(viewType, state)
    {
        View.FilmRow.Height = Settings.ProjectSettings.ThumbViewer.Stripe_Visibility
            ? GridLength.Auto
            : new GridLength(0, GridUnitType.Pixel);
        // Scroll requests are sampled every 200 ms, so a burst of them scrolls the filmstrip only
        // to the latest target in each window.
        Subscriptions.Add(
            Messages.Instance.Observe<FilmstripScrollTo>()
                    .Sample(TimeSpan.FromMilliseconds(200.0))
                    .ObserveOnUI()
                    .Subscribe(e => this.View.FilmStripGL.ScrollToItem(e.target, e.animate)));
        // The toolbar's film strip toggle and zoom buttons act on the viewer.
        Subscriptions.Add(
            Messages.Instance.Observe<ToolbarToggleFilmstrip>()
                    .ObserveOnUI()
                    .Subscribe(e => View.FilmRow.Height = e.visible ? GridLength.Auto : new GridLength(0, GridUnitType.Pixel)));
        Subscriptions.Add(
            Messages.Instance.Observe<ToolbarClickHandler>()
                    .Where(e => e.item == ContextItem.SubZoom100 || e.item == ContextItem.SubZoomFit)
                    .ObserveOnUI()
                    .Subscribe(e => Zoom(e.item == ContextItem.SubZoom100)));
        // A photo the rotate and flip commands turned (its file first) is decoded again.
        Subscriptions.Add(
            Messages.Instance.Observe<ToolbarClickHandler>()
                    .Where(e => e.item is ContextItem.RotateClockwise or ContextItem.RotateCounterclockwise or ContextItem.FlipHorizontal)
                    .ObserveOnUI()
                    .Subscribe(_ => Open()));
    }

    /// <summary>
    /// Starts decoding the photo shown, in a new frame, off the UI thread; the view draws it once
    /// the frame's steps have made its tiles. The view calls it when it loads: each photo opened
    /// (the next and the previous too) has its own viewer.
    /// </summary>
    public void Open()
    {
        if (State.SelectedObject is not PictureFile picture)
        {
            return;
        }
        CurrentFrame.Dispose();
        var frame = new OrthoState { PictureFile = picture, OrthoPhase = OrthoView.OrthoPhase.OrthoInit };
        CurrentFrame = frame;
        // The faces of the photo, placed on it (upright) for the view to draw.
        FillFaces(uStorage.DB.DBInstance.Executor.Faces_Get(picture));
        ImageView view = View;
        System.Threading.Tasks.Task.Run(() => frame.Ortho_DecodeAndTexture(frame, view));
    }

    /// <summary>
    /// Actual size (an image pixel to a screen pixel) or the whole image fitted in the view: the
    /// scale the picture is drawn at, from its middle.
    /// </summary>
    private void Zoom(bool actualSize)
    {
        Scale = actualSize ? 1 : 0;
        SetShift(0, 0);
        View.Refresh();
    }

    /// <summary>
    /// Where a picture of the given size is drawn in a view of the given size (pixels): at the
    /// scale (0: fitted in the view), from the view's middle, moved by the shift.
    /// </summary>
    public static RectangleF PictureRect(Size picture, double scale, Point shift, double viewWidth, double viewHeight)
    {
        if (scale <= 0)
        {
            scale = picture.Width > 0 && picture.Height > 0 ? Math.Min(viewWidth / picture.Width, viewHeight / picture.Height) : 1;
        }
        double width = picture.Width * scale, height = picture.Height * scale;
        return new RectangleF((float)((viewWidth - width) / 2 + shift.X), (float)((viewHeight - height) / 2 + shift.Y), (float)width, (float)height);
    }

    /// <summary>
    /// The interval is in milliseconds (the Tags of the interval menu). Sixty seconds or more are
    /// shown in whole minutes, with the remainder dropped: 90000 shows as "1 min", 45000 as
    /// "45 sec" and 500 as "0.5 sec".
    /// </summary>
    public static string FormatSlideshowInterval(int milliseconds)
    {
        double seconds = milliseconds / 1000.0;
        return seconds >= 60 ? $"{(int)seconds / 60} {ResourceStrings.Thumbview.min}" : $"{seconds.ToString("0.#", System.Globalization.CultureInfo.CurrentCulture)} {ResourceStrings.Thumbview.sec}";
    }

    public Dictionary<int, Bitmap> FaceChipsHelper => _helper;
    public Point                   Shift           => shift;
    public void SetShift(int x, int y)
    {
        // Point is a struct, so the backing field is changed in place; Shift hands out a copy.
        shift.X = x; shift.Y = y;
    }

    public void FillFaces(List<FaceViewModel> faces)
    {
        Faces = FacesToRectangles(faces, this);
    }

    public static List<GLRect> FacesToRectangles(List<FaceViewModel> faces, ImageViewModel ortho)
    {
        return faces.Select(e => ToGLRect(e, ortho))
                     .ToList();
    }

    internal static GLRect ToGLRect(FaceViewModel face, ImageViewModel ortho)
    {
        // Faces from the UI store a top-left corner, while other origins store a centre, so their
        // rectangle is shifted back by half its width and height.
        RectangleF rectangle =
            face.Face.Origin == FaceOrigin.UI
                ? new RectangleF(face.Face.X, face.Face.Y, face.Face.W, face.Face.H)
                : new RectangleF(face.Face.X - face.Face.W/2f, face.Face.Y - face.Face.H/2f, face.Face.W, face.Face.H);
        var rotation = new Rotation();
        // Face coordinates are normalized to the unit square and are rotated here to match how the
        // photo is shown for its EXIF orientation.
        int exifRotation = ortho.CurrentFrame.PictureFile.MetaDataArray.EXIF_Orientation;


        // EXIF orientation 3 maps to a 180-degree rotation, 6 to 270 and 8 to 90; every other
        // value, mirrored ones included, leaves the rectangle unrotated.
        if (exifRotation is 8 or 6 or 3)
        {
            var extraRotation =
                exifRotation == 8
                    ? 270
                    : exifRotation == 6
                        ? 90
                        : 180;
            rotation = extraRotation switch
            {
                180 => Rotation.Rotate180,
                90  => Rotation.Rotate270,
                _   => Rotation.Rotate90
            };
        }
        // The rotation runs inside the unit square, so the rectangle stays in normalized 0 to 1
        // coordinates.
        rectangle = GraphicProcessor.Geometry.RotateRectangle(rectangle,
                                      new RectangleF(0f, 0, 1, 1),
                                      rotation);

        var faceItem = new GLRect
                                   {
                                       ViewModel = face,
                                       Text      = face.Person.Name,
                                       Rectangle = rectangle,
                                       Visible   = true
                                   };
        return faceItem;
    }


    public new void Dispose()
    {
        // The decode of the photo stops with its viewer.
        CurrentFrame.Dispose();
        Subscriptions.Clear();
        Subscriptions.Dispose();
    }
   
    public void SlideshowInterval(int milliseconds, string name)
    {

        SlideshowIntervalText = name;
        OnSlideshowInterval?.Invoke(milliseconds);
    }


    public void SlideshowForward()
    {
        OnSlideshowForward?.Invoke();
    }
    public void SlideshowBackward()
    {
        OnSlideshowBackward?.Invoke();
    }

    public void SlideshowBegin()
    {
        OnSlideshowBegin?.Invoke();
    }

    public void SlideshowStartPause()
    {
        OnSlideshowStartPause?.Invoke();
    }

    public void SlideshowExit()
    {
        OnSlideshowExit?.Invoke();
    }
}
