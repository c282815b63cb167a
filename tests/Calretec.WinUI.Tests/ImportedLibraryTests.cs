using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AppSettings;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uStorage;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

/// <summary>
/// What an import through the consumers leaves in the library once it is closed and opened again:
/// the pictures, and the pages of their folders on disk. The files are read as in ImportTests.
/// </summary>
public class ImportedLibraryTests : IDisposable
{
    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    private readonly Func<FileInfoExt, FileImportResult> reader = Job_Import.Read;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "import-tests", Guid.NewGuid().ToString("N"));
    private readonly DB db;

    public ImportedLibraryTests()
    {
        AppSetting.RootPath = Path.Combine(this.dir, "library");
        DB.DropInstances();
        this.db = DB.DBInstance;
        // The library as it is after a load or a save: nothing left to save.
        this.db.sSaveDB();
        Job_Import.Read = f => new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
    }

    public void Dispose() => Job_Import.Read = this.reader;

    private string Folder(string name, params string[] pictures)
    {
        string folder = Path.Combine(this.dir, name);
        Directory.CreateDirectory(folder);
        foreach (string picture in pictures)
        {
            File.WriteAllBytes(Path.Combine(folder, picture), Jpeg);
        }
        return folder;
    }

    private static void Import(params string[] folders)
    {
        using var consumers = new LibraryConsumers();
        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest
        {
            HasNoUI = true,
            ElementsInDirectory = folders.Select(f => (FileSystemInfoExt)new DirectoryInfoExt(f)).ToList(),
        }));
        Assert.True(SpinWait.SpinUntil(() => !DataContext.Instance.ImportJob.IsAlive, TimeSpan.FromSeconds(10)));
    }

    /// <summary>Forgets the library and opens it from its file, as Photolife does at start.</summary>
    private static InstanceExecutor Reopen()
    {
        DB.DropInstances();
        return DB.DBInstance.Executor;
    }

    [Fact]
    public void An_import_alone_is_saved_when_Photolife_closes()
    {
        string card = Folder("card", "a.jpg");
        Import(card);

        // What Photolife's window does as it closes (PhotolifeViewModel.WindowClosing).
        if (!this.db.DbLog.IsQueueEmpty())
        {
            this.db.sSaveDB();
        }

        Assert.Single(Reopen().GetAllFiles(), f => f.FileNameOriginal == "a.jpg");
    }

    [Fact]
    public void The_node_of_a_folder_on_disk_lists_its_pictures()
    {
        string trip = Folder("trip", "a.jpg", "b.jpg");
        Import(trip, Folder("home", "c.jpg"));
        this.db.sSaveDB();

        InstanceExecutor ex = Reopen();
        VirtualFolderNode node = Assert.Single(Nodes((VirtualFolderNode)ex.VirtualFolders), n => (n.Object as FirstPath)?.Path == trip);

        Assert.Equal(new[] { "a.jpg", "b.jpg" }, LibraryItems.For(node).Select(t => ((PictureFile)t.DBObject).FileNameOriginal).Order());
    }

    private static IEnumerable<VirtualFolderNode> Nodes(VirtualFolderNode node) =>
        node.Nodes.Cast<VirtualFolderNode>().SelectMany(n => Nodes(n).Prepend(n));
}
