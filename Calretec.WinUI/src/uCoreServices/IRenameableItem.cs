namespace uCoreServices.Interfaces
{
    /// <summary>A thumbnail whose name can be edited in place (an album, a folder, a person).</summary>
    public interface IRenameableItem
    {
    }
}
