using System.Runtime.InteropServices;
using Calretec.BusinessLogic;
using Microsoft.Graphics.Canvas;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using uCoreServices;
using uPhoto.Controls;
using Windows.Foundation;
using Windows.System;
using Windows.UI;

namespace Calretec.WinUI;

/// <summary>
/// The thumbnails grid drawn: the thumbnails of the state in rows (under their group headers when
/// the state has groups), each as its bitmap, or a placeholder while it loads, with its selection
/// and hover state. A click selects (Ctrl and Shift as in a list), a double click or Enter opens
/// the item, a right click opens the context menu.
/// </summary>
public class ThumbsGridView : ThumbsView, Infrastructure.IKeyEventReceiver
{
    private const int ThumbSize = 160;
    private const int Spacing = 8;
    private const int HeaderHeight = 32;

    private static readonly Color Background = Color.FromArgb(255, 32, 32, 32);
    private static readonly Color Placeholder = Color.FromArgb(255, 64, 64, 64);
    private static readonly Color HeaderText = Color.FromArgb(255, 230, 230, 230);
    private static readonly Color SelectedColor = Color.FromArgb(255, 0, 120, 215);
    private static readonly Color HoverColor = Color.FromArgb(255, 160, 160, 160);
    private static readonly Color SelectionAreaColor = Color.FromArgb(64, 0, 120, 215);

    // A thumbnail with a null entry is being loaded.
    private readonly Dictionary<ThumbInfo, CanvasBitmap> bitmaps = new();
    private int offset;

    // The thumbnails drawn last: all shown ones in order (for Shift ranges) and the cells on screen.
    private readonly List<ThumbInfo> order = new();
    private readonly List<(Rect Rect, ThumbInfo Thumb)> cells = new();

    public ThumbsGridView(Calretec.ViewModels.ThumbsViewModel m) : base(m)
    {
        // Focusable, so a click gives it the keys (Enter opens the selected item).
        IsTabStop = true;
        SwapChainHost.PointerPressed += OnPointerPressed;
        SwapChainHost.DoubleTapped += (_, e) => Open(ThumbAt(e.GetPosition(SwapChainHost)));
        SwapChainHost.RightTapped += OnRightTapped;
        SwapChainHost.DragStarting += OnDragStarting;
    }

    public override void NavigatingTo()
    {
        // Drawn again when the selection changes elsewhere (a menu) or the layout changes.
        Subscriptions.Add(Messages.Instance.Observe<ContextSelectionChanged>().ObserveOnUI().Subscribe(_ => Refresh()));
        Subscriptions.Add(Messages.Instance.Observe<ToolbarThumbnailLayout>().ObserveOnUI().Subscribe(_ => Refresh()));
    }

    public override void NavigatingFrom() => Subscriptions.Clear();

    /// <summary>The thumbnail under a point of the grid (in view units), or null.</summary>
    private ThumbInfo ThumbAt(Point point)
    {
        double scale = SwapChainHost.ActualWidth > 0 ? PixelsWidth / SwapChainHost.ActualWidth : 1;
        var pixel = new Point(point.X * scale, point.Y * scale);
        return this.cells.FirstOrDefault(c => c.Rect.Contains(pixel)).Thumb;
    }

    private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
    {
        var point = e.GetCurrentPoint(SwapChainHost);
        if (!point.Properties.IsLeftButtonPressed)
        {
            return;
        }
        uCoreServices.DataContext.Instance.Select(this.order, ThumbAt(point.Position),
            e.KeyModifiers.HasFlag(VirtualKeyModifiers.Control), e.KeyModifiers.HasFlag(VirtualKeyModifiers.Shift));
        Focus();
        Refresh();
    }

