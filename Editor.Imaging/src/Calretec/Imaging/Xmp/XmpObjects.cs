/*
 * Wraps XMP property values in IXmpObject types that convert between WPF BitmapMetadata query
 * trees and typed .NET values. Scalar wrappers (text, integer, real, rational, date) take a raw
 * value or a string on construction and hand back a string from GetValue. XmpSeq and XmpLangAlt
 * map a list or a language-keyed dictionary to a nested BitmapMetadata block. XmpStructure
 * subclasses name an XMP namespace through XmpAttribute and are filled and written by reflection
 * over their public properties. Each property is stored under "/ns:name", and its object is built
 * by the constructor whose parameter matches the raw query result's type. The GetValue of a
 * sequence, language alternative or structure returns null when it wrote no entries.
 */
namespace Calretec.Imaging.Xmp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

/// <summary>
/// GetNamespace reads this "xmpG" value, so every property below is read and written as "/xmpG:"
/// plus the property name exactly as spelled (for example "/xmpG:red" or "/xmpG:L"), because none
/// carries a PropertyId.
/// </summary>
[XmpAttribute(Namespace = "xmpG")]
public class XmpColorant : XmpStructure
{
    /// <summary>
    /// Backing fields start null, and CreateStruct skips null properties, so unset colour
    /// components are left out of the written structure.
    /// </summary>
    XmpInteger _a, _b;
    XmpReal _L, _black, _cyan, _magenta, _yellow;
    XmpInteger _red, _green, _blue;
    XmpClosedChoiceOfText _mode;
    XmpText _swatchName;
    XmpClosedChoiceOfText _type;

    public XmpColorant()
    {
    }

    /// <summary>
    /// The base constructor fills these fields by reflection through the property setters before
    /// any code in this body runs.
    /// </summary>
    public XmpColorant(BitmapMetadata metadata) : base(metadata)
    {
    }

    public XmpInteger A
    {
        get => _a;
        set => _a = value;
    }

    public XmpInteger B
    {
        get => _b;
        set => _b = value;
    }

    public XmpReal L
    {
        get => _L;
        set => _L = value;
    }

    public XmpReal black
    {
        get => _black;
        set => _black = value;
    }

    public XmpReal cyan
    {
        get => _cyan;
        set => _cyan = value;
    }

    public XmpReal magenta
    {
        get => _magenta;
        set => _magenta = value;
    }

    public XmpReal yellow
    {
        get => _yellow;
        set => _yellow = value;
    }

    public XmpInteger red
    {
        get => _red;
        set => _red = value;
    }

    public XmpInteger green
    {
        get => _green;
        set => _green = value;
    }

    public XmpInteger blue
    {
        get => _blue;
        set => _blue = value;
    }

    public XmpClosedChoiceOfText mode
    {
        get => _mode;
        set => _mode = value;
    }

    public XmpText swatchName
    {
        get => _swatchName;
        set => _swatchName = value;
    }

    public XmpClosedChoiceOfText type
    {
        get => _type;
        set => _type = value;
    }

}

/// <summary>
/// Holds a date and a time and writes both (XMP date form, second precision).
/// </summary>
public class XmpDate : IXmpObject
{
    /// <summary>
    /// Only the date and time are kept; the time-zone offset and any fractional seconds are lost on
    /// output.
    /// </summary>
    DateTime _date;

    public XmpDate(DateTime date)
    {
        _date = date;
    }

