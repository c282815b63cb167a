/*
 * Holds the single in-memory database as a lazily built singleton. On first access it deserializes
 * the protobuf Instance from the main file, falls back to the backup file, and otherwise starts an
 * empty library. A vector search index is kept in its own file alongside the database. ExecCommand
 * runs every command inside a write session and logs it in DbLog, and DbLog decides when a save is
 * due. A save serializes to a temp file, copies that over the backup and then the main file,
 * deletes the temp file and saves the index. Prepare adds Point and Size with their members to the
 * default protobuf type model.
 */
using AppSettings;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Linq;
using Cloud.Unum.USearch;
using System.Buffers;
using System.Text.Json;
using uCoreServices.Logger;
using uCoreServices.uException;


namespace uStorage
{
    using Command;
    using uCoreServices;
    using uCoreServices.Interfaces;


    public partial class DB
    {
        /// <summary>
        ///     Do not use on establishing Instance, must have use lost _instance
        /// </summary>
        private DB() { }

        #region Static Fields

        public static string SymmetricKey;
        /// <summary>
        /// Guards both first creation of the instance and sSaveDB. Monitor locks are reentrant, so
        /// the save run while loading from the backup takes this lock again on the same thread
        /// without blocking.
        /// </summary>
        private static readonly object _syncRoot = new object();
        private static DB _instance;
        /// <summary>
        /// Set only after initialization succeeds. A thread that sees a non-null but unready
        /// instance goes into the lock and waits there until the load finishes.
        /// </summary>
        private static volatile bool _ready;
        static RuntimeTypeModel _model;

        #endregion


        #region Class Properties

        /// <summary>
        /// Collects executed commands. ExecCommand asks it whether a save is due, and saveDB clears
        /// it after each serialization.
        /// </summary>
        public readonly DbLog DbLog = new DbLog();

        public string DBError = string.Empty;

        /// <summary>
        ///     Start Initialization DB
        /// </summary>
        public static DB DBInstance
        {
            get
            {
                #region PREPARE INSTANCE

                // Checked again under the lock, so two threads arriving at once build and load one
                // DB; the loading thread itself sees the DB being loaded.
                if (_instance == null || !_ready)
                    lock (_syncRoot)
                        if (_instance == null)
                        {
                            _instance = new DB();
                            try
                            {
                                // If loading throws, _instance goes back to null and the exception
                                // is rethrown, so the next access starts a fresh load.
                                _instance.performStartInitialization();
                                _ready = true;
                            }
                            catch
                            {
                                _instance = null;
                                throw;
                            }
                        }

                return _instance;
                #endregion
            }
        }

        /// <summary>
        ///     Do hard prepare DB,Does not use initialization calls
        /// </summary>
        public static void Prepare()
        {
            _model = RuntimeTypeModel.Default;
            _model.Add(typeof(Point), true).Add("X", "Y");
            _model.Add(typeof(Size), true).Add("Width", "Height");
        }

        /// <summary>
        /// Only forces the instance to be built. The returned log content is discarded.
        /// </summary>
        public static void Init() => DBInstance.GetDBLogContent();

        private Instance ThisInstance;
        private InstanceExecutor _instanceExecutor;
        private USearchIndex _searchIndex;

        public Instance uInstance { get => ThisInstance; set => ThisInstance = value; }

        public USearchIndex SearchIndex => _searchIndex;

        /// <summary>
        /// Replaces the index with a new empty one built with the same constructor arguments used
        /// at startup.
        /// </summary>
        public void ResetSearchIndex()
        {
            _searchIndex.Dispose();
            _searchIndex = new USearchIndex(MetricKind.Cos, ScalarKind.Float32, 128, 16, 128, 64, false);
        }
        public InstanceExecutor Executor => _instanceExecutor;

        public static Instance Instance => DBInstance.uInstance;
        /// <summary>
        /// Reads _instance directly without triggering a load, so DBInstance must already have been
        /// accessed.
        /// </summary>
        public static ProjectSettings2 ProjectSettings2 => _instance.ThisInstance.Settings2;


