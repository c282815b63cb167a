using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI.LibraryNavigation;

/// <summary>
/// Picks the row template for a navigation <see cref="NavigationNodeViewModel"/>: the albums
/// header, the folders header, an album row, a folder row, or a static row. The kind of a row
/// is derived from the headers and roots of <see cref="ViewModel"/>.
/// </summary>
public sealed class NavigationRowTemplateSelector : DataTemplateSelector
{
    /// <summary>Albums header row.</summary>
    public const string AlbumsHeaderKind = "AlbumsCaptionRow";

    /// <summary>Folders header row.</summary>
    public const string FoldersHeaderKind = "FoldersCaptionRow";

    /// <summary>Row under the albums root.</summary>
    public const string AlbumKind = "AlbumRow";

    /// <summary>Row under the folders root.</summary>
    public const string FolderKind = "FolderRow";

    /// <summary>Any other row.</summary>
    public const string StaticKind = "StaticRow";

    public DataTemplate? AlbumsHeaderTemplate { get; set; }
    public DataTemplate? FoldersHeaderTemplate { get; set; }
    public DataTemplate? AlbumTemplate { get; set; }
    public DataTemplate? FolderTemplate { get; set; }
    public DataTemplate? StaticTemplate { get; set; }

    /// <summary>
    /// The navigation view-model whose headers and roots classify every row. Read at
    /// SelectTemplate time.
    /// </summary>
    public LibraryNavigationViewModel? ViewModel { get; set; }

    /// <summary>
    /// Both overloads share one classification, so the chosen template never depends on the
    /// container.
    /// </summary>
    protected override DataTemplate? SelectTemplateCore(object item) => TemplateFor(KindOf(item));

    protected override DataTemplate? SelectTemplateCore(object item, DependencyObject container) => TemplateFor(KindOf(item));

    /// <summary>
    /// The visual kind of a row.
    /// </summary>
    public string KindOf(object item)
    {
        // Without a ViewModel, every row falls back to the static template.
        if (item is not NavigationNodeViewModel node || ViewModel == null)
            return StaticKind;

        // Headers are matched by reference, so they must be the same instances the ViewModel
        // exposes.
        if (node == ViewModel.AlbumsHeader) return AlbumsHeaderKind;
        if (node == ViewModel.FoldersHeader) return FoldersHeaderKind;

        // The folders root is tested before the albums root. This matters only if both roots were
        // the same instance.
        var root = LibraryNavigationViewModel.RootOf(node);
        if (root == ViewModel.FoldersRoot) return FolderKind;
        if (root == ViewModel.AlbumsRoot) return AlbumKind;
        return StaticKind;
    }

    /// <summary>
    /// An unknown kind, or a template property left unset, gives StaticTemplate or null.
    /// </summary>
    public DataTemplate? TemplateFor(string kind)
        => kind switch
        {
            AlbumsHeaderKind => AlbumsHeaderTemplate,
            FoldersHeaderKind => FoldersHeaderTemplate,
            AlbumKind => AlbumTemplate,
            FolderKind => FolderTemplate,
            _ => StaticTemplate
        };
}
