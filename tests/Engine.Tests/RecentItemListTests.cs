using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Calretec.Boost.Models;
using Xunit;

namespace Engine.Tests;

public class RecentItemListTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "e007-recent-" + Guid.NewGuid().ToString("N"));

    public RecentItemListTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    private string NewFile(string name)
    {
        var path = Path.Combine(_folder, name);
        File.WriteAllText(path, "");
        return path;
    }

    [Fact]
    public void StoredListKeepsExistingFilesOnceAndReportsChanges()
    {
        var a = NewFile("a.jpg");
        var b = NewFile("b.jpg");
        var stored = new StringCollection { a, Path.Combine(_folder, "gone.jpg"), b, a };
        var changes = 0;
        var list = new RecentItemList(() => stored, (s, e) => changes++);

        Assert.Equal(new[] { a, b }, list.RecentItems);

        list.RemoveRecentItem(a);
        Assert.Equal(new[] { b }, list.RecentItems);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void AddMovesToTopCapsAtEightAndSkipsMissingFiles()
    {
        var files = Enumerable.Range(0, 9).Select(i => NewFile(i + ".jpg")).ToArray();
        var list = new RecentItemList(() => null, null);

        foreach (var file in files)
            Assert.True(list.AddToRecentItems(file));

        // Newest first; the oldest (0.jpg) fell off when the ninth came in.
        Assert.Equal(files.Skip(1).Reverse(), list.RecentItems);

        // Already at the top: no change, so the caller adds nothing to the jump list.
        Assert.False(list.AddToRecentItems(files[8]));
        Assert.True(list.AddToRecentItems(files[3]));
        Assert.Equal(files[3], list.RecentItems[0]);
        Assert.Equal(8, list.RecentItems.Count);

        Assert.False(list.AddToRecentItems(Path.Combine(_folder, "missing.jpg")));

        // A file deleted since is pruned by the next add.
        File.Delete(files[5]);
        list.AddToRecentItems(files[4]);
        Assert.DoesNotContain(files[5], list.RecentItems);
        Assert.Equal(7, list.RecentItems.Count);
    }
}
