using System;
using System.Text.RegularExpressions;
using uStorage;
using uStorage.Data;
using uCoreServices.TreeView;
using Calretec.UI;

namespace Calretec.WinUI.LibraryNavigation;

/// <summary>
/// Stable string identity for a node in the Library-navigation tree.
///
/// Every node is keyed by this string rather than by its instance, so a recompose can REBIND an
/// existing view-model in place and only mutate the few nodes whose data genuinely changed.
///
/// The same key defines a node's identity everywhere:
///   * DbBase entity (Album, Tag, ...) → "{TypeName}#{ObjID}"      (TypeName guards id collisions)
///   * virtual folder                  → "path:" + its stored path, normalized by <see cref="NormalizePath"/>
///   * DriveNode                       → "drive:" + its normalized drive letter
///   * other TreeNodeBase              → "static:{name}"
/// Returns <c>null</c> for a node kind that is not recognised, or a folder without a path.
/// </summary>
public static class NavigationNodeKey
{
    /// <summary>
    /// The UNC prefix is two characters long, because NormalizePath strips exactly two before
    /// collapsing separator runs and then puts the prefix back.
    /// </summary>
    private const string UncPrefix = "";
    private const string SeparatorRunPattern = "";
    private const string Separator = "";

    /// <summary>
    /// Returns null for an unrecognised node kind, or for a folder whose Object is neither a
    /// FirstPath nor a string. Callers must handle a null key.
    /// </summary>
    public static string? Resolve(ITreeNode node)
    {
        // DbBase entities are checked first; folder, drive and static nodes follow.
        if (node is DbBase db)
            return $"{db.GetType().Name}#{db.ObjID}";
        // This check must come before the TreeNodeBase check. Otherwise a folder would fall
        // through to a "static:" key, assuming it derives from TreeNodeBase.
        if (node is VirtualFolderNode folder)
        {
            // The public Object property holds the stored entity — either a FirstPath or a plain
            // path string.
            var entity = folder.Object;
            string? path = entity switch
            {
                FirstPath firstPath => firstPath.Path,
                string pathString => pathString,
                _ => null
            };
            // Keys must match for the same folder however its path is spelled. For example,
            // "D:/Photos//2020/" and "d:\photos\2020" both give "path:d:\photos\2020".
            return path == null ? null : "path:" + NormalizePath(path);
        }
        if (node is DriveNode drive)
            return "drive:" + NormalizePath(drive.DriveLetter ?? string.Empty);
        if (node is TreeNodeBase staticNode)
            return "static:" + staticNode.Name;
        return null;
    }

    /// <summary>
    /// The normalized path form used for node keys and drive letters: forward slashes become
    /// backslashes, the path is lower-cased, separator runs are collapsed and outer separators
    /// trimmed. A UNC prefix is kept, and a bare drive ("x:") gets its trailing separator back.
    /// </summary>
    public static string NormalizePath(string path)
    {
        // A null path comes back as an empty string, and an empty path is returned unchanged.
        if (string.IsNullOrEmpty(path))
            return path ?? string.Empty;

        string lowered = path.Replace('/', '\\').ToLowerInvariant();
        // The check runs after slashes are converted, so a prefix written with forward slashes is
        // also recognised.
        bool isUnc = lowered.StartsWith(UncPrefix);
        string normalized = isUnc ? lowered.Substring(2) : lowered;
        // Collapsing separator runs would otherwise turn the leading UNC double separator into a
        // single one.
        normalized = Regex.Replace(normalized, SeparatorRunPattern, Separator).Trim('\\');
        if (isUnc)
            return UncPrefix + normalized;
        // A bare drive keeps its trailing separator, so "C:\" and "c:" both normalize to "c:\"
        // rather than "c:".
        if (normalized.Length == 2 && normalized[1] == ':')
            return normalized + Separator;
        return normalized;
    }
}
