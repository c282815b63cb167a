using System.Runtime.InteropServices;
using Microsoft.Graphics.Canvas;
using Microsoft.UI.Xaml;
using uPhoto.Controls;
using Windows.Foundation;
using Windows.UI;

namespace Calretec.WinUI;

/// <summary>
/// The thumbnails grid drawn: the thumbnails of the state in rows (under their group headers when
/// the state has groups), each as its bitmap, or a placeholder while it loads, with its selection
/// and hover state.
/// </summary>
public class ThumbsGridView : ThumbsView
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

    public ThumbsGridView(Calretec.ViewModels.ThumbsViewModel m) : base(m)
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
        model.VisibleThumbs.Clear();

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
            for (int i = 0; i < thumbs.Count; i++)
            {
                var rect = new Rect(Spacing + (i % columns) * (ThumbSize + Spacing),
                    y + (i / columns) * (ThumbSize + Spacing) - offset, ThumbSize, ThumbSize);
                ThumbInfo thumb = thumbs[i];
                thumb.IsVisibleThumb = rect.Bottom > 0 && rect.Top < height;
                if (thumb.IsVisibleThumb)
                {
                    model.VisibleThumbs.Add(thumb);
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
