/*
 * Represents one preset file on disk inside a group and exposes its actions as commands: update,
 * delete, rename, import, export, show in Explorer and toggle favourite. Most actions are allowed
 * only when the preset belongs to a user group. Several then ask the group to refresh or change
 * its list. The file is read once to set a none, plus or pro level, which is kept until an update
 * clears it. A static cache, capped at 300 entries, holds objects keyed by file name, and delete
 * and update evict this preset's entry.
 */
using System;
using System.Windows;
using System.IO;
using Calretec.Imaging;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Properties;
using Calretec.Engine.Controls;
using System.Text.RegularExpressions;
using System.Collections;
using System.Windows.Controls;
using System.Diagnostics;
namespace Calretec.Engine.Models
{
    public class Preset : PresetCommon
    {
        /// <summary>
        /// Level codes stored in _plusLevel; IsPlus and IsPro compare its low two bits against
        /// them.
        /// </summary>
        private const uint PlusLevelNone = 0;
        private const uint PlusLevelPlus = 1;
        private const uint PlusLevelPro = 2;

        private object _Icon;
        private bool _IsFavorite;
        private bool _IsFeatured;
        /// <summary>
        /// Null means the level has not been read yet. GetPlusLevel fills it and OnUpdate resets it
        /// to null.
        /// </summary>
        private uint? _plusLevel;
        public string Tag;
        /// <summary>
        /// Used for the export filter and for rename. GetPlusLevel compares against the same
        /// literal case-sensitively, so a file ending ".PLNPST" is not read and gets level none.
        /// </summary>
        public static readonly string Extension = ".plnpst";
        /// <summary>
        /// Backing delegate for UpdateEvent, invoked by OnUpdate.
        /// </summary>
        private EventHandler UpdateCore;
        private PresetGroup _Group;
        #region Commands
        private RelayCommandOld _UpdateCommand;
        private RelayCommandOld _DeleteCommand;
        private RelayCommandOld _RenameCommand;
        private RelayCommandOld _ToggleFavoriteCommand;
        private RelayCommandOld _ImportCommand;
        private RelayCommandOld _ExportCommand;
        private RelayCommandOld _ShowInExplorerCommand;
        private RelayCommandOld _NewFolderCommand;

        public Preset(string fileName, PresetGroup group)
            : base(fileName)
        {
            Group = group;
            UpdateCommand = new RelayCommandOld(OnUpdate, CanUpdate);
            DeleteCommand = new RelayCommandOld(OnDelete, CanDelete);
            // Rename reuses CanDelete, so it is allowed only for presets in a user group. Export,
            // new folder and toggle favourite have no predicate.
            RenameCommand = new RelayCommandOld(OnRename, CanDelete);
            ImportCommand = new RelayCommandOld(OnImport, CanImport);
            ExportCommand = new RelayCommandOld(OnExport);
            ShowInExplorerCommand = new RelayCommandOld(OnShowInExplorer, CanShowInExplorer);
            NewFolderCommand = new RelayCommandOld(OnNewFolder);
            ToggleFavoriteCommand = new RelayCommandOld(OnToggleFavorite);
            // The file is read during construction. An unreadable file can throw out of the
            // constructor, and an unrecognised one shows a message box.
            GetPlusLevel();
        }

        public event EventHandler UpdateEvent
        {
            // Subscribers are combined into UpdateCore through Interlocked.CompareExchange instead
            // of a lock.
            add
            {
                EventHandler handler = UpdateCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Combine(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref UpdateCore, newHandler, handler);
                } while (handler != newHandler);
            }

