/*
 * Draws the outlines of the multi-scale bitmap tiles that cover the visible part of the artboard,
 * at the pyramid level chosen for the current zoom. The visible-tile list is recomputed on
 * construction, on every pan or zoom change, and when the view model's MultiScaleBitmap changes.
 * Those subscriptions are removed in DisposeManagedResources. OnRender only reads the cached list,
 * so nothing is drawn until a bitmap exists and one calculation has run.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Calretec.Controls;
using Calretec.Engine.Views;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.Adorners
{
    public class TilesAdorner
        : AdornerBase
    {
        public TilesAdorner(EngineView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            this.IsHitTestVisible = false;

            // Paired with the unsubscription in DisposeManagedResources, which must use the same
            // handler method for the removal to take effect.
            view.Artboard.PanAndZoomChanged += new PanAndZoomChangedEventHandler(this.Artboard_PanAndZoomChanged);

            this.m_MultiScaleBitmap = this.ViewModel.MultiScaleBitmap;
            PropertyChangedEventManager.AddListener(this.ViewModel, this, nameof(this.ViewModel.MultiScaleBitmap));
            this.__CalculateVisibleTilesUntilFill();
        }

        protected override void DisposeManagedResources()
        {
            View.Artboard.PanAndZoomChanged -= new PanAndZoomChangedEventHandler(this.Artboard_PanAndZoomChanged);
            PropertyChangedEventManager.RemoveListener(this.ViewModel, this, nameof(this.ViewModel.MultiScaleBitmap));
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Returns early when the base handles the notification or the property is not
        /// MultiScaleBitmap, so only a bitmap change refreshes the cached tiles.
        /// </summary>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            if (base.OnReceivePropertyChanged(sender, propertyName) ||
                propertyName != nameof(this.ViewModel.MultiScaleBitmap))
                return true;

            this.m_MultiScaleBitmap = this.ViewModel.MultiScaleBitmap;

            this.__CalculateVisibleTilesUntilFill();
            this.InvalidateVisual();

            return true;
        }

        private void Artboard_PanAndZoomChanged(object sender, PanAndZoomChangedEventArgs e)
        {
            this.__CalculateVisibleTilesUntilFill();
        }

        private MultiScaleBitmap m_MultiScaleBitmap;
        private Size m_ScaledImageSize;
        private int m_TileWidth;
        private int m_TileHeight;
        private int m_MaxHorizontalTiles;
        private int m_MaxVerticalTiles;
        private double m_ScaleAtLevel;
        private Rect m_VisibleContentRectAtActualScale;
        private Rect m_ContentRect;
        /// <summary>
        /// Stays -1 until the first calculation runs with a non-null bitmap.
        /// </summary>
        private int m_ReferencedLevel = -1;
        private System.Collections.Generic.List<Tile> m_VisibleTiles;

        /// <summary>
        /// With no bitmap the previous cached values are kept.
        /// </summary>
        private void __CalculateVisibleTilesUntilFill()
        {
            if (this.m_MultiScaleBitmap == null)
                return;

            m_ContentRect = new Rect(0, 0, View.Artboard.ExtentWidth, View.Artboard.ExtentHeight);
            // Converts the scrolled viewport from screen pixels into content units by dividing by
            // the zoom. For example, HorizontalOffset 400, ViewportWidth 800 and ZoomFactor 2 give
            // a rectangle starting at x 200 with width 400.
            this.m_VisibleContentRectAtActualScale = new Rect(View.Artboard.HorizontalOffset / View.Artboard.ZoomFactor, View.Artboard.VerticalOffset / View.Artboard.ZoomFactor, View.Artboard.ViewportWidth / View.Artboard.ZoomFactor, View.Artboard.ViewportHeight / View.Artboard.ZoomFactor);
            this.m_ReferencedLevel = this.m_MultiScaleBitmap.GetLevel(this.ZoomFactor);
            this.m_ScaledImageSize = this.m_MultiScaleBitmap.ImageSizeAtLevel(this.m_ReferencedLevel);
            this.m_TileWidth = this.m_MultiScaleBitmap.TileWidth;
            this.m_TileHeight = this.m_MultiScaleBitmap.TileHeight;
            this.m_MaxHorizontalTiles = this.m_MultiScaleBitmap.ColumnsAtLevel(this.m_ReferencedLevel);
            this.m_MaxVerticalTiles = this.m_MultiScaleBitmap.RowsAtLevel(this.m_ReferencedLevel);
            this.m_ScaleAtLevel = this.m_MultiScaleBitmap.ScaleAtLevel(this.m_ReferencedLevel);
            // Tiles from other levels that the bitmap may return to fill gaps are filtered out, so
            // only tiles at the chosen level are outlined.
            this.m_VisibleTiles = this.m_MultiScaleBitmap.VisibleTilesUntilFill(this.m_VisibleContentRectAtActualScale, this.m_ReferencedLevel).Where(t => t.Level == this.m_ReferencedLevel).ToList();
        }


        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            if (this.m_MultiScaleBitmap == null || m_VisibleTiles == null)
                return;
            foreach (var tile in m_VisibleTiles)
            {
                // The tile's rectangle comes from the bitmap for that tile's level, column and
                // row.
                var tileRect = this.m_MultiScaleBitmap.GetTileSourceRect(tile.Level, tile.Column, tile.Row, true).AsRect();
                var index = this.m_MultiScaleBitmap.GetTileIndex(tile);
                // A solid white stroke is drawn under a dashed red one of the same width, so the
                // outline stays visible on both dark and light image areas. Thickness scales with
                // InvZoomFactor. The dash array {10} makes dashes and gaps each 10 pen thicknesses
                // long.
                dc.DrawRectangle(null, new Pen(Brushes.White, InvZoomFactor * 2), tileRect);
                dc.DrawRectangle(null, new Pen(Brushes.Red, InvZoomFactor * 2) { DashStyle = new DashStyle(new double[] { 10 }, 0) }, tileRect);
            }
        }
    }
}
