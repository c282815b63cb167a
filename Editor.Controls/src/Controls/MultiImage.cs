/*
 * Shows a tiled image from an ITileSource2 by wrapping it in an ImageTiler.TileLoader and handing
 * that to the "part_Items" ItemsControl, whose panel is a Canvas created in code. The template and
 * the Source can arrive in either order: OnApplyTemplate attaches an existing SourceCollection,
 * and OnSourceChanged attaches a new one if the items control already exists. Clipping and the
 * refresh of visible items wait until both a Source and the loaded Canvas are present, because
 * SetViewRect needs both.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls;

public partial class MultiImage : Control
{
    /// <summary>
    /// Setting Source rebuilds SourceCollection; a null Source clears it and the items control's
    /// ItemsSource.
    /// </summary>
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof (Source), typeof (ITileSource2), typeof (MultiImage), new PropertyMetadata(null, new PropertyChangedCallback(MultiImage.OnSourceChanged)));
    /// <summary>
    /// Null until a template supplies an ItemsControl named "part_Items"; every use checks for null
    /// first.
    /// </summary>
    private ItemsControl itemsControl;
    /// <summary>
    /// Set only by the Canvas panel's Loaded handler, so SetViewRect is never reached before it
    /// exists.
    /// </summary>
    private Canvas itemsLayoutWrapper;

    static MultiImage()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiImage), new FrameworkPropertyMetadata(typeof (MultiImage)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.itemsControl = this.GetTemplateChild("part_Items") as ItemsControl;
        if (this.itemsControl == null)
            return;
        this.itemsControl.ApplyTemplate();
        // The panel is built as a factory so the Loaded handler receives the real Canvas instance
        // created from the template.
        FrameworkElementFactory element = new FrameworkElementFactory(typeof (Canvas));
        element.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.OnItemsControlLoaded));
        this.itemsControl.ItemsPanel = new ItemsPanelTemplate(element);
        // Covers a Source that was set before the template was applied.
        if (this.SourceCollection == null)
            return;
        this.itemsControl.ItemsSource = this.SourceCollection;
    }

    private void OnItemsControlLoaded(object sender, RoutedEventArgs e)
    {
        this.itemsLayoutWrapper = sender as Canvas;
        if (this.itemsLayoutWrapper == null)
            return;
        this.SetViewRect();
    }

    public ITileSource2 Source
    {
        get => (ITileSource2) this.GetValue(MultiImage.SourceProperty);
        set => this.SetValue(MultiImage.SourceProperty, value);
    }

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiImage) d).OnSourceChanged((ITileSource2) e.OldValue, (ITileSource2) e.NewValue);
    }

    /// <summary>
    /// A null Source drops both the collection and the items binding; otherwise a fresh TileLoader
    /// replaces any previous one.
    /// </summary>
    protected virtual void OnSourceChanged(ITileSource2 oldValue, ITileSource2 newValue)
    {
        if (newValue == null)
        {
            this.SourceCollection = null;
            if (this.itemsControl != null)
                this.itemsControl.ItemsSource = null;
        }
        else
        {
            this.SourceCollection = new ImageTiler.TileLoader(newValue);
            if (this.itemsControl != null)
                this.itemsControl.ItemsSource = this.SourceCollection;
            // Before the Canvas has loaded, clipping is deferred to OnItemsControlLoaded.
            if (this.itemsLayoutWrapper == null)
                return;
            this.SetViewRect();
        }
    }

    private void SetViewRect()
    {
        if (this.Source == null)
            return;
        // Clips to the source's pixel size, e.g. 800 by 600 gives Rect(0, 0, 800, 600), and then
        // asks the loader to refresh which tiles are shown.
        this.itemsLayoutWrapper.Clip = new RectangleGeometry(new Rect(0.0, 0.0, this.Source.PixelWidth, this.Source.PixelHeight));
        this.SourceCollection.RefreshVisibleItems();
    }
}