    /// <summary>
    /// DateTime.Parse runs first; if it throws, the colon-separated "year:month:day
    /// hour:minute:second" form is tried; any other failure leaves the default DateTime, so bad
    /// text never throws except for null.
    /// </summary>
    public XmpDate(string value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));

        try
        {
            value = value.Trim();
            _date = DateTime.Parse(value);
        }
        catch (Exception)
        {
            try
            {
                // Splitting on both ' ' and ':' turns that form into six numeric parts in year,
                // month, day, hour, minute, second order; parts after the sixth are ignored, and
                // fewer than six give the default value.
                var dateAndTime = value.Split(' ', ':');
                if (dateAndTime.Length >= 6)
                    _date = new DateTime(int.Parse(dateAndTime[0]),
                        int.Parse(dateAndTime[1]),
                        int.Parse(dateAndTime[2]),
                        int.Parse(dateAndTime[3]),
                        int.Parse(dateAndTime[4]),
                        int.Parse(dateAndTime[5]));
                else
                    _date = default;
            }
            catch (Exception)
            {
                _date = default;
            }
        }
    }

    public override string ToString()
    {
        return (string)GetValue();
    }

    /// <summary>
    /// Formats with the invariant culture to whole seconds, and ToString returns this same string.
    /// </summary>
    public object GetValue()
    {
        return _date.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Properties h, w and type are stored as "/stDim:h", "/stDim:w" and "/stDim:type".
/// </summary>
[XmpAttribute(Namespace = "stDim")]
public class XmpDimensions : XmpStructure
{
    XmpInteger _h, _w;
    XmpOpenChoiceOfText _type;

    public XmpDimensions()
    {
    }

    public XmpDimensions(BitmapMetadata metadata
    ) : base(metadata)
    {
    }

    public XmpInteger h
    {
        get => _h;
        set => _h = value;
    }

    public XmpInteger w
    {
        get => _w;
        set => _w = value;
    }

    public XmpOpenChoiceOfText type
    {
        get => _type;
        set => _type = value;
    }
}

[XmpAttribute(Namespace = "stFnt")]
public class XmpFont : XmpStructure
{
    /// <summary>
    /// childFontFiles can be filled from metadata only when the query returns a BitmapMetadata
    /// block, which matches XmpSeq's BitmapMetadata constructor.
    /// </summary>
    XmpSeq<XmpString> _childFontFiles;
    XmpBool _composite;
    XmpText _fontFace, _fontFamily;
    XmpString _fontFileName;
    XmpText _fontName;
    XmpOpenChoiceOfText _fontType;
    XmpString _versionString;

    public XmpFont()
    {
    }

    public XmpFont(BitmapMetadata metadata
    ) : base(metadata)
    {
    }

    public XmpSeq<XmpString> childFontFiles
    {
        get => _childFontFiles;
        set => _childFontFiles = value;
    }

    public XmpBool composite
    {
        get => _composite;
        set => _composite = value;
    }

    public XmpText fontFace
    {
        get => _fontFace;
        set => _fontFace = value;
    }

    public XmpText fontFamily
    {
        get => _fontFamily;
        set => _fontFamily = value;
    }

    public XmpString fontFileName
    {
        get => _fontFileName;
        set => _fontFileName = value;
    }

    public XmpText fontName
    {
        get => _fontName;
        set => _fontName = value;
    }

    public XmpOpenChoiceOfText fontType
    {
        get => _fontType;
        set => _fontType = value;
    }

    public XmpString versionString
    {
        get => _versionString;
        set => _versionString = value;
    }
}

public class XmpIntBag : XmpBag<XmpInteger>
{
    public XmpIntBag()
    {
    }

    public XmpIntBag(IEnumerable<XmpInteger> collection) : base(collection)
    {
    }

    /// <summary>
    /// Each int is wrapped in a new XmpInteger before it reaches the base collection, in the order
    /// of the input.
    /// </summary>
    public XmpIntBag(IEnumerable<int> collection) : base(collection.Select(i => new XmpInteger(i)))
    {
    }

    public XmpIntBag(XmpInteger item) : base(item)
    {
    }

    public XmpIntBag(int item) : base(new XmpInteger(item))
    {
    }
}

public class XmpInteger : IXmpObject
{
    int _value;

    public XmpInteger(int value)
    {
        _value = value;
    }

    /// <summary>
    /// A string that does not parse as an int leaves the value at 0 instead of throwing, so both ""
    /// and "abc" read as 0.
    /// </summary>
    public XmpInteger(string value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));

        int.TryParse(value.Trim(), out _value);
    }

    public override string ToString()
    {
        return (string)GetValue();
    }

    public object GetValue()
    {
        return _value.ToString();
    }
}

/// <summary>
/// Keys are bare language tags, with "x-default" as the fallback entry that ToString relies on.
/// </summary>
public class XmpLangAlt : Dictionary<string, string>, IXmpObject
{
    public XmpLangAlt(string defaultValue)
    {
        // Add default value.
        Add("x-default", defaultValue);
    }

