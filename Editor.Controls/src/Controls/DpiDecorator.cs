/*
 * Cancels display scaling for its content: once loaded, it reads the device transform of its
 * presentation source, applies the inverse as a layout transform, and raises DpiChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class DpiDecorator : Decorator
    {
        public static bool IsDpiAware { get; set; } = true;
        public Matrix? TransformToDevice { get; set; }
        public event EventHandler? DpiChanged;
        public DpiDecorator()
        {
            this.Loaded += this.OnLoaded;
        }

    void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!IsDpiAware) { return; }
            TransformToDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice;
            if (TransformToDevice is null) { return; }
            // At 150% scaling M11 and M22 are 1.5, so content is scaled by about 0.667 and one
            // unit maps to one device pixel.
            var vt = new ScaleTransform(1 / TransformToDevice.Value.M11, 1 / TransformToDevice.Value.M22);
            if (vt.CanFreeze) { vt.Freeze(); }
            this.LayoutTransform = vt;
            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
            this.DpiChanged?.Invoke(this, null);
        }
    }
}
