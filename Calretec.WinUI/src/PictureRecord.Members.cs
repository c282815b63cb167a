/// <summary>The map pin of one picture (or of a cluster's first picture): its place, name, thumbnail and file.</summary>
internal sealed partial class PictureRecord
{
    private string _thumbnail;

    public MapControl.Location Location { get => _location; set => _location = value; }

    public string Name { get => _title; set => _title = value; }

    public string Thumbnail { get => _thumbnail; set => _thumbnail = value; }

    public int ID { get; set; }

    /// <summary>How many pictures the pin stands for.</summary>
    public int Count { get; set; } = 1;

    public uStorage.Data.PictureFile File { get => _pictureFile; set => _pictureFile = value; }

    public uStorage.Data.PictureFile PictureFile => _pictureFile;

    /// <summary>The address of the pin's thumbnail.</summary>
    public string Url() => _thumbnail;
}