        #endregion

        #region Methods

        /// <summary>
        /// Remove DB from memory and cache. Database will be serialized from db file on next request
        /// </summary>
        public static void DropInstances()
        {
            // _ready is cleared first so that readers take the locked path, and the next access
            // reloads from the file.
            _ready = false;
            _instance = null;
        }

        /// <summary>
        /// Save database in a thread-safe manner
        /// </summary>
        public void sSaveDB()
        {
            // This setting applies only to the next full blocking collection, which the following
            // line forces.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
            lock (_syncRoot)
            {// thread-safe operation

                Thread.Sleep(millisecondsTimeout: 100);
                // save to temp
                try
                {
                    // Writes only the temp file. If it throws, the backup and main files are left
                    // untouched.
                    saveDB();
                }

                catch (Exception ex)
                {
                    Logger.Append(Message: "Exception when try to save db via Saver " + ex.ToString());
                    throw;
                }

                // copy temp to backup file
                try
                {
                    // The backup is replaced before the main file, so if the second copy fails the
                    // backup already holds the new data.
                    File.Copy(
                        AppSetting.DbFileTemp,
                        destFileName: AppSetting.DbFileBackUp,
                        overwrite: true);
                }

                catch (Exception ex)
                {
                    Logger.Append(Message: "Exception when try to save db via Saver, copy in tmp " + ex.ToString());
                    throw;
                }

                // copy temp to db file
                try
                {
                    File.Copy(AppSetting.DbFileTemp, AppSetting.DbFile, overwrite: true);

                }
                catch (Exception ex)
                {
                    Logger.Append(Message: "Exception when try to save db via Saver, copy in db " + ex.ToString());
                    throw;
                }

                // delete temp file
                try
                {
                    // A failure to delete the temp file or to save the index is only logged, and
                    // the save still counts as done.
                    File.Delete(AppSetting.DbFileTemp);
                }
                catch (Exception ex)
                {
                    Logger.Append(Message: "Delete temp " + ex.ToString());
                }

                try
                {
                    _searchIndex.Save(AppSetting.DbUsearchIndexFile);

                }
                catch (Exception ex)
                {
                    Logger.Append(Message: "Save usearch " + ex.ToString());
                }
            }

        }

        /// <summary>
        /// Save database process without backups
        /// </summary>
        void saveDB()
        {
            // The write session keeps readers out while the instance is serialized. The read
            // timeout is raised during the save and set back to 5000 afterwards.
            using (DBSessionWrite _lock = new DBSessionWrite())
            {
                DBSessionRead.Timeout = 10000;
                FileInfo oFileInfo = new FileInfo(AppSetting.DbFileTemp);

                if (!Directory.Exists(oFileInfo.DirectoryName))
                    Directory.CreateDirectory(oFileInfo.DirectoryName);

                // FileMode.Create truncates any temp file left over from an earlier save.
                using (FileStream stream = new FileStream(AppSetting.DbFileTemp, FileMode.Create, FileAccess.Write))
                {
                    ProtoBuf.Serializer.Serialize(stream, ThisInstance);
                    stream.Close();

                }

                // Cleared only after serialization succeeds, so the log restarts counting from a
                // saved state.
                DbLog.Clear();
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
            }

            DBSessionRead.Timeout = 5000;
        }

