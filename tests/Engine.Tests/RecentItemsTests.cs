using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using Calretec.Boost.ViewModels;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The recent files as ShellViewModel keeps them: read from the stored recent documents (the
/// editor's shell hands it the user settings' list), pruned by the film strip (CheckRecentItems)
/// and by the remove command. The shell's constructor asks the service locator for the designer's
/// services and adding a file writes the jump list (both WPF), so the shell is made without its
/// constructor and the add does not run here.
/// </summary>
public class RecentItemsTests : IDisposable
{
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "recent-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void StoredFilesThatExistAreListedOnceAndDroppedWhenGoneOrRemoved()
    {
        var a = Path.Combine(folder, "a.jpg");
        var b = Path.Combine(folder, "b.jpg");
        File.WriteAllText(a, "");
        File.WriteAllText(b, "");
        var shell = (ShellViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ShellViewModel));
        shell.RecentDocuments = new StringCollection { a, Path.Combine(folder, "gone.jpg"), b, a };

        Assert.Equal(new[] { a, b }, shell.RecentItems);

        File.Delete(b);
        shell.CheckRecentItems();
        Assert.Equal(new[] { a }, shell.RecentItems);

        shell.RemoveRecentItem(a);
        Assert.Empty(shell.RecentItems);
    }
}