    private void OnRightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        Point position = e.GetPosition(SwapChainHost);
        ThumbInfo thumb = ThumbAt(position);
        if (thumb != null && !thumb.IsSelected)
        {
            uCoreServices.DataContext.Instance.Select(this.order, thumb, false, false);
            Refresh();
        }
        SharedMenu.Show(SwapChainHost, position);
    }

    /// <summary>A drag carries the selected items: their ids in the text the library tree reads on a drop.</summary>
    private void OnDragStarting(UIElement sender, DragStartingEventArgs e)
    {
        List<int> ids = uCoreServices.DataContext.Instance.Selection.Where(t => t.DBObject != null).Select(t => t.DBObject.ObjID).ToList();
        e.Cancel = ids.Count == 0;
        e.Data.SetText(uStorage.Constants.MediaItemPrefix + string.Join(",", ids));
        e.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
    }

    /// <summary>Opens an item: a photo in the viewer, a folder or album with its items.</summary>
    private static void Open(ThumbInfo thumb)
    {
        if (thumb?.DBObject != null)
        {
            uCoreServices.DataContext.Instance.Navigate(thumb.DBObject);
        }
    }

    public void PreviewKeyDown(object sender, VirtualKey key)
    {
        if (key == VirtualKey.Enter)
        {
            Open(uCoreServices.DataContext.Instance.Selection.FirstOrDefault());
        }
    }

    public void PreviewKeyUp(object sender, VirtualKey key)
    {
    }

    public override void OnScrollViewChanged(int offset)
    {
        this.offset = offset;
        Refresh();
    }

    public override void OnDrawContent(CanvasDrawingSession ds)
    {
        ds.Clear(Background);
        var model = ViewModel;
        if (model?.State == null)
        {
            return;
        }

        int width = PixelsWidth;
        int height = PixelsHeight;
        int columns = Math.Max(1, (width - Spacing) / (ThumbSize + Spacing));
        var flags = model.DrawFlags;
        flags.SquareMode = uCoreServices.Settings.ProjectSettings.ThumbViewer.LayoutMode == ThumbnailLayoutMode.Square;
        model.VisibleThumbs.Clear();
        this.order.Clear();
        this.cells.Clear();

        // The groups of the state, or all its thumbnails as one group without a header.
        var groups = model.Groups.Count > 0
            ? model.Groups.Select(g => (g.Title, g.Thumbnails)).ToList()
            : new List<(string Title, List<ThumbInfo> Thumbnails)> { (null, model.Thumbs.ToList()) };

        int y = Spacing;
        for (int g = 0; g < groups.Count; g++)
        {
            bool header = groups[g].Title != null
                && !(g == 0 && flags.Groups_HideFirstAlways)
                && (groups.Count > 1 || flags.Groups_AlwaysShowIfOne);
            if (header)
            {
                if (y - offset + HeaderHeight > 0 && y - offset < height)
                {
                    ds.DrawText(groups[g].Title, Spacing, y - offset + 4, HeaderText);
                }
                y += HeaderHeight;
            }

            var thumbs = groups[g].Thumbnails.Where(t => t.IsVisible).ToList();
            this.order.AddRange(thumbs);
            for (int i = 0; i < thumbs.Count; i++)
            {
                var rect = new Rect(Spacing + (i % columns) * (ThumbSize + Spacing),
                    y + (i / columns) * (ThumbSize + Spacing) - offset, ThumbSize, ThumbSize);
                ThumbInfo thumb = thumbs[i];
                thumb.IsVisibleThumb = rect.Bottom > 0 && rect.Top < height;
                if (thumb.IsVisibleThumb)
                {
                    model.VisibleThumbs.Add(thumb);
                    this.cells.Add((rect, thumb));
                    DrawThumb(ds, model, thumb, rect);
                }
            }
            y += (thumbs.Count + columns - 1) / columns * (ThumbSize + Spacing);
        }

        if (!model.SelectionRect.IsEmpty)
        {
            ds.FillRectangle(new Rect(model.SelectionRect.X, model.SelectionRect.Y,
                model.SelectionRect.Width, model.SelectionRect.Height), SelectionAreaColor);
        }

        WorldHeightSet(y, WorldCoefficient);
        VerticalScrollBar.ViewportSize = height;
        VerticalScrollBar.Maximum = Math.Max(0, y - height);
    }

    private void DrawThumb(CanvasDrawingSession ds, Calretec.ViewModels.ThumbsViewModel model, ThumbInfo thumb, Rect rect)
    {
        if (this.bitmaps.TryGetValue(thumb, out CanvasBitmap bitmap) && bitmap != null)
        {
            double w = bitmap.SizeInPixels.Width, h = bitmap.SizeInPixels.Height;
            if (model.DrawFlags.SquareMode)
            {
                // The centre square of the bitmap fills the cell.
                double side = Math.Min(w, h);
                ds.DrawImage(bitmap, rect, new Rect((w - side) / 2, (h - side) / 2, side, side));
            }
            else
            {
                // The whole bitmap, centred in the cell.
                double scale = Math.Min(rect.Width / w, rect.Height / h);
                var target = new Rect(rect.X + (rect.Width - w * scale) / 2, rect.Y + (rect.Height - h * scale) / 2,
                    w * scale, h * scale);
                ds.DrawImage(bitmap, target, new Rect(0, 0, w, h));
            }
        }
        else
        {
            ds.FillRectangle(rect, Placeholder);
            if (!this.bitmaps.ContainsKey(thumb))
            {
                LoadBitmap(thumb);
            }
        }

        if (thumb.IsSelected)
        {
            ds.DrawRectangle(rect, SelectedColor, 4);
        }
        else if (thumb == model.HoveredThumb || thumb == model.HoveredOnDragEvent || thumb.IsPointingMouse)
        {
            ds.DrawRectangle(rect, HoverColor, 2);
        }
    }

    private async void LoadBitmap(ThumbInfo thumb)
    {
        this.bitmaps[thumb] = null;
        // Reads after this draw has ended.
        await Task.Yield();
        try
        {
            using var stream = uStorage.DB.DBInstance.Executor.Thumbnails_GetThumbnail(thumb.DBObject);
            if (stream == null || stream.Length == 0 || _device == null)
            {
                return;
            }
            using var rs = stream.AsRandomAccessStream();
            CanvasBitmap bitmap = await CanvasBitmap.LoadAsync(_device, rs);
            if (this.bitmaps.ContainsKey(thumb))
            {
                this.bitmaps[thumb] = bitmap;
                Refresh();
            }
            else
            {
                bitmap.Dispose();
            }
        }
        catch (Exception ex) when (ex is IOException || ex is COMException || ex is ArgumentException)
        {
            // A thumbnail that can't be read keeps its placeholder.
        }
    }

    private void ClearBitmaps()
    {
        foreach (CanvasBitmap bitmap in this.bitmaps.Values)
        {
            bitmap?.Dispose();
        }
        this.bitmaps.Clear();
    }

    public override void RecreateThumbnails()
    {
        ClearBitmaps();
        Refresh();
    }

    public override void HandleDeviceLost()
    {
        // The bitmaps belong to the lost device.
        ClearBitmaps();
    }
}
