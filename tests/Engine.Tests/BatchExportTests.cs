using System;
using System.IO;
using System.Linq;
using Engine.ViewModels;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The batch export's file list: each image of the open image's folder is paired with the file
/// its own render is written to. The rendering itself (WPF imaging) does not run here.
/// </summary>
public class BatchExportTests : IDisposable
{
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose() => Directory.Delete(folder, true);

    string Touch(string name)
    {
        var path = Path.Combine(folder, name);
        File.WriteAllText(path, name);
        return path;
    }

    [Fact]
    public void EachImageOfTheFolderGoesToItsOwnSuffixedCopy()
    {
        var open = Touch("b.jpg");
        var other = Touch("a.PNG");
        Touch("notes.txt");
        var target = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

        var files = FreeEditorShellViewModel.GetBatchExportFiles(open, target);

        // Every image, not only the open one, is a source, and each has a target of its own.
        Assert.Equal(new[] { other, open }, files.Select(f => f.Key));
        Assert.Equal(new[] { Path.Combine(target, "a_edited.PNG"), Path.Combine(target, "b_edited.jpg") }, files.Select(f => f.Value));
    }

    [Fact]
    public void PickingTheSourceFolderWritesOverNoOriginal()
    {
        var open = Touch("a.jpg");
        var edited = Touch("a_edited.jpg");

        var files = FreeEditorShellViewModel.GetBatchExportFiles(open, folder);

        // a.jpg's copy would replace the image a_edited.jpg, so it is left out; the originals
        // are never targets.
        Assert.Equal(new[] { edited }, files.Select(f => f.Key));
        Assert.Equal(Path.Combine(folder, "a_edited_edited.jpg"), files.Single().Value);
    }
}
