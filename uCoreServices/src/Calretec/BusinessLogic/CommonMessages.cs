/*
 * Message types for the bus. Each is a plain class whose public fields carry the payload. Classes
 * with no fields are signals whose type alone is the message; the others take their values in a
 * constructor and store them as given. ToolbarToggle and FacesConfirmingMessage are abstract bases
 * that hold one shared field; their subclasses add only a distinct type, so a receiver tells them
 * apart by type. The second namespace block holds the message whose field uses a uCoreServices
 * type.
 */
namespace Calretec.BusinessLogic
{
    // Messages of the bus whose fields need no type above this part.

    public class WindowFocus { }

    /// <summary>
    /// This class and the ones down to JobStatusRefresh have no fields; sending one carries only
    /// its type.
    /// </summary>
    public class ThumbnailsViewRefresh { }

    public class NavigationGoBack { }

    public class NavigationCompleted { }

    public class DeviceLost { }

    public class KeywordSwitchToEdit { }

    public class KeywordSwitchToSearch { }

    public class ToolbarAddNewItem { }

    public class ToolbarDualView { }

    public class TrackbarMouseLeave { }

    public class TrackbarMouseUp { }

    public class JobQueueChanged { }

    public class OnJobStateIsChanged { }

    public class JobStatusRefresh { }

    /// <summary>
    /// The value is a plain int; nothing here limits its range.
    /// </summary>
    public class TrackbarValueChanged
    {
        public int value;
        public TrackbarValueChanged(int value) { this.value = value; }
    }

    /// <summary>
    /// The constructor is protected, so only subclasses can create one; the four below pass visible
    /// through unchanged.
    /// </summary>
    public abstract class ToolbarToggle
    {
        public bool visible;
        protected ToolbarToggle(bool visible) { this.visible = visible; }
    }

    public class ToolbarToggleFilmstrip : ToolbarToggle { public ToolbarToggleFilmstrip(bool visible) : base(visible) { } }

    public class ToolbarToggleInfopanel : ToolbarToggle { public ToolbarToggleInfopanel(bool visible) : base(visible) { } }

    public class ToolbarToggleKeywords : ToolbarToggle { public ToolbarToggleKeywords(bool visible) : base(visible) { } }

    public class ToolbarToggleTreeview : ToolbarToggle { public ToolbarToggleTreeview(bool visible) : base(visible) { } }

    /// <summary>
    /// The action is a free-form string; no set of valid values is kept here.
    /// </summary>
    public class MenuExecuteAction
    {
        public string action;
        public MenuExecuteAction(string action) { this.action = action; }
    }

    /// <summary>
    /// SearchTextSubmitted and SearchTextUpdated have the same single field; only the type tells a
    /// receiver which one it got.
    /// </summary>
    public class SearchTextSubmitted
    {
        public string text;
        public SearchTextSubmitted(string text) { this.text = text; }
    }

    public class SearchTextUpdated
    {
        public string text;
        public SearchTextUpdated(string text) { this.text = text; }
    }

    /// <summary>
    /// The command is a plain string that the class does not check.
    /// </summary>
    public class FacesRecognitionStopStartEngine
    {
        public string command;
        public FacesRecognitionStopStartEngine(string command) { this.command = command; }
    }

    public class FacesRecognitionStatusUpdate
    {
        public string text;
        public bool suspend;
        public bool resume;
        public FacesRecognitionStatusUpdate(string text, bool suspend, bool resume) { this.text = text; this.suspend = suspend; this.resume = resume; }
    }

    /// <summary>
    /// InfoPanelKeywordAdd, InfoPanelKeywordChange and InfoPanelKeywordDelete have the same shape
    /// and differ only by type.
    /// </summary>
    public class InfoPanelKeywordAdd
    {
        public string keyword;
        public InfoPanelKeywordAdd(string keyword) { this.keyword = keyword; }
    }

    public class InfoPanelKeywordChange
    {
        public string keyword;
        public InfoPanelKeywordChange(string keyword) { this.keyword = keyword; }
    }

    public class InfoPanelKeywordDelete
    {
        public string keyword;
        public InfoPanelKeywordDelete(string keyword) { this.keyword = keyword; }
    }

    public class KeywordAddKeywords
    {
        public string text;
        public KeywordAddKeywords(string text) { this.text = text; }
    }

    public class InfoPanelSetLines
    {
        public string model;
        public InfoPanelSetLines(string model) { this.model = model; }
    }

    /// <summary>
    /// model is typed object, here and in the two classes below, so any value, null included, can
    /// be sent, and a receiver must cast it.
    /// </summary>
    public class InfoPanelSetCaption
    {
        public object model;
        public string caption;
        public InfoPanelSetCaption(object model, string caption) { this.model = model; this.caption = caption; }
    }

    public class InfoPanelSetDescription
    {
        public object model;
        public string description;
        public InfoPanelSetDescription(object model, string description) { this.model = model; this.description = description; }
    }

    public class InfoPanelSetRating
    {
        public object model;
        public int rating;
        public InfoPanelSetRating(object model, int rating) { this.model = model; this.rating = rating; }
    }

    /// <summary>
    /// row is a plain int with no range check here.
    /// </summary>
    public class PlacesInfoShowPhotos
    {
        public int row;
        public PlacesInfoShowPhotos(int row) { this.row = row; }
    }

    public class ThumbnailsSetFacesViewMode
    {
        public string mode;
        public ThumbnailsSetFacesViewMode(string mode) { this.mode = mode; }
    }

    public class AppImportFilesRequestedDragDrop
    {
        /// <summary>
        /// The list reference is stored, not copied, so later changes to the caller's list show
        /// through the message.
        /// </summary>
        public List<string> files;
        public AppImportFilesRequestedDragDrop(List<string> files) { this.files = files; }
    }

    public class NavigationBarToggleHeadlines
    {
        public bool visible;
        public string headline;
        public string subline;
        public string location;
        /// <summary>
        /// All four values are stored as given; any of the strings may be null.
        /// </summary>
        public NavigationBarToggleHeadlines(bool visible, string headline, string subline, string location)
        {
            this.visible = visible; this.headline = headline; this.subline = subline; this.location = location;
        }
    }

    /// <summary>A face confirmation step; view is the page it runs on.</summary>
    public abstract class FacesConfirmingMessage
    {
        /// <summary>
        /// view is typed object, so any page object, or null, fits.
        /// </summary>
        public object view;
        protected FacesConfirmingMessage(object view) { this.view = view; }
    }

    /// <summary>
    /// These four subclasses add no field; the type alone says which confirmation step this is.
    /// </summary>
    public class FacesStartConfirming : FacesConfirmingMessage { public FacesStartConfirming(object view) : base(view) { } }

    public class FacesDoneConfirming : FacesConfirmingMessage { public FacesDoneConfirming(object view) : base(view) { } }

    public class FacesDoneConfirmingCluster : FacesConfirmingMessage { public FacesDoneConfirmingCluster(object view) : base(view) { } }

    public class FacesCancelConfirming : FacesConfirmingMessage { public FacesCancelConfirming(object view) : base(view) { } }
}

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// Kept in its own namespace block; its field names uCoreServices.ThumbnailLayoutMode by full
    /// name.
    /// </summary>
    public class ToolbarThumbnailLayout
    {
        public uCoreServices.ThumbnailLayoutMode layout;
        public ToolbarThumbnailLayout(uCoreServices.ThumbnailLayoutMode layout) { this.layout = layout; }
    }
}
