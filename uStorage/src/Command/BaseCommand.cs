/*
 * Gives every command a common base: a constructor stores an optional target object, subclasses
 * pack their inputs into args as plain values (often object IDs), and ExecuteCore later turns
 * those IDs back into live objects through the executor. The Get helpers return null on a type
 * mismatch, while the To helpers convert whole lists in both directions. The executor must be
 * assigned before ExecuteCore or any lookup helper runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.ViewModel;

namespace uStorage.Command
{
    public abstract partial class BaseCommand
    {
        /// <summary>
        /// Target handed to the constructor; most subclasses pass null and rely on args instead.
        /// </summary>
        internal DbBase dbObject;
        /// <summary>
        /// Positional inputs of the command; each subclass fixes the slot order and ExecuteCore
        /// reads them back with matching casts, so both sides must change together.
        /// </summary>
        internal List<Object> args;
        [NonSerialized]
        internal Instance instance;
        /// <summary>
        /// Every Get and IDTo helper dereferences this, so it has to be set before ExecuteCore
        /// runs.
        /// </summary>
        [NonSerialized]
        internal InstanceExecutor executor;
        internal abstract void ExecuteCore();
        /// <summary>
        /// Starts unsignaled; ManualReset means that once set it stays signaled for all waiters
        /// until reset.
        /// </summary>
        [NonSerialized]
        internal volatile EventWaitHandle doneEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Выскакивающие окна в Shell_Hook_Main должны только запросить информацию, изменяющую обьекты. Исполнение комманд выполняется локально в другом потоке в приложении
        /// </summary>
        public BaseCommand(DbBase obj)
        {
            dbObject = obj;
        }

        /// <summary>
        /// The (int) cast unboxes the id, so a boxed value of another type throws
        /// InvalidCastException; the as cast then gives null when the object is not a DbPhysical.
        /// The other Get helpers follow the same pattern.
        /// </summary>
        internal DbPhysical GetDbPhysical(object id)
        {
            return executor.Obj((int)id) as DbPhysical;
        }

        internal Event GetEvent(object id)
        {
            return executor.Obj((int)id) as Event;
        }

        internal SmartAlbum GetSmartAlbum(object id)
        {
            return executor.Obj((int)id) as SmartAlbum;
        }

        internal LiveAlbum GetLiveAlbum(object id)
        {
            return executor.Obj((int)id) as LiveAlbum;
        }

        internal Folder GetFolder(object id)
        {
            return executor.Obj((int)id) as Folder;
        }

        internal Safe GetSafe(object id)
        {
            return executor.Obj((int)id) as Safe;
        }

        internal PictureFile GetPictureFile(object id)
        {
            return executor.Obj((int)id) as PictureFile;
        }

        internal Album GetAlbum(object id)
        {
            return executor.Obj((int)id) as Album;
        }

        internal Face GetFace(object id)
        {
            return executor.Obj((int)id) as Face;
        }

        internal AlbumBase GetAlbumBase(object id)
        {
            return executor.Obj((int)id) as AlbumBase;
        }
        internal PictureFileParent GetPictureFileParent(object id)
        {
            return executor.Obj((int)id) as PictureFileParent;
        }

        /// <summary>
        /// Each overload maps a list to its ObjIDs in the same order, keeping duplicates; a null
        /// list throws.
        /// </summary>
        internal List<int> ToIDs(List<TrashObject> imgs) => imgs.Select(p => p.ObjID).ToList();
        internal List<int> ToIDs(List<DbPhysical> imgs) => imgs.Select(p => p.ObjID).ToList();
        internal List<int> ToIDs(List<PictureFile> imgs) => imgs.Select(p => p.ObjID).ToList();
        internal List<int> ToIDs(List<Album> imgs) => imgs.Select(p => p.ObjID).ToList();
        internal List<int> ToIDs(List<Event> imgs) => imgs.Select(p => p.ObjID).ToList();

        /// <summary>
        /// Inverse of ToIDs; the IDTo methods below use a direct cast, so an object of the wrong
        /// type throws InvalidCastException instead of giving null.
        /// </summary>
        internal List<DbPhysical> ToDbPhysicals(List<int> ids) => ids.Select(IDToDB).ToList();

        internal List<PictureFile> ToPictureFiles(List<int> ids) => ids.Select(IDToPictureFile).ToList();

        internal List<Event> ToEvents(List<int> ids) => ids.Select(IDToEvent).ToList();

        internal List<Album> ToAlbums(List<int> ids) => ids.Select(IDToAlbum).ToList();

        internal List<TrashObject> ToTrashObjects(List<int> ids) => ids.Select(IDToTrash).ToList();

        DbPhysical IDToDB(int id)
        {
            return (DbPhysical)executor.Obj(id);
        }

        /// <summary>
        /// The only converter that goes through GetPictureFileByID rather than Obj.
        /// </summary>
        PictureFile IDToPictureFile(int id)
        {
            return executor.GetPictureFileByID(id);
        }

        Event IDToEvent(int id)
        {
            return (Event)executor.Obj(id);
        }

        Album IDToAlbum(int id)
        {
            return (Album)executor.Obj(id);
        }

        TrashObject IDToTrash(int id)
        {
            return (TrashObject)executor.Obj(id);
        }
    }
}
