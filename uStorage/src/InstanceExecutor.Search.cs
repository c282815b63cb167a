/*
 * Answers the app's search queries by reading the library's records and index. It covers text
 * search with trashed items removed, async description search, typed-ahead suggestions, date-range
 * picture lookup, years that have photos, and smart-album contents. Free-text matching is
 * case-insensitive substring matching on descriptions, OCR text, names and location fields.
 * Matches are wrapped as SearchObject values through DbBaseToSearchObject.
 */
using System.Text.RegularExpressions;
using uCoreServices.Interfaces;
using uStorage.Data;

namespace uStorage;

public partial class InstanceExecutor
{
	/// <summary>
	/// Returns list of all Protected database objects of app
	/// </summary>
	/// <returns>List of protected database objects</returns>
	public List<DbPhysical> Safe_GetAllProtected() => _library.Links
	   .Where(a => a.Type == LinkType.Safe_To_DbBase)
	   .Select(a => a.GetB)
	   .Cast<DbPhysical>()
	   .ToList();

	/// <summary>
	/// Forwards straight to the safe; nothing else is done with the value here.
	/// </summary>
	internal void Safe_SetPass(Safe safe, string value) => safe.SetPass(value);

	/// <summary>
	/// Hides any thumb whose object is in the trash, so trashed pictures never show up in text
	/// search results.
	/// </summary>
	public List<IThumbObject> Search(string str)
	{
		// GlobalSearch does the matching; this method only filters its output.
		List<IThumbObject> thumbs = new GlobalSearch(this).GetThumbByString(str);
		HashSet<int> trash = new();

		// A set of deleted IDs lets each thumb be checked in one lookup rather than a scan of all
		// trash records.
		foreach (int trashId in DB
		   .Instance
		   .GetRecords()
		   .OfType<TrashObject>()
		   .Select(a => a.DeletedObjectID)
		   .Distinct())
		{
			trash.Add(trashId);
		}

		return thumbs
		   .Where(thumb => !trash.Contains(thumb.ObjID))
		   .ToList();
	}

	public Task<List<SearchObject>> Search_QueryAsync(string text, CancellationToken cancellation)
	{
		// The scan runs on the thread pool, so the caller gets a Task and can await it off the UI
		// thread.
		return Task.Run(()
							=>
						{
							List<SearchObject> pictures;

							// A null Description or OCR_Book counts as no match because `is true`
							// rejects null.
							pictures = _library
							   .Records
							   .Values
							   .OfType<PictureFileParent>()
							   .Where(a => a.Descriptions
											.Description
										   ?.Contains(text, StringComparison.InvariantCultureIgnoreCase) is true
										|| a.Descriptions.OCR_Book
										 ?.Contains(text, StringComparison.InvariantCultureIgnoreCase)
									 is true)
							   .Select(a => DbBaseToSearchObject(null, a)!)
							   .ToList();

							return pictures;
						});
	}

	public List<SearchObject> Search_Suggestions(string str)
	{
		List<SearchObject> objs = new();

		// Each of the four sources adds at most five hits, so up to twenty suggestions come back,
		// grouped by source in this order.
		objs.AddRange(_library
					  .Records
					  .Values
					  .OfType<PictureFileParent>()
					  .Where(a => a.Descriptions.Description?.Contains(str, StringComparison.InvariantCultureIgnoreCase)
							   is true
							   || a.Descriptions.OCR_Book?.Contains(str, StringComparison.InvariantCultureIgnoreCase)
							 is true)
					  .Select(a => DbBaseToSearchObject(null, a)!)
					  .Take(5));

		// The escaped text is taken literally, and \b anchors it to a word start, so "ann" matches
		// "Mary Ann" but not "Joanna".
		objs.AddRange(Library
					 .Index
					 .IdsByName
					 .Where(a => Regex.IsMatch(a.Key, @$"\b{Regex.Escape(str)}", RegexOptions.IgnoreCase))
					 .Select(a => DbBaseToSearchObject(null, Obj(a.Value))!)
					 .Take(5));

		objs.AddRange(Faces_GetPersons()
					 .Where(a => a.Name?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true)
					 .Select(a => DbBaseToSearchObject(null, a)!)
					 .Take(5));

		// Each field is deduplicated and filtered on its own, then the four lists are merged and
		// deduplicated again, so a city with the same name as its state appears once.
		List<Location> locs = Geo_GetLocations(str);

		IEnumerable<string> country = locs
		   .Select(a => a.Country)
		   .Distinct()
		   .Where(a => a?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true);

		IEnumerable<string> state = locs
		   .Select(a => a.State)
		   .Distinct()
		   .Where(a => a?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true);

		IEnumerable<string> city = locs
		   .Select(a => a.City)
		   .Distinct()
		   .Where(a => a?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true);

		IEnumerable<string> address = locs
		   .Select(a => a.Address)
		   .Distinct()
		   .Where(a => a?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true);

		IEnumerable<SearchObject> locations = country
		   .Concat(state)
		   .Concat(city)
		   .Concat(address)
		   .Where(a => a?.Contains(str, StringComparison.InvariantCultureIgnoreCase) is true)
		   .Distinct()
		   .Select(a => new SearchObject(null, a))
		   .Take(5);

		objs.AddRange(locations);

		return objs;
	}

	internal List<PictureFile> PicturesBetweenDates(DateTime from, DateTime to)
	{
		// Both ends are inclusive, since keys equal to from or to are kept.
		return FilesOutsideClosedSafes(new List<PictureFile>(_library
						  .Index
						  .DateIndex
						  .Where(c => c.Key >= from
								   && c.Key <= to)
						  .SelectMany(a => a.Value)
						  .Select(c => _library.Index.PictureFiles[c.Key]))).ToList();
	}

	/// <summary>
	/// Returns list of years which has photos
	/// </summary>
	public List<int> SearchDate_GetYearsWithPhotos() => new(_library.Index.DateIndex
															  .Select(a => a.Key.Year)
															  .Distinct());

	public List<PictureFile> SmartAlbum_GetPictures(SmartAlbum obj)
	{
		IEnumerable<PictureFile> pictures = FilesOutsideClosedSafes(SmartAlbumPictures(obj));
		// Counting stores the result on the album, which is a side effect of every call.
		obj.cashedFileCount = pictures.Count();

		return pictures.ToList();
	}

	internal SmartAlbum DuplicateSmartAlbum(SmartAlbum album) => Clone_SmartAlbum(album);
}
