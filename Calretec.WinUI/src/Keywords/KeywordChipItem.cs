using Calretec.UI.Keywords;

namespace Calretec.WinUI.Keywords;

/// <summary>
/// Represents an item for a keyword chip with its information.
/// </summary>
public sealed class KeywordChipItem
{
    /// <summary>
    /// Backing field for <see cref="Info"/>.
    /// </summary>
    private readonly KeywordInfo _info;

    /// <summary>
    /// Create a new instance of a keyword chip item.
    /// </summary>
    /// <param name="info">The info of the keyword.</param>
    public KeywordChipItem(KeywordInfo info)
    {
        // The info is stored as given, and Keyword and Badge read through it on every access.
        _info = info;
    }

    /// <summary>
    /// Keyword information object.
    /// </summary>
    public KeywordInfo Info => _info;

    /// <summary>
    /// Gets the keyword from <see cref="Info"/>.
    /// </summary>
    public string Keyword => Info.Keyword;

    /// <summary>
    /// Gets the keyword badge from <see cref="Info"/>.
    /// </summary>
    public KeywordBadgeType Badge => Info.Badge;
}
