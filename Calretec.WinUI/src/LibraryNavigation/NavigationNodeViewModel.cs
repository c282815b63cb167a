using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using uCoreServices.TreeView;

namespace Calretec.WinUI.LibraryNavigation;

/// <summary>
/// One row of the Library-navigation tree.
///
/// A single view-model type — distinguished by <see cref="IsHeader"/> — because WinUI's TreeView
/// derives visual depth from ITEM NESTING, not from a per-row indent value.
///
/// Every row's data is OBSERVABLE, so a recompose mutates a row's properties in place rather than
/// rebuilding it.
/// </summary>
public partial class NavigationNodeViewModel : ObservableObject
{
    /// <summary>Stable identity across recomposes (<see cref="NavigationNodeKey"/>).</summary>
    public string Key { get; }

    /// <summary>
    /// The storage node this row is currently bound to. Mutable so a recompose can REBIND the same
    /// row model to a fresh node.
    /// </summary>
    public ITreeNode? SourceNode { get; private set; }

    /// <summary>Category header — a non-interactive caption row.</summary>
    public bool IsHeader { get; init; }

    /// <summary>Immediate parent row.</summary>
    public NavigationNodeViewModel? Parent { get; set; }

    /// <summary>
    /// Nesting in this collection sets the visual depth, since TreeView indents by nesting.
    /// </summary>
    public ObservableCollection<NavigationNodeViewModel> Children { get; } = new();

    /// <summary>
    /// The string fields start as null! and must be assigned before they are bound.
    /// </summary>
    [ObservableProperty] private string displayName = null!;

    /// <summary>Caption glyph.</summary>
    [ObservableProperty] private string glyph = null!;

    /// <summary>Font family the glyph is drawn in.</summary>
    [ObservableProperty] private FontFamily glyphFontFamily = Theme.IconFont(null);

    /// <summary>
    /// These state flags are observable, so a recompose can flip them in place without replacing
    /// the row.
    /// </summary>
    [ObservableProperty] private bool isExpanded;
    [ObservableProperty] private bool isSelected;
    [ObservableProperty] private bool isDropTarget;
    [ObservableProperty] private bool isVisible = true;

    /// <summary>Secondary suffix text of a row's caption.</summary>
    [ObservableProperty] private string badgeText = null!;

    /// <summary>Whether the <see cref="BadgeText"/> suffix is shown.</summary>
    [ObservableProperty] private bool showBadge;

    /// <summary>Album-cover thumbnail for an album row.</summary>
    [ObservableProperty] private ImageSource? cover;

    /// <summary>Edge length of the album-cover thumbnail.</summary>
    [ObservableProperty] private double coverSize;

    /// <summary>
    /// No field here reads this flag, so its meaning depends on the bindings that use it.
    /// </summary>
    [ObservableProperty] private bool isBusy;

    [ObservableProperty] private bool isNew;

    /// <summary>True for rows that can be renamed.</summary>
    [ObservableProperty] private bool canRename;

    /// <summary>True for rows that can be deleted.</summary>
    [ObservableProperty] private bool canDelete;

    /// <summary>True while the row's label is being edited inline.</summary>
    [ObservableProperty] private bool isEditing;

    /// <summary>The editable label text while <see cref="IsEditing"/> is true.</summary>
    [ObservableProperty] private string editText = null!;

    /// <summary>
    /// HasCover is computed from Cover, so it needs its own change notification whenever Cover
    /// changes.
    /// </summary>
    partial void OnCoverChanged(ImageSource? value)
        => OnPropertyChanged(nameof(HasCover));

    /// <summary>The row owns an album-cover thumbnail.</summary>
    public bool HasCover => Cover != null;

    /// <summary>
    /// Repoints the row at a freshly-composed node without touching the observable properties.
    /// </summary>
    public void Rebind(ITreeNode sourceNode) => SourceNode = sourceNode;

    /// <summary>Loads the row's children on the way to a row being brought into view.</summary>
    public NavigationNodeViewModel Controller => this;

    /// <summary>The rows are built with their children, so loading them is expanding the row.</summary>
    public bool LoadChildren()
    {
        IsExpanded = true;
        return true;
    }

    /// <summary>
    /// The key is fixed for the row's lifetime. A later node with the same key is attached through
    /// Rebind rather than a new instance.
    /// </summary>
    public NavigationNodeViewModel(string key, ITreeNode sourceNode)
    {
        Key = key;
        // IsHeader is init-only, so a header row must be created with it set and cannot turn into
        // a normal row later.
        SourceNode = sourceNode;
    }
}
