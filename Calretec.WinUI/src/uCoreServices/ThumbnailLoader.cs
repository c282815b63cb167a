/*
 * Callers queue items with QueueRequest (or ProcessItem) and call Start (or RequestAutomatic) to
 * begin a background loop, which starts only if none is running. The loop decodes each file off
 * the UI thread to at most 160 pixels on its longer side. It then builds the bitmap on the
 * dispatcher's thread and assigns it to the item. I/O, access, COM and argument errors skip only
 * that item.
 */
#nullable enable
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Calretec.WinUI.MemoryCardBrowser;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;

namespace uCoreServices.IO
{
    /// <summary>
    /// Loads the thumbnails of the files a browser shows, one after another on a pool thread,
    /// and hands each to its item on the UI thread.
    /// </summary>
    public sealed class ThumbnailLoader
    {
        private const uint ThumbSize = 160;

        private readonly DispatcherQueue dispatcher;
        private readonly ConcurrentQueue<IThumbnailTarget> queue = new();
        /// <summary>
        /// Counts the requests. Each QueueRequest releases it once and the loop waits once per
        /// item, so the loop sleeps while nothing is queued.
        /// </summary>
        private readonly SemaphoreSlim pending = new(0);
        private Task? worker;

        public ThumbnailLoader(DispatcherQueue dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>The files are on a portable device (a camera or phone).</summary>
        public bool IsPortableDevice { get; set; }

        /// <summary>Leaves the files of a portable device alone (no thumbnails are read from it).</summary>
        public bool DontTouchPortableDevice { get; set; }

        public void Start()
        {
            // A loop that ended because an exception escaped its filter is replaced. A running
            // loop is left alone, so calling Start again starts nothing.
            if (this.worker == null || this.worker.IsCompleted)
            {
                this.worker = Task.Run(Run);
            }
        }

        /// <summary>Loads the queued items as they come.</summary>
        public void RequestAutomatic() => Start();

        public void ClearQueue()
        {
            while (this.queue.TryDequeue(out _))
            {
            }
        }

        public void QueueRequest(IThumbnailTarget item)
        {
            this.queue.Enqueue(item);
            this.pending.Release();
        }

        public void ProcessItem(IThumbnailTarget item) => QueueRequest(item);

        private async Task Run()
        {
            while (true)
            {
                await this.pending.WaitAsync();
                // After ClearQueue the semaphore still holds counts for the removed items. Those
                // wake-ups find the queue empty and are skipped, and so are items with no info or
                // no path.
                if (!this.queue.TryDequeue(out IThumbnailTarget? item) || item.Info == null || item.FullPath == null)
                {
                    continue;
                }
                // Items dequeued while both flags are set are dropped, not kept for later.
                if (IsPortableDevice && DontTouchPortableDevice)
                {
                    continue;
                }
                try
                {
                    await Load(item);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is COMException || ex is ArgumentException)
                {
                    // A file that can't be decoded keeps no thumbnail.
                }
            }
        }

        private async Task Load(IThumbnailTarget item)
        {
            using FileStream file = File.OpenRead(item.FullPath!);
            using var stream = file.AsRandomAccessStream();
            BitmapDecoder decoder = await BitmapDecoder.CreateAsync(stream);
            // Oriented sizes count EXIF rotation. For 4000x3000 the scale is 160/4000 = 0.04,
            // giving 160x120; a 100x80 image keeps scale 1 and is never enlarged.
            double scale = Math.Min(1.0, (double)ThumbSize / Math.Max(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight));
            // For 5000x10 the scale is 0.032 and the height would truncate to 0; Max keeps it at
            // 1.
            uint width = Math.Max(1, (uint)(decoder.OrientedPixelWidth * scale));
            uint height = Math.Max(1, (uint)(decoder.OrientedPixelHeight * scale));
            var transform = new BitmapTransform { ScaledWidth = width, ScaledHeight = height, InterpolationMode = BitmapInterpolationMode.Fant };
            // Premultiplied BGRA8 is the layout WriteableBitmap's buffer holds, so the bytes are
            // copied in unchanged.
            PixelDataProvider pixels = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, transform,
                ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);
            byte[] data = pixels.DetachPixelData();
            // WriteableBitmap is a UI object, so it is created and filled on the dispatcher
            // thread; Load returns once this is queued.
            this.dispatcher.TryEnqueue(() =>
            {
                var bitmap = new WriteableBitmap((int)width, (int)height);
                using (Stream target = bitmap.PixelBuffer.AsStream())
                {
                    target.Write(data, 0, data.Length);
                }
                bitmap.Invalidate();
                item.Thumbnail = bitmap;
            });
        }
    }
}
