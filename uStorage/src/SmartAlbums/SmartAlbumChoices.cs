using uStorage.Data;
using uStorage.Data.SmartAlbumValues;

namespace uStorage.SmartAlbums;

/// <summary>
/// What a smart album's condition may say, as the album's query (InstanceExecutor.ExecSmartAlbum)
/// reads it: the operations of each attribute, the editor of its value, the values offered, and
/// the value a row's choice or text makes. An attribute or operation is named by the
/// SmartAlbums string of the same name.
/// </summary>
public static class SmartAlbumChoices
{
    private static readonly SAOperation[] Names = { SAOperation.Is, SAOperation.IsNot, SAOperation.Contains, SAOperation.DoesNotContain, SAOperation.StartsWith, SAOperation.EndsWith };
    private static readonly SAOperation[] Numbers = { SAOperation.Is, SAOperation.IsNot, SAOperation.GreaterThan, SAOperation.LessThan };
    private static readonly SAOperation[] Dates = { SAOperation.Is, SAOperation.IsNot, SAOperation.IsAfter, SAOperation.IsBefore, SAOperation.IsInTheRange, SAOperation.IsInTheLast };

    public static List<AttributeItem> Attributes() =>
        Enum.GetValues<SAAttribute>().Skip(1).Select(a => new AttributeItem { attribute = a, name = Name(a) }).ToList();

    /// <summary>A place within a radius is left out: the editor has no map to pick the point on.</summary>
    public static List<OperationItem> Operations(SAAttribute attribute) => (attribute switch
    {
        SAAttribute.AnyText => Names[2..4],
        SAAttribute.Date => Dates.Append(SAOperation.IsEmpty).ToArray(),
        SAAttribute.DateAdded => Dates,
        SAAttribute.CameraModel => Names[..4].Append(SAOperation.IsEmpty).ToArray(),
        SAAttribute.Lens => Names[..4],
        SAAttribute.Rating or SAAttribute.Aperture or SAAttribute.FocalLength or SAAttribute.ISO or SAAttribute.ShutterSpeed => Numbers,
        SAAttribute.Flash or SAAttribute.Photo or SAAttribute.FileFormat or SAAttribute.MediaType or SAAttribute.SharedIn => Names[..2],
        _ => Names,
    }).Select(o => new OperationItem { operation = o, name = Name(o) }).ToList();

    public static ValueStyle Style(SAAttribute attribute, SAOperation operation) => (attribute, operation) switch
    {
        (_, SAOperation.IsEmpty) => ValueStyle.None,
        (_, SAOperation.IsInTheRange) => ValueStyle.DateRange,
        (_, SAOperation.IsInTheLast) => ValueStyle.DateInTheLast,
        (SAAttribute.Date or SAAttribute.DateAdded, _) => ValueStyle.Date,
        (SAAttribute.Rating or SAAttribute.Flash or SAAttribute.Photo or SAAttribute.FileFormat or SAAttribute.MediaType or SAAttribute.SharedIn, _) => ValueStyle.Combo,
        (SAAttribute.CameraModel or SAAttribute.Lens, _) or (SAAttribute.Keyword or SAAttribute.Face, SAOperation.Is or SAOperation.IsNot) => ValueStyle.ComboText,
        _ => ValueStyle.Text,
    };

    public static ValueDescriptor Values(SAAttribute attribute, ValueStyle style) => new ValueDescriptor
    {
        IsEditable = style == ValueStyle.ComboText,
        Values = style is not (ValueStyle.Combo or ValueStyle.ComboText or ValueStyle.DateInTheLast) ? new List<BaseValue>() : attribute switch
        {
            // The period's name is its value, so that a saved period is found among these.
            _ when style == ValueStyle.DateInTheLast => Enum.GetValues<DateIsInTheLast>().Select(p => (BaseValue)new DateIsInTheLastValue { period = p, IsMultiplePeriods = true, Value = p.ToString() }).ToList(),
            // The query reads a rating from its value.
            SAAttribute.Rating => Enumerable.Range(0, 6).Select(r => (BaseValue)new RatingValue { rating = r, Value = r.ToString() }).ToList(),
            SAAttribute.Flash => new List<BaseValue> { new FlashValue { TagValue = -1, Value = uPhoto.TR.SmartAlbums.Fired }, new FlashValue { TagValue = -2, Value = uPhoto.TR.SmartAlbums.Not_fired } },
            SAAttribute.Photo => new List<BaseValue> { new PhotoFlaggedValue(), new PhotoGPSTaggedValue(), new PhotoFavoritedValue(), new PhotoDuplicatedValue(), new PhotoMovieValue(), new PhotoEditedValue() },
            SAAttribute.FileFormat => Enum.GetValues<FileFormats>().Select(f => (BaseValue)new FileFormatValue { format = f }).ToList(),
            SAAttribute.MediaType => Enum.GetValues<MediaTypes>().Select(m => (BaseValue)new MediaTypeValue { media = m }).ToList(),
            SAAttribute.SharedIn => Enum.GetValues<ShareTargets>().Select(t => (BaseValue)new ShareTargetValue { target = t }).ToList(),
            SAAttribute.CameraModel => DB.DBInstance.Executor.SmartAlbum_GetCameraModels(),
            SAAttribute.Lens => DB.DBInstance.Executor.SmartAlbum_GetLens(),
            SAAttribute.Keyword => new List<BaseValue> { new KeywordNoneValue() },
            _ => new List<BaseValue> { new FaceUnnamedValue() },
        },
    };

    /// <summary>
    /// The value of a condition: the value chosen, or else the text typed (for dates, a date, two
    /// dates "from - to", or the number of periods chosen). A date or number that can't be read
    /// throws FormatException.
    /// </summary>
    public static BaseValue Value(ValueStyle style, object choice, string text)
    {
        switch (style)
        {
            case ValueStyle.None:
                return null;
            case ValueStyle.Date:
                return new DateValue { date = DateTime.Parse(text ?? string.Empty) };
            case ValueStyle.DateRange:
                string[] dates = (text ?? string.Empty).Split(" - ");
                return new DateRangeValue { date_from = DateTime.Parse(dates[0]), date_to = DateTime.Parse(dates[^1]) };
            case ValueStyle.DateInTheLast:
                var last = (DateIsInTheLastValue)choice;
                last.PeriodsCount = int.Parse(text ?? string.Empty);
                return last;
            default:
                return choice as BaseValue ?? new BaseValue { Value = choice as string ?? text ?? string.Empty };
        }
    }

    /// <summary>The text a saved value shows in its row.</summary>
    public static string Text(BaseValue value) => value switch
    {
        DateRangeValue range => $"{range.date_from.ToShortDateString()} - {range.date_to.ToShortDateString()}",
        DateIsInTheLastValue last => last.PeriodsCount.ToString(),
        _ => value?.ToString(),
    };

    private static string Name(Enum value) => (string)typeof(uPhoto.TR.SmartAlbums).GetProperty(value.ToString()).GetValue(null);
}
