namespace Calretec.WinUI.MemoryCardBrowser
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.UI.Composition;
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.UI.Xaml.Data;
    using Microsoft.UI.Xaml.Hosting;
    using uCoreServices.Enumerations;
    using uCoreServices.FAL;
    using uCoreServices.IO;

    /// <summary>
    ///     A grid viewer showing the files on a memory card, grouped by month of their creation time,
    ///     backed by a <see cref="ThumbnailLoader"/> that loads the thumbnails of the files.
    /// </summary>
    public sealed partial class McFileViewer : UserControl
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="McFileViewer"/> class.
        ///</summary>
        public McFileViewer()
        {
            // InitializeComponent must run first so that the GridView field exists before
            // ItemsSource is assigned below.
            this.InitializeComponent();
            // The loader is given this control's dispatcher queue so that thumbnails can be
            // delivered on the UI thread.
            this.thumbnailingEngine = new ThumbnailLoader(this.DispatcherQueue);
            this.thumbnailingEngine.RequestAutomatic();
            // IsSourceGrouped makes the view treat each McFileGroup as a group whose items are the
            // files of one month.
            this.cvsGroups = new CollectionViewSource { IsSourceGrouped = true, Source = this.Groups };
            this.GridView.ItemsSource = this.cvsGroups.View;
        }

        /* fields */
        private readonly ThumbnailLoader thumbnailingEngine;
        private readonly CollectionViewSource cvsGroups;
        private readonly ObservableCollection<McFileGroup> allGroups = new();
        private readonly List<McFileItem> items = new();
        private EventHandler? selectionChanged;

        ///<summary>
        ///Gets the month groups of all files in this viewer.
        ///</summary>
        ///<returns>
        ///The <see cref="ObservableCollection{T}"/> of <see cref="McFileGroup"/> instances.
        ///</returns>
        public ObservableCollection<McFileGroup> Groups => this.allGroups;

        ///<summary>
        ///Gets all file items in this viewer.
        ///</summary>
        ///<returns>
        ///An <see cref="IReadOnlyList{T}"/> with the <see cref="McFileItem"/> instances.
        ///</returns>
        public IReadOnlyList<McFileItem> Items => this.items;

        ///<summary>
        ///Gets the currently selected files.
        ///</summary>
        ///<returns>
        ///An <see cref="IReadOnlyList{T}"/> with the currently selected <see cref="McFileItem"/> instances.
        ///</returns>
        public IReadOnlyList<McFileItem> Selection => this.GridView.SelectedItems.Cast<McFileItem>().ToList();

        ///<summary>
        ///Occurs when the selection changed.
        ///</summary>
        public event EventHandler? SelectionChanged
        {
            add => this.selectionChanged += value;
            remove => this.selectionChanged -= value;
        }

        ///<summary>
        ///Gets or sets a value indicating whether the memory card is a portable device
        ///(e.g. a smart-phone).
        ///</summary>
        ///<returns>
        ///<see langword="true"/> if the memory card is a portable device; otherwise <see langword="false"/>.
        ///</returns>
        public bool PortableDevice
        {
            get => this.thumbnailingEngine.IsPortableDevice;
            set => this.thumbnailingEngine.IsPortableDevice = value;
        }

        ///<summary>
        ///Gets or sets a value indicating whether the thumbnails of a portable device must not be read.
        ///</summary>
        ///<returns>
        ///<see langword="true"/> if the thumbnails must not be read; otherwise <see langword="false"/>.
        ///</returns>
        public bool DontReadPortableThumbnails
        {
            get => this.thumbnailingEngine.DontTouchPortableDevice;
            set => this.thumbnailingEngine.DontTouchPortableDevice = value;
        }

        ///<summary>Removes all items from this viewer.</summary>
        public void ClearItems()
        {
            // The queue is cleared before the collections, so that requests for removed items are
            // dropped; RequestAutomatic then restarts automatic loading.
            this.thumbnailingEngine.ClearQueue();
            this.Groups.Clear();
            this.items.Clear();
            this.thumbnailingEngine.RequestAutomatic();
        }

        ///<summary>Adds a number of files to this viewer, grouped by month of creation time.</summary>
        ///<param name="files">The files on the memory card.</param>
        public void Populate(IEnumerable<FileInfoExt> files)
        {
            // A sorted dictionary keeps month keys ascending, so groups are added oldest month
            // first, for example January before March.
            var lookup = new SortedDictionary<DateTime, List<McFileItem>>();

            foreach (FileInfoExt file in files)
            {
                BinaryFormat fileFormat = FileSystem.FastDetectFileFormat(file);
                // Only the AVI format is flagged as video; every other detected format, including
                // unknown ones, becomes a photo.
                var item = new McFileItem(file, fileFormat == BinaryFormat.Avi);
                this.items.Add(item);

                // Files are bucketed by the first day of their creation month; a file created at
                // 14:00 on 17 May 2021 goes under 1 May 2021.
                if (lookup.TryGetValue(item.GroupDate, out List<McFileItem>? existing))
                {
                    existing.Add(item);
                }
                else
                {
                    existing = new List<McFileItem>();
                    lookup.Add(item.GroupDate, existing);
                    existing.Add(item);
                }
            }

            // Populate only appends, so calling it twice without ClearItems can add a second group
            // for the same month.
            foreach (DateTime groupDate in lookup.Keys)
            {
                // Sorting uses McFileItem.CompareTo, which orders by creation time, so each month
                // lists its files oldest first.
                lookup[groupDate].Sort();
                this.Groups.Add(new McFileGroup(groupDate, lookup[groupDate]));
            }
        }

        ///<summary>
        ///Executed when an item container is prepared: sets up an offset animation for the container
        ///and queues the thumbnail request of the item.
        ///</summary>
        ///<param name="sender">The <see cref="ListViewBase"/> instance.</param>
        ///<param name="args">The <see cref="ContainerContentChangingEventArgs"/> instance.</param>
        private void OnContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            // The animation setup runs before the recycle check, so recycled containers also get
            // it; a second call returns early once animations exist.
            if (args.ItemContainer is not null)
            {
                SetupForwardSlidingAnimation(args.ItemContainer);
            }

            // Recycled containers carry no item that needs a thumbnail, so nothing is queued for
            // them.
            if (args.InRecycleQueue)
            {
                return;
            }

            if (args.Item is McFileItem item)
            {
                // Thumbnails are requested only for containers being realized, so only items that
                // come into view are loaded.
                this.thumbnailingEngine.QueueRequest(item);
            }
        }

        ///<summary>
        ///Sets up an implicit offset animation for an item container, so its position changes are animated.
        ///</summary>
        ///<param name="element">The item container to set the animation up for.</param>
        private static void SetupForwardSlidingAnimation(UIElement element)
        {
            var visual = ElementCompositionPreview.GetElementVisual(element);
            // Containers are reused, so the collection is created once per visual instead of on
            // every content change.
            if (visual.ImplicitAnimations is not null)
            {
                return; // already set up once.
            }

            Compositor compositor = visual.Compositor;
            var forward = compositor.CreateVector3KeyFrameAnimation();
            forward.Target = nameof(visual.Offset);
            // The key frame at progress 1 uses the new offset, so each position change slides to
            // its target over 300 ms.
            forward.InsertExpressionKeyFrame(1f, "this.FinalValue");
            forward.Duration = TimeSpan.FromMilliseconds(300);
            var implicitAnimations = compositor.CreateImplicitAnimationCollection();
            implicitAnimations[nameof(visual.Offset)] = forward;
            visual.ImplicitAnimations = implicitAnimations;
        }

        ///<summary>
        ///Executed when the selection of the grid view changed: forwards to <see cref="SelectionChanged"/>.
        ///</summary>
        ///<param name="sender">The <see cref="object"/> instance.</param>
        ///<param name="e">The <see cref="SelectionChangedEventArgs"/> instance.</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.selectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