        /// <summary>
        /// Initializes database with deserializer
        /// </summary>
        void performStartInitialization()
        {
            // A zero-length main file counts as missing. In that case the backup is never tried
            // and an empty library is created.
            bool isCreateFromScratch =
                !(File.Exists(AppSetting.DbFile)
                  && new FileInfo(AppSetting.DbFile).Length != 0);

            if (isCreateFromScratch)
            {
                CreatePath(AppSetting.Folder_Db);
                Logger.Append(string.Format("[INIT]: database file ({0}) doesn't exist! Will be created from scratch", AppSetting.DbFile));
            }

            else //if we need to init db from file
            {
                InitilaizeDatabase_StandartMode();

            }

            // ThisInstance is null after a fresh start, or when the main file failed and no backup
            // exists. A new library, executor and empty index are created, replacing any index
            // opened earlier.
            if (ThisInstance == null) //if anything went wrong with initialization of instance object
            {
                ThisInstance = new Instance();
                _instanceExecutor = new InstanceExecutor(ThisInstance);
                ThisInstance.Init(_instanceExecutor);
                _searchIndex = new USearchIndex(MetricKind.Cos, ScalarKind.Float32, 128, 16, 128, 64, false);
            }

            // Publishes the loaded or new settings to the static Settings holder.
            Settings.ProjectSettings = ThisInstance.Settings;
        }

        private void InitilaizeDatabase_StandartMode()
        {
            bool isNeedSaveToFile = false;
            bool isLoadedFromFile = false;

            // try to load database from main files
            using (DBSessionWrite _lock = new DBSessionWrite())
            {
                Logger.Append(Message: "[INIT]: Try to load database from file " + AppSetting.DbFile);

                try
                {
                    using (FileStream fs = new FileStream(AppSetting.DbFile, FileMode.Open, FileAccess.Read))
                    {
                        Instance oInstance = ProtoBuf.Serializer.Deserialize<Instance>(fs);

                        fs.Close();
                        Logger.Append(Message: "[INIT]: Database deserialized - DONE!");

                        uInstance = oInstance;
                        isLoadedFromFile = true;
                    }
                }
                catch (Exception ex)
                {
                    // Swallowed so that the backup file can be tried next.
                    Logger.Append(Message: string.Format("[INIT]: Database deserializer has thrown an EXCEPTION! ({0})" +
                                      "Loading was interrupted to make savings", ex.ToString()));
                }

                // The index is opened from its own file whether or not the database loaded. A
                // missing or bad index file gives a new empty index, so the library still opens.
                try
                {
                    _searchIndex = File.Exists(AppSetting.DbUsearchIndexFile)
                        ? new USearchIndex(AppSetting.DbUsearchIndexFile, false)
                        : null;
                }
                catch (Exception ex)
                {
                    Logger.Append(Message: "[INIT]: face index could not be opened " + ex);
                    _searchIndex = null;
                }
                _searchIndex ??= new USearchIndex(MetricKind.Cos, ScalarKind.Float32, 128, 16, 128, 64, false);

                // The backup is used only when the main file failed to load.
                if (!isLoadedFromFile && File.Exists(AppSetting.DbFileBackUp)) // deserializer failed, try to use backups
                {
                    try
                    {
                        using (FileStream fs = new FileStream(AppSetting.DbFileBackUp, FileMode.Open, FileAccess.Read))
                        {
                            Logger.Append(Message: "[INIT]: Trying to load instance from backups ");

                            uInstance = ProtoBuf.Serializer.Deserialize<Instance>(fs);

                            Logger.Append(Message: "[INIT]: Instance deserialized - DONE!");
                        }

                        // A library recovered from the backup is saved straight away, which
                        // rewrites the main file. The save runs after the write session is closed.
                        isNeedSaveToFile = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(Message: string.Format("[INIT]: Instance deserializer has thrown an EXCEPTION! ({0}) " +
                                          "Loading was interrupted to make savings", ex.ToString()));
                        // A failed backup load is rethrown, so DBInstance clears _instance and the
                        // exception reaches the caller.
                        throw;
                    }
                }
                else if (!File.Exists(AppSetting.DbFileBackUp))
                {
                    Logger.Append(Message: string.Format("[INIT]: backup file {0} was not found!", AppSetting.DbFileBackUp));
                }

                // If the main file failed and there is no backup, ThisInstance is still null here:
                // the caller then builds a new library.
                if (ThisInstance == null)
                    return;
                // The executor is built and its cache reset before the tree layout is applied,
                // because the layout calls go through Executor.
                _instanceExecutor = new InstanceExecutor(ThisInstance);
                _instanceExecutor.Build();
                _instanceExecutor.ResetCache();

                // The stored tree-panel setting picks nested or grid layout.
                if (ThisInstance.Settings.TreePanel.LayoutNested)
                {
                    Executor.SetNestedLayout(true);
                }
                else
                {
                    Executor.SetGridLayout(true);
                }
            }

            if (isNeedSaveToFile)
            {
                sSaveDB();
                Logger.Append(Message: "[INIT]: Database was saved, must be stable now! :)");
            }
        }

