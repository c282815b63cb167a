/*
 * Removes haze from a region of the chained source with a dark-channel pipeline. The bordered
 * float source is converted to 8-bit and reduced to a gray guide and a per-pixel channel minimum.
 * That minimum is eroded over a square window and turned into a rough transmission map using the
 * largest airlight component and amount. A guided filter steered by the gray image refines the
 * map, and Dehaze_32f_AC4R then writes float pixels into the caller's buffer. DesiredBorder sizes
 * the margin so erosion and filtering have real neighbors at the region's edges.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class DehazedBitmap : ChainedBitmap
    {
        private float amount;
        private int radius;
        /// <summary>
        /// Airlight color as bytes. Only indices 0 to 2 are read, each divided by 255 into
        /// bufferSf, so the array needs at least three entries.
        /// </summary>
        private byte[] airlight;
        private float t0; // The minimum value of the transmission
        private float w;  // omega, [0,1], constant ratio to remove the overall haze.
        private float lambda;
        private float sigmaColor;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures"), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected DehazedBitmap()
            : base()
        {
        }

        public DehazedBitmap(BitmapSource source, double amount, int radius, byte[] airlight, double lambda = 20, double sigmaColor = 0.1, double w = 0.9, double t0 = 0.1)
            : base(source)
        {
            this.amount = (float)amount;
            this.radius = radius;
            this.airlight = airlight;
            this.lambda = (float)lambda;
            this.sigmaColor = (float)sigmaColor;
            this.w = (float)w;
            this.t0 = (float)t0;
        }

        /// <summary>
        /// Margin needed around the region: the erosion window reaches radius pixels and the guided
        /// filter reaches lambda pixels. Radius 7 and lambda 20 give 7 + 20 = 27.
        /// </summary>
        public override int DesiredBorder
        {
            get { return this.radius + (int)Math.Ceiling(this.lambda); }
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            var border = this.DesiredBorder;
            var radius = this.radius;
            var airlight = this.airlight;
            // Square erosion window of side 2r + 1, e.g. 15 by 15 for radius 7.
            var windowSize = new Int32Size(radius * 2 + 1, radius * 2 + 1);

            var bufferSf = new[] { airlight[0] / 255f, airlight[1] / 255f, airlight[2] / 255f };
            using (var source = new IppImage(this.Source, sourceRect, border))
            {
                var borderInMemInput = source.BorderInMem;
                // Rectangles are in the memory image's own coordinates starting at 0. Inflating by
                // the border makes every stage also process the margin pixels.
                var sourceRectInMemInput = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
                var sourceRectWithBorder = sourceRectInMemInput.Inflate(borderInMemInput);

                using (var gray = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C1, borderInMemInput, true))
                using (var transmission = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C1, borderInMemInput, true))
                {
                    using (var darkChannel = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C1, borderInMemInput, true))
                    {
                        using (var sourceBytes = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C4, borderInMemInput, true))
                        {
                            // Converts floats in the 0 to 1 range to 8-bit so the later 8u stages
                            // can run, border included.
                            IPP.Scale_32f8u_C4R((IntPtr)source, source.Stride, (IntPtr)sourceBytes, sourceBytes.Stride, sourceRectWithBorder, 0.0f, 1.0f);

                            IPP.RGBToGray_8u_AC4C1R((IntPtr)sourceBytes, sourceBytes.Stride, (IntPtr)gray, gray.Stride, sourceRectWithBorder);
                            // darkChannel first holds each pixel's minimum over its color
                            // channels; the erosion below turns this into the minimum over the
                            // window.
                            SSE.RGBToMin_8u_AC4C1R((IntPtr)sourceBytes, sourceBytes.Stride, (IntPtr)darkChannel, darkChannel.Stride, sourceRectWithBorder);
                        }

                        using (var eroded = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C1, borderInMemInput, true))
                        {
                            // Erosion takes the minimum over the window, replicating edge pixels
                            // where the window leaves the buffer.
                            IPP.MorphErode_8u_C1R((IntPtr)darkChannel, darkChannel.Stride, (IntPtr)eroded, eroded.Stride, sourceRectWithBorder, windowSize, IppiBorderType.ippBorderRepl, 0);
                            // Released as soon as the eroded copy exists, so it no longer holds
                            // memory when the refined buffer is allocated.
                            darkChannel.Dispose();

                            // Rough transmission from the eroded dark channel, using the largest
                            // scaled airlight component and amount.
                            SSE.RoughtTransmissionMap_8u_C1R((IntPtr)eroded, eroded.Stride, (IntPtr)transmission, transmission.Stride, sourceRectWithBorder, bufferSf.Max(), this.amount);
                        }
                    }

                    using (var refined = new IppImage(sourceRectInMemInput.Width, sourceRectInMemInput.Height, IppFormat.ippFormat_8u_C1, borderInMemInput, true))
                    {
                        // Guided filter with radius lambda truncated to int and regularization
                        // sigmaColor squared; 0.1 gives 0.01. The gray image is the guide.
                        CV.GuidedFilter_8u_C1R((IntPtr)gray, gray.Stride, (IntPtr)transmission, transmission.Stride,
                                (IntPtr)refined, refined.Stride, sourceRectWithBorder, (int)this.lambda, (double)this.sigmaColor * this.sigmaColor);

                        // Writes only the unbordered rectangle into the caller's buffer, from the
                        // float source, refined transmission, scaled airlight and t0.
                        SSE.Dehaze_32f_AC4R((IntPtr)source, source.Stride, (IntPtr)refined, refined.Stride, buffer, stride, sourceRectInMemInput, bufferSf, this.t0);
                    }
                }
            }
        }

        public DehazedBitmap Clone()
        {
            return (DehazedBitmap)base.Clone();
        }

        public DehazedBitmap CloneCurrentValue()
        {
            return (DehazedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies every setting after the base copy. airlight is assigned by reference, so both
        /// instances share one array.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var other = (DehazedBitmap)sourceBitmap;
            this.amount = other.amount;
            this.radius = other.radius;
            this.airlight = other.airlight;
            this.t0 = other.t0;
            this.w = other.w;
            this.lambda = other.lambda;
            this.sigmaColor = other.sigmaColor;
        }
    }
}
