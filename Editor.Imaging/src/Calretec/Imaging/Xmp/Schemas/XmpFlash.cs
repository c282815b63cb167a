using Calretec.Imaging.Xmp.Schemas;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Represents XMP Flash structure.
/// </summary>
public class XmpFlash : IXmpStructure
{
    /// <summary>
    /// All values default to false or 0, so an unset flash still writes every field.
    /// </summary>
    private bool _fired;
    private int _return;
    /// <summary>
    /// Return and Mode are two-bit fields in Exif, so only 0 to 3 are meaningful. Nothing here
    /// enforces that range.
    /// </summary>
    private int _mode;
    private bool _function;
    private bool _redEyeMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpFlash"/> class.
    /// </summary>
    public XmpFlash()
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="XmpFlash"/> is fired.
    /// </summary>
    /// <value><c>true</c> if fired; otherwise, <c>false</c>.</value>
    public bool Fired { get => _fired; set => _fired = value; }

    /// <summary>
    /// Gets or sets the return value.
    /// </summary>
    /// <value>The return value.</value>
    public int Return { get => _return; set => _return = value; }

    /// <summary>
    /// Gets or sets the mode.
    /// </summary>
    /// <value>The mode.</value>
    public int Mode { get => _mode; set => _mode = value; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="XmpFlash"/> is function.
    /// </summary>
    /// <value><c>true</c> if function; otherwise, <c>false</c>.</value>
    public bool Function { get => _function; set => _function = value; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is red eye mode.
    /// </summary>
    /// <value><c>true</c> if this instance is red eye mode; otherwise, <c>false</c>.</value>
    public bool RedEyeMode { get => _redEyeMode; set => _redEyeMode = value; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>The value.</returns>
    public object GetValue()
    {
        string queryPrefix = @"/Photo/";
        // Starts a fresh, empty XMP block each call; nothing from an earlier call is reused.
        BitmapMetadata value = new BitmapMetadata(@"xmp");
        // XMP booleans are the exact strings True and False, so they are spelled out rather than
        // formatted by culture.
        value.SetQueryIfNotNullOrEmpty(queryPrefix + "Fired", Fired ? "True" : "False");
        // Integers become decimal strings, 0 included, so none of the five values passed here is
        // ever empty.
        value.SetQueryIfNotNullOrEmpty(queryPrefix + "Return", Return.ToString());
        value.SetQueryIfNotNullOrEmpty(queryPrefix + "Mode", Mode.ToString());
        value.SetQueryIfNotNullOrEmpty(queryPrefix + "Function", Function ? "True" : "False");
        value.SetQueryIfNotNullOrEmpty(queryPrefix + "RedEyeMode", RedEyeMode ? "True" : "False");
        // BitmapMetadata enumerates its query names; if no query was written, the method returns
        // null instead of an empty block.
        if (value.Any())
            return value;
        return null;
    }
}
