/*
 * Defines the three possible outcomes of a choice about trashing items.
 */
namespace Calretec.WinUI.Dialogs;

public enum TrashItemsResult
{
    Cancel,
    AlbumsOnly,
    FilesAlso
}
