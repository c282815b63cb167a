/*
 * Supplies a display name and the undo text for a given object.
 */
namespace Calretec.DesignSurface.ViewModels
{
    public interface ISelectionSetNamingHelper
    {
        string GetUndoString(object obj);

        string Name { get; }
    }
}
