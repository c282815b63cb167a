namespace uStorage.Data.Interfaces
{
    /// <summary>
    /// Marks library objects that may be copied (albums, live and smart albums, folders).
    /// </summary>
    public interface IDBObjectClonable
    {
    }
}
