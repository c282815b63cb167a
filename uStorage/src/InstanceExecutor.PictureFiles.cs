/*
 * Answers questions about picture files and their parents from the library index: keyword
 * searches, thumbnail labels and metadata, and lookups through PictureFileLinks, whose keys pair a
 * picture id (A) with a parent id (B). Metadata setters keep the keyword and date indexes in step
 * by removing the old value's entries before adding the new one's. Keyword edits also drop the
 * picture's keywordsTextCache entry. Many list results pass through Strip_DeletedContent, which
 * removes pictures returned by Safe_GetAllClosedPictureFiles, and then through Strip_Protected.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using uCoreServices;
using uCoreServices.Interfaces;
using uCoreServices.Text;
using uPhoto;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
	using uCoreServices.Enumerations;

	public partial class InstanceExecutor
	{
		/// <summary>
		/// AND search over exact keyword matches. An include word with no index entry is skipped
		/// rather than emptying the result, and the rest are intersected in order. Example:
		/// sea→{1,2,3}, dog→{2,5} gives {2}. If include has words but none of them match, the
		/// result is empty.
		/// </summary>
		public List<PictureFile> Keywords_GetPictureFileByWords_And(List<string> include, List<string> exclude)
		{
			IEnumerable<int> ints = new List<int>();

			bool firstcall = false;

			foreach (string word in include)
			{
				if (this._library.Index.AllEqual(word).Count > 0)

					if (!firstcall)
					{
						ints = this._library.Index.GetAllEquals(word);
						firstcall = true;
					}
					else
					{
						ints = ints.Intersect(this._library.Index.GetAllEquals(word));

						// Once the intersection is empty, no later word can add to it, so the loop
						// stops.
						if (ints.Count() == 0) break;
					}
			}
			
			// Exclusion starts from every indexed picture only when nothing is included. With both
			// lists empty, the result is empty.
			if (include.Count == 0 && exclude.Count > 0)
			{
				ints = _library.Index.PictureFiles.Select(x => x.Key);
			}

			foreach (var item in exclude)
				ints = ints.Except(this._library.Index.GetAllEquals(item));

			// The Intersect/Except chain is deferred, so it runs only when Strip_DeletedContent
			// materialises this sequence.
			var result = ints.Select(x => this._library.Index.PictureFiles[x]);
			return  Strip_Protected(Strip_DeletedContent(result)).ToList();


		}

		/// <summary>
		/// Runs GetLabels inside a read session. Any exception yields empty left and right labels
		/// instead of propagating.
		/// </summary>
		public LabelsDescriptor GetLabelsSafe(object obj, ThumbState state)
		{
			try
			{
				using (var session = new DBSessionRead())
				{
					return GetLabels(obj, state);
				}				
			}
			catch { };

			return new LabelsDescriptor() { Left = string.Empty, Right = string.Empty };
		}

		/// <summary>
		/// Picks the two thumbnail labels by the object's runtime type, checked in the order shown.
		/// Objects matching none of the types get empty labels.
		/// </summary>
		public LabelsDescriptor GetLabels(object obj, ThumbState state)
		{
			{
				if (obj is Folder)
					return new LabelsDescriptor()
					{
						Left = string.Format(StringStore.il(-868613164), Folder_FoldersWithOutProtected(obj as Folder).Count() + Folder_AlbumsWithOutProtected(obj as Folder).Count(), uPhoto.TR.Count.items),

						Right = TextFormatter.Format_FileSize(this.Folder_GetFilesSize(obj as Folder)),
						Trashed=false
					};

				if (obj is Album)
					return new LabelsDescriptor()
					{
						Left = string.Empty,
						Right = string.Format(StringStore.il(-868613178), this.PictureFileParent_FilesWithOutProtected(obj as Album).Count)

					};

				if (obj is Event)
				{
					Event ev = obj as Event;
					LabelsDescriptor result = new LabelsDescriptor();

					// Dates are worked out only when both are unset, and are stored back on the
					// event, so later calls reuse them. The first out receives the start (earliest)
					// date and the second the end (latest).
					if (ev.DateStart == DateTime.MinValue && ev.DateEnd == DateTime.MinValue)
						PictureFile.Calculate_Dates(this.PictureFileParent_FilesWithOutProtected(ev), out ev.DateStart, out ev.DateEnd);

					// If either date is still unset after the calculation, the left label stays
					// empty.
					if (ev.DateStart != DateTime.MinValue && ev.DateEnd != DateTime.MinValue)
					{
						// Calendar days are compared, so an event within one day shows a single
						// date rather than a range.
						if (ev.DateStart.Date != ev.DateEnd.Date)
							result.Left = string.Format(StringStore.il(-868613172), ev.DateStart.ToString(StringStore.il(-868613124)), ev.DateEnd.ToString(StringStore.il(-868613124)));
						else
							result.Left = ev.DateStart.ToString(StringStore.il(-868613124));
					}
					else
						result.Left = string.Empty;

					result.Right = string.Format(StringStore.il(-868613178), this.PictureFileParent_FilesWithOutProtected(ev).Count);
					return result;
				};

				if (obj is PictureFile)
				{
					PictureFile tmp = obj as PictureFile;

					LabelsDescriptor result = new LabelsDescriptor();

					result.Right = "";
					result.Left = tmp.MetaDataArray.EXIF_TimeDigitized.ToShortDateString();

					result.Right = tmp.FlatKeywords();

					return result;
				};
				return new LabelsDescriptor() { Right = string.Empty, Left = string.Empty };
			}
		}

		/// <summary>
		/// Non-picture objects rate 0. The timestamp, description and caption getters below
		/// likewise answer only for pictures, otherwise null.
		/// </summary>
		public int GetRating(DbBase obj)
		{
			if (obj is PictureFile)
				return (obj as PictureFile).MetaDataArray.Rating;

			return 0;

		}

		public DateTime? GetTimestamp(DbBase obj)
		{
			if (obj is PictureFile)
				return (obj as PictureFile).MetaDataArray.EXIF_TimeDigitized;

			return null;
		}

		public string GetDescription(DbBase obj)
		{
			if (obj is PictureFile)
				return (obj as PictureFile).MetaDataArray.Description;

			return null;
		}

		/// <summary>
		/// Pictures are tested first, so they give their caption; other DbPhysical objects fall
		/// back to Name.
		/// </summary>
		public string GetCaption(DbBase obj)
		{
			if (obj is PictureFile)
				return (obj as PictureFile).MetaDataArray.Caption;

			if (obj is DbPhysical)
				return (obj as DbPhysical).Name;

			return null;
		}

		public void PictureFile_SetDescription(PictureFile obj, string value)
		{
			// Index entries of the old value are removed, the description replaced, and entries of
			// the new value added.
			Del_Ndx_KeyWordsToPictureFile(obj, obj.MetaDataArray.Description);
			obj.MetaDataArray.Description = value;
			Add_Ndx_KeyWordsToPictureFile(obj, value);
		}

		/// <summary>
		/// A null caption or description leaves that field unchanged, while an empty string
		/// replaces it. Only the description is reindexed; the caption touches no index here.
		/// </summary>
		public void PictureFile_SetCaptionDescription(List<PictureFile> files, string caption, string description)
		{
			foreach (PictureFile item in files)
			{
				if (description != null)
				{
					Del_Ndx_KeyWordsToPictureFile(item, item.MetaDataArray.Description);
					item.MetaDataArray.Description = description;
					Add_Ndx_KeyWordsToPictureFile(item, description);
				}

				if (caption != null)
				{
					item.MetaDataArray.Caption = caption;
				}
			}
		}


		/// <summary>
		/// Returns early when the value is unchanged, avoiding index churn. The previous time is
		/// kept so its date index entry can be removed after the update.
		/// </summary>
		public void PictureFile_SetCreationTime(PictureFile obj, DateTime value)
		{
			if (obj.MetaDataArray.EXIF_TimeDigitized == value) return;

			var previous = obj.MetaDataArray.EXIF_TimeDigitized;

			obj.MetaDataArray.EXIF_TimeDigitized = value;

			Del_Ndx_PictureFileDate(obj, previous);
			Add_Ndx_PictureFileDate(obj, value);
		}

		/// <summary>
		/// Clamps to 0..5. For example, 7 becomes 5 and -2 becomes 0.
		/// </summary>
		public void PictureFile_SetRating(PictureFile obj, int rating)
		{
			rating = Math.Max(rating, 0);
			rating = Math.Min(rating, 5);

			obj.MetaDataArray.Rating = rating;
		}

		/// <summary>
		/// Applies the same 0..5 clamp as PictureFile_SetRating.
		/// </summary>
		public void PictureFile_SetRatingAndWrite(PictureFile obj, int rating)
		{
			rating = Math.Max(rating, 0);
			rating = Math.Min(rating, 5);

			obj.MetaDataArray.Rating = rating;
		}

		/// <summary>
		/// The index is updated only when the tag actually changes.
		/// </summary>
		public void PictureFile_SetTag(PictureFile obj, bool value)
		{
			if (obj.Tagged == value) return;

			obj.tagged = value;
			Upd_Ndx_TaggedObject(obj);
		}

		/// <summary>
		/// Commas are turned into semicolons and the text is split on them, but only the whole
		/// string is trimmed. So "sun, beach" yields "sun" and " beach". Words already present are
		/// not added twice. doWrite becomes true for any non-empty word, even one already present.
		/// </summary>
		public void AddKeyword(PictureFile obj, string word, out bool doWrite, List<string> multiple = null)
		{
			doWrite = false;

			word = word.Trim();
			word = word.Replace(',', ';');

			// An empty word with no extra list returns before the keywordsTextCache entry is touched.
			if (word == string.Empty)
				if (multiple == null || multiple.Count == 0)
					return;

			var words = word.Split(';').ToList();

			if (multiple != null)
				words.AddRange(multiple);

			foreach (var item in words)
				if (item != null && item != string.Empty)
				{
					if (!obj.MetaDataArray.IPTC_Keywords.Contains(item))
					{
						obj.MetaDataArray.IPTC_Keywords.Add(item);
						Add_Ndx_KeyWordsToPictureFile(obj, item);
					}

					doWrite = true;
				}

			// The keywordsTextCache entry for this picture is dropped after a keyword change.
			if (keywordsTextCache.ContainsKey(obj))
				keywordsTextCache.Remove(obj);
		}

		/// <summary>
		/// Does nothing when the keyword is absent. Otherwise it updates the list, the index and
		/// the cache.
		/// </summary>
		internal void RemoveKeyword(PictureFile obj, string value)
		{
			if (obj.MetaDataArray.IPTC_Keywords.Contains(value))
			{
				obj.MetaDataArray.IPTC_Keywords.Remove(value);
				Del_Ndx_KeyWordsToPictureFile(obj, value);

				if (keywordsTextCache.ContainsKey(obj))
					keywordsTextCache.Remove(obj);
			}
		}

		/// <summary>
		/// The replacement goes through RemoveKeyword and AddKeyword, so newValue may carry several
		/// comma- or semicolon-separated words. The doWrite result is discarded.
		/// </summary>
		internal void SetKeyword(PictureFile obj, string oldvalue, string newValue)
		{
			if (obj.MetaDataArray.IPTC_Keywords.Contains(oldvalue))
			{
				RemoveKeyword(obj, oldvalue);

				AddKeyword(obj, newValue, out var doWrite);
			}

			// The keywordsTextCache entry is dropped even when oldvalue was not present.
			if (keywordsTextCache.ContainsKey(obj))
				keywordsTextCache.Remove(obj);
		}

		/// <summary>
		/// Scans every link for ones whose picture side matches. PictureFile_GetParents_NoDeleted
		/// below also drops objects returned by GetDelObjects.
		/// </summary>
		public List<IThumbObject> PictureFile_GetParents(PictureFile obj)
		{
			return (
					from i in _library.Index.PictureFileLinks
					 where i.Key.A.Equals(obj.ObjID)
					 select ObjectNullable(i.Key.B)

					).Cast<IThumbObject>().ToList();
		}

		public List<IThumbObject> PictureFile_GetParents_NoDeleted(PictureFile obj)
		{
			return (
					from i in _library.Index.PictureFileLinks
					where i.Key.A.Equals(obj.ObjID)
					select ObjectNullable(i.Key.B)


					).Cast<IThumbObject>().Except(GetDelObjects()).ToList();
		}

		/// <summary>
		/// Children of a parent. Links whose picture id resolves to null are filtered out before
		/// the cast.
		/// </summary>
		public List<PictureFile> PictureFileParent_Files(PictureFileParent obj)
		{
			return (
				from i in _library.Index.PictureFileLinks
				where i.Key.B.Equals(obj.ObjID)
				select ObjectNullable(i.Key.A)

				).Where(x => x != null).Cast<PictureFile>().ToList();
		}

		public List<PictureFile> PictureFileParent_FilesWithOutProtected(PictureFileParent obj)
		{
			return Strip_Protected(Strip_DeletedContent(this.PictureFileParent_Files(obj))).ToList();
		}
		public List<PictureFile> PictureFileParent_GetPictures(PictureFileParent obj)
		{
			return this.PictureFileParent_FilesWithOutProtected(obj);
		}

		public int PictureFileParent_FilesCount(PictureFileParent obj)
		{
			return this.PictureFileParent_FilesWithOutProtected(obj).Count;
		}

		/// <summary>
		/// Sums MetaDataArray.Length over the given list, or over the visible files when no list is
		/// given. It stores the count and size on the parent and returns the list it used, so
		/// callers can reuse it.
		/// </summary>
		public List<PictureFile> PictureFileParent_Get_FilesSizeAndCount(PictureFileParent obj, out long size, out int count, List<PictureFile> list = null)
		{
			size = 0;

			if (list == null)
				list = PictureFileParent_FilesWithOutProtected(obj);

			foreach (PictureFile item in list)
				size += item.MetaDataArray.Length;

			count = list.Count;

			obj.CachedFileCount = count;
			obj.FileSize = size;

			return list;
		}



		/// <summary>
		/// A FileSize of 0 is treated as not computed, so a parent whose files total zero bytes is
		/// recomputed on every call. The files argument is read only during that computation.
		/// </summary>
		public long PictureFileParent_GetFilesSize(PictureFileParent obj, List<PictureFile> files = null)
		{
			if (obj.FileSize == 0)								
				obj.FileSize = PictureFile.GetFilesSize((files!=null) ? files : PictureFileParent_FilesWithOutProtected(obj));
			
			return obj.FileSize;
		}

		/// <summary>
		/// Tests membership by building the (picture id, parent id) link key.
		/// </summary>
		public bool PictureFileParent_Contains(PictureFileParent obj, PictureFile pic)
		{
			return _library.Index.PictureFileLinks.ContainsKey(new Link_PictureFile_To_Parent(pic.ObjID, obj.ObjID));
		}

		/// <summary>
		/// Returns each parent id of the given items once, in HashSet order.
		/// </summary>
		public List<int> PictureFileParent_BulkGetParents(IEnumerable<DbPhysical> pics)
		{
			var pidx = pics.Select(p => p.ObjID).ToHashSet();
			var parents = new HashSet<int>();
			foreach (var i in _library.Index.PictureFileLinks.Where(it => pidx.Contains(it.Key.A)).ToList())
			{
				if (!parents.Contains(i.Key.B))
					parents.Add(i.Key.B);
			}
			return parents.ToList();
		}

		/// <summary>
		/// Groups the given items by parent id, so a picture linked to two parents appears in both
		/// lists. Items with no link end up in orphans, but only those that resolve to a
		/// PictureFile.
		/// </summary>
		public Dictionary<int, List<PictureFile>> PictureFileParent_BulkGetParentsMap(List<IThumbObject> pics, out List<PictureFile> orphans)
		{
			orphans = new List<PictureFile>();

			var pidx = new HashSet<int>(pics.Select(p => p.ObjID));

			var ret = new Dictionary<int, List<PictureFile>>();
			var leftovers = new HashSet<int>(pics.Select(p => p.ObjID));

			foreach (var i in _library.Index.PictureFileLinks.Where(it => pidx.Contains(it.Key.A)).ToList())
			{
				if (!ret.ContainsKey(i.Key.B)) ret.Add(i.Key.B, new List<PictureFile>());

				ret[i.Key.B].Add((PictureFile)Obj(i.Key.A));

				leftovers.Remove(i.Key.A);
			}


			foreach (int n in leftovers)
			{
				var obj = ObjectNullable(n);

				if (obj is PictureFile) orphans.Add(obj as PictureFile);
			}

			return ret;
		}




		/// <summary>
		/// Maps picture id to its set of parent ids. Pictures without links get no entry.
		/// </summary>
		public Dictionary<int, HashSet<int>> PictureFiles_BulkParentsMap(List<PictureFile> pics)
		{
			var pidx = new HashSet<int>();
			foreach (var i in pics.Select(p => p.ObjID))
				pidx.Add(i);

			var ret = new Dictionary<int, HashSet<int>>();

			// The set of given ids is matched against the picture side of each link. The map is
			// keyed by picture id.
			foreach (var i in _library.Index.PictureFileLinks.Where(it => pidx.Contains(it.Key.A)).ToList())
			{
				if (!ret.ContainsKey(i.Key.A)) ret.Add(i.Key.A, new HashSet<int>());

				if (!ret[i.Key.A].Contains(i.Key.B)) ret[i.Key.A].Add(i.Key.B);
			}

			return ret;
		}

		/// <summary>
		/// Every requested parent id gets an entry, possibly empty. parentIds must be distinct
		/// because Dictionary.Add throws on a repeated key. Pictures from
		/// Safe_GetAllClosedPictureFiles are skipped. For a SmartAlbum, the collected links are
		/// replaced by SmartAlbum_GetPictures.
		/// </summary>
		public Dictionary<int, List<IThumbObject>> PictureFileParent_GetFilesInGroups(IEnumerable<int> parentIds)
		{
			var trash = new Dictionary<int, int>();
			Safe_GetAllClosedPictureFiles().Select(o => o.ObjID).ToList().ForEach(i => trash.Add(i, -1));

			var result = new Dictionary<int, List<IThumbObject>>();
			foreach (var p in parentIds) result.Add(p, new List<IThumbObject>());

			foreach (var i in _library.Index.PictureFileLinks.Where(i => !trash.ContainsKey(i.Key.A) && result.ContainsKey(i.Key.B)).ToList())
			{
				IThumbObject obj = _library.Index.PictureFiles[i.Key.A];

				result[i.Key.B].Add(obj);
			}

			Dictionary<int, List<IThumbObject>> ret = new Dictionary<int, List<IThumbObject>>();

			foreach (int l in result.Keys)
				if (Obj(l) is SmartAlbum) ret.Add(l, SmartAlbum_GetPictures(Obj(l) as SmartAlbum).Select(j=>j as IThumbObject).ToList());
				else ret.Add(l, result[l]);

			return ret;

		}

		public ConcurrentDictionary<string, ConcurrentDictionary<int, uint>> Index_KeywordsToPictureFile { get => _library.Index.KeywordIndex; }

		internal static IEnumerable<PictureFile> Strip_Protected(IEnumerable<PictureFile> a)
		{
			return a;
		}

		internal static IEnumerable<IThumbObject> Strip_Protected(IEnumerable<IThumbObject> a)
		{
			return a;
		}



		/// <summary>
		/// The given parents only supply the set of protected ids. The parallel scan covers every
		/// link in the index and yields one picture per link whose parent is not protected, so a
		/// picture with two such parents appears twice. Order is not kept.
		/// </summary>
		internal IEnumerable<PictureFile> Strip_Protected(IEnumerable<PictureFileParent> a)
		{
			var dict = new ConcurrentDictionary<int, string>();

			a.ForEach(x =>
			{
				if (x.IsProtected)
					dict.TryAdd(x.ObjID, "");
			});

			return _library.Index.PictureFileLinks.AsParallel().Where(i => i.Key.A == 0 || !dict.ContainsKey(i.Key.B)).Select(i => (Data.PictureFile)Obj(i.Key.A)).ToList();
		}

		/// <summary>
		/// When no pictures are closed, the input is returned in its original order. Otherwise a
		/// parallel filter fills a ConcurrentBag, so the output order is not kept.
		/// </summary>
		internal List<PictureFile> Strip_DeletedContent(IEnumerable<PictureFile> a)
		{
			var dict = new ConcurrentDictionary<PictureFile, string>();

			var L = a.ToList();
			var res = new ConcurrentBag<PictureFile>();


			Safe_GetAllClosedPictureFiles().ForEach(delegate (PictureFile o) { dict.TryAdd(o, ""); });

			if (dict.Count == 0)
				return L;

			Parallel.For(0, L.Count, delegate (int i)
			{
				if (!dict.ContainsKey(L[i]))
					res.Add(L[i]);
			});

			return res.ToList();
		}

		public List<PictureFile> Get_FilesOfParents(IEnumerable<PictureFileParent> parents)
		{
			return Strip_DeletedContent(Strip_Protected(parents)).ToList();
		}

		/// <summary>
		/// Counts pictures whose format is anything but RAW.
		/// </summary>
		public int Get_CompatibleFiles()
		{
			return GetPictureFiles().Count(f => f.FileFormat != BinaryFormat.RAW);
		}

		public List<FirstPath> GetActualFirstPaths()
		{
			// The first paths the pictures point at, each once.
			return Library.Index.PictureFiles.Values.Select(p => p.FirstpathId).Distinct().Select(Library.Index.GetFirstPath).Where(p => p != null).ToList();
		}

		/// <summary>
		/// Excludes ids named by any TrashObject record, then also applies the closed-picture
		/// filter.
		/// </summary>
		public List<PictureFile> GetPictureFiles_NotDeleted()
		{
			var picsInTrash = new HashSet<int>((_library.Records.Values.OfType<TrashObject>().Select(x => x.DeletedObjectID)).Distinct());

			var tt = _library.Index.PictureFiles.Values.Where(it => !picsInTrash.Contains(it.ObjID));

			return Strip_DeletedContent(tt);
		}
	}
}
