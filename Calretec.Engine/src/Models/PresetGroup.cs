/*
 * Models a folder tree of preset files. The path constructor scans a folder recursively into child
 * groups and presets, while the other two constructors build non-user groups from in-memory tables
 * and XOR-decode their bytes into each preset's Tag. Rename, delete and create are allowed only
 * for user groups that have a parent. Import copies picked files into this folder. Renaming moves
 * the folder and then rewrites FileName on every preset and subgroup below it. Deleting moves the
 * presets up to the parent folder before removing the now empty folder. NeedsRefresh is raised by
 * import here and by presets through OnNeedsRefresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Controls;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// A folder of presets. Building one from a path walks the whole folder tree at once, creating
    /// child groups first and then the presets of this folder.
    /// </summary>
    public class PresetGroup : PresetCommon
    {
        /// <summary>
        /// Null marks the root group; delete reads Parent.FileName and Parent's lists, so it
        /// depends on the CanDelete check that a parent exists.
        /// </summary>
        private PresetGroup _Parent;
        /// <summary>
        /// Set only in the constructors and exposed without a setter; groups built from in-memory
        /// tables are always false.
        /// </summary>
        private bool _IsUser;
        private bool _IsExpanded;
        private ObservableCollection<PresetGroup> _Groups = new ObservableCollection<PresetGroup>();
        private ObservableCollection<Preset> _Presets = new ObservableCollection<Preset>();
        /// <summary>
        /// Backing delegates for CreateEvent and NeedsRefresh; OnCreate and OnNeedsRefresh invoke
        /// them only when at least one handler is attached.
        /// </summary>
        private EventHandler CreateCore;
        private EventHandler NeedsRefreshCore;
        private RelayCommandOld _DeleteCommand;
        private RelayCommandOld _RenameCommand;
        private RelayCommandOld _CreateCommand;

        public PresetGroup(string path, PresetGroup parent, bool isUser)
            : base(path)
        {
            _Parent = parent;
            _IsUser = isUser;

            // A path that does not exist gives an empty group rather than an exception.
            if (Directory.Exists(path))
            {
                // Recursion creates every subfolder as a group with the same user flag as its
                // parent.
                foreach (var directory in Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly))
                {
                    Groups.Add(new PresetGroup(directory, this, isUser));
                }

                // The Preset constructor reads each matched file to rate its level, so building a
                // tree reads every preset file once.
                foreach (var file in Directory.GetFiles(path, "*" + Preset.Extension, SearchOption.TopDirectoryOnly))
                {
                    Presets.Add(new Preset(file, this));
                }
            }

            //Commands
            RenameCommand = new RelayCommandOld(OnRename, CanRename);
            // All three commands share one predicate, so they are enabled and disabled together.
            DeleteCommand = new RelayCommandOld(OnDelete, CanDelete);
            CreateCommand = new RelayCommandOld(OnCreate, CanCreate);
        }
        /// <summary>
        /// Builds an in-memory, non-user group from named tables, plus a trailing "Original"
        /// preset; nothing is read from disk.
        /// </summary>
        public PresetGroup(PresetGroup parent, List<Tuple<string, Object>> list, byte[] original)
            : base("")
        {
            // These groups have an empty path and no folder behind them, so the file-based rename,
            // delete and import steps have nothing on disk to act on.
            _Parent = parent;
            _IsUser = false;

            foreach (var tuple in list)
            {
                // Each Item2 must be a Dictionary<string, byte[]>, otherwise the cast throws.
                var dic = (Dictionary<string, byte[]>)tuple.Item2;
                // The child's Name is set after construction, because that constructor only fills
                // presets from the dictionary keys.
                var group = new PresetGroup(this, dic);
                group.Name = tuple.Item1;
                Groups.Add(group);
            }

            // "Original" has no preset extension, so the Preset constructor rates it free without
            // reading any file.
            var pre = new Preset("Original", this);
            pre.Name = "Original";
            // Tag carries the decoded text in place of a file on disk.
            pre.Tag = convert(original);
            Presets.Add(pre);
        }
        public PresetGroup(PresetGroup parent, Dictionary<string, byte[]> dic)
            : base("")
        {
            _Parent = parent;
            _IsUser = false;
            // Presets follow the dictionary's enumeration order, and each key serves as both file
            // name and display name.
            foreach (var key in dic.Keys)
            {
                var pre = new Preset(key, this);
                pre.Name = key;
                pre.Tag = convert(dic[key]);
                Presets.Add(pre);
            }
        }
        /// <summary>
        /// Each byte is XORed with 0xAA and the result read as UTF-8; XOR with the same value
        /// reverses it.
        /// </summary>
        private string convert(byte[] input)
        {
            // The XOR runs on a copy, so the caller's stored bytes stay unchanged and the same
            // table can be decoded again.
            byte[] xor = (byte[])input.Clone();
            for (int i = 0; i < xor.Length; i++)
            {
                xor[i] ^= 0xAA;
            }
            // Bytes that are not valid UTF-8 become replacement characters instead of throwing.
            return Encoding.UTF8.GetString(xor);
        }
        public PresetGroup Parent
        {
            get { return _Parent; }
        }

        public bool IsUser
        {
            get { return _IsUser; }
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { SetAndRaisePropertyChanged(ref _IsExpanded, value, "IsExpanded"); }
        }

        public void OnImport(object parameter)
        {
            // The final argument enables multi-select, so several presets can be imported in one
            // pass.
            FilePicker picker = FilePicker.GetOpenFilePicker(System.Windows.Application.Current.MainWindow, StringTable.ImportPreset, StringTable.Category_Presets + "|*" + Preset.Extension, true);
            if (!picker.ShowDialog()) return;

            // FileName here is this group's folder, which is the destination of every copy.
            foreach (var fileName in picker.FileNames)
            {
                try
                {
                    string baseName = Path.GetFileNameWithoutExtension(fileName);
                    string name = baseName;
                    // Starting at 2 makes the first clash produce "Name 2", not "Name 1".
                    int idx = 2;
                    // Appends a counter to a clashing name, e.g. "Warm", then "Warm 2", "Warm 3",
                    // until the name is free in this folder.
                    while (File.Exists(Path.Combine(FileName, name + Preset.Extension)))
                    {
                        name = string.Format("{0} {1}", baseName, idx++);
                    }

                    string alt = Path.Combine(FileName, name + Preset.Extension);
                    // The file is copied rather than moved, so the picked source stays where it
                    // was.
                    File.Copy(fileName, alt);
                    Presets.Add(new Preset(alt, this));
                    // Each file is copied and refreshed on its own, so one failure is reported
                    // without stopping the others.
                    OnNeedsRefresh();
                }
                catch (System.Exception ex)
                {
                    SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, ex.Message, null, StringTable.OK);
                }
            }

        }

        /// <summary>
        /// Internal so Preset can signal its group after a rename or a favourite toggle.
        /// </summary>
        internal void OnNeedsRefresh()
        {
            if (NeedsRefreshCore == null)
                return;

            NeedsRefreshCore(this, EventArgs.Empty);
        }

        /// <summary>
        /// OnCreate only raises this event; no folder is created inside this class.
        /// </summary>
        public event EventHandler CreateEvent
        {
            add
            {
                EventHandler handler = CreateCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Combine(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref CreateCore, newHandler, handler);
                } while (handler != newHandler);
            }

            remove
            {
                EventHandler handler = CreateCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Remove(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref CreateCore, newHandler, handler);
                } while (handler != newHandler);
            }
        }

        public event EventHandler NeedsRefresh
        {
            add
            {
                EventHandler handler = NeedsRefreshCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Combine(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref NeedsRefreshCore, newHandler, handler);
                } while (handler != newHandler);
            }

            remove
            {
                EventHandler handler = NeedsRefreshCore;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Remove(handler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref NeedsRefreshCore, newHandler, handler);
                } while (handler != newHandler);
            }
        }

        public ObservableCollection<PresetGroup> Groups
        {
            get { return _Groups; }
        }

        public ObservableCollection<Preset> Presets
        {
            get { return _Presets; }
        }

        public IList<Preset> GetAllPresets()
        {
            List<Preset> res = new List<Preset>();
            // Depth-first: this group's presets come first, then each subgroup's in order.
            res.AddRange(Presets);
            foreach (PresetGroup group in Groups)
            {
                res.AddRange(group.GetAllPresets());
            }
            return res;
        }

        /// <summary>
        /// This group itself is left out; direct children come first, then each child's
        /// descendants, so children A and B, with A1 under A, give A, B, A1.
        /// </summary>
        public IList<PresetGroup> GetAllGroups()
        {
            List<PresetGroup> res = new List<PresetGroup>();
            res.AddRange(Groups);
            foreach (PresetGroup group in Groups)
            {
                res.AddRange(group.GetAllGroups());
            }
            return res;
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

        public RelayCommandOld CreateCommand
        {
            get { return _CreateCommand; }
            private set { _CreateCommand = value; }
        }

        public bool CanRename(object parameter)
        {
            // The root group (no parent) and built-in groups can't be renamed, deleted or given
            // subgroups.
            return IsUser && Parent != null;
        }

        public bool CanDelete(object parameter)
        {
            return IsUser && Parent != null;
        }

        public bool CanCreate(object parameter)
        {
            return IsUser && Parent != null;
        }

        private void OnCreate(object parameter)
        {
            if (CreateCore == null)
                return;

            CreateCore(this, EventArgs.Empty);
        }

        private void OnRename(object parameter)
        {
            RenameDialog dialog = new RenameDialog(Name, false);
            dialog.Owner = System.Windows.Application.Current.MainWindow;

            if (!(dialog.ShowDialog() ?? false)) return;

            try
            {
                // The renamed folder stays a sibling under the same parent directory.
                string folderName = Path.Combine(Path.GetDirectoryName(FileName), dialog.FolderName);
                Directory.Move(FileName, folderName);

                // Name and FileName change only after Directory.Move succeeds, so a failed move
                // leaves the model matching the disk.
                Name = dialog.FolderName;
                FileName = folderName;
                // Preset paths are rebuilt from their names, because the folder move changes every
                // path inside it.
                foreach (Preset preset in Presets)
                {
                    // Each path is rebuilt from the preset's Name, whereas UpdatePaths keeps each
                    // file's current name.
                    preset.FileName = Path.Combine(folderName, preset.Name) + Preset.Extension;
                }
                foreach (PresetGroup group in Groups)
                {
                    // Subgroups keep their own folder names and are rebased under the new folder.
                    group.UpdatePaths(Path.Combine(folderName, Path.GetFileName(group.FileName)));
                }
            }
            catch (Exception ex)
            {
                SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, ex.Message, null, StringTable.OK);
            }
        }

        private void OnDelete(object parameter)
        {
            if (SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, StringTable.DeletePreset_Message, StringTable.DeletePreset_Title, StringTable.DeletePreset_Delete, StringTable.Cancel) != MessageDialogResult.OK)
                return;

            try
            {
                // Walks backwards so RemoveAt does not shift the items still to visit.
                for (int i = Presets.Count; i-- > 0; )
                {
                    Preset preset = Presets[i];
                    // Presets move up to the parent folder instead of being deleted; a clash with an
                    // existing file there makes File.Move throw midway.
                    string wrongPath = Path.Combine(Parent.FileName, preset.Name) + Preset.Extension;
                    File.Move(preset.FileName, wrongPath);
                    // The model is updated after each successful move, so if a later move throws,
                    // the presets already moved appear under the parent with correct paths.
                    preset.FileName = wrongPath;
                    Presets.RemoveAt(i);
                    Parent.Presets.Add(preset);
                }

                // Directory.Delete without recursion fails if subfolders or other files remain.
                Directory.Delete(this.FileName);
                // The group leaves its parent's list only after its folder has been deleted.
                Parent.Groups.Remove(this);
            }
            catch (Exception ex)
            {
                SimpleMessageDialog.Show(System.Windows.Application.Current.MainWindow, ex.Message, null, StringTable.OK);
            }
        }

        /// <summary>
        /// Recursively rebases this group and everything under it while keeping the last path
        /// segments; with a new folder "Root/New/Sub", "Root/Old/Sub/A.plnpst" becomes
        /// "Root/New/Sub/A.plnpst".
        /// </summary>
        private void UpdatePaths(string folderName)
        {
            FileName = folderName;
            foreach (Preset preset in Presets)
            {
                preset.FileName = Path.Combine(folderName, Path.GetFileName(preset.FileName));
            }
            foreach (PresetGroup group in Groups)
            {
                group.UpdatePaths(Path.Combine(folderName, Path.GetFileName(group.FileName)));
            }
        }
    }
}
