using System;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Models;
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.ViewModels
{
    /// <summary>
    /// The members EngineView and the tool behaviours read on the view model: the rendered size,
    /// the before-image padding, the grab-cut view options (kept in Settings.GrabCut) and the
    /// colour temperature under the pointer.
    /// </summary>
    public partial class EngineViewModel
    {
        /// <summary>Width of the rendered image (frame included), which the view's image container takes.</summary>
        public int ImageRenderWidth => this.PixelWidth;

        /// <summary>Height of the rendered image (frame included).</summary>
        public int ImageRenderHeight => this.PixelHeight;

        /// <summary>True once a rendered image is there to show instead of the thumbnail.</summary>
        public bool IsShowing => this.MultiScaleBitmap != null;

        /// <summary>
        /// Padding of the uncropped before image so that it lines up with the cropped rendering:
        /// the frame padding less the part of the oriented source that the crop rectangle cuts
        /// away on each side.
        /// </summary>
        public Thickness CropPadding
        {
            get
            {
                var crop = this.Settings.Crop;
                if (!crop.IsActive || crop.IsIdentity)
                    return this.Padding;
                double width = this.OriginalPixelWidthWithOrientation;
                double height = this.OriginalPixelHeightWithOrientation;
                Rect rect = crop.CropRect;
                return new Thickness(this.Padding.Left - rect.Left * width, this.Padding.Top - rect.Top * height,
                    this.Padding.Right - (1 - rect.Right) * width, this.Padding.Bottom - (1 - rect.Bottom) * height);
            }
        }

        public bool IsInTool
        {
            get => this.Settings.GrabCut.IsInTool;
            set => this.Settings.GrabCut.IsInTool = value;
        }

        public SelectionView ViewMode
        {
            get => this.Settings.GrabCut.ViewMode;
            set => this.Settings.GrabCut.ViewMode = value;
        }

        public double GuidedFilterRadius
        {
            get => this.Settings.GrabCut.GuidedFilterRadius;
            set => this.Settings.GrabCut.GuidedFilterRadius = value;
        }

        public double HairFeather
        {
            get => this.Settings.GrabCut.HairFeather;
            set => this.Settings.GrabCut.HairFeather = value;
        }

        public bool MorePrecise
        {
            get => this.Settings.GrabCut.MorePrecise;
            set => this.Settings.GrabCut.MorePrecise = value;
        }

        public double EdgeContrast
        {
            get => this.Settings.GrabCut.EdgeContrast;
            set => this.Settings.GrabCut.EdgeContrast = value;
        }

        public double EdgeShift
        {
            get => this.Settings.GrabCut.EdgeShift;
            set => this.Settings.GrabCut.EdgeShift = value;
        }

        public Color OverlayColor
        {
            get => this.Settings.GrabCut.OverlayColor;
            set => this.Settings.GrabCut.OverlayColor = value;
        }

        public double OverlayOpacity
        {
            get => this.Settings.GrabCut.OverlayOpacity;
            set => this.Settings.GrabCut.OverlayOpacity = value;
        }

        /// <summary>
        /// Correlated colour temperature, in kelvin, of the source around the point (5 x 5
        /// pixels): the ProPhoto RGB values (gamma 1.8) are made linear, taken to XYZ (D50), and
        /// McCamy's formula is applied to the chromaticity. Outside the image the default
        /// temperature is returned.
        /// </summary>
        public float GetCCTAt(Point pt)
        {
            if (!this.TryGetPixelAt(pt, out float3 color, 2, true))
                return (float)WhiteBalanceSettings.DefaultTemperature;

            double r = Math.Pow(Math.Max(color.X, 0f), RenderingEngine.WorkingInvGamma);
            double g = Math.Pow(Math.Max(color.Y, 0f), RenderingEngine.WorkingInvGamma);
            double b = Math.Pow(Math.Max(color.Z, 0f), RenderingEngine.WorkingInvGamma);
            double x = 0.7976749 * r + 0.1351917 * g + 0.0313534 * b;
            double y = 0.2880402 * r + 0.7118741 * g + 0.0000857 * b;
            double z = 0.8252100 * b;
            double sum = x + y + z;
            if (sum <= 0)
                return (float)WhiteBalanceSettings.DefaultTemperature;

            double n = (x / sum - 0.3320) / (0.1858 - y / sum);
            return (float)(449.0 * n * n * n + 3525.0 * n * n + 6823.3 * n + 5520.33);
        }
    }
}
