/*
 * Holds library details to show and callbacks for library-management actions, all set once at
 * construction; any of them may be null.
 */
using System;

namespace Calretec.WinUI.LibraryManage
{
    public sealed class LibraryManageContext
    {
        public string? LibrarySize { get; init; }
        public string? AccountName { get; init; }
        public string? DatabasePath { get; init; }
        public string? StoragePath { get; init; }
        /// <summary>
        /// This flag is separate from RemoveAccount, so a set callback alone does not mean removal
        /// is allowed.
        /// </summary>
        public bool CanRemoveAccount { get; init; }
        public Action? RemoveAccount { get; init; }
        public Action? ChangeDatabasePath { get; init; }
        public Action? ChangeStoragePath { get; init; }
        public Action? ForgetNotExistingThumbnails { get; init; }
        public Action? RescanFiles { get; init; }
        public Action? RemoveEmptyEvents { get; init; }
        public Action? CopyLibrary { get; init; }
        public Action? ClearLibrary { get; init; }
    }
}
