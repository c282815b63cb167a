using uCoreServices.Interfaces;
using uCoreServices.TreeView;
using uStorage.Data;

namespace uPhoto.Controls
{
    /// <summary>What a drop does: import (Copy), add photos to an album, move a folder, or create an album with the photos.</summary>
    public enum Drag
    {
        None,
        Copy,
        Photos,
        Folders,
        CreateAndAdd,
    }

    /// <summary>Decides whether a dragged thing may be dropped on a target, and what the drop does.</summary>
    public static class DragDropCenter
    {
        /// <summary>
        /// Files or folders from outside are imported (Copy) when one of them exists; library items
        /// go into an album (Photos), or into a new album when dropped on no node (CreateAndAdd); a
        /// folder moves into another folder (Folders).
        /// </summary>
        public static Drag CanDrop(object dragged, ITreeNode target, object sender)
        {
            switch (dragged)
            {
                case IEnumerable<string> paths:
                    return paths.Any(p => File.Exists(p) || Directory.Exists(p)) ? Drag.Copy : Drag.None;
                case IEnumerable<IThumbObject> thumbs:
                    if (!thumbs.Any())
                    {
                        return Drag.None;
                    }
                    if (target == null)
                    {
                        return Drag.CreateAndAdd;
                    }
                    return target is Album ? Drag.Photos : Drag.None;
                case Folder folder:
                    return target is Folder into && !ReferenceEquals(folder, into) ? Drag.Folders : Drag.None;
            }
            return Drag.None;
        }
    }
}
