using GraphicProcessor.Exif;

internal sealed partial class FaceFilterCache
{
	private static readonly ExifTagTable Labels = new ExifTagTable();

	/// <summary>Gives each tag the label of its id in ExifTagTable; other tags keep their name.</summary>
	static partial void Relabel(ExifTag[] tags)
	{
		foreach (ExifTag tag in tags)
		{
			if (Labels[tag.Id] is ExifTag label)
				tag.SetDescription(label.Description);
		}
	}
}
