/*
 * Rebuilds folder data using either the nested first-path rebuild or the plain folder rebuild,
 * then always saves the first paths.
 */
using uStorage.Data;
namespace uStorage.Command
{
	public class RebuildFoldersTree : BaseCommand
	{
		/// <summary>
		/// Unlike the other commands, this one keeps its options in fields rather than in args.
		/// </summary>
		bool fullRefresh;
		bool nested;
		public RebuildFoldersTree(bool fullRefresh, bool nested):base(null)
		{
			this.fullRefresh=fullRefresh;
			this.nested=nested;
		}

		internal override void ExecuteCore()
		{
			if (nested)
				executor.FirstPathObject_RebuildByPaths(fullRefresh);
			else
				executor.RebuildFolders(fullRefresh);
			executor.FirstPath_Save();
		}
	}
}
