namespace Calretec.Imaging;

/// <summary>
/// Defines a base interface for metadata property classes.
/// </summary>
public interface IMetadataProperty
{
    /// <summary>
    /// Gets a property value as an object.
    /// </summary>
    object ValueAsObject { get; }

    /// <summary>
    /// Gets a description of the current property value.
    /// </summary>
    string Description { get; }
}
