/*
 * Feeds the info panel from the page's selection. Attach subscribes to selection, page-object and
 * description messages, and Show turns each state into bound text, counts, keywords, places and
 * faces, then picks one of three panel states. Edits made in the panel (caption, description,
 * rating, keywords) are published as messages rather than saved here. Show replaces Model first,
 * and the Apply methods, InitFaces and SetCollectionCover all read Model.Model, so they act on
 * whatever Show last chose.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Calretec.UI.Keywords;
using Calretec.WinUI.InfoPanel;
using Calretec.WinUI.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;
using uCoreServices;
using uCoreServices.Interfaces;
using GraphicProcessor.Exif;
using uPhoto;
using uStorage;
using uStorage.Data;
using uStorage.ViewModel;

namespace Calretec.WinUI.ViewModels;

public partial class InfoPanelViewModel : ContextViewModel
{
    [ObservableProperty]
    public partial Visibility BarVisibility { get; set; } = Visibility.Visible;

    [ObservableProperty]
    public partial string SelectionText { get; set; }
    [ObservableProperty]
    public partial string TitleText { get; set; }
    [ObservableProperty]
    public partial string SubTitleText { get; set; }
    [ObservableProperty]
    public partial string CountText { get; set; }

    [ObservableProperty]
    public partial string DateText { get; set; }
    [ObservableProperty]
    public partial string LocationText { get; set; }
    [ObservableProperty]
    public partial string UrlText { get; set; }

    [ObservableProperty]
    public partial SolidColorBrush SelectionBrush { get; set; }
    /// <summary>
    /// Field form of ObservableProperty: the toolkit generates a FacesUnnamedText property from it,
    /// and only writes through that property raise change notifications.
    /// </summary>
    [ObservableProperty]
    internal string facesUnnamedText;
    [ObservableProperty]
    public partial Visibility FacesUnnamedVisibility { get; set; } = Visibility.Collapsed;
    [ObservableProperty]
    public partial Visibility FaceDetectionCompleteVisibility { get; set; } = Visibility.Collapsed;

    [ObservableProperty]
    public partial Visibility FaceDetectionPendingVisibility { get; set; } = Visibility.Collapsed;

    internal string flatViewLabel = ResourceStrings.Thumbview.Flat;
    internal string nestedViewLabel = ResourceStrings.Thumbview.Nested;

    internal string TreePhotosText => ResourceStrings.Tree.Photos;
    internal string TreeFacesText => ResourceStrings.Tree.Faces;
    internal string FaceDetectionCompleteText => ResourceStrings.Faces.Face_detection_complete;
    internal string FaceDetectionPendingText => ResourceStrings.Faces.Face_detection_pending;

    [ObservableProperty]
    public partial ObservableCollectionEx<string> Keywords { get; set; } = new();

    /// <summary>
    /// Exposes the readonly collection declared below; the reference never changes, so this
    /// property needs no change notification of its own.
    /// </summary>
    public ObservableCollectionEx<Calretec.UI.Keywords.MetadataUI> ShortExifTags => shortExifTags;
    [ObservableProperty]
    public partial Visibility EmptyGridVisibility { get; set; } = Visibility.Collapsed;

    /// <summary>
    /// Filled by InitFaces from the database and trimmed by FaceRemove.
    /// </summary>
    internal ObservableCollectionEx<PersonViewModel> persons = new();

    /// <summary>
    /// SetProperty raises PropertyChanged only when the new width differs from the stored one.
    /// </summary>
    public GridLength LeftColumnWidth
    {
        get => left;
        set => SetProperty(ref left, value);
    }

    public GridLength RightColumnWidth
    {
        get => right;
        set => SetProperty(ref right, value);
    }
    /// <summary>
    /// Show assigns a new instance for every state instead of editing this one, so bindings to
    /// Model see a whole new object each time.
    /// </summary>
    [ObservableProperty]
    public partial InfoPanel2ViewModel Model { get; set; } = new();

    [ObservableProperty]
    public partial LcdViewmodel LcdModel { get; set; }

    internal bool isExpanded;

    [ObservableProperty]
    public partial ObservableCollectionEx<MetadataUI> ExifTags { get; set; } = new();

    readonly ObservableCollectionEx<MetadataUI> shortExifTags = new();
    [ObservableProperty]
    public partial ObservableCollectionEx<MetadataUI> MakerNotes { get; set; } = new();

    [ObservableProperty]
    public partial ObservableCollectionEx<MetadataUI> TagsToShow { get; set; } = new();

    /// <summary>
    /// The left column starts at a fixed 80 pixels; the right column takes all remaining width as
    /// one star.
    /// </summary>
    GridLength left = new(80.0);
    GridLength right = new(1, GridUnitType.Star);

    [ObservableProperty]
    public partial LocationsModel LocationsModel { get; set; }

    [ObservableProperty]
    public partial string DescriptionHintText { get; set; } = ResourceStrings.InfoPanel.Add_a_description;

    [ObservableProperty]
    public partial string DescriptionText { get; set; }

    [ObservableProperty]
    public partial string TitleHintText { get; set; } = ResourceStrings.InfoPanel.Add_a_caption;

    [ObservableProperty]
    public partial string CaptionText { get; set; }

    [ObservableProperty]
    public partial string Filename { get; set; }
    [ObservableProperty]
    public partial string FilePath { get; set; }
    [ObservableProperty]
    public partial Visibility FilePathVisibility { get; set; } = Visibility.Collapsed;

    [ObservableProperty]
    public partial int Rating { get; set; }

    [ObservableProperty]
    public partial string FaceDebugText { get; set; }
    [ObservableProperty]
    public partial Visibility FaceDebugVisibility { get; set; } = Visibility.Collapsed;


    /// <summary>
    /// Null when no view is attached or the view is another type. Show tolerates that, but
    /// ApplyDescription and ApplyCaption dereference it, so they need an attached InfoPanel.
    /// </summary>
    private Calretec.WinUI.InfoPanel.InfoPanel InfoPanel => View as Calretec.WinUI.InfoPanel.InfoPanel;


    [ObservableProperty]
    public partial Microsoft.UI.Xaml.Media.Imaging.BitmapSource CollectionCover { get; set; }

    // The counts of a multiple selection (MultiplePad).
    [ObservableProperty]
    public partial bool HasPhotos { get; set; }
    [ObservableProperty]
    public partial int PhotosCount { get; set; }
    [ObservableProperty]
    public partial bool HasMovies { get; set; }
    [ObservableProperty]
    public partial int MoviesCount { get; set; }
    [ObservableProperty]
    public partial bool HasEvents { get; set; }
    [ObservableProperty]
    public partial int EventsCount { get; set; }
    [ObservableProperty]
    public partial bool HasAlbums { get; set; }
    [ObservableProperty]
    public partial int AlbumsCount { get; set; }
    [ObservableProperty]
    public partial bool HasPersons { get; set; }
    [ObservableProperty]
    public partial int PersonsCount { get; set; }

    /// <summary>The label of the description field (DescriptionPad).</summary>
    public string DescriptionIdentifier => DescriptionHintText;

    /// <summary>
    /// Both streams carry a uState, so one Show handler serves both. ObserveOnUI is needed because
    /// Show sets bound properties and visual states.
    /// </summary>
    public override void Attach()
    {
        // The panel shows what the page has selected, and the page's object when nothing is.
        Subscriptions.Add(Calretec.BusinessLogic.Messages.Instance.Observe<ContextSelectionChanged>().Select(e => e.state)
            .Merge(Calretec.BusinessLogic.Messages.Instance.Observe<ContextObjectChanged>().Select(e => e.state))
            .ObserveOnUI()
            .Subscribe(Show));

        // Sample emits at most one description per 100 ms window, the latest one, so intermediate
        // values typed in quick succession are never applied or published.
        Subscriptions.Add(Calretec.BusinessLogic.Messages.Instance
            .Observe<InfoPanelSetLines>()
            .Sample(TimeSpan.FromMilliseconds(100))
            .ObserveOnUI()
            .Subscribe(e =>
            {
                ApplyDescription(e.model);
            }));

    }

    /// <summary>
    /// Shows one selected picture (its file, date, caption, rating, description, keywords, place
    /// and faces), the counts of several selected items, or, with nothing selected, the object the
    /// page shows (an album, an event…) with its cover. Edits then go to what is shown.
    /// </summary>
    internal void Show(uState state)
    {
        // A null state gives an empty list, and selected items without a DBObject are dropped, so
        // they count toward nothing below.
        List<object> selected = state?.Selection.Select(t => (object)t.DBObject).Where(o => o != null).ToList() ?? new List<object>();
        // One item shows that item; three items show the list itself; none falls back to the
        // page's own object, which may be null.
        object shown = selected.Count == 1 ? selected[0] : selected.Count > 1 ? selected : state?.SelectedObject;
        // Non-null only when exactly one item is selected and it is a PictureFile, or when nothing
        // is selected and the page object is one.
        PictureFile picture = shown as PictureFile;
        List<PictureFile> files = selected.OfType<PictureFile>().ToList();
        // IsSingle is true for zero or one selected item.
        Model = new InfoPanel2ViewModel
        {
            Model = shown,
            IsSingle = selected.Count <= 1,
            Caption = picture?.MetaDataArray.Caption,
            Description = picture?.MetaDataArray.Description,
        };
        CaptionText = Model.Caption;
        DescriptionText = Model.Description;
        // With no picture the rating reads 0.
        Rating = picture?.MetaDataArray.Rating ?? 0;
        // Albums, events and other thumb objects still get a name through IThumbObject.
        Filename = picture?.GetName() ?? (shown as IThumbObject)?.GetName();
        FilePath = picture?.GetFullFilePath();
        FilePathVisibility = FilePath == null ? Visibility.Collapsed : Visibility.Visible;
        // The "g" format gives the culture's short date and short time; with no picture the text
        // is null.
        DateText = picture?.MetaDataArray.EXIF_TimeDigitized.ToString("g");
        // Only selected files contribute, so a picture shown as the page object lists no keywords.
        // Example: files with {"b","a"} and {"a"} give "a", "b".
        Keywords.SetContent(files.SelectMany(f => f.MetaDataArray.IPTC_Keywords ?? new List<string>()).Distinct().OrderBy(k => k));
        (HasPhotos, PhotosCount) = Count(files.Count(f => !f.IsVideo));
        (HasMovies, MoviesCount) = Count(files.Count(f => f.IsVideo));
        (HasEvents, EventsCount) = Count(selected.OfType<Event>().Count());
        (HasAlbums, AlbumsCount) = Count(selected.OfType<Album>().Count());
        (HasPersons, PersonsCount) = Count(selected.OfType<Person>().Count());
        // The database query runs only when files are selected. A GPS point is kept only if both
        // latitude and longitude are non-null.
        LocationsModel = new LocationsModel
        {
            locations = files.Count > 0 ? uStorage.DB.DBInstance.Executor.Geo_Get(files) : new List<Location>(),
            gpsPoints = files.Select(f => f.MetaDataArray.GPS).Where(g => g?.Latitude != null && g.Longitude != null).ToList(),
        };
        // When the new Model is not a PictureFile, InitFaces changes nothing and persons keeps its
        // earlier entries.
        InitFaces(null);
        // A multiple selection never has a picture, so it reaches MultipleState. Zero or one
        // non-picture item, including a null object, gives CollectionState.
        InfoPanel?.ShowModel(picture != null ? "FileState" : selected.Count > 1 ? "MultipleState" : "CollectionState");
        // A cover is loaded only when nothing is selected and the page object is a database
        // object, which also makes the cast in SetCollectionCover hold.
        if (picture == null && selected.Count == 0 && shown is DbBase)
        {
            SetCollectionCover();
        }
    }

    /// <summary>
    /// Example: 3 becomes (true, 3) and 0 becomes (false, 0).
    /// </summary>
    private static (bool, int) Count(int count) => (count > 0, count);

    /// <summary>
    /// Reached through the sampled InfoPanelSetLines subscription. Unlike a caption, the text is
    /// stored untrimmed.
    /// </summary>
    internal void ApplyDescription(string description)
    {
        DescriptionText = description;
        // The section switches to its "NoField" state for both null and empty text; whitespace-only
        // text counts as "FullView".
        VisualStateManager.GoToState(InfoPanel.descriptionSection, string.IsNullOrEmpty(DescriptionText) ? "NoField" : "FullView", false);
        Model.Description = description;

        // With nothing shown, the new text stays in the panel and no message is sent.
        if (Model.Model != null)
        {
            Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelSetDescription(Model.Model, description));
        }
    }

    /// <summary>
    /// text must be non-null, because Trim is called on it directly.
    /// </summary>
    internal void ApplyCaption(string text)
    {
        // Trimming first means a caption of only spaces becomes empty and hides the caption.
        var caption = text.Trim();
        Model.Caption = caption;
        CaptionText = caption;

        VisualStateManager.GoToState(InfoPanel.filePadSection, string.IsNullOrEmpty(CaptionText) ? "CaptionHideState" : "CaptionDisplayState", false);
        if (Model.Model != null)
        {
            Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelSetCaption(Model.Model, caption));
        }
    }

    /// <summary>
    /// Rounds and clamps before publishing: 3.6 gives 4, 7 gives 5, −1 gives 0, and 2.5 gives 2
    /// because Math.Round rounds halves to even. The Rating property itself is not changed here.
    /// </summary>
    internal void ApplyRating(double value)
    {
        if (Model.Model != null)
        {
            Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelSetRating(Model.Model, Math.Clamp((int)Math.Round(value), 0, 5)));
        }
    }

    /// <summary>
    /// The message carries only the keyword and no target object, and it is sent even when nothing
    /// is shown.
    /// </summary>
    internal void AddKeyword(string keyword)
    {
        Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelKeywordAdd(keyword));
    }

    internal void ChangeKeyword(string keyword)
    {
        Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelKeywordChange(keyword));
    }

    internal void DeleteKeyword(string keyword)
    {
        Calretec.BusinessLogic.Messages.Instance.Publish(new InfoPanelKeywordDelete(keyword));
    }

    #region Faces

    /// <summary>
    /// Matches by FaceId, skipping entries whose FaceId is 0, and removes only the first match.
    /// </summary>
    public void FaceRemove(FaceViewModel model)
    {
        var item = persons.Where(a => a.FaceId != 0).FirstOrDefault(a => a.FaceId == model.FaceId);
        if (item != null)
        {
            persons.Remove(item);
        }
    }

    /// <summary>
    /// SetContent replaces the list with the picture's faces from the database. For a single still
    /// picture, a PersonViewModel with a null argument is appended at the end.
    /// </summary>
    public void InitFaces(List<FaceViewModel> faces)
    {
        if (Model.Model is PictureFile pic)
        {
            var items = uStorage.DB.DBInstance.Executor.Faces_Get(pic).Select(a => new PersonViewModel(a));
            // Videos and multiple selections get no extra entry.
            if (Model.IsSingle && Model.Model is IPictureFile && Model.Model is not IVideoFile)
            {
                items = items.Concat([new PersonViewModel(null)]);
            }
            persons.SetContent(items);
        }
    }
    #endregion

    /// <summary>
    /// Show does not wait for this async void method, so CollectionCover is set only after decoding
    /// finishes.
    /// </summary>
    async void SetCollectionCover()
    {
        // The stream stays open across the await and is disposed when the method ends.
        using var stream = uStorage.DB.DBInstance.Executor.Thumbnails_GetThumbnail((DbBase)Model.Model);
        // A null or empty thumbnail clears any earlier cover.
        if (stream != null && stream.Length > 0)
        {
            var src = new BitmapImage();
            // BitmapImage reads from a WinRT random-access stream, so the .NET stream is wrapped
            // first.
            using var rs = stream.AsRandomAccessStream();
            await src.SetSourceAsync(rs);
            CollectionCover = src;
        }
        else
        {
            CollectionCover = null;
        }
    }
}