    /// <summary>
    /// Accepts only a block in the LangAlt format. Each child query looks like "/tag", and
    /// Substring(1) strips the slash, so "/x-default" is stored under "x-default". A tag seen twice
    /// makes Add throw.
    /// </summary>
    public XmpLangAlt(BitmapMetadata metadata)
    {
        if (metadata.Format != XmpStructure.XMP_NAMESPACE_LangAlt)
            throw new InvalidOperationException(nameof(metadata));
        foreach (var query in metadata)
        {
            // The cast throws if an entry is not a string.
            var value = (string)metadata.GetQuery(query);
            Add(query.Substring(1), value);
        }
    }

    public override string ToString()
    {
        // Throws KeyNotFoundException when no "x-default" entry exists.
        return this["x-default"];
    }

    public object GetValue()
    {
        // Rebuilds the LangAlt block by putting the slash back in front of each tag; an empty
        // dictionary yields null.
        var value = new BitmapMetadata(XmpStructure.XMP_NAMESPACE_LangAlt);
        foreach (var (key, v) in this)
            value.SetQueryIfNotNull("/" + key, v);

        return !value.Any() ? null : value;
    }
}

public class XmpLocale : XmpText
{
    public XmpLocale(string locale) : base(locale)
    {
    }
}

public class XmpMIMEType : XmpText
{
    public XmpMIMEType(string mimeType) : base(mimeType)
    {
    }
}

/// <summary>
/// Stores text exactly like XmpText; its string constructor is what lets InitFromMetadata build it
/// from a string query result.
/// </summary>
public class XmpOpenChoiceOfText : XmpText
{
    public XmpOpenChoiceOfText(string value) : base(value)
    {
    }
}

public class XmpProperName : XmpText
{
    public XmpProperName(string properName) : base(properName)
    {
    }
}

public class XmpRational : IXmpObject
{
    Rational _value;

    public XmpRational(Rational value)
    {
        _value = value;
    }

    /// <summary>
    /// The low 32 bits are the numerator and the high 32 bits the denominator. For example,
    /// 0x0000000A00000003 gives 3/10. A zero denominator becomes 1, so a bare 5 gives 5/1.
    /// </summary>
    public XmpRational(ulong value)
    {
        var den = (int)(value >> 32);
        _value = new Rational((int)(value & uint.MaxValue), den == 0 ? 1 : den);
    }

    /// <summary>
    /// Same packing as the ulong form, but the cast to int reads bit 31 of each half as a sign, so
    /// a low word of 0xFFFFFFFF gives numerator -1.
    /// </summary>
    public XmpRational(long value)
    {
        var den = (int)(value >> 32);
        _value = new Rational((int)(value & uint.MaxValue), den == 0 ? 1 : den);
    }


    public XmpRational(string value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));

        _value = Rational.Parse(value.Trim());
    }

    public XmpRational(int num, int den)
    {
        _value = new Rational(num, den);
    }

    public override string ToString()
    {
        return (string)GetValue();
    }

    public Rational Value
    {
        get => _value;
        set => _value = value;
    }

    public object GetValue()
    {
        return _value.ToString();
    }
}

public class XmpReal : IXmpObject
{
    double _value;

    public XmpReal(double value)
    {
        _value = value;
    }