        /// <summary>
        /// Creates the database folder. If creation fails it logs the problem and throws
        /// DefaultDBPathNoAccessException, which stops initialization.
        /// </summary>
        void CreatePath(string spath)
        {
            Logger.Append(string.Format("[INIT]: creating database catalog ({0})", spath));

            try
            {
                Directory.CreateDirectory(spath);
            }
            catch
            {
                Logger.Append(string.Format("[INIT]: cannot create default database catalog ({0}) error occured!", spath));

                Logger.Append(string.Format(@"[INIT]: Write permisson is not granted on {0} to everyone? " +
                                  "Try to run application with admin privaleges to initialize", spath));

                throw new DefaultDBPathNoAccessException("Невозможно создать директорию в " + spath + ". Проблема с доступом к базе. В директории закрыта запись? " +
                                "При запуске программы указывайте правильный путь к файлу БД"
                    );
            }
        }

        /// <summary>
        /// True only when the folder exists and contains the fixed database file name.
        /// </summary>
        public static bool TestIsDBPresentAtPath(string path) =>
            Directory.Exists(path) && File.Exists(Path.Combine(path, "OregonPhotos.BDB"));

        /// <summary>
        /// Only records and saves the path to switch to. The loaded database is not changed.
        /// </summary>
        public void SetDBPathSettings(string path)
        {
            AppSetting.RootPathToSwitch = path;
            AppSetting.Save();
        }

        #region Try execute command

        /// <summary>
        /// Gives the command the current instance and executor, then runs it under a write session.
        /// An exception from the command is logged and not rethrown. doneEvent is set in finally,
        /// so the WaitOne below returns even after a failure. Every command, failed or not, is put
        /// in DbLog. The save check is repeated under a lock on DbLog so concurrent callers trigger
        /// one save, and save errors are only logged.
        /// </summary>
        public void ExecCommand(Command.BaseCommand cmd)
        {
            cmd.instance = ThisInstance;
            cmd.executor = _instanceExecutor;
            using (DBSessionWrite _sessionWrite = new DBSessionWrite())
            {
                try
                {
                    cmd.ExecuteCore();
                }
                catch (Exception ex)
                {
                    Logger.Append(Message: ex.ToString());
                }
                finally
                {
                    cmd.doneEvent.Set();
                }
            }

            DbLog.Put(cmd);

            cmd.doneEvent.WaitOne();

            if (DbLog.IsNeedSaveLog())
                lock (DbLog)
                {
                    if (DbLog.IsNeedSaveLog()) // double check
                    {
                        try
                        {
                            sSaveDB();
                        }
                        catch (Exception ex)
                        {
                            Logger.Append(Message: ex.ToString());
                        }
                    }
                }
        }

        public T ExecCommand<T>(CommandWithReturnValue<T> cmd)
        {
            // Cast so that the plain overload runs the command (the generic one would call itself).
            ExecCommand((BaseCommand)cmd);
            // Read only after the command has run and signalled doneEvent.
            return cmd.GetReturnValue();
        }

        #endregion

        /// <summary>
        /// Ignore this method!
        /// </summary>
        public IEnumerable<BaseCommand> GetDBLogContent()
        {
            return null;
        }

        #endregion
    }
}
