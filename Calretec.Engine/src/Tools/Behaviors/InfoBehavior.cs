/*
 * A hover tool that reports the pixel under the pointer. On each hover it reads the pixel value
 * and its integer coordinates from the last image in the rendering engine's pyramid and publishes
 * them through property-change notifications; on hover exit it clears them. A pointer outside that
 * image still counts as hovering, but it leaves the pixel and coordinates null.
 */
using Editor.DesignSurface.Tools;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Windows.Media.Imaging.BitmapSourceExtensions;

namespace Calretec.Engine.Tools.Behaviors
{
    public class InfoBehavior : ToolBehavior
    {
        private bool isHover;

        public InfoBehavior(ToolBehaviorContext toolContext) : base(toolContext)
        {
        }

        public bool IsHover
        {
            get
            {
                return isHover;
            }

            set
            {
                SetAndRaisePropertyChanged(ref isHover, value, nameof(IsHover));
            }
        }

        /// <summary>
        /// Null whenever the pointer is outside the image or not hovering; it is always set
        /// together with X and Y.
        /// </summary>
        private Pixel128? inputPixel;

        public Pixel128? InputPixel
        {
            get
            {
                return inputPixel;
            }

            set
            {
                SetAndRaisePropertyChanged(ref inputPixel, value, nameof(InputPixel));
            }
        }

        private double? x;

        /// <summary>
        /// X location of current mouse position within the image
        /// </summary>
        public double? X
        {
            get { return x; }
            set
            {
                SetAndRaisePropertyChanged(ref x, value, nameof(X));
            }
        }

        private double? y;

        /// <summary>
        /// Y location of current mouse position within the image
        /// </summary>
        public double? Y
        {
            get { return y; }
            set
            {
                SetAndRaisePropertyChanged(ref y, value, nameof(Y));
            }
        }

        protected override bool OnHover(Point pt)
        {
            // pt is checked against this image's pixel size, so it is read as coordinates in that
            // image. Last() throws if the pyramid is empty.
            var source = ActiveViewModel.RenderingEngine.ImagePyramid.Last();
            if (pt.X >= 0 && pt.X < source.PixelWidth &&
                pt.Y >= 0 && pt.Y < source.PixelHeight)
            {
                // Adding 0.5 and truncating rounds to the nearest pixel for the non-negative
                // values allowed here. The clamp keeps the rounded value in range: pt.X 99.7 in an
                // image 100 pixels wide rounds to 100 and is clamped to 99.
                var px = Math.Min((int)(pt.X + 0.5), source.PixelWidth - 1);
                var py = Math.Min((int)(pt.Y + 0.5), source.PixelHeight - 1);
                InputPixel = source.GetPixel(px, py);
                X = px;
                Y = py;
            }
            else
            {
                Y = X = null;
                InputPixel = null;
            }

            IsHover = true;
            // The pen cursor is set even when the pointer is outside the image.
            Cursor = Cursors.Pen;
            return true;
        }

        protected override bool OnHoverExit()
        {
            Y = X = null;
            InputPixel = null;

            IsHover = false;
            // Clears the cursor that OnHover set.
            Cursor = null;
            return true;
        }
    }
}
