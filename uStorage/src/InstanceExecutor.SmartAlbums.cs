/*
 * Evaluates a smart album's conditions against the picture library and returns the pictures that
 * satisfy them. Each condition becomes a picture sequence through a branch chosen first by its
 * attribute and then by its operation, drawing on the database index, the folder tree, events,
 * faces, web albums and the built-in album helpers. The per-condition sequences are folded into
 * one result: by union, or by intersection when the album's MatchAll is set. Many of them stay
 * deferred LINQ queries until the final materialization. Pictures whose ids are in the trash are
 * then dropped, and the rest are passed through ConvertedFile.
 */
using uCoreServices;
using uCoreServices.Enumerations;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using uCoreServices.Interfaces;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.Query;
using uStorage.ViewModel;
using uStorage.Data.SmartAlbumValues;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        /// <summary>
        /// Walks album.Conditions in order and keeps one running sequence in retval. Each condition
        /// that produces a non-null sequence is folded into it. The return value is a new empty
        /// list when no condition produced anything. Otherwise it is the trash-filtered list after
        /// ConvertedFile.
        /// </summary>
        private IEnumerable<PictureFile> ExecSmartAlbum(SmartAlbum album)
        {
            // Null means no condition has contributed yet, which is different from an empty
            // sequence. The fold below relies on this to seed the result from the first
            // contributing condition.
            IEnumerable<PictureFile> retval = null;

            // A null Conditions collection skips the loop entirely, so retval stays null and an
            // empty list is returned.
            if (album.Conditions is not null)
            {
                foreach (var condition in album.Conditions)
                {
                    // Stays null when a branch has no case for the condition's operation. A null
                    // content is ignored by the fold, so such a condition neither widens nor
                    // narrows the result.
                    IEnumerable<PictureFile> content = null;

                    if (condition.attribute == SAAttribute.Album
                        )
                    {
                        // Collects every album owned by any folder in the tree under RootFolder
                        // and keeps only those flagged BuiltIn. They are cast to PictureFileParent
                        // so that GetFilesOfAlbum can take them.
                        var sourceList = Folder_GetFolderTree(RootFolder).SelectMany(a => a.OwnAlbums.Cast<AlbumBase>()).Where(x => x.BuiltIn).Cast<PictureFileParent>();
                        // Stays null for operations not listed below, which leaves content null
                        // and skips the condition.
                        IEnumerable<PictureFileParent> result = null;


                        if (condition.operation == SAOperation.Contains)
                        {
                            // string.Contains is an ordinal, case-sensitive match, so "Trip" does
                            // not match an album named "trip 2". Albums with a null name never
                            // match.
                            result = sourceList.Where(b => b.name != null && b.name.Contains(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            // A null name counts as not containing the text, so unnamed albums are
                            // included here.
                            result = sourceList.Where(b => b.name == null ? true : !b.name.Contains(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.EndsWith)
                        {
                            result = sourceList.Where(b => b.name == null ? false : b.name.EndsWith(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.StartsWith)
                        {
                            result = sourceList.Where(b => b.name == null ? false : b.name.StartsWith(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.Is)
                        {
                            // Exact, case-sensitive equality with the argument's Value. Unnamed
                            // albums are excluded.
                            result = sourceList.Where(b => b.name == null ? false : b.name == condition.argument1.Value);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            // The complement of Is, so unnamed albums are included.
                            result = sourceList.Where(b => b.name == null ? true : b.name != condition.argument1.Value);
                        }

                        if (result is not null)
                        {
                            // Flattens the files of every matching album into one sequence. A
                            // picture that sits in two matching albums appears twice until a later
                            // Union or Intersect removes repeats.
                            content = result.SelectMany(d =>this.GetFilesOfAlbum(d));
                        }
                    }
                    else if (condition.attribute == SAAttribute.AnyText)
                    {
                        // набираем все что может быть текстом
                        string value = condition.argument1.ToString();

                        // The argument is turned into text with ToString() on the argument itself,
                        // not on its Value as in most other branches.
                        if (condition.operation == SAOperation.Contains)
                        {
                            // A picture matches when any of six tests hits. Name, description,
                            // second path and full path use a case-sensitive substring match. The
                            // lowercased text must be an exact element of IPTC_Keywords. A person
                            // tag's name contains the text, ignoring case. ToList runs the filter
                            // at once, so FilesWithOutProtected is read here rather than at the
                            // end.
                            content = FilesWithOutProtected().Where(b => (b.Name != null && b.Name.Contains(value) ||
                                                        b.Description != null && b.Description.Contains(value) ||
                                                        b.StringFileSecondPath != null && b.StringFileSecondPath.Contains(value) ||
                                                        (b.FullFilePath?.ToString() != null && b.FullFilePath.ToString().Contains(value))||
                                                        b.MetaDataArray.IPTC_Keywords.Contains(value.ToLower())||
                                                        b.PersonTags.Any(c=>c!=null && c.Name != null && c.Name.ToLower().Contains(value.ToLower()))
                                                        )).ToList();
                        }

                        // Every one of the six tests from the Contains branch must fail for a
                        // picture to be kept. Null name, description or path fields count as not
                        // matching, so they do not exclude a picture.
                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            // Tags and person names are tested the same way as in the Contains
                            // branch, and a null path is guarded the same way.
                            content = FilesWithOutProtected().Where(b => (b.Name is null || b.Name.Contains(value) == false) &&
                                                        (b.Description is null || b.Description.Contains(value) == false )&&
                                                        (b.StringFileSecondPath is null || b.StringFileSecondPath.Contains(value) == false) &&
                                                        (b.FullFilePath?.ToString() is null || b.FullFilePath.ToString().Contains(value) == false)&&
                                                        ! b.MetaDataArray.IPTC_Keywords.Contains(value.ToLower())&&
                                                        b.PersonTags.All(c=>c is null || c.Name is null || c.Name.ToLower().Contains(value.ToLower()) == false)
                                                        ).ToList();
                        }
                    }
                    else if (condition.attribute == SAAttribute.Description || condition.attribute == SAAttribute.Filename || condition.attribute == SAAttribute.FilePath || condition.attribute == SAAttribute.Title)
                    {
                        // The argument is lowercased once, and every candidate field is lowercased
                        // below. Together this makes all six operations in this branch
                        // case-insensitive.
                        string value = condition.argument1.Value.ToLower();

                        // Pairs each picture with the lowercased text of the chosen field, so the
                        // operations below compare only Value and return only Key.
                        IEnumerable<KeyValuePair<PictureFile, string>> sourceList = null;
                        // A null description becomes the empty string, so Is "" matches pictures
                        // without a description and DoesNotContain keeps them.
                        if (condition.attribute == SAAttribute.Description)
                            sourceList = DB.Instance.GetPictures().Select(b => new KeyValuePair<PictureFile, string>(b, b.Description is not null ? b.Description.ToLower() : string.Empty));
                        // Filename is read from StringFileSecondPath.
                        if (condition.attribute == SAAttribute.Filename)
                            sourceList = DB.Instance.GetPictures().Select(a => new KeyValuePair<PictureFile, string>(a, a.StringFileSecondPath.ToLower()));
                        // FilePath is the lowercased text of FullFilePath, with the empty string
                        // used when its ToString() gives null.
                        if (condition.attribute == SAAttribute.FilePath)
                            sourceList = DB.Instance.GetPictures().Select(a => new KeyValuePair<PictureFile, string>(a, a.FullFilePath.ToString() is not null ? a.FullFilePath.ToString().ToLower() : string.Empty));
                        // Title is read from the picture's Name, with null mapped to the empty
                        // string.
                        if (condition.attribute == SAAttribute.Title)
                            sourceList = DB.Instance.GetPictures().Select(a => new KeyValuePair<PictureFile, string>(a, a.Name is null ? string.Empty : a.Name.ToLower()));

                        // Example: an argument "IMG" is lowercased to "img", and a filename
                        // "IMG_0012.JPG" lowered to "img_0012.jpg" contains it, so the picture is
                        // returned.
                        if (condition.operation == SAOperation.Contains)
                        {
                            content = sourceList.Where(b => b.Value.Contains(value)).Select(c=>c.Key);
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            // Pictures whose field was null were mapped to the empty string. They
                            // pass this test unless the argument itself is empty, because every
                            // string contains the empty string.
                            content  = sourceList.Where(b => b.Value.Contains(value) == false).Select(a=>a.Key);
                        }

                        if (condition.operation == SAOperation.StartsWith)
                        {
                            content = sourceList.Where(b => b.Value.StartsWith(value)).Select(a =>a.Key);
                        }

                        if (condition.operation == SAOperation.EndsWith)
                        {
                            content = sourceList.Where(b => b.Value.EndsWith(value)).Select(a =>a.Key);
                        }

                        // Whole-field equality after lowercasing both sides. With an empty
                        // argument, this selects exactly the pictures whose field is empty or
                        // null.
                        if (condition.operation == SAOperation.Is)
                        {
                            content = sourceList.Where(b => b.Value == value).Select(a =>a.Key);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = sourceList.Where(b => b.Value != value).Select(a =>a.Key);
                        }

                    }
                    else if (condition.attribute == SAAttribute.Date)
                    {
                        // Stays DateTime.MinValue when argument1 is not a DateValue, for example
                        // when it holds a range or a period for the operations further down.
                        DateTime date = DateTime.MinValue;

                        if (condition.argument1 is DateValue)
                        {
                            date = (condition.argument1 as DateValue).date;
                        }

                        // Covers one calendar day for a midnight date D. The range starts at
                        // 23:59:59.999 of the day before D and ends at 23:59:59.999 of D. How
                        // GetPicturesFromDateRange treats the bounds decides whether the first
                        // millisecond counts.
                        if (condition.operation == SAOperation.Is)
                        {
                            DateTime dateTimeStart = date.AddMilliseconds(-1);
                            DateTime dateTimeEnd = date.AddDays(1).AddMilliseconds(-1);
                            content = GetPicturesFromDateRange(dateTimeStart, dateTimeEnd);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            DateTime dateTimeStart = date.AddMilliseconds(-1);
                            DateTime dateTimeEnd = date.AddDays(1).AddMilliseconds(-1);
                            // The complement is taken against Library.GetPictures(), not
                            // DB.Instance.GetPictures() as in the other branches. Except also
                            // drops repeated pictures.
                            content = Library.GetPictures().Except(GetPicturesFromDateRange(dateTimeStart, dateTimeEnd));
                        }

                        if (condition.operation == SAOperation.IsAfter)
                        {
                            // Starts at the last millisecond of the given day, so pictures from
                            // the day itself are left out and everything later is included, up to
                            // DateTime.MaxValue.
                            DateTime dateTimeStart = date.AddDays(1).AddMilliseconds(-1);
                            content = GetPicturesFromDateRange(dateTimeStart, DateTime.MaxValue);
                        }

                        if (condition.operation == SAOperation.IsBefore)
                        {
                            // Ends one millisecond before the given day's midnight, so the day
                            // itself is not included.
                            DateTime dateTimeEnd = date.AddMilliseconds(-1);
                            content = GetPicturesFromDateRange(DateTime.MinValue, dateTimeEnd);
                        }

                        if (condition.operation == SAOperation.IsInTheRange)
                        {
                            // Any other argument type leaves content null, and the condition is
                            // skipped.
                            if (condition.argument1 is DateRangeValue)
                            {
                                DateRangeValue dates = condition.argument1 as DateRangeValue;

                                DateTime dateTimeStart = dates.date_from;
                                // The start is date_from as given. The end is moved to
                                // 23:59:59.999 of date_to's day, so the whole last day is
                                // included.
                                DateTime dateTimeEnd = dates.date_to.AddDays(1).AddMilliseconds(-1);
                                content = GetPicturesFromDateRange(dateTimeStart, dateTimeEnd);
                            }
                        }

                        // The window ends at the last millisecond of today. It starts at today's
                        // midnight moved back by PeriodsCount units of the chosen period.
                        if (condition.operation == SAOperation.IsInTheLast)
                        {
                            // Stays DateTime.MaxValue when argument1 is not a DateIsInTheLastValue
                            // or the period matches none of the four cases. That gives a start
                            // later than the end.
                            var startDate = DateTime.MaxValue;
                            var endDate = DateTime.Now.Date.AddDays(1).AddMilliseconds(-1);

                            if (condition.argument1 is DateIsInTheLastValue)
                            {
                                var datePeriod = condition.argument1 as DateIsInTheLastValue;

                                if (datePeriod.period == DateIsInTheLast.Day)
                                {
                                    startDate = DateTime.Now.Date.AddDays(-datePeriod.PeriodsCount);
                                }

                                if (datePeriod.period == DateIsInTheLast.Month)
                                {
                                    startDate = DateTime.Now.Date.AddMonths(-datePeriod.PeriodsCount);
                                }

                                if (datePeriod.period == DateIsInTheLast.Week)
                                {
                                    // Example: a period of Week with PeriodsCount 2 moves today's
                                    // midnight back 14 days. The window then spans those 14 days
                                    // plus all of today.
                                    startDate = DateTime.Now.Date.AddDays(-datePeriod.PeriodsCount*7);
                                }

                                if (datePeriod.period == DateIsInTheLast.Year)
                                {
                                    startDate = DateTime.Now.Date.AddYears(-datePeriod.PeriodsCount);
                                }
                            }
                            content = GetPicturesFromDateRange(startDate, endDate);
                        }

                        if (condition.operation == SAOperation.IsEmpty)
                        {
                            // Date IsEmpty is decided by CreationTime falling before
                            // Interval.MINDATETIME, not by GetPicturesFromDateRange.
                            content = FilesWithOutProtected().Where(a => a.CreationTime < Interval.MINDATETIME).ToList();
                        }
                    }
                    else if (condition.attribute == SAAttribute.DateAdded)
                    {
                        // DateAdded is matched on the calendar day of CreationTime, and the time
                        // of day is ignored on both sides.
                        DateTime date = DateTime.MinValue;

                        if (condition.argument1 is DateValue)
                        {
                            date = (condition.argument1 as DateValue).date;
                        }

                        if (condition.operation == SAOperation.Is)
                        {
                            // Both sides are truncated to midnight, so any time on the given day
                            // matches.
                            content = FilesWithOutProtected().Where(aa => aa.CreationTime.Date.Equals(date.Date)).ToList();
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = FilesWithOutProtected().Where(aa => !aa.CreationTime.Date.Equals(date.Date)).ToList();
                        }

                        if (condition.operation == SAOperation.IsAfter)
                        {
                            // Strictly later days only, so pictures created on the given day are
                            // excluded. IsBefore below mirrors this.
                            content = FilesWithOutProtected().Where(aa => aa.CreationTime.Date > date.Date).ToList();
                        }

                        if (condition.operation == SAOperation.IsBefore)
                        {
                            content = FilesWithOutProtected().Where(aa => aa.CreationTime.Date < date.Date).ToList();
                        }

                        if (condition.operation == SAOperation.IsInTheRange)
                        {
                            if (condition.argument1 is DateRangeValue)
                            {
                                DateRangeValue dates = condition.argument1 as DateRangeValue;

                                // The truncated creation day is compared with date_from and
                                // date_to as they are, inclusive at both ends. A time part on
                                // date_from would exclude its own day.
                                content = FilesWithOutProtected().Where(aa => aa.CreationTime.Date >= dates.date_from && aa.CreationTime.Date <= dates.date_to).ToList();
                            }
                        }

                        if (condition.operation == SAOperation.IsInTheLast)
                        {
                            // If no period is recognized, the start stays DateTime.MaxValue. No
                            // truncated day can reach that value, so the condition yields an empty
                            // list rather than null, and it empties the result under MatchAll.
                            var startDate = DateTime.MaxValue;
                            var endDate = DateTime.Now.Date.AddDays(1).AddMilliseconds(-1);
                            if (condition.argument1 is DateIsInTheLastValue)
                            {
                                var datePeriod = condition.argument1 as DateIsInTheLastValue;

                                if (datePeriod.period == DateIsInTheLast.Day)
                                {
                                    startDate = DateTime.Now.Date.AddDays(-datePeriod.PeriodsCount);
                                }

                                if (datePeriod.period == DateIsInTheLast.Month)
                                {
                                    startDate = DateTime.Now.Date.AddMonths(-datePeriod.PeriodsCount);
                                }

                                if (datePeriod.period == DateIsInTheLast.Week)
                                {
                                    startDate = DateTime.Now.Date.AddDays(-datePeriod.PeriodsCount*7);
                                }

                                if (datePeriod.period == DateIsInTheLast.Year)
                                {
                                    startDate = DateTime.Now.Date.AddYears(-datePeriod.PeriodsCount);
                                }
                            }

                            // Inclusive on both ends. Example: 3 days keeps pictures created from
                            // three days ago through today.
                            content = FilesWithOutProtected().Where(aa => aa.CreationTime.Date >= startDate && aa.CreationTime.Date <= endDate).ToList();
                        }
                    }
                    else if (condition.attribute == SAAttribute.CameraModel)
                    {
                        // A null argument becomes the empty string. Contains then matches every
                        // key, and Is matches only a key that is the empty string.
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString() : string.Empty;

                        // TextIndex is read as a map from a text key to entries keyed by picture
                        // id. Each branch below uses only those ids.
                        var sets = DB.Instance.Index.TextIndex;
                        // Gathers every picture id that appears under any key, deduplicated. It is
                        // held as a dictionary so IsEmpty can test membership by key.
                        var picturesWithCamera = sets.SelectMany(a => a.Value).Select(a => a.Key).Distinct().ToDictionary(a => a, a => a);

                        if (condition.operation == SAOperation.Is)
                        {
                            // Exact key lookup. When the key is absent, content stays null and the
                            // condition is skipped instead of yielding no pictures.
                            if (sets.Keys.Contains(value))
                            {
                                content = sets[value].Select(pict => DB.DBInstance.Executor.GetPictureFileByID(pict.Key));
                            }
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            // Collects pictures listed under every other key. Pictures with no
                            // entry at all are not included, and a picture listed under several
                            // other keys appears once per key.
                            content = sets.Where(set => set.Key != value).SelectMany(a => a.Value).Select(a => DB.DBInstance.Executor.GetPictureFileByID(a.Key));
                        }

                        if (condition.operation == SAOperation.Contains)
                        {
                            // Case-sensitive substring match on the keys, and the pictures of all
                            // matching keys are concatenated.
                            content = sets.Where(set => set.Key.Contains(value)).SelectMany(a => a.Value).Select(a => DB.DBInstance.Executor.GetPictureFileByID(a.Key));
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            content = sets.Where(set => set.Key.Contains(value) == false).SelectMany(a => a.Value).Select(a => DB.DBInstance.Executor.GetPictureFileByID(a.Key));
                        }

                        if (condition.operation == SAOperation.IsEmpty)
                        {
                            // Pictures whose id appears under no key at all.
                            content = DB.Instance.GetPictures().Where(a => picturesWithCamera.ContainsKey(a.ID) == false);
                        }
                    }
                    else if (condition.attribute == SAAttribute.Lens)
                    {
                        // Both the argument and each picture's exifLens are lowercased, with a
                        // null lens read as the empty string, so all four operations ignore case.
                        // Is "" selects pictures without lens data.
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString().ToLower() : string.Empty;

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => (picFile.exifLens ?? string.Empty).ToLower() == value);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => (picFile.exifLens ?? string.Empty).ToLower() != value);
                        }

                        if (condition.operation == SAOperation.Contains)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => (picFile.exifLens ?? string.Empty).ToLower().Contains(value));
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => (picFile.exifLens ?? string.Empty).ToLower().Contains(value) == false);
                        }
                    }
                    else if (condition.attribute == SAAttribute.Aperture)
                    {
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString() : string.Empty;
                        // Both '.' and ',' in the input are replaced by the current culture's
                        // decimal separator before parsing. Example: "2.8" under a culture whose
                        // separator is ',' becomes "2,8" and parses to 2.8.
                        var sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                        decimal valueOfAperture;
                        // When parsing fails, TryParse leaves 0. The comparisons then run against
                        // 0, so GreaterThan selects every positive aperture.
                        decimal.TryParse(value.Replace(".", sep).Replace(",", sep), out valueOfAperture);

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifaperture == valueOfAperture);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifaperture != valueOfAperture);
                        }

                        if (condition.operation == SAOperation.GreaterThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifaperture > valueOfAperture);
                        }

                        if (condition.operation == SAOperation.LessThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifaperture < valueOfAperture);
                        }
                    }
                    else if (condition.attribute == SAAttribute.FocalLength)
                    {
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString() : string.Empty;

                        decimal valueOfFocalLength;
                        // Parsed with the current culture and no separator normalization, unlike
                        // aperture. A failed parse compares against 0.
                        decimal.TryParse(value, out valueOfFocalLength);

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exiffocallength == valueOfFocalLength);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exiffocallength != valueOfFocalLength);
                        }

                        if (condition.operation == SAOperation.GreaterThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exiffocallength > valueOfFocalLength);
                        }

                        if (condition.operation == SAOperation.LessThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exiffocallength < valueOfFocalLength);
                        }
                    }
                    else if (condition.attribute == SAAttribute.ISO)
                    {
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString() : string.Empty;

                        var isoValue = 0;
                        // A failed parse leaves isoValue at 0, so Is matches pictures with exifiso
                        // 0 and GreaterThan matches every positive ISO.
                        int.TryParse(value, out isoValue);

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifiso == isoValue);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifiso != isoValue);
                        }

                        if (condition.operation == SAOperation.GreaterThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifiso > isoValue);
                        }

                        if (condition.operation == SAOperation.LessThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifiso < isoValue);
                        }
                    }
                    else if (condition.attribute == SAAttribute.ShutterSpeed)
                    {
                        // Accepts either a fraction written as "1/N" or a plain decimal.
                        // Surrounding spaces are trimmed first so the prefix check works.
                        var value = condition.argument1 is not null ? condition.argument1.Value.ToString().Trim() : string.Empty;

                        decimal valueOfShutter = 0;

                        // Example: "1/250" strips to "250", parses to 250, and becomes 1/250 =
                        // 0.004, which is then compared with exifshutterspeed.
                        if (value.StartsWith("1/"))
                        {
                            decimal.TryParse(value.Replace("1/", string.Empty), out valueOfShutter);
                            // If N fails to parse or is 0, the value stays 0 (no fraction).
                            if (valueOfShutter != 0)
                                valueOfShutter = 1 / valueOfShutter;
                        }
                        else
                        {
                            // Plain numbers such as "2" or "0.5" are parsed as they are, with the
                            // current culture; a failed parse leaves 0.
                            decimal.TryParse(value, out valueOfShutter);
                        }

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifshutterspeed == valueOfShutter);
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifshutterspeed != valueOfShutter);
                        }

                        if (condition.operation == SAOperation.GreaterThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifshutterspeed > valueOfShutter);
                        }

                        if (condition.operation == SAOperation.LessThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.exifshutterspeed < valueOfShutter);
                        }
                    }
                    else if (condition.attribute == SAAttribute.Flash)
                    {
                        // Matching is delegated to FlashValue.Match on each picture's exifflash.
                        var value = condition.argument1 as FlashValue;

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => value.Match(picFile.exifflash));
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => !value.Match(picFile.exifflash));
                        }
                    }
                    else if (condition.attribute == SAAttribute.Event)
                    {
                        // Starts as an empty list rather than null. An unlisted operation
                        // therefore yields an empty sequence that still takes part in the fold and
                        // empties the result under MatchAll.
                        var targetList = new List<Event>();

                        if (condition.operation == SAOperation.Contains)
                        {
                            // Event names are matched case-sensitively, and events with a null
                            // name never match here.
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is not null && b.name.Contains(condition.argument1.Value)).ToList();
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is null || b.name.Contains(condition.argument1.Value) == false).ToList();
                        }

                        if (condition.operation == SAOperation.EndsWith)
                        {
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is not null && b.name.EndsWith(condition.argument1.Value)).ToList();
                        }

                        if (condition.operation == SAOperation.StartsWith)
                        {
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is not null && b.name.StartsWith(condition.argument1.Value)).ToList();
                        }

                        if (condition.operation == SAOperation.Is)
                        {
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is not null && b.name.Equals(condition.argument1.Value)).ToList();
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            targetList = EventSet_Events(EventsSet).Where(b => b.name is null || b.name.Equals(condition.argument1.Value) == false).ToList();
                        }

                        // Concatenates the files of every selected event, so a picture in two
                        // selected events appears twice until Union or Intersect.
                        content = targetList.SelectMany(a => this.GetFilesOfAlbum(a));
                    }
                    else if (condition.attribute == SAAttribute.Keyword)
                    {
                        IEnumerable<int> targetList = null;
                        // KeywordIndex is read as a map from keyword to entries keyed by picture
                        // id. targetList collects those ids and is turned into pictures at the end
                        // of the branch.
                        var sets = DB.Instance.Index.KeywordIndex;

                        if (condition.operation == SAOperation.Is)
                        {
                            if (condition.argument1 is KeywordNoneValue) //Не указаны ключи
                            {
                                // The "no keywords" case scans the indexed pictures themselves,
                                // because a picture without keywords has no entry in the keyword
                                // map.
                                targetList = DB.Instance.Index.PictureFiles.Values.Where(a => a.MetaDataArray.IPTC_Keywords == null || a.MetaDataArray.IPTC_Keywords.Count == 0).Select(c => c.ID);
                            }
                            else
                            {
                                var strVal = condition.argument1.Value.ToString();
                                if (sets.ContainsKey(strVal))
                                {
                                    // Exact key lookup. An unknown keyword gives an empty list,
                                    // not null, so the condition still applies and yields no
                                    // pictures.
                                    targetList = sets[strVal].Keys.ToList();
                                }
                                else
                                {
                                    targetList = new List<int>();
                                }
                            }
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            if (condition.argument1 is KeywordNoneValue) //Не указаны ключи
                            {
                                // The inverse of "no keywords": every picture id listed under any
                                // keyword, deduplicated.
                                targetList = sets.SelectMany(a=>a.Value.Keys).Distinct();
                            }
                            else
                            {
                                var strVal = condition.argument1.Value.ToString();
                                if (sets.ContainsKey(strVal))
                                {
                                    targetList = sets[strVal].Keys.ToList();
                                }
                                else
                                {
                                    targetList = new List<int>();
                                }
                                // All indexed picture ids except those carrying the keyword.
                                // Pictures without any keywords are included.
                                targetList = DB.Instance.Index.PictureFiles.Keys.Except(targetList);
                            }
                        }

                        if (condition.operation == SAOperation.Contains)
                        {
                            var strVal = condition.argument1.Value.ToString();
                            // Case-sensitive substring match on keyword keys. A picture with two
                            // matching keywords contributes its id twice.
                            targetList = sets.Where(a => a.Key.Contains(strVal)).Select(a=>a.Value).SelectMany(a=>a).Select(a=>a.Key).ToList();
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            var strVal = condition.argument1.Value.ToString();
                            // The complement of Contains over all indexed picture ids: a picture
                            // with any keyword containing the text is left out, and pictures
                            // without keywords are included.
                            targetList = DB.Instance.Index.PictureFiles.Keys.Except(sets.Where(a => a.Key.Contains(strVal)).Select(a=>a.Value).SelectMany(a=>a).Select(a=>a.Key)).ToList();
                        }

                        if (condition.operation == SAOperation.EndsWith)
                        {
                            var strVal = condition.argument1.Value.ToString();
                            targetList = sets.Where(a => a.Key.EndsWith(strVal)).Select(a=>a.Value).SelectMany(a=>a).Select(a=>a.Key).ToList();
                        }

                        if (condition.operation == SAOperation.StartsWith)
                        {
                            var strVal = condition.argument1.Value.ToString();
                            targetList = sets.Where(a => a.Key.StartsWith(strVal)).Select(a=>a.Value).SelectMany(a=>a).Select(a=>a.Key).ToList();
                        }
                        // Ids are resolved with GetPictureFileByID. A null targetList, meaning the
                        // operation was not handled, leaves content null so the condition is
                        // skipped.
                        content = targetList is not null ? targetList.Select(tg => DB.DBInstance.Executor.GetPictureFileByID(tg)) : null;
                    }
                    else if (condition.attribute == SAAttribute.Face)
                    {
                        IEnumerable<Person> picFilesId = null;

                        // Persons are selected first, and their pictures are gathered afterwards
                        // through their faces.
                        List<Person> PersonTags = Faces_GetPersons();

                        if (condition.operation == SAOperation.Is)
                        {
                            if (condition.argument1 is FaceUnnamedValue)
                            {
                                // Unnamed means a null entry, a null name or an empty name.
                                picFilesId = PersonTags.Where(a => a is null || a.Name is null || a.Name == string.Empty);
                            }
                            else
                            {
                                // Exact, case-sensitive match on the person's name.
                                picFilesId = PersonTags.Where(a => a is not null && a.Name == condition.argument1.Value);
                            }
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            if (condition.argument1 is FaceUnnamedValue)
                            {
                                // Every person with a non-empty name.
                                picFilesId = PersonTags.Where(a => a is not null && a.Name is not null && !(a.Name == string.Empty));
                            }
                            else
                            {
                                // Persons whose name differs. Their pictures may still show the
                                // excluded person, which is handled by the removal further down.
                                picFilesId = PersonTags.Where(a => a is not null && a.Name != condition.argument1.Value);
                            }
                        }

                        if (condition.operation == SAOperation.Contains)
                        {
                            var strVal = condition.argument1.Value.ToLower();
                            // Case-insensitive substring match on names, with persons without a
                            // name skipped.
                            picFilesId = PersonTags.Where(a => a.Name is not null && a.Name.ToLower().Contains(strVal));
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            var strVal = condition.argument1.Value.ToLower();
                            // Starts with every person's pictures; the later RemoveAll drops those
                            // with a person whose name contains the text.
                            picFilesId = PersonTags;
                        }

                        if (condition.operation == SAOperation.EndsWith)
                        {
                            var strVal = condition.argument1.Value.ToLower();
                            picFilesId = PersonTags.Where(a => a.Name is not null && a.Name.ToLower().EndsWith(strVal));
                        }

                        if (condition.operation == SAOperation.StartsWith)
                        {
                            var strVal = condition.argument1.Value.ToLower();
                            picFilesId = PersonTags.Where(a => a.Name is not null && a.Name.ToLower().StartsWith(strVal));
                        }

                        var ids = new List<PictureFile>();
                        foreach (var p in picFilesId)
                        {
                            // Collects the file of every face of each selected person. A picture
                            // showing two selected persons is added twice until Union or
                            // Intersect.
                            ids.AddRange(Faces_PersonGetAllFaces(p, false).Select(a => a.File));
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            // Drops every gathered picture that also carries a person tag with the
                            // excluded name. Without this step, a group photo showing the excluded
                            // person next to someone else would be returned.
                            if(condition.argument1 is not FaceUnnamedValue)
                                ids.RemoveAll(picture => picture.PersonTags.Any(c => c is not null && c.Name == condition.argument1.Value)
                                );
                        }

                        if (condition.operation == SAOperation.DoesNotContain)
                        {
                            var strVal = condition.argument1.Value.ToLower();
                            ids.RemoveAll(a =>
                                a.PersonTags.Any(c => c is not null && c.Name is not null
                                && c.Name.ToLower().Contains(strVal))
                            );
                        }

                        // content is a list here, possibly empty, so a Face condition always takes
                        // part in the fold.
                        content = ids;
                    }
                    else if (condition.attribute == SAAttribute.Photo)
                    {
                        // Each block below handles one argument type. If argument1 is none of
                        // them, content stays null and the condition is skipped.
                        if (condition.argument1 is PhotoFlaggedValue)
                        {
                            var taggedFiles = GetContentOfTaggedAlbum();
                            if (condition.operation == SAOperation.Is)
                            {
                                content = taggedFiles;
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                // The complement against all pictures. Except also removes
                                // repeats.
                                content = DB.Instance.GetPictures().Except(taggedFiles);
                            }

                        }

                        if (condition.argument1 is PhotoGPSTaggedValue)
                        {
                            var gpsTaggedFiles = GetContentOfGPSTaggedAlbum();
                            if (condition.operation == SAOperation.Is)
                            {
                                content = gpsTaggedFiles;
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                content = DB.Instance.GetPictures().Except(gpsTaggedFiles);
                            }
                        }

                        // FAVORITED
                        if (condition.argument1 is PhotoFavoritedValue)
                        {
                            var favouriteFiles = GetContentOfFavouritesAlbum();
                            if (condition.operation == SAOperation.Is)
                            {
                                content = favouriteFiles;
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                content = DB.Instance.GetPictures().Except(favouriteFiles);
                            }
                        }

                        //DUPLICATED
                        if (condition.argument1 is PhotoDuplicatedValue)
                        {
                            var duplicates = GetDuplicate();
                            var files = new List<PictureFile>();

                            // Flattens every duplicate group into one list, so each picture that
                            // belongs to any group is included.
                            duplicates.ForEach(a =>
                            {
                                files.AddRange(a.PictureFiles);
                            });

                            if (condition.operation == SAOperation.Is)
                            {
                                content = files;
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                content = DB.Instance.GetPictures().Except(files);
                            }
                        }
                        if (condition.argument1 is PhotoMovieValue)
                        {
                            if (condition.operation == SAOperation.Is)
                            {
                                content = DB.Instance.GetPictures().Where(picFile => picFile.media == MediaType.VIDEO);
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                content = DB.Instance.GetPictures().Where(picFile => picFile.media != MediaType.VIDEO);
                            }
                        }

                        if (condition.argument1 is PhotoEditedValue)
                        {
                            if (condition.operation == SAOperation.Is)
                            {
                                // Edited is decided by status being 3.
                                content = DB.Instance.GetPictures().Where(picFile => picFile.status == 3);
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                content = DB.Instance.GetPictures().Where(picFile => picFile.status != 3);
                            }
                        }
                    }
                    else if (condition.attribute == SAAttribute.Rating)
                    {
                        if (condition.operation == SAOperation.Is)
                        {
                            // The argument is converted inside the lambda, so Convert.ToInt32 runs
                            // once per picture when the query is enumerated. A non-numeric value
                            // throws at that moment.
                            content = DB.Instance.GetPictures().Where(picFile => picFile.MetaDataArray.Rating == Convert.ToInt32(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.MetaDataArray.Rating != Convert.ToInt32(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.GreaterThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.MetaDataArray.Rating > Convert.ToInt32(condition.argument1.Value));
                        }

                        if (condition.operation == SAOperation.LessThan)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => picFile.MetaDataArray.Rating < Convert.ToInt32(condition.argument1.Value));
                        }
                    }
                    else if (condition.attribute == SAAttribute.FileFormat)
                    {
                        // A direct cast, so an argument of another type throws
                        // InvalidCastException here rather than being skipped.
                        var value = (FileFormatValue)condition.argument1;

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => value.Match(picFile.FileFormat));
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => !value.Match(picFile.FileFormat));
                        }
                    }
                    else if (condition.attribute == SAAttribute.MediaType)
                    {
                        // Direct cast as for file format. MediaTypeValue.Match receives the whole
                        // picture, not a single field.
                        var value = (MediaTypeValue)condition.argument1;

                        if (condition.operation == SAOperation.Is)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => value.Match(picFile));
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            content = DB.Instance.GetPictures().Where(picFile => !value.Match(picFile));
                        }
                    }
                    else if (condition.attribute == SAAttribute.SharedIn)
                    {
                        var value = (ShareTargetValue)condition.argument1;
                        List<WebAlbum> walbums = null;

                        // Picks the web albums of the chosen service. Any other target leaves
                        // walbums null.
                        switch (value.target)
                        {
                            case ShareTargets.Flickr:
                                walbums = Flickr_GetAlbums().Cast<WebAlbum>().ToList();
                                break;
                            case ShareTargets.Google:
                                walbums = Google_GetAlbums().Cast<WebAlbum>().ToList();
                                break;
                            case ShareTargets.SmugMug:
                                walbums = Smugmug_GetAlbums().Cast<WebAlbum>().ToList();
                                break;
                            default:
                                break;
                        }

                        // Materialized once so that both operations can reuse it.
                        var sharedFiles = this.GetFilesOfSource(walbums).ToList();

                        if (condition.operation == SAOperation.Is)
                        {
                            content = sharedFiles;
                        }

                        if (condition.operation == SAOperation.IsNot)
                        {
                            // List.Contains is a linear scan, so this costs the number of pictures
                            // times the number of shared files.
                            content = DB.Instance.GetPictures().Where(a => sharedFiles.Contains(a) == false);
                        }
                    }
                    else if (condition.attribute == SAAttribute.Place)
                    {
                        // IsInRadius is handled separately because its argument carries a point
                        // and a distance, not text.
                        if (condition.operation == SAOperation.IsInRadius)
                        {
                            double units;
                            var parameterDistanceMeasureValue = condition.argument1 as DistanceMeasureValue;
                            var point = parameterDistanceMeasureValue.Point;

                            if (parameterDistanceMeasureValue.Measure == DistanceMeasure.Kilometers)
                            {
                                units = Convert.ToDouble(parameterDistanceMeasureValue.Value);
                            }
                            else
                            {
                                // Example: 10 miles gives 16.09344 kilometers, the unit passed to
                                // InCircleRadius.
                                units = Convert.ToDouble(parameterDistanceMeasureValue.Value)*1.609344; //Переводим мильи в километры
                            }

                            // Selects non-null locations within the radius and takes their ids
                            // into a set. It then expands each id to its picture ids through
                            // IdGroups and resolves them to pictures.
                            content = new HashSet<int>(DB.Instance.Index.Locations.Values.Where(a => a is not null).Where(p => p.InCircleRadius(point, units)).Select(l => l.ID).Distinct()).SelectMany(k => DB.Instance.Index.IdGroups[k]).Select(l => DB.DBInstance.Executor.GetPictureFileByID(l)).ToList();


                        }
                        else
                        {
                            // All the text operations below hand lowercased text to the Location's
                            // own Contains, StartsWith, EndsWith and Is methods.
                            var value = condition.argument1.Value.ToString().ToLower();
                            var locations = DB.Instance.Index.Locations.Values.Where(a => a is not null).ToList();
                            // Starts empty, so an unlisted operation yields an empty list rather
                            // than null.
                            var choosedLocations = new List<Location>();

                            if (condition.operation == SAOperation.Contains)
                            {
                                choosedLocations = locations.Where(a => a.Contains(value)).ToList();
                            }

                            if (condition.operation == SAOperation.DoesNotContain)
                            {
                                choosedLocations = locations.Where(a => a.Contains(value) == false).ToList();
                            }

                            if (condition.operation == SAOperation.StartsWith)
                            {
                                choosedLocations = locations.Where(a => a.StartsWith(value)).ToList();
                            }

                            if (condition.operation == SAOperation.EndsWith)
                            {
                                choosedLocations = locations.Where(a => a.EndsWith(value)).ToList();
                            }

                            if (condition.operation == SAOperation.Is)
                            {
                                choosedLocations = locations.Where(a => a.Is(value)).ToList();
                            }

                            if (condition.operation == SAOperation.IsNot)
                            {
                                choosedLocations = locations.Where(a => !a.Is(value)).ToList();
                            }

                            // The same expansion as the radius case: location ids into a set, then
                            // IdGroups, then pictures.
                            content = new HashSet<int>(choosedLocations.Select(a => a.ID).Distinct()).SelectMany(a => DB.Instance.Index.IdGroups[a]).Select(a => DB.DBInstance.Executor.GetPictureFileByID(a)).ToList();
                        }

                    }

                    // Null content, from an unhandled operation or a missing camera key, leaves
                    // retval untouched.
                    if (content is not null)
                    {
                        if (retval is null)
                        {
                            // The first contributing condition seeds the result as a list, kept as
                            // is with any repeats.
                            retval = content.ToList();
                        }
                        else
                        {
                            // Union and Intersect use PictureFile's default equality and return
                            // distinct items. Example: {1,2,3} and {2,4} give {1,2,3,4} when
                            // MatchAll is off and {2} when it is on.
                            if (album.MatchAll == false)
                            {
                                retval = retval.Union(content);
                            }
                            else
                            {
                                retval = retval.Intersect(content);
                            }
                        }
                    }
                }
            }

            // Reached when Conditions is null or empty, or when no condition produced a sequence.
            // The trash filter and ConvertedFile are not applied to this empty result.
            if (retval is null)
            {
                return new List<PictureFile>();
            }
            else
            {
                // Pictures in the trash are removed by their id.
                var delFiles = TrashedIds();
                // This ToList is where the remaining deferred queries run, so reads of the
                // database index happen here. Exceptions thrown inside their lambdas surface here
                // too.
                retval = retval.Where(a => delFiles.Contains(a.ObjID) == false).ToList();
                // The filtered list is returned through ConvertedFile.
                return ConvertedFile(retval);
            }
        }
    }
}
