/*
 * Keeps the preset library: built-in presets read from embedded resources and user presets from a
 * folder, each held in a root PresetGroup, with every group and preset mirrored into flat
 * `_groups` and `_presets` collections. `_presets` feeds a CollectionViewSource that groups by
 * group name, sorts by several keys and filters by license, favourite and featured state.
 * Collection-change and refresh events from the groups keep the flat lists and the view in step
 * after startup. `Initialize` builds all of this, first from the constructor and again whenever
 * `FavoritesFirst` changes, because the sort keys depend on that flag.
 */
using Calretec.Core.MVVM;
using Calretec.Engine.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace Calretec.Engine.Models
{
    // The built-in preset data is in Calretec.Resources; Calretec.Engine.Resources holds other strings.
    using Resources = global::Calretec.Resources;

    public class PresetManager : NotificationObject
    {
        /// <summary>
        /// Root of the built-in presets; its Name is set to null, which the view filter treats as
        /// the unnamed group.
        /// </summary>
        private PresetGroup _appPresetGroup;
        /// <summary>
        /// Root of the user presets; `CreateFolder` builds new subfolders from its FileName.
        /// </summary>
        private PresetGroup _userPresetGroup;
        private bool _showProPresets;
        private LicenseFlags _licenseFlags;
        private bool _hasUserPresets;
        private bool _isFavoritesOnly;
        private bool _isFeaturedOnly;
        private bool _favoritesFirst;
        /// <summary>
        /// Both folders are set only in the constructor; the app folder is stored but not read by
        /// the code here.
        /// </summary>
        private string _appPresetFolder;
        private string _userPresetFolder;
        /// <summary>
        /// Built-in preset tables, filled by `LoadBuiltInPresets`: each maps a preset key to its
        /// raw resource bytes.
        /// </summary>
        private Dictionary<string, byte[]> _presets1;
        private Dictionary<string, byte[]> _presets2;
        private Dictionary<string, byte[]> _presets3;
        private Dictionary<string, byte[]> _presets4;
        private Dictionary<string, byte[]> _presets5;
        private Dictionary<string, byte[]> _presets6;
        private Dictionary<string, byte[]> _presets7;
        private Dictionary<string, byte[]> _presets8;
        private Dictionary<string, byte[]> _presets9;
        private Dictionary<string, byte[]> _presets10;
        private byte[] _presetGroupData;
        /// <summary>
        /// Pairs each group key with its preset table, in the order handed to the app PresetGroup.
        /// </summary>
        private List<Tuple<string, object>> _builtInGroups;
        private bool _useFilter;
        /// <summary>
        /// Flat list of every group, the two roots included, rebuilt by `Initialize`.
        /// </summary>
        private ObservableCollection<PresetGroup> _groups = new ObservableCollection<PresetGroup>();
        private PresetFilter _filter = PresetFilter.All;
        private CollectionViewSource _viewSource = new CollectionViewSource();
        /// <summary>
        /// Flat list of every preset; it is the source of the view returned by `Presets`.
        /// </summary>
        private ObservableCollection<Preset> _presets = new ObservableCollection<Preset>();

        /// <summary>
        /// `Initialize` runs last, so both folders and the sort flag must be set before it reads
        /// them.
        /// </summary>
        public PresetManager(string appPresetFolder, string userPresetFolder, bool favoriteFirst = true)
        {
            this._favoritesFirst = favoriteFirst;
            this._appPresetFolder = appPresetFolder;
            this._userPresetFolder = userPresetFolder;
            this.Initialize();
        }

        public ObservableCollection<PresetGroup> Groups
        {
            get { return _groups; }
        }

        public bool ShowProPresets
        {
            get { return _showProPresets; }
            set
            {
                if (_showProPresets == value) return;
                _showProPresets = value;
                RefreshView();
            }
        }

        public LicenseFlags LicenseFlags
        {
            get { return _licenseFlags; }
            set
            {
                // Trial and Free are exclusive; setting both throws before any state changes, so
                // the old flags remain.
                if ((value & LicenseFlags.Trial) != 0 && (value & LicenseFlags.Free) != 0)
                    throw new InvalidEnumArgumentException("Trial and Free cannot be combined.");

                // An unchanged value returns early, so the derived properties and the view are not
                // refreshed without need.
                if (!SetAndRaisePropertyChanged(ref _licenseFlags, value)) return;

                // IsPro, IsPlus, IsFree and IsTrial have no setters; they are computed from these
                // flags and must be re-announced here.
                RaisePropertyChanged(new[] { "IsPro", "IsPlus", "IsFree", "IsTrial" });
                RefreshView();
            }
        }

        public bool IsPro
        {
            // Only the bits under the Ultimate mask are compared, so Trial does not change which
            // tier is reported.
            get { return (this.LicenseFlags & LicenseFlags.Ultimate) == LicenseFlags.Pro; }
        }

        public bool IsPlus
        {
            get { return (this.LicenseFlags & LicenseFlags.Ultimate) == LicenseFlags.Standard; }
        }

        public bool IsFree
        {
            // Free means no tier bit under the Ultimate mask is set.
            get { return (this.LicenseFlags & LicenseFlags.Ultimate) == 0; }
        }

        public bool IsTrial
        {
            get { return (this.LicenseFlags & LicenseFlags.Trial) != 0; }
        }

        public bool HasUserPresets
        {
            get { return _hasUserPresets; }
            set { SetAndRaisePropertyChanged(ref _hasUserPresets, value); }
        }

        public bool IsFavoritesOnly
        {
            get { return _isFavoritesOnly; }
            set
            {
                // Favourites-only and featured-only exclude each other: turning one on turns the
                // other off, and the view is refreshed.
                if (_isFavoritesOnly == value) return;
                _isFavoritesOnly = value;
                if (_isFavoritesOnly)
                    _isFeaturedOnly = false;
                RefreshView();
            }
        }

        public bool IsFeaturedOnly
        {
            get { return _isFeaturedOnly; }
            set
            {
                if (_isFeaturedOnly == value) return;
                _isFeaturedOnly = value;
                if (_isFeaturedOnly)
                    _isFavoritesOnly = false;
                RefreshView();
            }
        }

        public bool FavoritesFirst
        {
            get { return _favoritesFirst; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _favoritesFirst, value)) return;
                // The sort descriptions depend on this flag, so the whole library and view are
                // rebuilt rather than re-sorted.
                Initialize();
            }
        }

        /// <summary>
        /// Fills the ten preset tables and the group list from embedded resources. `Dictionary.Add`
        /// throws on a repeated key, so each key in a table must be unique.
        /// </summary>
        private void LoadBuiltInPresets()
        {
            _presets1 = new Dictionary<string, byte[]>();
            _presets1.Add("Group1Preset1", Resources.Group1Preset1);
            _presets1.Add("Group1Preset2", Resources.Group1Preset2);
            _presets1.Add("Group1Preset3", Resources.Group1Preset3);
            _presets1.Add("Group1Preset4", Resources.Group1Preset4);
            _presets1.Add("Group1Preset5", Resources.Group1Preset5);

            _presets2 = new Dictionary<string, byte[]>();
            _presets2.Add("Group2Preset1", Resources.Group2Preset1);
            _presets2.Add("Group2Preset2", Resources.Group2Preset2);
            _presets2.Add("Group2Preset3", Resources.Group2Preset3);
            _presets2.Add("Group2Preset4", Resources.Group2Preset4);
            _presets2.Add("Group2Preset5", Resources.Group2Preset5);
            _presets2.Add("Group2Preset6", Resources.Group2Preset6);
            _presets2.Add("Group2Preset7", Resources.Group2Preset7);

            _presets3 = new Dictionary<string, byte[]>();
            _presets3.Add("Group3Preset1", Resources.Group3Preset1);
            _presets3.Add("Group3Preset2", Resources.Group3Preset2);
            _presets3.Add("Group3Preset3", Resources.Group3Preset3);
            _presets3.Add("Group3Preset4", Resources.Group3Preset4);

            _presets4 = new Dictionary<string, byte[]>();
            _presets4.Add("Group4Preset1", Resources.Group4Preset1);
            _presets4.Add("Group4Preset2", Resources.Group4Preset2);
            _presets4.Add("Group4Preset3", Resources.Group4Preset3);
            _presets4.Add("Group4Preset4", Resources.Group4Preset4);
            _presets4.Add("Group4Preset5", Resources.Group4Preset5);
            _presets4.Add("Group4Preset6", Resources.Group4Preset6);
            _presets4.Add("Group4Preset7", Resources.Group4Preset7);
            _presets4.Add("Group4Preset8", Resources.Group4Preset8);

            _presets5 = new Dictionary<string, byte[]>();
            _presets5.Add("Group5Preset1", Resources.Group5Preset1);
            _presets5.Add("Group5Preset2", Resources.Group5Preset2);
            _presets5.Add("Group5Preset3", Resources.Group5Preset3);
            _presets5.Add("Group5Preset4", Resources.Group5Preset4);
            _presets5.Add("Group5Preset5", Resources.Group5Preset5);

            _presets6 = new Dictionary<string, byte[]>();
            _presets6.Add("Group6Preset1", Resources.Group6Preset1);
            _presets6.Add("Group6Preset2", Resources.Group6Preset2);
            _presets6.Add("Group6Preset3", Resources.Group6Preset3);
            _presets6.Add("Group6Preset4", Resources.Group6Preset4);
            _presets6.Add("Group6Preset5", Resources.Group6Preset5);
            _presets6.Add("Group6Preset6", Resources.Group6Preset6);
            _presets6.Add("Group6Preset7", Resources.Group6Preset7);

            _presets7 = new Dictionary<string, byte[]>();
            _presets7.Add("Group7Preset1", Resources.Group7Preset1);
            _presets7.Add("Group7Preset2", Resources.Group7Preset2);
            _presets7.Add("Group7Preset3", Resources.Group7Preset3);
            _presets7.Add("Group7Preset4", Resources.Group7Preset4);
            _presets7.Add("Group7Preset5", Resources.Group7Preset5);

            _presets8 = new Dictionary<string, byte[]>();
            _presets8.Add("Group8Preset1", Resources.Group8Preset1);
            _presets8.Add("Group8Preset2", Resources.Group8Preset2);
            _presets8.Add("Group8Preset3", Resources.Group8Preset3);

            _presets9 = new Dictionary<string, byte[]>();
            _presets9.Add("Group9Preset1", Resources.Group9Preset1);
            // This entry takes the shared resource rather than a resource of its own.
            _presets9.Add("Group9Preset2", Resources.SharedPreset);
            _presets9.Add("Group9Preset3", Resources.Group9Preset3);
            _presets9.Add("Group9Preset4", Resources.Group9Preset4);
            _presets9.Add("Group9Preset5", Resources.Group9Preset5);
            _presets9.Add("Group9Preset6", Resources.Group9Preset6);

            _presets10 = new Dictionary<string, byte[]>();
            _presets10.Add("Group10Preset1", Resources.Group10Preset1);
            _presets10.Add("Group10Preset2", Resources.Group10Preset2);
            _presets10.Add("Group10Preset3", Resources.Group10Preset3);
            _presets10.Add("Group10Preset4", Resources.Group10Preset4);
            _presets10.Add("Group10Preset5", Resources.Group10Preset5);
            _presets10.Add("Group10Preset6", Resources.Group10Preset6);

            _presetGroupData = Resources.PresetGroupData;

            // The group list is not in numeric order; this order is what the app PresetGroup
            // receives with `_presetGroupData`.
            _builtInGroups = new List<Tuple<string, object>>();
            _builtInGroups.Add(new Tuple<string, object>("Group10", _presets10));
            _builtInGroups.Add(new Tuple<string, object>("Group7", _presets7));
            _builtInGroups.Add(new Tuple<string, object>("Group9", _presets9));
            _builtInGroups.Add(new Tuple<string, object>("Group5", _presets5));
            _builtInGroups.Add(new Tuple<string, object>("Group8", _presets8));
            _builtInGroups.Add(new Tuple<string, object>("Group4", _presets4));
            _builtInGroups.Add(new Tuple<string, object>("Group2", _presets2));
            _builtInGroups.Add(new Tuple<string, object>("Group1", _presets1));
            _builtInGroups.Add(new Tuple<string, object>("Group3", _presets3));
            _builtInGroups.Add(new Tuple<string, object>("Group6", _presets6));
        }

        /// <summary>
        /// Called from the constructor and again from FavoritesFirst; it clears _groups, _presets
        /// and the sort and group descriptions before adding to them.
        /// </summary>
        private void Initialize()
        {
            // Handlers are removed before the collections are cleared, so the clearing does not
            // run the handlers and nothing stays subscribed twice across rebuilds.
            Groups.CollectionChanged -= Groups_CollectionChanged;
            foreach (PresetGroup group in Groups)
            {
                group.Presets.CollectionChanged -= Presets_CollectionChanged;
                group.Groups.CollectionChanged -= Groups_CollectionChanged;
                group.NeedsRefresh -= Group_NeedsRefresh;
            }
            _groups.Clear();
            // A copy is iterated because `RemovePreset` changes `_presets` during the loop.
            _presets.ToList().ForEach(RemovePreset);
            _viewSource.GroupDescriptions.Clear();
            _viewSource.SortDescriptions.Clear();
            _viewSource.Filter -= ViewSource_Filter;
            _viewSource.Filter -= ViewSource_Filter;

            // Resources are loaded on the first call only; later rebuilds reuse the same tables.
            if (_presetGroupData == null)
                LoadBuiltInPresets();

            _appPresetGroup = new PresetGroup(null, _builtInGroups, _presetGroupData);
            _appPresetGroup.Name = null;
            // The boolean form of the constructor is used for groups backed by a folder; the
            // built-in root above gets its group list and data blob.
            _userPresetGroup = new PresetGroup(_userPresetFolder, null, true);
            _userPresetGroup.Name = StringTable.UserPresets;

            // The user root is added after the built-in groups; CreateFolder uses _userPresetGroup.
            _groups.Add(_appPresetGroup);
            // Subgroups of both roots are flattened into `_groups` so that the subscription loop
            // below reaches each of them.
            _appPresetGroup.GetAllGroups().ToList().ForEach(AddGroup);
            _groups.Add(_userPresetGroup);
            _userPresetGroup.GetAllGroups().ToList().ForEach(AddGroup);
            // Presets from every flattened group go into `_presets`, each getting its update
            // handler through `AddPreset`.
            _groups.SelectMany(n => n.Presets).ToList().ForEach(AddPreset);

            // Subscriptions are made only after the flat lists are full, so the adds above did not
            // trigger the change handlers.
            Groups.CollectionChanged += Groups_CollectionChanged;
            foreach (PresetGroup group in Groups)
            {
                group.Presets.CollectionChanged += Presets_CollectionChanged;
                group.Groups.CollectionChanged += Groups_CollectionChanged;
                group.NeedsRefresh += Group_NeedsRefresh;
            }

            _viewSource.Source = _presets;
            // Presets are grouped in the view by group name.
            _viewSource.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            // Sort keys apply in this order: group order first, then favourites before the rest
            // when FavoritesFirst is set, then path, order and names as tie-breakers.
            _viewSource.SortDescriptions.Add(new SortDescription("GroupOrder", ListSortDirection.Ascending));
            if (_favoritesFirst)
                _viewSource.SortDescriptions.Add(new SortDescription("IsFavorite", ListSortDirection.Descending));
            _viewSource.SortDescriptions.Add(new SortDescription("GroupPath", ListSortDirection.Ascending));
            _viewSource.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
            _viewSource.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            _viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _viewSource.Filter += ViewSource_Filter;
            _viewSource.Filter += ViewSource_Filter;

            // Computed once here; `Presets_CollectionChanged` keeps it current afterwards.
            HasUserPresets = _presets.Any(n => n.IsUser);
        }

        public PresetFilter Filter
        {
            get { return _filter; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _filter, value)) return;
                RefreshView();
            }
        }

        public bool UseFilter
        {
            get { return _useFilter; }
            // Only stores the value: the view is not refreshed, so a change shows after the next
            // `RefreshView`.
            set { _useFilter = value; }
        }

        /// <summary>
        /// Decides whether a preset shows in the view. Everything starts rejected, and items that
        /// are not Preset stay hidden.
        /// </summary>
        private void ViewSource_Filter(object sender, FilterEventArgs e)
        {
            Preset preset = e.Item as Preset;
            e.Accepted = false;
            if (preset == null) return;

            // Filter mode: the source flag must match (User for user presets, App for others), and
            // Favorites or Featured, when set, also demand that property. Example: with
            // User|Favorites, a user preset that is not a favourite is rejected.
            if (UseFilter)
            {
                e.Accepted = true;
                if (preset.IsUser)
                {
                    if ((Filter & PresetFilter.User) == 0)
                        e.Accepted = false;
                }
                else if ((Filter & PresetFilter.App) == 0)
                {
                    e.Accepted = false;
                }

                if (!preset.IsFavorite && (Filter & PresetFilter.Favorites) != 0)
                    e.Accepted = false;

                if (!preset.IsFeatured && (Filter & PresetFilter.Featured) != 0)
                    e.Accepted = false;
                return;
            }

            // Favourites-only mode; presets whose group has no name, such as those in the built-in
            // root, pass anyway.
            if (IsFavoritesOnly)
            {
                e.Accepted = preset.IsFavorite || string.IsNullOrEmpty(preset.Group.Name);
                return;
            }

            if (IsFeaturedOnly)
            {
                e.Accepted = preset.IsFeatured || string.IsNullOrEmpty(preset.Group.Name);
                return;
            }

            // License rules, used only for presets in a named group when the license is not Pro:
            // user presets stay rejected, Plus rejects Pro presets, and any other tier accepts the
            // rest.
            if (!string.IsNullOrEmpty(preset.Group.Name) && !IsPro)
            {
                if (preset.IsUser) return;

                if (IsPlus)
                {
                    e.Accepted = !preset.IsPro;
                    return;
                }

                e.Accepted = true;
                return;
            }

            // Pro licenses, and presets in an unnamed group, are always accepted.
            e.Accepted = true;
        }

        /// <summary>
        /// Raised by a group when its presets need re-filtering or re-sorting.
        /// </summary>
        private void Group_NeedsRefresh(object sender, EventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// Forwarded from a preset's UpdateEvent with that preset as the sender.
        /// </summary>
        public event EventHandler UpdatePreset;

        public event EventHandler PresetAdded;

        public event EventHandler PresetRemoved;

        /// <summary>
        /// Keeps `_presets` in step when a group is added to or removed from `_groups` or a watched
        /// subgroup list. Only the first new or old item of the change is handled.
        /// </summary>
        private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                PresetGroup group = e.NewItems[0] as PresetGroup;
                // Presets already in the new group are added before its own change events are
                // subscribed.
                group.Presets.ToList().ForEach(AddPreset);
                group.Presets.CollectionChanged += Presets_CollectionChanged;
                group.NeedsRefresh += Group_NeedsRefresh;
                return;
            }

            if (e.Action != NotifyCollectionChangedAction.Remove) return;

            PresetGroup oldGroup = e.OldItems[0] as PresetGroup;
            oldGroup.Presets.CollectionChanged -= Presets_CollectionChanged;
            oldGroup.NeedsRefresh -= Group_NeedsRefresh;
            oldGroup.Presets.ToList().ForEach(RemovePreset);
        }

        /// <summary>
        /// Mirrors a preset added to or removed from a group into `_presets`, wires its update
        /// event and raises PresetAdded or PresetRemoved with the preset as the sender. Only the
        /// first item of the change is handled.
        /// </summary>
        private void Presets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                Preset preset = e.NewItems[0] as Preset;
                preset.UpdateEvent += Preset_UpdateEvent;
                _presets.Add(preset);
                var handler = PresetAdded;
                if (handler != null)
                    handler(preset, EventArgs.Empty);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                Preset preset = e.OldItems[0] as Preset;
                preset.UpdateEvent -= Preset_UpdateEvent;
                _presets.Remove(preset);
                var handler = PresetRemoved;
                if (handler != null)
                    handler(preset, EventArgs.Empty);
            }

            // Recalculated after every change so that the flag can turn off when the last user
            // preset goes.
            HasUserPresets = _presets.Any(n => n.IsUser);
        }

        private void Preset_UpdateEvent(object sender, EventArgs e)
        {
            Preset preset = sender as Preset;
            var handler = UpdatePreset;
            if (handler == null) return;
            handler(preset, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null and changes nothing if the folder already exists. Otherwise the directory
        /// is created and the new group is added to `_groups`, where `Groups_CollectionChanged`
        /// picks up its presets.
        /// </summary>
        public PresetGroup CreateFolder(string folderName)
        {
            string path = Path.Combine(UserPresetGroup.FileName, folderName);
            if (Directory.Exists(path))
                return null;

            Directory.CreateDirectory(path);
            PresetGroup group = new PresetGroup(path, _userPresetGroup, true);
            _groups.Add(group);
            return group;
        }

        public PresetGroup AppPresetGroup
        {
            get { return _appPresetGroup; }
        }

        public PresetGroup UserPresetGroup
        {
            get { return _userPresetGroup; }
        }

        public ICollectionView Presets
        {
            get { return _viewSource.View; }
        }

        public void RefreshView()
        {
            // The current item is cleared before the refresh and restored only if it is still in
            // the view afterwards, so a preset that has just been filtered out does not stay
            // selected.
            Preset current = _viewSource.View.CurrentItem as Preset;
            _viewSource.View.MoveCurrentTo(null);
            _viewSource.View.Refresh();
            if (!_viewSource.View.Contains(current)) return;
            _viewSource.View.MoveCurrentTo(current);
        }

        private void AddGroup(PresetGroup group)
        {
            _groups.Add(group);
        }

        /// <summary>
        /// Unlike `Presets_CollectionChanged`, raises no PresetAdded; it is used while building and
        /// for groups added later.
        /// </summary>
        private void AddPreset(Preset preset)
        {
            _presets.Add(preset);
            preset.UpdateEvent += Preset_UpdateEvent;
        }

        private void RemovePreset(Preset preset)
        {
            preset.UpdateEvent -= Preset_UpdateEvent;
            _presets.Remove(preset);
        }
    }
}
