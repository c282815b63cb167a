/*
 * Displays a multi-scale tiled image by wrapping an IMultiScaleTileSource in a TileCollection and
 * binding it to the "part_Items" ItemsControl, whose panel is a VirtualizingCanvas created in
 * code. The control remembers the last view rectangle and level, so whichever arrives last, the
 * Source or the loaded panel, can compute the visible tile indices and pass them to the canvas.
 * SetViewRect turns a zoom factor into a level and updates the visible tiles only when the view
 * actually changes. Tile loading runs on a limited-concurrency TaskScheduler that is shared by
 * every TileCollection this control creates, and busy-state changes of the collection are relayed
 * through IsBusyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Calretec.Controls.Threading;

namespace Calretec.Controls;

public class MultiScaleImage : Control
{
    public static readonly DependencyProperty UseOpacityMaskProperty = DependencyProperty.Register(nameof (UseOpacityMask), typeof (bool), typeof (MultiScaleImage), new PropertyMetadata(true, new PropertyChangedCallback(MultiScaleImage.OnUseOpacityMaskChanged)));
    public static readonly DependencyProperty ThumbSourceProperty = DependencyProperty.Register(nameof (ThumbSource), typeof (BitmapSource), typeof (MultiScaleImage), new PropertyMetadata(null, new PropertyChangedCallback(MultiScaleImage.OnThumbSourceChanged)));
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof (Source), typeof (IMultiScaleTileSource), typeof (MultiScaleImage), new PropertyMetadata(null, new PropertyChangedCallback(MultiScaleImage.OnSourceChanged)));
    private TaskScheduler scheduler;
    /// <summary>
    /// The last requested level and rectangle start as level 0 and the unit rectangle; later paths
    /// reuse them to pick visible tiles.
    /// </summary>
    private int viewLevel;
    private Rect viewRect;
    private ItemsControl itemsControl;
    /// <summary>
    /// Assigned in OnItemsControlLoaded; until then visible-item and clip updates are skipped.
    /// </summary>
    private VirtualizingCanvas itemsLayoutWrapper;
    private TileCollection itemsCollection;
    private double itemsScale;
    private int loadCount;
    private readonly DispatcherTimer isBusyDelayTimer;
    private double savedZoomFactor;
    private EventHandler isBusyChangedEventHandler;

    static MultiScaleImage()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiScaleImage), new FrameworkPropertyMetadata(typeof (MultiScaleImage)));
    }

    /// <summary>
    /// Passing 0 means one concurrent task per processor, e.g. 8 on an eight-core machine.
    /// </summary>
    public MultiScaleImage(int maxDegreeOfParallelism = 0)
    {
        if (maxDegreeOfParallelism == 0)
            maxDegreeOfParallelism = Environment.ProcessorCount;
        this.scheduler = new LimitedConcurrencyLevelTaskScheduler(maxDegreeOfParallelism);
        this.isBusyDelayTimer = new DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(50.0),
            IsEnabled = false
        };
        this.isBusyDelayTimer.Tick += new EventHandler(this.OnIsBusyDelayTimerTick);
        this.viewLevel = 0;
        this.viewRect = new Rect(0.0, 0.0, 1.0, 1.0);
    }

    public bool UseOpacityMask
    {
        get => (bool) this.GetValue(MultiScaleImage.UseOpacityMaskProperty);
        set => this.SetValue(MultiScaleImage.UseOpacityMaskProperty, value);
    }

    private static void OnUseOpacityMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiScaleImage) d).OnUseOpacityMaskChanged((bool) e.OldValue, (bool) e.NewValue);
    }

    protected virtual void OnUseOpacityMaskChanged(bool oldValue, bool newValue)
    {
    }

    /// <summary>
    /// Ignored while there is no Source; the level comes from Source.GetLevel(zoomFactor).
    /// </summary>
    public void SetViewRect(Rect rect, double zoomFactor, bool clearCache = false)
    {
        if (this.Source == null)
            return;
        int level = this.Source.GetLevel(zoomFactor);
        // Visible tiles are recomputed only when the rectangle or level changed and the panel
        // exists, so repeated calls with the same view cost nothing.
        if ((rect != this.viewRect || this.viewLevel != level) && this.itemsLayoutWrapper != null)
            this.itemsLayoutWrapper.SetVisibleItems(this.itemsCollection.GetVisibleItems(rect, level).ToList<int>());
        // Stored even when the panel is not loaded yet, so OnItemsControlLoaded and
        // OnSourceChanged start from this view.
        this.viewRect = rect;
        this.viewLevel = level;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.itemsControl = this.GetTemplateChild("part_Items") as ItemsControl;
        if (this.itemsControl == null)
            return;
        this.itemsControl.ApplyTemplate();
        // Built as a factory so the Loaded handler receives the actual VirtualizingCanvas
        // instance.
        FrameworkElementFactory element = new FrameworkElementFactory(typeof (VirtualizingCanvas));
        element.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.OnItemsControlLoaded));
        this.itemsControl.ItemsPanel = new ItemsPanelTemplate(element);
    }

    /// <summary>
    /// Stops a running timer before starting it, so the 50 ms delay begins again from this call.
    /// </summary>
    private void ClearCache(int maxParallelism)
    {
        this.loadCount = maxParallelism;
        if (this.isBusyDelayTimer.IsEnabled)
            this.isBusyDelayTimer.Stop();
        this.isBusyDelayTimer.Start();
    }

    private void OnItemsControlLoaded(object sender, RoutedEventArgs e)
    {
        this.itemsLayoutWrapper = sender as VirtualizingCanvas;
        if (this.itemsLayoutWrapper == null)
            return;
        // Unsubscribing means a later reload of the same panel does not run this setup again.
        this.itemsLayoutWrapper.Loaded -= new RoutedEventHandler(this.OnItemsControlLoaded);
        if (this.itemsCollection != null)
        {
            // A Transparent background, unlike a null one, makes empty areas of the panel
            // hit-testable.
            this.itemsLayoutWrapper.Background = Brushes.Transparent;
            this.itemsControl.ItemsSource = this.itemsCollection;
            // The level is capped at the source's ZoomLimitLevel, e.g. a remembered level 5 with a
            // limit of 3 becomes 3.
            this.viewLevel = Math.Min(this.viewLevel, this.itemsCollection.Source.ZoomLimitLevel);
            this.itemsLayoutWrapper.SetVisibleItems(this.itemsCollection.GetVisibleItems(this.viewRect, this.viewLevel).ToList<int>());
        }
        this.SetItemsScale();
    }

    public BitmapSource ThumbSource
    {
        get => (BitmapSource) this.GetValue(MultiScaleImage.ThumbSourceProperty);
        set => this.SetValue(MultiScaleImage.ThumbSourceProperty, value);
    }

    private static void OnThumbSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiScaleImage) d).OnThumbSourceChanged((BitmapSource) e.OldValue, (BitmapSource) e.NewValue);
    }

    protected virtual void OnThumbSourceChanged(BitmapSource oldValue, BitmapSource newValue)
    {
    }

    public IMultiScaleTileSource Source
    {
        get => (IMultiScaleTileSource) this.GetValue(MultiScaleImage.SourceProperty);
        set => this.SetValue(MultiScaleImage.SourceProperty, value);
    }

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiScaleImage) d).OnSourceChanged((IMultiScaleTileSource) e.OldValue, (IMultiScaleTileSource) e.NewValue);
    }

    /// <summary>
    /// Any existing collection is disposed first. A null source unhooks and drops it. A source with
    /// the same ImageSize is handed to the current collection together with the currently visible
    /// indices. Any other source gets a new TileCollection.
    /// </summary>
    protected virtual void OnSourceChanged(IMultiScaleTileSource oldValue, IMultiScaleTileSource newValue)
    {
        if (this.itemsCollection != null)
            this.itemsCollection.Dispose();
        if (newValue == null)
        {
            if (this.itemsCollection != null)
                this.itemsCollection.CollectionChanged -= new EventHandler(this.OnItemsCollectionChanged);
            this.itemsCollection = null;
        }
        else
        {
            // E.g. replacing a 4000x3000 source with another 4000x3000 source keeps the
            // collection; a 4000x2000 one builds a new collection.
            if (this.itemsCollection != null && this.itemsCollection.Source.ImageSize == newValue.ImageSize)
            {
                this.viewLevel = Math.Min(this.viewLevel, newValue.ZoomLimitLevel);
                this.itemsCollection.SetSource(newValue, this.itemsCollection.GetVisibleItems(this.viewRect, this.viewLevel).ToList<int>());
            }
            else
            {
                this.itemsCollection = new TileCollection(newValue, this.scheduler);
                this.itemsCollection.CollectionChanged += new EventHandler(this.OnItemsCollectionChanged);
                if (this.itemsControl != null)
                    this.itemsControl.ItemsSource = this.itemsCollection;
                // The same level cap as in OnItemsControlLoaded, since the new source may allow
                // fewer levels.
                this.viewLevel = Math.Min(this.viewLevel, this.itemsCollection.Source.ZoomLimitLevel);
                if (this.itemsLayoutWrapper != null)
                    this.itemsLayoutWrapper.SetVisibleItems(this.itemsCollection.GetVisibleItems(this.viewRect, this.viewLevel).ToList<int>());
            }
            if (this.itemsLayoutWrapper == null)
                return;
            // The clip matches the image size in the panel's coordinates, e.g. Rect(0, 0, 4000,
            // 3000).
            this.itemsLayoutWrapper.Clip = new RectangleGeometry(new Rect(0.0, 0.0, newValue.ImageSize.Width, newValue.ImageSize.Height));
        }
    }

    /// <summary>
    /// Forwards every change of the collection to IsBusyChanged subscribers, with this control as
    /// sender.
    /// </summary>
    private void OnItemsCollectionChanged(object sender, EventArgs e)
    {
        if (this.isBusyChangedEventHandler == null)
            return;
        this.isBusyChangedEventHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// False whenever there is no Source.
    /// </summary>
    public bool IsBusy => this.itemsCollection != null && this.itemsCollection.IsBusy;

    /// <summary>
    /// The add and remove accessors swap the delegate lock-free: CompareExchange installs the
    /// combined list only if no other thread changed it since it was read, and otherwise the loop
    /// retries with the newer value.
    /// </summary>
    public event EventHandler IsBusyChanged
    {
        add
        {
            EventHandler prior = this.isBusyChangedEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Combine(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.isBusyChangedEventHandler, updated, curr);
            }
            while (prior != curr);
        }
        remove
        {
            EventHandler prior = this.isBusyChangedEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Remove(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.isBusyChangedEventHandler, updated, curr);
            }
            while (prior != curr);
        }
    }

    /// <summary>
    /// Runs only from OnItemsControlLoaded, after the panel has been checked for null. The scale
    /// fits the whole image inside the control: for a 1000x500 control and a 4000x1000 image,
    /// min(0.25, 0.5) gives 0.25.
    /// </summary>
    private void SetItemsScale()
    {
        if (this.Source == null)
            return;
        this.Source.GetLevel(this.itemsLayoutWrapper.ActualWidth, this.itemsLayoutWrapper.ActualHeight);
        Size imageSize = this.Source.ImageSize;
        this.itemsScale = Math.Min(this.itemsControl.ActualWidth / imageSize.Width, this.itemsControl.ActualHeight / imageSize.Height);
        this.itemsLayoutWrapper.Clip = new RectangleGeometry(new Rect(0.0, 0.0, imageSize.Width, imageSize.Height));
    }

    /// <summary>
    /// Disabling on the first tick makes each ClearCache produce a single tick.
    /// </summary>
    private void OnIsBusyDelayTimerTick(object sender, EventArgs e)
    {
        this.isBusyDelayTimer.IsEnabled = false;
    }
}
