// Stand-in for Win2D (NuGet Microsoft.Graphics.Win2D, not served here), used only when the build does not
// run on Windows (see WinUI.Stubs.targets). Only the types and members part 001 calls; it draws nothing.
using System;
using Windows.Foundation;
using Windows.Graphics.DirectX;
using Windows.UI;

namespace Microsoft.Graphics.Canvas
{
    public enum CanvasAlphaMode { Premultiplied, Straight, Ignore }

    public enum CanvasUnits { Dips, Pixels }

    public sealed class CanvasDevice : IDisposable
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

        public void ResizeBuffers(Size newSize) => Size = newSize;

        public CanvasDrawingSession CreateDrawingSession(Color clearColor) => new CanvasDrawingSession();

        public void Present(int syncInterval) { }

        public void Dispose() { }
    }

    public sealed class CanvasDrawingSession : IDisposable
    {
        public CanvasUnits Units { get; set; }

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
