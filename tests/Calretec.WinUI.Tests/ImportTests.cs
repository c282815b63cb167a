/*
 * Each test gets a new temporary folder, with the library in its own "library" subfolder and a
 * fresh DB. The constructor also swaps the static Job_Import.Read for a stub, and Dispose restores
 * the saved reader and clears the tracking settings, because both are static state that would leak
 * into later tests. Imports run as background jobs, so the tests wait with SpinUntil, for up to
 * ten seconds, on a job's end or on the library's contents. Reopen drops the instances so that the
 * next access reads the saved database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AppSettings;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uCoreServices.Jobs;
using uStorage;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

/// <summary>
/// Imports through the consumers as the program starts them. The files are read by a reader that
/// needs no Windows imaging (the thumbnail decode is WPF): the metadata and thumbnail the import
/// would have read.
/// </summary>
public class ImportTests : IDisposable
{
    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    /// <summary>
    /// Captured at field initialisation, which runs before the constructor replaces
    /// Job_Import.Read, so Dispose can put the real reader back.
    /// </summary>
    private readonly Func<FileInfoExt, FileImportResult> reader = Job_Import.Read;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "import-tests", Guid.NewGuid().ToString("N"));
    private readonly DB db;

    public ImportTests()
    {
        Directory.CreateDirectory(this.dir);
        // The library sits in a subfolder, apart from the source folders the tests create beside
        // it under dir.
        AppSetting.RootPath = Path.Combine(this.dir, "library");
        DB.DropInstances();
        this.db = DB.DBInstance;
        // The stub ignores the file it gets: every file imports with the same metadata and a new
        // three-byte thumbnail stream.
        Job_Import.Read = f => new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
    }

    public void Dispose()
    {
        Job_Import.Read = this.reader;
        Settings.ProjectSettings.TrackingFolders = new Settings_Tracking();
    }

    private string Picture(string folder, string name)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, Jpeg);
        return path;
    }

    /// <summary>
    /// Used as a lookup: the tests expect the library's picture for the path, or null when the file
    /// was never added.
    /// </summary>
    private PictureFile InLibrary(string path) => this.db.Executor.sCheckFileBeforeAdd(new FileInfoExt(path));

    private static void WaitEnd(Job job)
    {
        // SpinUntil returns false on timeout, which fails the test; the job's error, if any,
        // becomes the failure message.
        Assert.True(SpinWait.SpinUntil(() => !job.IsAlive, TimeSpan.FromSeconds(10)));
        Assert.True(job.Error == null, job.Error?.ToString());
    }

    [Fact]
    public void Import_with_an_event_name_makes_the_event_of_the_pictures_it_added()
    {
        string photos = Path.Combine(this.dir, "card");
        string had = Picture(photos, "had.jpg");
        using var consumers = new LibraryConsumers();
        // The first import brings in had.jpg alone, with no event. The second import then sees it
        // as already present.
        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest { HasNoUI = true, ElementsInDirectory = ToInfos(had) }));
        WaitEnd(DataContext.Instance.ImportJob);
        // Created only after the first import, so the folder import below finds two new files and
        // one known file.
        string a = Picture(photos, "a.jpg"), b = Picture(photos, "b.jpg");

        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest
        {
            StoreEventInDB = true,
            EventName = "Trip",
            HasNoUI = true,
            ElementsInDirectory = new List<FileSystemInfoExt> { new DirectoryInfoExt(photos) },
        }));
        // The job started by the publish is read back from DataContext.ImportJob.
        Job_Import job = DataContext.Instance.ImportJob;
        WaitEnd(job);

        // Worked count: a.jpg and b.jpg are new (2 added), and had.jpg was imported earlier (1
        // existing).
        Assert.Equal(2, job.Added);
        Assert.Equal(1, job.Existing);
        InstanceExecutor ex = this.db.Executor;
        Event trip = Assert.Single(ex.EventSet_Events(ex.EventsSet), e => e.Name == "Trip");
        // Both sides are ordered by ObjID, so the comparison does not depend on the order the job
        // added the files.
        Assert.Equal(new[] { a, b }.Select(InLibrary).OrderBy(p => p.ObjID), ex.PictureFileParent_FilesWithOutProtected(trip).OfType<PictureFile>().OrderBy(p => p.ObjID));
        // The first import asked for no event and made none.
        Assert.Single(ex.EventSet_Events(ex.EventsSet));
    }

    [Fact]
    public void A_tracked_folders_new_pictures_reach_the_library_at_load_and_while_running()
    {
        string tracked = Path.Combine(this.dir, "tracked");
        string excluded = Path.Combine(tracked, "private");
        // At load, before.jpg is the only picture that should arrive: hidden.jpg is in the
        // excluded subfolder, and notes.txt is not a picture.
        string before = Picture(tracked, "before.jpg");
        Picture(excluded, "hidden.jpg");
        File.WriteAllText(Path.Combine(tracked, "notes.txt"), "not a picture");
        Settings.ProjectSettings.TrackingFolders = new Settings_Tracking
        {
            DoTracking = true,
            TrackedFolders =
            {
                new Settings_Tracking_Folder { Path = tracked, TrackOption = TrackingFolder_Option.Track },
                new Settings_Tracking_Folder { Path = excluded, TrackOption = TrackingFolder_Option.Excluded },
            },
        };
        using var consumers = new LibraryConsumers();

        // Starts the tracking; the initial scan at load is what adds before.jpg.
        consumers.LibraryLoaded();
        Assert.True(SpinWait.SpinUntil(() => InLibrary(before) != null, TimeSpan.FromSeconds(10)));

        // These files appear after load, so only the running tracking can pick them up;
        // later-hidden.jpg is in the excluded folder.
        string laterHidden = Picture(excluded, "later-hidden.jpg");
        string later = Picture(tracked, "later.jpg");
        Assert.True(SpinWait.SpinUntil(() => InLibrary(later) != null, TimeSpan.FromSeconds(10)));
        // The wait for every job to end must come before the null check, or an absent file might
        // only mean it had not been processed yet.
        Assert.True(SpinWait.SpinUntil(() => !JobManager.Instance.GetJobs().Any(), TimeSpan.FromSeconds(10)));
        Assert.Null(InLibrary(laterHidden));
        Assert.Single(this.db.Executor.GetAllFiles(), f => f.FileNameOriginal == "before.jpg");
        // Two files in all, before.jpg and later.jpg; the check above also proves before.jpg was
        // not added a second time.
        Assert.Equal(2, this.db.Executor.GetAllFiles().Count);
    }

    [Fact]
    public void The_Picasa_library_adds_its_files_albums_and_people()
    {
        string data = Path.Combine(this.dir, "appdata");
        string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // On Unix, .NET derives LocalApplicationData from XDG_DATA_HOME, so the data read below is
        // placed under this test's temporary folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        try
        {
            string picasa = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Picasa2");
            string photos = Path.Combine(this.dir, "pictures");
            string p1 = Picture(photos, "p1.jpg"), p2 = Picture(photos, "p2.jpg"), p3 = Picture(photos, "p3.jpg");
            // Four paths, but gone.jpg is never created, so the import must skip it and add three
            // files.
            WritePmp(Path.Combine(picasa, "db3", "imagedata_filename.pmp"), p1, p2, p3, Path.Combine(photos, "gone.jpg"));
            WritePmp(Path.Combine(picasa, "db3", "albumdata_name.pmp"), "Trip");
            Directory.CreateDirectory(Path.Combine(picasa, "contacts"));
            // Two contacts, whose ids are the ones the face entries below refer to.
            File.WriteAllText(Path.Combine(picasa, "contacts", "contacts.xml"),
                "<contacts><contact id=\"a1b2c3d4\" name=\"Alice\"/><contact id=\"e5f6\" name=\"Bob\"/></contacts>");
            // The album section gives the album id its name. p1 carries two faces, one per
            // contact; p2 carries one face of the first contact; both list the album. p3 has only
            // a star, so the album should end with p1 and p2, and the first person with two faces.
            File.WriteAllText(Path.Combine(photos, ".picasa.ini"), string.Join("\n",
                "[.album:9f8e7d]", "name=Trip", "token=]album:9f8e7d",
                "[p1.jpg]", "faces=rect64(4000400080008000),a1b2c3d4;rect64(1000100020002000),e5f6", "albums=9f8e7d",
                "[p2.jpg]", "faces=rect64(2000200060006000),a1b2c3d4", "albums=9f8e7d",
                "[p3.jpg]", "star=yes"));
            using var consumers = new LibraryConsumers();

            // The menu action starts a Job_PicasaImport. The job stops at Pending until Confirm is
            // called, so the test waits for Pending before confirming.
            Messages.Instance.Publish(new MenuExecuteAction("MoveAndConnect"));
            var job = Assert.IsType<Job_PicasaImport>(DataContext.Instance.ImportJob);
            Assert.True(SpinWait.SpinUntil(() => job.Pending, TimeSpan.FromSeconds(10)));
            job.Confirm();
            WaitEnd(job);

            InstanceExecutor ex = this.db.Executor;
            Assert.Equal(3, job.Added);
            Album trip = Assert.Single(ex.Albums, al => al.Name == "Trip");
            Assert.Equal(new[] { p1, p2 }.Select(InLibrary).OrderBy(p => p.ObjID), ex.PictureFileParent_FilesWithOutProtected(trip).OfType<PictureFile>().OrderBy(p => p.ObjID));
            Person alice = Assert.Single(ex.Faces_GetPersons(), p => p.Name == "Alice");
            Assert.Equal(2, alice.Faces.Count);
            Assert.Single(ex.Faces_GetPersons(), p => p.Name == "Bob");
            // One album and two persons, as built from the album section and the two contacts.
            Assert.Equal((1, 2), (job.Picasa.AlbumsAddedCount, job.Picasa.PersonsAddedCount));
        }
        finally
        {
            // Restored in finally, so a failed assertion does not leave later tests reading data
            // from this folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
        }
    }

    private static void ImportFolders(params string[] folders)
    {
        // The consumers exist only for this import and end once the job has finished.
        using var consumers = new LibraryConsumers();
        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest { HasNoUI = true, ElementsInDirectory = folders.Select(f => (FileSystemInfoExt)new DirectoryInfoExt(f)).ToList() }));
        WaitEnd(DataContext.Instance.ImportJob);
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
        // The library as it is after a load or a save: nothing left to save.
        this.db.sSaveDB();
        string card = Path.Combine(this.dir, "card");
        Picture(card, "a.jpg");
        ImportFolders(card);

        // Photolife's window saves at close only what its log counts (PhotolifeViewModel.WindowClosing).
        Assert.False(this.db.DbLog.IsQueueEmpty());
        this.db.sSaveDB();

        // The reopened library is read from the file, so finding a.jpg there shows the save
        // included the import.
        Assert.Single(Reopen().GetAllFiles(), f => f.FileNameOriginal == "a.jpg");
    }

    [Fact]
    public void The_node_of_a_folder_on_disk_lists_its_pictures()
    {
        string trip = Path.Combine(this.dir, "trip"), home = Path.Combine(this.dir, "home");
        Picture(trip, "a.jpg");
        Picture(trip, "b.jpg");
        Picture(home, "c.jpg");
        ImportFolders(trip, home);
        this.db.sSaveDB();

        InstanceExecutor ex = Reopen();
        // The virtual folder tree is searched at every depth for the node whose FirstPath is the
        // trip folder.
        VirtualFolderNode node = Assert.Single(Nodes((VirtualFolderNode)ex.VirtualFolders), n => (n.Object as FirstPath)?.Path == trip);

        // Only trip's two files may be listed, not home's c.jpg; Order sorts the names so the
        // check does not depend on load order.
        Assert.Equal(new[] { "a.jpg", "b.jpg" }, LibraryItems.For(node).Select(t => ((PictureFile)t.DBObject).FileNameOriginal).Order());
    }

    /// <summary>
    /// Yields each node before its own descendants, depth first; the node passed in is not itself
    /// yielded.
    /// </summary>
    private static IEnumerable<VirtualFolderNode> Nodes(VirtualFolderNode node) =>
        node.Nodes.Cast<VirtualFolderNode>().SelectMany(n => Nodes(n).Prepend(n));

    private static List<FileSystemInfoExt> ToInfos(params string[] paths) => paths.Select(p => (FileSystemInfoExt)new FileInfoExt(p)).ToList();

    /// <summary>A Picasa column file of strings: magic, type 0, 0x1332, 2, type 0, 0x1332, count, the null-terminated strings.</summary>
    private static void WritePmp(string path, params string[] values)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // BinaryWriter writes the integers below little-endian, in the order given.
        using var writer = new BinaryWriter(File.Create(path), Encoding.UTF8);
        writer.Write(0x3fcccccdu);
        writer.Write((ushort)0);
        writer.Write((ushort)0x1332);
        writer.Write(2u);
        writer.Write((ushort)0);
        writer.Write((ushort)0x1332);
        writer.Write((uint)values.Length);
        foreach (string value in values)
        {
            // Write(byte[]) emits the raw bytes with no length prefix, unlike Write(string), so
            // each value is followed by its own zero terminator.
            writer.Write(Encoding.UTF8.GetBytes(value));
            writer.Write((byte)0);
        }
    }
}
