// Stand-in for Win2D (NuGet Microsoft.Graphics.Win2D, not served here), used only when the build does not
// run on Windows (see WinUI.Stubs.targets). Only the types and members part 001 calls; it draws nothing.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.DirectX;
using Windows.UI;

namespace Microsoft.Graphics.Canvas
{
    public enum CanvasAlphaMode { Premultiplied, Straight, Ignore }

    public enum CanvasUnits { Dips, Pixels }

    public interface ICanvasResourceCreator
    {
    }

    public interface ICanvasImage : IDisposable
    {
    }

    public sealed class CanvasBitmap : ICanvasImage
    {
        // Decodes nothing: every bitmap is one empty pixel.
        public static IAsyncOperation<CanvasBitmap> LoadAsync(ICanvasResourceCreator resourceCreator,
            global::Windows.Storage.Streams.IRandomAccessStream stream) =>
            Task.FromResult(new CanvasBitmap()).AsAsyncOperation();

        // Keeps no pixels, as LoadAsync.
        public static CanvasBitmap CreateFromBytes(ICanvasResourceCreator resourceCreator, byte[] bytes,
            int widthInPixels, int heightInPixels, DirectXPixelFormat format) => new CanvasBitmap();

        public global::Windows.Graphics.Imaging.BitmapSize SizeInPixels => new global::Windows.Graphics.Imaging.BitmapSize { Width = 1, Height = 1 };

        public void Dispose() { }
    }

    public sealed class CanvasDevice : ICanvasResourceCreator, IDisposable
    {
        private static readonly CanvasDevice Shared = new CanvasDevice();

        public static CanvasDevice GetSharedDevice() => Shared;

        // No device is ever lost here.
        public bool IsDeviceLost(int hresult) => false;

        public void Dispose() { }
    }

    public sealed class CanvasSwapChain : IDisposable
    {
        public CanvasSwapChain(CanvasDevice device, float width, float height, float dpi,
            DirectXPixelFormat format, int bufferCount, CanvasAlphaMode alphaMode)
        {
            Size = new Size(width, height);
        }

        public Size Size { get; private set; }

        /// <summary>
        /// Only records the size that Size then reports; Win2D also reallocates the swap chain's
        /// buffers.
        /// </summary>
        public void ResizeBuffers(Size newSize) => Size = newSize;

        /// <summary>
        /// The clear colour is ignored and the session draws nothing. In Win2D the session clears
        /// the back buffer to that colour, and its draw calls render into the buffer.
        /// </summary>
        public CanvasDrawingSession CreateDrawingSession(Color clearColor) => new CanvasDrawingSession();

        /// <summary>
        /// Shows nothing, where Win2D presents the drawn back buffer.
        /// </summary>
        public void Present(int syncInterval) { }

        public void Dispose() { }
    }

    public sealed class CanvasDrawingSession : IDisposable
    {
        public CanvasUnits Units { get; set; }

        public void Clear(Color color) { }

        public void DrawImage(ICanvasImage image, Rect destinationRectangle, Rect sourceRectangle) { }

        public void FillRectangle(Rect rect, Color color) { }

        public void DrawRectangle(Rect rect, Color color, float strokeWidth) { }

        public void DrawText(string text, float x, float y, Color color) { }

        public void Dispose() { }
    }
}

namespace Microsoft.Graphics.Canvas.Text
{
    // Imported by 001 (ImportingViewModel) with nothing used from it.
}

namespace Microsoft.Graphics.Canvas.UI.Xaml
{
    public class CanvasSwapChainPanel : Microsoft.UI.Xaml.Controls.Grid
    {
        public CanvasSwapChain SwapChain { get; set; }
    }
}
