/*
 * Holds the persisted state of a library: records, links, settings, web accounts, the task queue
 * and the picture index, all serialised with protobuf by member number. Init fills a new instance
 * with its built-in albums, sets and top folder and resets everything else. A deserialised
 * instance gets the same fields from the stored data instead.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using uCoreServices;
using static uPhoto.ResourceStrings;
using uStorage.Data;

namespace uStorage
{
    [ProtoBuf.ProtoContract]
    public partial class Instance
    {
        [ProtoBuf.ProtoMember(1)]
        internal Dictionary<int, DbBase> Records = new Dictionary<int, DbBase>();
        [ProtoBuf.ProtoMember(2)]
        internal byte[] RawData;

        [ProtoBuf.ProtoMember(3)]
        internal List<Link> Links = new List<Link>();
        [ProtoBuf.ProtoMember(5)]
        public int SchemaAge;
        [ProtoBuf.ProtoMember(7)]
        internal ProjectSettings Settings = new ProjectSettings();
        [ProtoBuf.ProtoMember(8)]
        internal ProjectSettings2 Settings2 = new ProjectSettings2();

        [ProtoBuf.ProtoMember(9)]
        internal int Counter;
        [ProtoBuf.ProtoIgnore]
        internal Queue<DBTask> TaskQueue = new Queue<DBTask>();
       

        [ProtoBuf.ProtoMember(11)]
        internal DBTask CurrentTask;
        [ProtoBuf.ProtoMember(12)]
        internal List<WebAccount> WebAccounts = new List<WebAccount>();
        [ProtoBuf.ProtoMember(13)]
        internal WebAccountGoogle GoogleAccount = new WebAccountGoogle();
        [ProtoBuf.ProtoMember(14)]
        public Dictionary<string, SortFilter> FilterSettings = new Dictionary<string, SortFilter>();
        [ProtoBuf.ProtoMember(15)]
        internal LibraryData Index;

        #region //



        /// <summary>
        /// The queue itself is marked ProtoIgnore, so this property stands in as member 10. It
        /// turns the queue into an array on save and back into a queue in the same order on load,
        /// and a null value is read back as an empty queue.
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        internal DBTask[] Tasks
        {
            get { return TaskQueue == null ? new List<DBTask>().ToArray() : TaskQueue.ToArray(); }
            set
            {
                TaskQueue = value == null ? new Queue<DBTask>() : new Queue<DBTask>(value);
            }
        }
        internal IEnumerable<DbBase> GetRecords()
        {
            return this.Records.Values;
        }
        /// <summary>
        /// Needs Index to be set, either by Init or by loading member 15; before that the call
        /// throws on the null Index.
        /// </summary>
        internal IEnumerable<PictureFile> GetPictures()
        {
            return Index.PictureFiles.Values;
        }

        #endregion



        public Instance()
        {
        }

        public void Init(InstanceExecutor executor)
        {
            // Links is replaced before the Fabric calls run, and the My_albums folder is appended
            // afterwards with a null second folder.
            Links = new List<Link>();

            this.Index = new LibraryData();

            Fabric.ConstructLast12MonthsQueryAlbum();
            Fabric.ConstructTaggedQueryAlbum();
            Fabric.ConstructFavoritesAlbum();
            Fabric.ConstructTrash();
          

            Fabric.ConstructEventSet();
            Fabric.ConstructSafeSet();
            Fabric.ConstructEventSet_LastImport();



            Fabric.ConstructFlickrAlbumsSet(Tree.Flickr);
            Fabric.ConstructGoogleAlbumsSet(Tree.Google);
            Fabric.ConstructSmugMugAlbumsSet(Tree.SmugMug);
            var oFolder = Fabric.ConstructFolder(Tree.My_albums);
            Links.Add(new Link_FolderA_Inside_FolderB(oFolder, null));
            // Stamps the new instance with the current schema version. Settings, filters, raw
            // data, the task queue and web accounts are then reset to empty defaults.
            SchemaAge = InstanceExecutor.SchemaVersion();
            this.Settings = new ProjectSettings();
            this.Settings2 = new ProjectSettings2();
            this.FilterSettings = new Dictionary<string, SortFilter>();
            RawData = new byte[] { };
            TaskQueue = new Queue<DBTask>();
            WebAccounts = new List<WebAccount>();

        }
    }
}
