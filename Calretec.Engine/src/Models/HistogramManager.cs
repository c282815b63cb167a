/*
 * Keeps an observable HistogramData for the document's image. It is computed from a raw BGRA pixel
 * buffer when one is set, and otherwise from the document thumbnail. The constructor computes it
 * at once. ComputeHistogram(BitmapSource) and ForceUpdate replace it, and the two event handlers
 * recompute it only while IsEnabled is true. Assigning a different object raises a property change
 * through the virtual OnHistogramDataChanged hook.
 */
using Calretec.Core.MVVM;
using Calretec.Engine.ViewModels;
using Calretec.Imaging;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;

namespace Calretec.Engine.Models
{
    public class HistogramManager : DisposableNotificationObject
    {
        private EngineViewModel document;
        private int pWidth;
        private int pHeight;
        /// <summary>
        /// pBits, with pWidth, pHeight and stride in bytes per row, describes a Bgra32 buffer; when
        /// it is non-zero it is used instead of the thumbnail.
        /// </summary>
        private IntPtr pBits;
        private int stride;
        private bool isEnabled = true;

        private HistogramData empty = new HistogramData();
        private HistogramData histogramData;

        public HistogramManager(EngineViewModel document)
        {
            this.document = document;

            this.HistogramData = ComputeHistogram();
        }

        private void Document_ThumbnailChanged(object sender, EventArgs e)
        {
            if (!IsEnabled)
                return;

            this.HistogramData = ComputeHistogram();
        }

        private void Document_RenderCompleted(object sender, EventArgs e)
        {
            if (!IsEnabled)
                return;

            this.HistogramData = ComputeHistogram();
        }

        /// <summary>
        /// Only gates the event handlers; explicit calls to ComputeHistogram or ForceUpdate still
        /// update the data.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;

                isEnabled = value;

                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public HistogramData HistogramData
        {
            // Computes lazily if the value was cleared to null.
            get {
                if (histogramData == null)
                {
                    histogramData = ComputeHistogram();
                }
                return histogramData; 
            }
            set
            {
                // Reference comparison: the same object does not notify, even if its contents
                // changed.
                if (histogramData == value)
                    return;

                var oldValue = histogramData;

                histogramData = value;

                OnHistogramDataChanged(oldValue, value);
            }
        }

        protected virtual void OnHistogramDataChanged(HistogramData oldValue, HistogramData newValue)
        {
            RaisePropertyChanged(nameof(HistogramData));
        }

        private void Disposing()
        {
        }

        /// <summary>
        /// Runs the computation on the thread pool and returns the result without assigning
        /// HistogramData.
        /// </summary>
        private Task<HistogramData> ComputeHistogramTask()
        {
            return Task<HistogramData>.Factory.StartNew(() => ComputeHistogramCore());
        }

        public void ComputeHistogram(BitmapSource bs)
        {
            HistogramData = bs.GetHistogram();
        }

        /// <summary>
        /// With no buffer, uses the thumbnail only when it is a BufferedBitmap; any other thumbnail
        /// yields empty data.
        /// </summary>
        private HistogramData ComputeHistogram()
        {
            if (pBits != IntPtr.Zero)
            {
                return this.pWidth.ComputeHistogram(this.pHeight, this.pBits, this.stride, PixelFormats.Bgra32);
            }
            else
            {
                var results = new HistogramData();

                if (document.Thumbnail is BufferedBitmap b)
                {
                    results.Add(b.PixelWidth.ComputeHistogram(b.PixelHeight, b.Buffer, b.Stride, PixelFormats.Bgra32));
                }

                return results;
            }
        }

        /// <summary>
        /// Unlike ComputeHistogram, a zero buffer produces empty data here rather than falling back
        /// to the thumbnail.
        /// </summary>
        public void ForceUpdate()
        {
            if (pBits == IntPtr.Zero)
            {
                this.HistogramData = new HistogramData();

                return;
            }

            this.HistogramData = this.pWidth.ComputeHistogram(this.pHeight, this.pBits, this.stride, PixelFormats.Bgra32);
        }

        private HistogramData ComputeHistogramCore()
        {
            return ComputeHistogram();
        }
    }
}