    public XmpReal(string value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));

        // Parses with the invariant culture and Float style, so "2.5e3" gives 2500, while "1,5"
        // fails and leaves 0.
        double.TryParse(value.Trim(), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out _value);
    }

    public override string ToString()
    {
        return (string)GetValue();
    }

    public object GetValue()
    {
        // The invariant culture always writes '.' as the decimal point, matching what the string
        // constructor accepts.
        return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

public class XmpSeq<T> : List<T>, IXmpObject where T : IXmpObject
{
    public XmpSeq()
    {
    }

    /// <summary>
    /// Reads both Seq and Bag blocks. Children are added in the order the metadata enumerates them,
    /// each built through T's constructor for that child's runtime type. Children with no matching
    /// constructor are skipped without error.
    /// </summary>
    public XmpSeq(BitmapMetadata metadata)
    {
        if (metadata.Format != XmpStructure.XMP_NAMESPACE_Seq && metadata.Format != XmpStructure.XMP_NAMESPACE_Bag)
            throw new InvalidOperationException(nameof(metadata));

        var type = typeof(T);
        foreach (var query in metadata)
        {
            // Create IXmpObject instance and add to list.
            var value = metadata.GetQuery(query);
            var ci = type.GetConstructor(new[] { value.GetType() });
            if (ci != null)
            {
                var item = (T)ci.Invoke(new[] { value });
                if (item != null)
                    Add(item);
            }
        }
    }

    public XmpSeq(T item) : base(new[] { item })
    {
    }

    public XmpSeq(IEnumerable<T> collection) : base(collection)
    {
    }

    /// <summary>
    /// Always writes a Seq block, even if the items were read from a Bag, with keys "/{ulong=0}",
    /// "/{ulong=1}" and so on; an empty list yields null.
    /// </summary>
    public object GetValue()
    {
        var value = new BitmapMetadata(XmpStructure.XMP_NAMESPACE_Seq);
        for (var i = 0; i < Count; i++)
            value.SetQueryIfNotNull("/{ulong=" + i.ToString() + "}", this[i].GetValue());

        return !value.Any() ? null : value;
    }
}

public class XmpString : XmpText
{
    public XmpString(string locale) : base(locale)
    {
    }
}

public partial class XmpStructure : IXmpStructure, IXmpObject
{
    public XmpStructure()
    {
    }

    public XmpStructure(BitmapMetadata metadata)
    {
        InitFromMetadata(metadata, GetNamespace());
    }

    /// <summary>
    /// Reads only an XmpAttribute declared on the runtime type itself. A missing attribute or an
    /// empty Namespace throws ArgumentNullException, with the message passed as the parameter name.
    /// </summary>
    public string GetNamespace()
    {
        var attribute = GetType().GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
        if (attribute is null)
            throw new ArgumentNullException(
                "Class " + GetType().Name + " should define " + nameof(XmpAttribute) + " attribute.");
        if (string.IsNullOrEmpty(attribute.Namespace))
            throw new ArgumentNullException("Class " + GetType().Name + " should define " + nameof(attribute.Namespace) + " property.");

        return attribute.Namespace;
    }

    /// <summary>
    /// May return null.
    /// </summary>
    public virtual object GetValue()
    {
        // Overrides can replace the structure layout; the default writes every IXmpObject property
        // under this class's namespace.
        return CreateStruct(GetNamespace());
    }

    /// <summary>
    /// Runs in two passes. The first queries each property by its qualified path. The second, used
    /// only when the first set nothing, matches tag names from Extract case-insensitively. A
    /// property keeps its value only when a constructor accepts the raw value's runtime type.
    /// </summary>
    protected void InitFromMetadata(BitmapMetadata metadata, string ns)
    {
        // With a null or empty namespace no prefix is added, so the query is the bare property id
        // with no leading slash.
        if (!string.IsNullOrEmpty(ns))
            ns = $"/{ns}:";
        var propertyFound = false;
        foreach (var propertyInfo in GetType().GetProperties())
        {
            // Default name is property name.
            var attribute = propertyInfo.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
            var propertyId = propertyInfo.Name;
            if (attribute != null && !string.IsNullOrEmpty(attribute.PropertyId))
                propertyId = attribute.PropertyId;
            
            // For XmpThumbnail's Width this asks for "/xmpGImg:width", because the PropertyId
            // overrides the property name.
            var value = metadata.GetQuery(ns + propertyId);
            if (value != null)
            {
                // The raw value picks the constructor. A string selects a (string) constructor
                // such as XmpInteger(string), and a nested BitmapMetadata selects a
                // (BitmapMetadata) constructor such as XmpSeq's or another structure's.
                var ci = propertyInfo.PropertyType.GetConstructor(new[] { value.GetType() });
                if (ci != null)
                {
                    var valueObject = ci.Invoke(new[] { value });
                    if (valueObject != null)
                    {
                        propertyInfo.SetValue(this, valueObject, null);
                        propertyFound = true;
                    }
                }
            }
        }

        // One property found is enough to skip the fallback, even if other properties stayed null.
        if (propertyFound)
            return;

        // Second way of initialization. Search with TAG name ignoring case.
        var tags = metadata.Extract(false);
        foreach (var propertyInfo in GetType().GetProperties())
        {
            var attribute = propertyInfo.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
            var name = propertyInfo.Name;
            if (attribute != null && !string.IsNullOrEmpty(attribute.PropertyId))
                name = attribute.PropertyId;
            
            // The first key equal to the name, ignoring case, wins, so "Width" matches a tag
            // "width"; this pass does not set propertyFound.
            var queryKey = tags.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            var value = !string.IsNullOrEmpty(queryKey) ? tags[queryKey] : null;
            if (value != null)
            {
                var ci = propertyInfo.PropertyType.GetConstructor(new[] { value.GetType() });
                if (ci != null)
                {
                    var valueObject = ci.Invoke(new[] { value });
                    if (valueObject != null)
                    {
                        propertyInfo.SetValue(this, valueObject, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// May return null;
    /// </summary>
    protected BitmapMetadata CreateStruct(string propertiesNamespace)
    {
        // Builds an "xmpstruct" block keyed "/ns:id". Properties that are null or not IXmpObject
        // are skipped, and nested structures or sequences add their own blocks through GetValue.
        var ns = $"/{propertiesNamespace}:";
        var metadata = new BitmapMetadata("xmpstruct");
        foreach (var propertyInfo in GetType().GetProperties())
        {
            var value = propertyInfo.GetValue(this, null);
            var valueObj = value as IXmpObject;
            if (valueObj != null)
            {
                var attribute = propertyInfo.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                var propertyId = propertyInfo.Name;
                if (attribute != null && !string.IsNullOrEmpty(attribute.PropertyId))
                    propertyId = attribute.PropertyId;

                metadata.SetQueryIfNotNull(ns + propertyId, valueObj.GetValue());
            }
        }

        // A structure with no written properties returns null instead of an empty block.
        return !metadata.Any() ? null : metadata;
    }
}

/// <summary>
/// GetValue and ToString both return the stored string as is, including null.
/// </summary>
public class XmpText : IXmpObject
{
    string _value;

    public XmpText(string value)
    {
        _value = value;
    }

    public override string ToString()
    {
        return _value;
    }

    public string Value
    {
        get => _value;
        set => _value = value;
    }

    public object GetValue()
    {
        return _value;
    }
}

public class XmpTextBag : XmpBag<XmpText>
{
    public XmpTextBag()
    {
    }

    public XmpTextBag(IEnumerable<XmpText> collection) : base(collection)
    {
    }

    public XmpTextBag(IEnumerable<string> collection) : base(collection.Select(i => new XmpText(i)))
    {
    }

    public XmpTextBag(XmpText item) : base(item)
    {
    }

    public XmpTextBag(string item) : base(new XmpText(item))
    {
    }
}

[XmpAttribute(Namespace = "xmpGImg")]
public class XmpThumbnail : XmpStructure
{
    XmpClosedChoiceOfText _format;
    XmpInteger _height;
    XmpInteger _width;
    XmpText _image;

    public XmpThumbnail()
    {
    }

    public XmpThumbnail(BitmapMetadata metadata
    ) : base(metadata)
    {
    }

    /// <summary>
    /// PropertyId maps each PascalCase property to the lowercase XMP name, for reading and writing
    /// alike.
    /// </summary>
    [XmpAttribute(Namespace = "xmpGImg", PropertyId = "format")]
    public XmpClosedChoiceOfText Format
    {
        get => _format;
        set => _format = value;
    }

    [XmpAttribute(Namespace = "xmpGImg", PropertyId = "height")]
    public XmpInteger Height
    {
        get => _height;
        set => _height = value;
    }

    [XmpAttribute(Namespace = "xmpGImg", PropertyId = "width")]
    public XmpInteger Width
    {
        get => _width;
        set => _width = value;
    }

    [XmpAttribute(Namespace = "xmpGImg", PropertyId = "image")]
    public XmpText image
    {
        get => _image;
        set => _image = value;
    }
}

public class XmpUri : XmpText
{
    public XmpUri(string url) : base(url)
    {
    }
}

public class XmpUrl : XmpText
{
    public XmpUrl(string url) : base(url)
    {
    }
}
