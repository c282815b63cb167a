/*
 * Describes photo montage backdrop images and keeps one lazily filled, process-wide list of them.
 * Backdrop holds an id, a title, a file path and a pixel size; JSON serialization skips FullName,
 * Category and Thumbnail. On first access, BackdropSource fills its single ObservableCollection in
 * three steps: image files from a folder under the application directory, then the UserBackdrops
 * paths that still exist, then one placeholder entry for adding a backdrop. Filling happens only
 * while the collection is empty, so later changes to UserBackdrops are not picked up.
 */
using System;using w=Calretec.Core.GibberishString;
using System.IO;
using Calretec.Core;
using Newtonsoft.Json;
using System.Windows.Media.Imaging;
using Calretec.Imaging;
using Calretec.Engine.Tools.Behaviors;
using System.Collections.Specialized;

namespace Calretec.Engine.Tools
{
	public class Backdrop : IPhotoMontageMedia
	{
		/// <summary>
		/// EnsureItems builds the same folder path itself, so changing this field does not change
		/// where samples are loaded from.
		/// </summary>
		public static string BackdropRoot = Path.Combine(AppUtil.AppDirectory, w.hb(-533192445), w.hb(-533192396));
		private string _uniqueId;
		public string UniqueId
		{
			get { return _uniqueId; }
			set { _uniqueId = value; }
		}
		private string _title;
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		private string _url;
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}
		[JsonIgnore]
		public string FullName
		{
			// Path.Combine returns the second part unchanged when it is rooted. The absolute paths
			// that BackdropSource stores in Url therefore pass through as they are.
			get {
				if (Url != null)
					return Path.Combine(BackdropRoot, Url);
				return null;
			}
		}
		private string _category;
		[JsonIgnore]
		public string Category
		{
			get { return _category; }
			set { _category = value; }
		}
		private int _width;
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}
		private int _height;
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

		[JsonIgnore]
		public System.Windows.Media.Imaging.BitmapSource Thumbnail
		{
			get {
				// A 160-pixel thumbnail is loaded from disk on every read. The placeholder has no
				// file, so it gets null.
				if (!IsNewPlaceholder)
					return ThumbnailHelper.LoadThumbnail(FullName, 160, BitmapCreateOptions.None, false);
				return null;
			}
		}
		public override string ToString()
		{
			return Title;
		}

		private bool isUser;
		public bool IsUser
		{
			get { return isUser; }
			set { isUser = value; }
		}

		private bool _isNewPlaceholder;
		public bool IsNewPlaceholder
		{
			get { return _isNewPlaceholder; }
			set { _isNewPlaceholder = value; }
		}
		public Backdrop(string uniqueId, string title, string fileName,int width,int height)
		{
			UniqueId=uniqueId;
			Title=title;
			Url=fileName;
			Width=width;
			Height=height;
		}
		public Backdrop()
		{

		}
	}
	public sealed class BackdropSource
	{
		/// <summary>
		/// This is read only while the list is first filled, so it must be set before Backdrops is
		/// first accessed.
		/// </summary>
		public static StringCollection UserBackdrops { get; set; }
		System.Collections.ObjectModel.ObservableCollection<Backdrop> _backdrops = new System.Collections.ObjectModel.ObservableCollection<Backdrop>();

		private static readonly object syncRoot = new object();
		private static BackdropSource _source = new BackdropSource();
		public static System.Collections.ObjectModel.ObservableCollection<Backdrop> Backdrops
		{
			get
			{

				_source.EnsureItems();
				return _source._backdrops;
			}
		}
		private void EnsureItems()
		{
			// Returns at once when the list already holds items.
			lock (syncRoot)
			{
				if (_backdrops.Count != 0)
					return;
			}
			// Any exception, such as a missing folder or an unreadable image, silently ends the
			// fill with whatever was already added. If nothing was added, the next access tries
			// again.
			try
			{
				foreach (var file in Directory.GetFiles(Path.Combine(AppUtil.AppDirectory, w.hb(-533192445), w.hb(-533192396)), w.hb(-533192412)))
				{
					var sz = ThumbnailHelper.GetImageSize(file);
					// For sample backdrops, the file name without its extension serves as both id
					// and title.
					_backdrops.Add(new Backdrop(Path.GetFileNameWithoutExtension(file), Path.GetFileNameWithoutExtension(file), file, sz.Width, sz.Height) { Category = Engine.Properties.StringTable.PhotoMontage_SampleBackdrops });
				}
				if (UserBackdrops != null)
					foreach (var file in UserBackdrops)
					{
						// User paths whose files no longer exist are skipped. User items use the
						// full path as their id.
						if (File.Exists(file))
						{
							var sz = ThumbnailHelper.GetImageSize(file);
							_backdrops.Add(new Backdrop(file, Path.GetFileNameWithoutExtension(file), file, sz.Width, sz.Height) { IsUser = true, Category = Engine.Properties.StringTable.PhotoMontage_UserBackdrops });
						}
					}
				// The placeholder always comes last. It has no Url, so its FullName and Thumbnail
				// are null.
				_backdrops.Add(new Backdrop { UniqueId = w.hb(-533192360), IsNewPlaceholder = true, Category = Engine.Properties.StringTable.PhotoMontage_UserBackdrops });
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// EnsureItems runs first so the removal acts on the loaded list. Only the in-memory
		/// collection changes; UserBackdrops keeps the path.
		/// </summary>
		public static void DeleteItem(Backdrop backdrop)
		{
			_source.EnsureItems();
			_source._backdrops.Remove(backdrop);
		}
	}
}
