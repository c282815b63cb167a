/*
 * Answers queries over picture files' GPS and IPTC place metadata, and binds files to Location
 * records through two shared maps: _library.Index.Locations, keyed by location ID, and
 * _library.Index.IdGroups, which maps a location ID to the set of picture IDs bound to it.
 * Add_Ndx_FileLocationChanges classifies a file by whether it has GPS, IPTC or both, reuses the
 * highest-ID matching location or constructs a new one, and then calls Geo_BindLocationFile
 * through DB.DBInstance.Executor. Geo_BindLocationFile moves the file between groups and copies
 * the location's place fields onto it. The rest of the file maintains secondary indexes keyed by
 * ObjID: date, keyword, camera model, flagged, render-checked and location keyword.
 * Add_Ndx_PictureFileObject and Del_Ndx_PictureFileObject apply the per-file index updates as a
 * group.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GraphicProcessor;
using uStorage.Data;
using uStorage.ViewModel;

namespace uStorage;

public partial class InstanceExecutor
{
    /// <summary>
    /// A file counts as having no GPS when the GPS block is missing or either coordinate is null,
    /// which is the exact complement of the gpsYes test in Geo_CountFiles.
    /// </summary>
    public List<PictureFile> Geo_GetGPSNoPhotos() => GetPictureFiles_NotDeleted().Where(a => a.MetaDataArray.GPS is null || a.MetaDataArray.GPS.Latitude is null ||
                                                                                     a.MetaDataArray.GPS.Longitude is null)
                                                      .ToList();

    public List<PictureFile> Geo_GetIPTCPhotos() => GetPictureFiles_NotDeleted()
                                                  .Where(a => a.MetaDataArray.IPTC is not null && !a.MetaDataArray.IPTC.IsEmpty())
                                                  .ToList();

    public List<PictureFile> Geo_GetIPTCNoPhotos() => GetPictureFiles_NotDeleted()
                                                    .Where(a => a.MetaDataArray.IPTC is null || a.MetaDataArray.IPTC.IsEmpty())
                                                    .ToList();

    /// <summary>
    /// The yes and no tests for each kind are complements, so gpsYes + gpsNo and iptcYes + iptcNo
    /// each equal total. For example, 10 live files of which 3 have both coordinates give gpsYes 3
    /// and gpsNo 7.
    /// </summary>
    public void Geo_CountFiles(out int gpsYes, out int gpsNo, out int iptcYes, out int iptcNo, out int total)
    {
        // The list is fetched once, so total and all four counters come from the same snapshot.
        var geo = GetPictureFiles_NotDeleted();
        total = geo.Count;
        gpsNo = gpsYes = iptcNo = iptcYes = 0;
        foreach(var file in geo)
        {
            if (file.MetaDataArray.GPS is not null && file.MetaDataArray.GPS.Latitude is not null && file.MetaDataArray.GPS.Longitude is not null)
                gpsYes++;
            if (file.MetaDataArray.GPS is null || file.MetaDataArray.GPS.Latitude is null || file.MetaDataArray.GPS.Longitude is null)
                gpsNo++;
            if (file.MetaDataArray.IPTC is not null && !file.MetaDataArray.IPTC.IsEmpty())
                iptcYes++;
            if (file.MetaDataArray.IPTC is null || file.MetaDataArray.IPTC.IsEmpty())
                iptcNo++;
        }
    }

    /// <summary>
    /// Scans every location and compares GPS with ==, so the result depends on that type's
    /// equality. If several locations match, the first in dictionary enumeration order wins; null
    /// means there is no match.
    /// </summary>
    public Location Geo_FindLocation(GPSDecimal gps) => _library.Index.Locations.Values.FirstOrDefault(@as => @as.GPS == gps);

    /// <summary>
    /// Keeps the rule that a file's ID sits only in the IdGroups set of its current LocationId.
    /// IdGroups is expected to hold an entry for loc.ID.
    /// </summary>
    public void Geo_BindLocationFile(Location loc, PictureFile pic)
    {
        // A LocationId of 0 means the file is unbound (Geo_Drop and Geo_RemoveLocations reset it
        // to 0), so there is nothing to remove. Rebinding to the same location skips the removal,
        // and the Add below is then a no-op on the set.
        if (pic.LocationId > 0 && pic.LocationId != loc.ID)
            _library.Index.IdGroups[pic.LocationId].Remove(pic.ID);

        _library.Index.IdGroups[loc.ID].Add(pic.ID);
        pic.LocationId = loc.ID;

        // Only these six fields are overwritten on the file; its other IPTC properties stay as
        // they were. A location with no usable IPTC instead replaces the file's IPTC with a fresh
        // object, which discards the file's own place data.
        if (loc.IPTC is not null && !loc.IPTC.IsEmpty())
        {
            if (pic.MetaDataArray.IPTC is null)
                pic.MetaDataArray.IPTC = new MetaData_IPTC();
            pic.MetaDataArray.IPTC.City = loc.IPTC.City;
            pic.MetaDataArray.IPTC.Country = loc.IPTC.Country;
            pic.MetaDataArray.IPTC.ProvinceState = loc.IPTC.ProvinceState;
            pic.MetaDataArray.IPTC.SubLocation = loc.IPTC.SubLocation;
            pic.MetaDataArray.IPTC.LangCode = loc.IPTC.LangCode;
            pic.MetaDataArray.IPTC.CountryCode = loc.IPTC.CountryCode;
        }
        else
        {
            pic.MetaDataArray.IPTC = new MetaData_IPTC();
        }
    }

    public List<Location> Geo_GetLocations() => _library.Index.Locations.Values.ToList();

    /// <summary>
    /// Each live location is keyed by the calendar day of its newest non-removed file. For example,
    /// files taken on 3 May at 09:00 and 5 May at 18:00 put the location under 5 May. Locations
    /// with no live files are left out.
    /// </summary>
    public Dictionary<DateTime, List<Location>> Geo_GetLocationsByDays()
    {
        var dict = new Dictionary<DateTime, List<Location>>();
        var locations = _library.Index.Locations.Values.Where(a => IObj_IsDeleted(a) == false).ToList();
        foreach (var l in locations)
        {
            var files = _library.Index.IdGroups[l.ID].Select(a => GetDbPhysicalByIDP(a) as PictureFile).Where(a => !a.IsRemoved);
            if (files.Any())
            {
                var maxDate = files.Max(a => a.CreationTime);
                if (!dict.ContainsKey(maxDate.Date))
                    dict.Add(maxDate.Date, new List<Location>());
                dict[maxDate.Date].Add(l);
            }
        }

        return dict;
    }

    /// <summary>
    /// The match is a case-insensitive substring test on the four place fields, using
    /// current-culture lowercasing. A null filter throws; a place known from GPS alone (no IPTC)
    /// has no name and does not match.
    /// </summary>
    public List<Location> Geo_GetLocations(string filter)
    {
        // Because Contains("") is true, an empty filter matches every location that has at least
        // one non-null place field.
        filter = filter.ToLower();
        return _library.Index.Locations.Values.Where(a =>
        {
            if (a.IPTC is null) return false;
            if (a.IPTC.City != null && a.IPTC.City.ToLower().Contains(filter)) return true;
            if (a.IPTC.Country != null && a.IPTC.Country.ToLower().Contains(filter)) return true;
            if (a.IPTC.ProvinceState != null && a.IPTC.ProvinceState.ToLower().Contains(filter)) return true;
            if (a.IPTC.SubLocation != null && a.IPTC.SubLocation.ToLower().Contains(filter)) return true;
            return false;
        }).ToList();
    }

    /// <summary>
    /// Uses case-sensitive ordinal equality. A null filter matches any location whose IPTC has one
    /// of the four fields null.
    /// </summary>
    public List<Location> Geo_GetLocationsExact(string filter) => _library.Index.Locations.Values.Where(a =>
                                                                  {
                                                                      if(a.IPTC is null)
                                                                          return false;
                                                                      if(a.IPTC.City == filter)
                                                                          return true;
                                                                      if(a.IPTC.Country == filter)
                                                                          return true;
                                                                      if(a.IPTC.ProvinceState == filter)
                                                                          return true;
                                                                      if(a.IPTC.SubLocation == filter)
                                                                          return true;
                                                                      return false;
                                                                  })
                                                                  .ToList();

    public List<PictureFile> Geo_GetFilesByLocations(List<Location> places)
    {
        // The HashSet gives constant-time key tests. Distinct drops picture IDs that appear in
        // more than one group, and IDs with no IdGroups entry contribute nothing.
        var uniqueLocationIds = new HashSet<int>(places.Select(u => u.ID));
        return _library.Index.IdGroups.Where(a => uniqueLocationIds.Contains(a.Key))
                 .SelectMany(a => a.Value)
                 .Distinct()
                 .Select(a => GetDbPhysicalByIDP(a) as PictureFile)
                 .Where(a => !a.IsRemoved)
                 .ToList();
    }

    /// <summary>
    /// Empties all locations and bindings, and resets every file to the unbound value 0 so later
    /// binds skip the old-group removal. The files' IPTC data and the LocationKeywords index are
    /// left as they are.
    /// </summary>
    public void Geo_Drop()
    {
        _library.Index.Locations.Clear();
        _library.Index.IdGroups.Clear();
        _library.Index.PictureFiles.ForEach(a => a.Value.LocationId = 0);
    }

    public List<Location> Geo_Get(PictureFile file) => Geo_Get(new List<PictureFile> { file });

    public List<PictureFile> Geo_GetFiles(Location loc)
    {
        var obj = new HashSet<int>();
        // TryGetValue overwrites obj, so the initial HashSet is discarded. A missing key leaves
        // obj null and yields an empty list.
        _library.Index.IdGroups.TryGetValue(loc.ID, out obj);
        if(obj == null)
            return new List<PictureFile>();
        return obj.Select(a => GetDbPhysicalByIDP(a) as PictureFile).Where(a=>a.IsRemoved == false).ToList();
    }

    /// <summary>
    /// Runs as PLINQ without AsOrdered, so the result order does not follow the input order.
    /// Distinct makes sure each location appears once even when many files share it. Files with
    /// LocationId 0 map to null and are filtered out, while a positive ID must exist in Locations.
    /// </summary>
    public List<Location> Geo_Get(List<PictureFile> files) => files.AsParallel().Where(a => { return a != null && a.IsRemoved == false; })
                                                                   .Select(a =>
                                                                   {
                                                                       if(a != null)
                                                                       {
                                                                           if(a.LocationId > 0)
                                                                               return _library.Index.Locations[a.LocationId] as DbBase;
                                                                       }

                                                                       return null;
                                                                   })
                                                                   .Where(a => a != null)
                                                                   .OfType<Location>()
                                                                   .Distinct()
                                                                   .ToList();

    /// <summary>
    /// Unbinds each file even when its group entry is missing or null, because LocationId is reset
    /// either way. The file's IPTC data is not changed.
    /// </summary>
    public void Geo_RemoveLocations(IEnumerable<PictureFile> files)
    {
        foreach(var p in files)
            if(p.LocationId > 0)
            {
                if(_library.Index.IdGroups.ContainsKey(p.LocationId))
                    if(_library.Index.IdGroups[p.LocationId] != null)
                        _library.Index.IdGroups[p.LocationId].Remove(p.ID);
                p.LocationId = 0; 
            }
    }

    /// <summary>
    /// There is no reverse map from a location to its keywords, so every keyword bucket is scanned
    /// for loc.ObjID. Buckets are kept even when they become empty. Nothing happens when
    /// GetLocationName returns null.
    /// </summary>
    internal void Del_Ndx_LocationKeyWords(DbPhysical loc)
    {
        var str = loc.GetLocationName();
        if (str == null)
            return;

        _library.Index.LocationKeywords.Values.ForEach(a => a.TryRemove(loc.ObjID, out _));
    }

    /// <summary>
    /// Turns a place name into keyword tokens. "St. Paul's Cathedral, London" is lowercased and
    /// stripped to "st pauls cathedral london", split on spaces, and tokens of two characters or
    /// fewer are dropped. This leaves "pauls", "cathedral" and "london".
    /// </summary>
    internal void Add_Ndx_StringToLocation(DbPhysical loc, string str)
    {
        if (string.IsNullOrEmpty(str))
            return;

        str = str.ToLower().Trim();
        var arrout = new StringBuilder();
        for (var c = 0; c < str.Length; c++)
            if (char.IsLetterOrDigit(str[c]) || str[c] == ' ')
                arrout.Append(str[c]);
        var cleaned = arrout.ToString();

        // Runs of spaces produce empty tokens, and the length filter removes them too.
        var arr = cleaned.Split(' ').Where(a=>a.Length > 2).ToList();
        foreach (var s in arr)
        {
            // ContainsKey is checked outside the lock, but TryAdd makes a second creation of the
            // same bucket harmless. The stored value is always 0, so each bucket works as a set of
            // ObjIDs.
            if(!_library.Index.LocationKeywords.ContainsKey(s))
                lock(_library.Index.LocationKeywords)
                    _library.Index.LocationKeywords.TryAdd(s, new ConcurrentDictionary<int, uint>());
            _library.Index.LocationKeywords[s].TryAdd(loc.ObjID, 0);
        }
    }

    /// <summary>
    /// The bucket is looked up from the file's current EXIF_CameraModel, so this must run before
    /// that value changes, or the old entry stays in its old bucket.
    /// </summary>
    internal void Del_Ndx_CameraModelToPictureFile(PictureFile file)
    {
        var key = file.MetaDataArray.EXIF_CameraModel;
        if (string.IsNullOrEmpty(key))
            return;

        if (_library.Index.TextIndex.ContainsKey(key))
        {
            _library.Index.TextIndex[key].TryRemove(file.ObjID, out var val);
            // The emptiness check and the bucket removal run under the same lock that
            // Add_Ndx_CameraModelToPictureFile takes when it creates a bucket.
            lock (_library.Index.TextIndex)
                if (_library.Index.TextIndex[key].Count == 0)
                    _library.Index.TextIndex.TryRemove(key, out var keyval);
        }
    }

    public void Add_Ndx_CameraModelToPictureFile(PictureFile file)
    {
        var key = file.MetaDataArray.EXIF_CameraModel;
        if (string.IsNullOrEmpty(key))
            return;

        if (!_library.Index.TextIndex.ContainsKey(key))
            lock (_library.Index.TextIndex)
                _library.Index.TextIndex.TryAdd(key, new ConcurrentDictionary<int, uint>());
        _library.Index.TextIndex[key].TryAdd(file.ObjID, 0);
    }

    public void Del_Ndx_KeyWordsToPictureFile(PictureFile file, string oldStr)
    {
        if (string.IsNullOrEmpty(oldStr)) return;

        // Trimmed the same way as in Add_Ndx_KeyWordsToPictureFile, so " beach" removes the entry
        // that was added as "beach". Matching stays case-sensitive.
        oldStr = oldStr.Trim();

        if (_library.Index.KeywordIndex.ContainsKey(oldStr))
        {
            _library.Index.KeywordIndex[oldStr].TryRemove(file.ObjID, out var val);
            lock (_library.Index.KeywordIndex)
                if (_library.Index.KeywordIndex[oldStr].Count == 0)
                    _library.Index.KeywordIndex.Remove(oldStr, out var keyval);
        }
    }

    internal void Del_Ndx_KeyWordsToPictureFile(PictureFile file)
    {
        // Distinct stops a keyword that is repeated in the metadata from being removed twice.
        foreach (var v in file.MetaDataArray.IPTC_Keywords.Distinct())
            Del_Ndx_KeyWordsToPictureFile(file, v);
    }

    public void Add_Ndx_KeyWordsToPictureFile(PictureFile file, string newStr)
    {
        if (string.IsNullOrEmpty(newStr)) return;

        newStr = newStr.Trim();
        if (!_library.Index.KeywordIndex.ContainsKey(newStr))
            lock (_library.Index.KeywordIndex) _library.Index.KeywordIndex.TryAdd(newStr, new ConcurrentDictionary<int, uint>());

        _library.Index.KeywordIndex[newStr].TryAdd(file.ObjID, 0);
    }

    public void Add_Ndx_KeyWordsToPictureFile(PictureFile file)
    {
        foreach (var str in file.MetaDataArray.IPTC_Keywords.Distinct())
            Add_Ndx_KeyWordsToPictureFile(file, str);
    }

    internal void Del_Ndx_PictureFileDate(PictureFile file, DateTime date)
    {
        // Only the date part is used, so the time of day does not matter. The date must still fall
        // on the same day that was passed to Add_Ndx_PictureFileDate, which is CreationTime for
        // both aggregate methods.
        date = date.Date;
        if (_library.Index.DateIndex.ContainsKey(date))
        {
            _library.Index.DateIndex[date].TryRemove(file.ObjID, out var val);
            lock (_library.Index.DateIndex)
                if (_library.Index.DateIndex[date].Count == 0)
                    _library.Index.DateIndex.TryRemove(date, out var keyval);
        }
    }

    internal void Add_Ndx_PictureFileDate(PictureFile file, DateTime date)
    {
        date = date.Date;
        if (!_library.Index.DateIndex.ContainsKey(date))
            lock (_library.Index.DateIndex) _library.Index.DateIndex.TryAdd(date, new ConcurrentDictionary<int, uint>());

        _library.Index.DateIndex[date].TryAdd(file.ObjID, 0);
    }

    /// <summary>
    /// Face changes are indexed only for files that are not VideoFile. Del_Ndx_PictureFileObject
    /// touches neither faces nor locations, but it also clears the flagged and render-checked
    /// entries.
    /// </summary>
    internal void Add_Ndx_PictureFileObject(PictureFile file)
    {
        Add_Ndx_PictureFileDate(file, file.CreationTime);
        Add_Ndx_KeyWordsToPictureFile(file);
        Add_Ndx_CameraModelToPictureFile(file);
        if (file is not VideoFile)
            Add_Ndx_FileFaceChanges(file);
    }

    internal void Del_Ndx_PictureFileObject(PictureFile file)
    {
        Del_Ndx_PictureFileDate(file, file.CreationTime);
        Del_Ndx_KeyWordsToPictureFile(file);
        Del_Ndx_CameraModelToPictureFile(file);
        _library.Index.FlaggedIds.Remove(file.ObjID);
        _library.Index.RenderChecked.Remove(file.ObjID);
    }

    /// <summary>
    /// Mirrors the Tagged flag into FlaggedIds, so the index follows the property after each call.
    /// </summary>
    internal void Upd_Ndx_TaggedObject(PictureFile file)
    {
        if(file.Tagged)
            _library.Index.FlaggedIds.Add(file.ObjID);
        else
            _library.Index.FlaggedIds.Remove(file.ObjID);
    }

    internal void SetRenderCheck(PictureFile file, bool value)
    {
        if (value)
        {
            // The Contains guard keeps the ID from being added more than once. The file's own flag
            // is then set to match.
            if(!_library.Index.RenderChecked.Contains(file.ObjID))
                _library.Index.RenderChecked.Add(file.ObjID);
        }
        else
        {
            _library.Index.RenderChecked.Remove(file.ObjID);
        }
        file.IsRendererChecked = value;
    }

    /// <summary>
    /// Compares the file's face metadata with the faces already stored for it, matching on PersonId
    /// only. Added collects metadata for persons not yet present, and Removed collects stored faces
    /// whose person no longer appears. PositionChanged collects persons in both whose X, Y, W or H
    /// differ. When metadata repeats a PersonId, only its first entry is compared for position.
    /// </summary>
    FileFaceChanges CreateCheckFileFaces(PictureFile file)
    {
        var faceChanges = new FileFaceChanges { Added = new List<MetaData_Face>(), PositionChanged = new List<FaceViewModel> { }, Removed = new List<FaceViewModel> { } };

        var present_face = Faces_Get(file);
        foreach(var facemeta in file.MetaDataArray.Faces)
        {
            if (present_face.Exists(a => a.Face.PersonId == facemeta.PersonId) == false)
                faceChanges.Added.Add(facemeta);
        }
        foreach (var face in present_face)
        {
            if (file.MetaDataArray.Faces.Exists(a => a.PersonId == face.Face.PersonId) == false)
                faceChanges.Removed.Add(face);
        }
        foreach (var face in present_face)
        {
            var found = file.MetaDataArray.Faces.FirstOrDefault(a=>a.PersonId == face.Face.PersonId);
            if(found is not null)
            {
                if (found.H != face.Face.H ||
                    found.W != face.Face.W ||
                    found.X != face.Face.X ||
                    found.Y != face.Face.Y)
                    faceChanges.PositionChanged.Add(face);
            }
        }
        return faceChanges;
    }

    /// <summary>
    /// Only the Added entries are acted on: a new person is created when no person has that
    /// UniqueID (or, for a face with a name, that name), otherwise the face is attached to the
    /// existing person.
    /// </summary>
    internal List<FileFaceChange> Add_Ndx_FileFaceChanges(PictureFile file)
    {
        var faceChanges = new List<FileFaceChange>();
        var diffs = CreateCheckFileFaces(file);
        foreach (var add in diffs.Added)
        {
            // The ID lookup is tried first. The name lookup runs only when the ID misses and the
            // metadata has a name, and it takes the first person with exactly that name.
            var found = _library.Index.Persons.Values.Where(a => a.ID == add.PersonId).FirstOrDefault()
                        ?? (string.IsNullOrEmpty(add.Name) ? null : _library.Index.Persons.Values.FirstOrDefault(a => a.Name == add.Name));
            if (found == null)
            {
                Face_CreatePerson(add, file, out var person, out var face);
                faceChanges.Add(new FileFaceChange { Metadata = add, Face = face });
            }
            else
            {
                var face = Face_CreateNewFaceInPerson(add, file, found);
                faceChanges.Add(new FileFaceChange { Metadata = add, Face = face });
            }
        }
        return faceChanges;
    }

    /// <summary>
    /// A file with neither usable GPS nor place IPTC falls through every branch, so its current
    /// binding is left untouched. Matching uses == on GPS and on IPTC, so the outcome depends on
    /// those types' equality.
    /// </summary>
    internal void Add_Ndx_FileLocationChanges(PictureFile file)
    {
        // Counts as IPTC only when at least one of the four place fields is non-empty. LangCode
        // and CountryCode alone do not count.
        var hasIPTC =   file.MetaDataArray.IPTC is not null &&
                      (!string.IsNullOrEmpty(file.MetaDataArray.IPTC.City) ||
                       !string.IsNullOrEmpty(file.MetaDataArray.IPTC.Country) ||
                       !string.IsNullOrEmpty(file.MetaDataArray.IPTC.ProvinceState) ||
                       !string.IsNullOrEmpty(file.MetaDataArray.IPTC.SubLocation));
        var hasGPS = file.MetaDataArray.GPS is not null && file.MetaDataArray.GPS.Latitude is not null && file.MetaDataArray.GPS.Longitude is not null;

        List<Location> locationsGPS = null;
        List<Location> locationsIPTC = null;
        if (hasGPS)
            locationsGPS = _library.Index.Locations.Values.Where(a => a.GPS == file.MetaDataArray.GPS)
                             .ToList();
        if (hasIPTC)
            locationsIPTC = _library.Index.Locations.Values.Where(a => a.IPTC == file.MetaDataArray.IPTC).ToList();

        if (hasGPS && !hasIPTC)
        {
            if (locationsGPS.Count > 0)
            {
                // When several locations match, the highest ID is taken. For example, matches with
                // IDs 4, 9 and 7 select 9.
                var loc = locationsGPS.OrderBy(a => a.ID).Last();
                DB.DBInstance.Executor.Geo_BindLocationFile(loc, file);
            }
            else
            {
                var creation = Fabric.ConstructLocation();
                creation.ForwardResult = GeoApiResult.None;
                creation.ReverseResult = GeoApiResult.None;
                creation.GPSSource = GeoDataSource.File;
                creation.IPTCSource = GeoDataSource.Unknown;
                // The new location stores the truncated decimal form of the file's coordinates.
                creation.GPS = file.MetaDataArray.GPS.ToDecimalTruncated();
                DB.DBInstance.Executor.Geo_BindLocationFile(creation, file);
            }
        }
        else if (hasIPTC && !hasGPS)
        {
            if(locationsIPTC.Count > 0)
            {
                var loc = locationsIPTC.OrderBy(a => a.ID).Last();
                DB.DBInstance.Executor.Geo_BindLocationFile(loc, file);
            }
            else
            {
                var creation = Fabric.ConstructLocation();
                creation.ForwardResult = GeoApiResult.None;
                creation.ReverseResult = GeoApiResult.None;
                creation.GPSSource = GeoDataSource.Unknown;
                creation.IPTCSource = GeoDataSource.File;
                // Only the four place fields are copied. The bind that follows writes this
                // location's LangCode and CountryCode back onto the file.
                creation.IPTC = new MetaData_IPTC
                {
                    City = file.MetaDataArray.IPTC.City,
                    Country = file.MetaDataArray.IPTC.Country,
                    ProvinceState = file.MetaDataArray.IPTC.ProvinceState,
                    SubLocation = file.MetaDataArray.IPTC.SubLocation
                };
                DB.DBInstance.Executor.Geo_BindLocationFile(creation, file);
            }
        }
        else if (hasIPTC && hasGPS)
        {
            // Requires one location to match both GPS and IPTC. A location that matches only one
            // of them is not reused, so a new location is created instead.
            var found = locationsIPTC.Intersect(locationsGPS)
                                     .OrderBy(a => a.ID)
                                     .LastOrDefault();

            if(found != null)
                DB.DBInstance.Executor.Geo_BindLocationFile(found, file);
            else
            {
                var creation = Fabric.ConstructLocation();
                creation.ForwardResult = GeoApiResult.None;
                creation.ReverseResult = GeoApiResult.None;
                creation.GPSSource = GeoDataSource.File;
                creation.IPTCSource = GeoDataSource.File;
                creation.GPS = file.MetaDataArray.GPS.ToDecimalTruncated();
                creation.IPTC = new MetaData_IPTC
                {
                    City = file.MetaDataArray.IPTC.City,
                    Country = file.MetaDataArray.IPTC.Country,
                    ProvinceState = file.MetaDataArray.IPTC.ProvinceState,
                    SubLocation = file.MetaDataArray.IPTC.SubLocation
                };
                DB.DBInstance.Executor.Geo_BindLocationFile(creation, file);
            }
        }
    }
}
