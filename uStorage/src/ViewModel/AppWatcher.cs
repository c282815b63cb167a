/*
 * Wraps a PictureFile and a Face as one view model for the interfaces it declares. File details
 * such as path, format, keywords and dates are passed through to the wrapped file, while the id
 * and the thumbnail name come from the face. The public fields ConfirmState and Hypothesis,
 * together with the person fields, are set from outside and decide the label that GetConfirmState
 * returns. Two small classes at the end carry the face changes found for a file.
 */
using uCoreServices;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uStorage.Data;

namespace uStorage.ViewModel;

public partial class FaceViewModel : IThumbObject, IConfirmedObject, ICalendarObject_2, IPictureFile
{
    public ThumbConfirmation ConfirmState = ThumbConfirmation.None;

    public Person Person;
    public bool Hypothesis;
    public Person HypothesisPerson;
    public Person NewPerson;
    public string NewPersonName;

    public object Tag;

    /// <summary>
    /// Stores both references without checks; the members that test File for null tolerate a
    /// missing file, and the rest need one.
    /// </summary>
    public FaceViewModel(PictureFile file, Face face)
    {
        this._file = file;
        this._face = face;
    }

    /// <summary>
    /// This is the face's id, not the file's; ThumbnailUrl builds the face image name from it.
    /// </summary>
    public int ObjID
    {
        get { return this._face.ObjID; }
    }
    public bool TestPictureStreamExists(bool skipNetwork = false)
    {
        return this.File != null && this.File.TestPictureStreamExists(skipNetwork);
    }
    public string GetFullFilePath()
    {
        return File.GetFullFilePath();
    }
    public BinaryFormat PictureFormat
    {
        get { return File.PictureFormat; }
    }
    public GraphicProcessor.MetaData_GeneralItem MetaDataArray
    {
        get { return File?.MetaDataArray; }
    }
    public string FlatKeywords()
    {
        return File.FlatKeywords();
    }

    /// <summary>
    /// With no file, this reports a default FileChanges rather than calling through to the file.
    /// </summary>
    public FileChanges Check_LastWriteTimeOfFile_IsChanged()
    {
        if (this.File == null)
            return new FileChanges();

        return this.File.Check_LastWriteTimeOfFile_IsChanged();
    }
    public string GetFullFileName()
    {
        return File.GetFullFileName();
    }
    public PictureFile _file = null;
    public PictureFile File { get { return this._file; } }

    private Face _face = null;
    public Face Face { get { return this._face; } }

    








    // IThumbObject //
    public bool UnnamedCluster
    {
        // Reads Person directly, so Person must be set before this is used.
        get
        {
            return this.Person.Unnamed;
        }
    }

    public string FileFirstPathString
    {
        get
        {
            if (this._file == null)
                return string.Empty;

            return this._file.FileFirstPathString;
        }
    }
    public int Location { get { return 0; } }

    /// <summary>
    /// For face id 42, this is PathFaces combined with 42.jpg.
    /// </summary>
    public string ThumbnailUrl
    {
        get { return System.IO.Path.Combine(ThumbnailsEngine.PathFaces, this.ObjID + ".jpg"); }
    }
    /// <summary>
    /// Names the person's cover face image; with no Person it falls back to 0.jpg.
    /// </summary>
    public string PersonCoverSmallThumbnailUrl
    {
        get { return System.IO.Path.Combine(ThumbnailsEngine.PathFaces, (this.Person?.CoverFaceId ?? 0) + ".jpg"); }
    }

    public System.DateTime CreationTime
    {
        get { return File.CreationTime; }
    }
    public System.DateTime SortDate
    {
        get { return File.CreationTime; }
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public SpecialEffect GetEffectType()
    {
        return SpecialEffect.PersonName;
    }

    public string GetName()
    {
        if (this.Person == null)
            return File.Name;

        return this.Person.Name;
    }


    // IConfirmedObject //
    public Tuple<string, ThumbConfirmation> GetConfirmHoverState(bool noReject)
    {
        return GetConfirmState();
    }
    public Tuple<string, ThumbConfirmation> GetConfirmState()
    {
        if (ConfirmState == ThumbConfirmation.None)
            return new Tuple<string, ThumbConfirmation>(string.Empty, ConfirmState);

        if (ConfirmState == ThumbConfirmation.None_Hover)
            return new Tuple<string, ThumbConfirmation>(string.Empty, ConfirmState);

        // Hypothesis switches the shown name from Person to HypothesisPerson, which must then be
        // set.
        if (ConfirmState == ThumbConfirmation.Face)
            return new Tuple<string, ThumbConfirmation>(Hypothesis ? HypothesisPerson.Name : Person.Name, ConfirmState);

        if (ConfirmState == ThumbConfirmation.TemporaryDelete)
            return new Tuple<string, ThumbConfirmation>(uPhoto.TR.Faces.deleted, ConfirmState);

        // When Hypothesis is true, the label is Not_0 with the hypothesis name; otherwise an
        // unnamed cluster or an empty name gives removed, and any other case gives Not_0 with
        // Person.Name.
        if (ConfirmState == ThumbConfirmation.TemporaryReject)
            return new Tuple<string, ThumbConfirmation>(Hypothesis ? string.Format(uPhoto.TR.Faces.Not_0, HypothesisPerson.Name) : UnnamedCluster || string.IsNullOrEmpty(Person.Name) ? uPhoto.TR.Faces.removed : string.Format(uPhoto.TR.Faces.Not_0, Person.Name), ConfirmState);

        if (ConfirmState == ThumbConfirmation.NewPerson)
            return new Tuple<string, ThumbConfirmation>(NewPersonName, ConfirmState);

        // Any state not matched above gets an empty label.
        return new Tuple<string, ThumbConfirmation>(string.Empty, ConfirmState);
    }
}

public class FileFaceChange
{
    public GraphicProcessor.MetaData_Face Metadata;
    public Face Face;
}
/// <summary>
/// Groups a file's face changes: new metadata faces, plus existing view models that were removed or
/// moved.
/// </summary>
public class FileFaceChanges
{
    public List<GraphicProcessor.MetaData_Face> Added;
    public List<FaceViewModel> Removed;
    public List<FaceViewModel> PositionChanged;
}
