using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AppSettings;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uCoreServices.TreeView;
using uStorage;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

/// <summary>
/// The library tree, as the window gives it to the consumers, is asked to show the library again
/// when their commands or an import change it.
/// </summary>
public class TreeRefreshTests : IDisposable
{
    /// <summary>Stands for the tree's view model (a WinUI one): counts the refreshes asked.</summary>
    public class Tree : DispatchProxy
    {
        public int Shown;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == nameof(ILibraryNavigation.RefreshDataSource))
            {
                Interlocked.Increment(ref Shown);
            }
            return null;
        }
    }

    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    private readonly Func<FileInfoExt, FileImportResult> reader = Job_Import.Read;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "winui-tests", Guid.NewGuid().ToString("N"));
    private readonly ILibraryNavigation tree = DispatchProxy.Create<ILibraryNavigation, Tree>();

    private int Shown => ((Tree)this.tree).Shown;

    public TreeRefreshTests()
    {
        Directory.CreateDirectory(this.dir);
        AppSetting.RootPath = this.dir;
        DB.DropInstances();
        DataContext.Instance.LoadItems = LibraryItems.For;
        // The import reads no file (the thumbnail decode is WPF): the metadata and thumbnail it would read.
        Job_Import.Read = f => new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
    }

    public void Dispose() => Job_Import.Read = this.reader;

    private LibraryConsumers Consumers(params string[] answers)
    {
        var queue = new Queue<string>(answers);
        return new LibraryConsumers { Tree = this.tree, AskText = (_, _, _) => Task.FromResult(queue.Count > 0 ? queue.Dequeue() : null) };
    }

    [Fact]
    public void An_album_added_and_an_import_ended_show_in_the_tree()
    {
        using LibraryConsumers consumers = Consumers("Trip");
        DataContext.Instance.Navigate(LibraryTree.Photos);

        Messages.Instance.Publish(new ToolbarAddNewItem());
        Assert.Equal(1, Shown);
        Assert.Contains("Trip", LibraryTree.Children(DB.DBInstance.Executor, LibraryTree.Albums(DB.DBInstance.Executor)).Select(n => n.Name));

        string path = Path.Combine(this.dir, "a.jpg");
        File.WriteAllBytes(path, Jpeg);
        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest { HasNoUI = true, StoreEventInDB = true, EventName = "Beach", ElementsInDirectory = new List<FileSystemInfoExt> { new FileInfoExt(path) } }));
        Assert.True(SpinWait.SpinUntil(() => Shown == 2, TimeSpan.FromSeconds(10)));
        // The folder imported is among the folders the tree shows (rebuilt before it was asked to show them).
        InstanceExecutor ex = DB.DBInstance.Executor;
        Assert.Equal(ex.GetActualFirstPaths(), ((VirtualFolderNode)ex.VirtualFolders).GetNestedPaths());
    }

    [Fact]
    public void The_safes_are_a_section_of_the_tree_that_add_safe_refreshes()
    {
        using LibraryConsumers consumers = Consumers("Private", "pw1");
        Assert.Contains(LibraryTree.Protected, LibraryTree.Sections(DB.DBInstance.Executor));

        Messages.Instance.Publish(new MenuExecuteAction("AddSafe"));
        Assert.Equal(1, Shown);
    }
}