            remove
            {
                EventHandler handler = UpdateCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Remove(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref UpdateCore, newHandler, handler);
                } while (handler != newHandler);
            }
        }

        public PresetGroup Group
        {
            get { return _Group; }
            private set { _Group = value; }
        }

        public RelayCommandOld UpdateCommand
        {
            get { return _UpdateCommand; }
            private set { _UpdateCommand = value; }
        }

        public RelayCommandOld DeleteCommand
        {
            get { return _DeleteCommand; }
            private set { _DeleteCommand = value; }
        }

        public RelayCommandOld RenameCommand
        {
            get { return _RenameCommand; }
            private set { _RenameCommand = value; }
        }

        public RelayCommandOld ToggleFavoriteCommand
        {
            get { return _ToggleFavoriteCommand; }
            private set { _ToggleFavoriteCommand = value; }
        }

        public RelayCommandOld ImportCommand
        {
            get { return _ImportCommand; }
            private set { _ImportCommand = value; }
        }

        public RelayCommandOld ExportCommand
        {
            get { return _ExportCommand; }
            private set { _ExportCommand = value; }
        }

        public RelayCommandOld ShowInExplorerCommand
        {
            get { return _ShowInExplorerCommand; }
            private set { _ShowInExplorerCommand = value; }
        }

        public RelayCommandOld NewFolderCommand
        {
            get { return _NewFolderCommand; }
            private set { _NewFolderCommand = value; }
        }

        #endregion
        public object IconGDI;
        public object Icon
        {
            get { return _Icon; }
            set { SetAndRaisePropertyChanged(ref _Icon, value, "Icon"); }
        }

        public bool IsFavorite
        {
            get { return _IsFavorite; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _IsFavorite, value, "IsFavorite"))
                    return;

                RaisePropertyChanged("GroupName");
            }
        }

        public bool IsFeatured
        {
            get { return _IsFeatured; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _IsFeatured, value, "IsFeatured"))
                    return;

                RaisePropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// False without a group; otherwise the group's IsUser decides.
        /// </summary>
        public bool CanImport(object parameter)
        {
            if (Group == null)
                return false;

            return Group.IsUser;
        }

        public bool CanDelete(object parameter)
        {
            if (Group == null)
                return false;

            return Group.IsUser;
        }

        public bool CanShowInExplorer(object parameter)
        {
            // Also disabled when running as a UWP package.
            return CanDelete(parameter) && !DesktopBridgeHelpers.IsRunningAsUwp;
        }

        public bool CanUpdate(object parameter)
        {
            return Group != null;
        }

        public bool IsUser
        {
            get
            {
                if (Group == null)
                    return false;

                return Group.IsUser;
            }
        }
        /// <summary>
        /// Exact, case-sensitive match against eight fixed names; null returns false.
        /// </summary>
        public static bool IsProFeature(String name)
        {
            return name == "PRAESENTIO_B_W" || 
                name == "PRAESENTIO_3_SAMPLES" || 
                name == "PRAESENTIO_INLCD_2" || 
                name == "PRAESENTIO_INFRARED" || 

                name == "PRAESENTIO_LANDSCAPE"|| 
                name == "PRAESENTIO_LANDSCAPE_MULTISAMPLING" ||
                name == "PRAESENTIO_LANDSCAPE_MULTISAMPLING_BLURRED" ||
                name == "PRAESENTIO_LANDSCAPE_SUPERSAMPLING";
        }
        private void OnImport(object parameter)
        {
            // Relies on CanImport having confirmed that Group is non-null.
            Group.OnImport(parameter);
        }

        private void OnExport(object parameter)
        {
            // The filter reads "<category label>|*.plnpst" and the suggested name is the current
            // file name without extension.
            FilePicker picker = FilePicker.GetSaveFilePicker(System.Windows.Application.Current.MainWindow, StringTable.ExportPreset, StringTable.Category_Presets + "|*" + Extension, Path.GetFileNameWithoutExtension(FileName));
            if (!picker.ShowDialog()) return;

            try
            {
                // Copy does not overwrite, so an existing target throws and the error is shown in
                // the message dialog below.
                File.Copy(FileName, picker.FileName);
            }
            catch (Exception ex)
            {
                SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, ex.Message, null, StringTable.Retry);
            }
        }

        private void OnShowInExplorer(object parameter)
        {
            // "/select" opens Explorer with the file highlighted. The quotes keep paths with
            // spaces intact.
            string args = string.Format("/n, /select, \"{0}\"", FileName);
            Process.Start(new System.Diagnostics.ProcessStartInfo()
            {
                FileName = "explorer.exe",
                Arguments = args
            });
        }

        private void OnNewFolder(object parameter)
        {
        }

        private void OnDelete(object parameter)
        {
            // Proceeds only when the user confirms with OK.
            if (SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, StringTable.DeletePreset_Message, StringTable.DeletePreset_Title, StringTable.DeletePreset_Delete, StringTable.Cancel) != MessageDialogResult.OK)
                return;

            // The file is deleted first. If File.Delete throws, the cache and group list are left
            // unchanged.
            File.Delete(FileName);
            PresetCache.RemoveFromImageCache(FileName);
            Group.Presets.Remove(this);
        }

        private void OnUpdate(object parameter)
        {
            PresetCache.RemoveFromImageCache(FileName);
            // Subscribers run before the cached level is cleared. The three notifications then
            // make bindings re-read the file through GetPlusLevel.
            if (UpdateCore != null) UpdateCore(this, EventArgs.Empty);

            _plusLevel = null;
            RaisePropertyChanged("IsPlus", "IsPro", "IsPlusOrPro");
        }

        private void OnRename(object parameter)
        {
            RenameDialog dialog = new RenameDialog(Name, true);
            dialog.Owner = System.Windows.Application.Current.MainWindow;

            if (!(dialog.ShowDialog() ?? false)) return;

            try
            {
                // Keeps the directory and extension. For example, "C:\P\Old.plnpst" renamed to
                // "New" becomes "C:\P\New.plnpst".
                string fileName = Path.Combine(Path.GetDirectoryName(FileName), dialog.FolderName) + Extension;
                File.Move(FileName, fileName);

                // Name and FileName change only after the move succeeds.
                Name = dialog.FolderName;
                FileName = fileName;
                Group.OnNeedsRefresh();
            }
            catch (Exception ex)
            {
                SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, ex.Message, null, StringTable.OK);
            }

        }

        private void OnToggleFavorite(object parameter)
        {
            IsFavorite = !IsFavorite;
            // The group is refreshed because IsFavorite switches GroupName to the favourites
            // label.
            Group.OnNeedsRefresh();
        }

        private void GetPlusLevel()
        {
            if (_plusLevel != null) return;

            if (!string.IsNullOrEmpty(FileName) && Path.GetExtension(FileName) == ".plnpst")
            {
                // Reads the whole file and keeps only the classification; the decrypted text is
                // discarded.
                var bounding = CryptHelper.TryDecryptString(File.ReadAllBytes(FileName), out _);
                if (bounding != CryptionType.Unknown)
                {
                    // Free maps to none, Home to plus, and any other known type to pro.
                    _plusLevel = bounding == CryptionType.Free ? PlusLevelNone : (bounding == CryptionType.Home ? PlusLevelPlus : PlusLevelPro);
                    return;
                }
                MessageBox.Show("The file " + Path.GetFileNameWithoutExtension(FileName) + " has a problem");
            }

            // Reached for non-preset files, for unknown classifications after the message, and for
            // an empty FileName.
            _plusLevel = PlusLevelNone;
        }
        /// <summary>
        /// Set from a numeric group-name prefix on the first LocalizeGroupName call; otherwise 0.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The mask keeps the low two bits, so the stored codes 0–2 pass through unchanged.
        /// </summary>
        public bool IsPlus { get { GetPlusLevel(); return _plusLevel.HasValue && (_plusLevel.Value & 3u) == PlusLevelPlus; } }
        public bool IsPro { get { GetPlusLevel(); return _plusLevel.HasValue && (_plusLevel.Value & 3u) == PlusLevelPro; } }
        public bool IsPlusOrPro { get { return IsPlus || IsPro; } }

        /// <summary>
        /// Computed once and kept, even if the group is later renamed.
        /// </summary>
        private string _groupName;
        private string LocalizeGroupName()
        {
            if (_groupName == null)
            {
                _groupName = Group.Name;
                // Split cuts at every underscore but keeps only parts[1]. For example,
                // "3_Black_White" becomes "Black" with priority 3.
                if (_groupName.Contains("_"))
                {
                    string[] parts = _groupName.Split('_');
                    // A group named like "3_Portrait" yields the name "Portrait" with priority 3;
                    // a prefix that is not a number leaves the name whole.
                    if (int.TryParse(parts[0], out int priority))
                    {
                        _groupName = parts[1];
                        Priority = priority;
                    }
                }

                // Looks up a localised "Category." string, with spaces turned into underscores and
                // closing brackets removed, and falls back to the raw name.
                _groupName = StringTable.ResourceManager.GetString("Category." + _groupName.Replace(' ', '_').Replace(")", ""), StringTable.Culture) ?? _groupName;
            }

            return _groupName;
        }

        public string GroupName
        {
            get
            {
                if (IsFavorite)
                    return Calretec.Controls.Properties.StringTable.Lister_Favorites;

                // Group must be non-null here; a null Name gives a null result.
                if (Group.Name == null)
                    return null;

                return LocalizeGroupName();
                
            }
        }

        public string HierarchicalIndex
        {
            // Returns "0" for a group with no name, "1" for a user group and "2" for any other
            // group.
            get { return string.Format("{0}", string.IsNullOrEmpty(Group.Name) ? 0 : Group.IsUser ? 1 : 2); }
        }
    }
    public static class PresetCache
    {
        /// <summary>
        /// One table shared process-wide; each operation locks on it.
        /// </summary>
        static Hashtable imageCache = new Hashtable();
        /// <summary>
        /// Capacity. Once the count reaches this value, new keys are added only if pruning frees
        /// room.
        /// </summary>
        static int itemsCount = 300;
        public static void AddToImageCache(string uri, object obj)
        {
            AddToCache(uri, obj, imageCache);
        }
        public static void RemoveFromImageCache(string uri)
        {
            RemoveFromCache(uri, imageCache);
        }
        public static object CheckImageCache(string uri)
        {
            return QueryCache(uri, imageCache);
        }
        private static void AddToCache(string key, object val, Hashtable cacheTable)
        {
            lock (cacheTable)
            {
                // An existing key keeps its first value; later adds are ignored.
                if (cacheTable.Contains(key))
                    return;
                if (cacheTable.Count == itemsCount)
                {
                    ArrayList itemsToRemove = new ArrayList();
                    // Only values that are WeakReferences with collected targets are pruned. For
                    // example, 300 entries with 5 dead references shrink to 295, and the new item
                    // is added.
                    foreach (DictionaryEntry item in cacheTable)
                    {
                        System.WeakReference weakRef = item.Value as System.WeakReference;
                        if (weakRef != null && weakRef.Target == null)
                            itemsToRemove.Add(item.Key);
                    }
                    foreach (object item in itemsToRemove)
                        cacheTable.Remove(item);

                    // If nothing could be pruned, the new item is silently dropped.
                    if (cacheTable.Count == itemsCount)
                        return;
                }
                cacheTable[key] = val;
            }
        }
        private static void RemoveFromCache(string key, Hashtable cacheTable)
        {
            lock (cacheTable)
            {
                // A missing key is a no-op.
                if (!cacheTable.Contains(key))
                    return;
                cacheTable.Remove(key);
            }
        }
        private static object QueryCache(string key, Hashtable cacheTable)
        {
            lock (cacheTable)
            {
                // The Hashtable indexer returns null for a missing key, which callers treat as a
                // miss.
                return cacheTable[key];
            }
        }
    }
}
