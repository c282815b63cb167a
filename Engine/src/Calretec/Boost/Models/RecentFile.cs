namespace Calretec.Boost.Models
{
	/// <summary>
	/// One entry of the hub's recent-files list.
	/// </summary>
	public class RecentFile
	{
		public RecentFile(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public string Name
		{
			get { return System.IO.Path.GetFileName(Path); }
		}
	}
}
