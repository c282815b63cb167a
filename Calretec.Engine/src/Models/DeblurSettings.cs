/*
 * Holds deblur parameters together with a traced path of points, and builds a normalized blur
 * kernel bitmap from that path. UpdateKernel draws the path as a thin white line on black, turns
 * the brightness into linear weights and scales them to sum to 1. The kernel is left out of JSON
 * and rebuilt from the points after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Calretec.Imaging.BitmapSources;
using Newtonsoft.Json;

namespace Calretec.Engine.Models;

public class DeblurSettings : SettingsBase
{
    public DeblurSettings()
    {
        Points = new List<Point>();
    }

    List<Point> points;
    public List<Point> Points
    {
        get => points;
        set => SetAndRaisePropertyChanged(ref points, value, nameof(Points));
    }

    DeblurMode mode;
    public DeblurMode Mode
    {
        get => mode;
        set => SetAndRaisePropertyChanged(ref mode, value, nameof(Mode));
    }

    double angle;
    public double Angle
    {
        get => angle;
        set => SetAndRaisePropertyChanged(ref angle, value, nameof(Angle));
    }

    double length;
    public double Length
    {
        get => length;
        set => SetAndRaisePropertyChanged(ref length, value, nameof(Length));
    }

    double radius;
    public double Radius
    {
        get => radius;
        set => SetAndRaisePropertyChanged(ref radius, value, nameof(Radius));
    }

    MemoryBitmap? kernel;
    [JsonIgnore]
    public MemoryBitmap? Kernel
    {
        get => kernel;
        set => SetAndRaisePropertyChanged(ref kernel, value, nameof(Kernel));
    }

    // JSON does not carry the kernel bitmap: a copy read back rebuilds it from its trace.
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
        // An empty trace has nothing to draw, so no kernel is built and Kernel keeps its previous
        // value.
        if (Points.Count > 0)
            UpdateKernel();
    }

    /// <summary>
    /// Creates WPF Canvas and Path elements, so it must run on a thread that can create them (an
    /// STA thread). OnDeserialized calls it on the thread that reads the JSON.
    /// </summary>
    public unsafe void UpdateKernel()
    {
        // Padding in pixels is three times Radius rounded up: Radius 1.2 gives 4, and the
        // rectangle is inflated by one more, 5.
        int extraSize = (int) Math.Ceiling(Radius * 3);

        var geometry = PathGeometryHelper.GeometryFromPoints(Points, Matrix.Identity);
        var bounds = geometry.Bounds;
        var int32rect = bounds.AsInt32RectRoundOut().Inflate(extraSize + 1);

        var canvas = new Canvas
        {
            Width = int32rect.Width,
            Height = int32rect.Height,
            Background = new SolidColorBrush(Colors.Black)
        };
        var foregroundColor = (byte) 255;

        // A 1-pixel white stroke on black makes pixel brightness the kernel weight. The
        // translation moves the trace's left and top edges to whole-pixel offsets from the canvas
        // origin.
        var path = new Path
        {
            StrokeThickness = 1,
            Stroke = new SolidColorBrush(
                Color.FromRgb(foregroundColor, foregroundColor, foregroundColor)),
            Data = geometry,
            Stretch = Stretch.None,
            RenderTransform = new TranslateTransform(-System.Math.Floor(bounds.X), -System.Math.Floor(bounds.Y))
        };
        // At 96 DPI one device-independent unit equals one pixel, so the bitmap size matches the
        // rectangle in pixels.
        var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(
            int32rect.Width,
            int32rect.Height,
            96,
            96,
            PixelFormats.Pbgra32);
        canvas.Children.Add(path);
        // The canvas belongs to no window, so Measure and Arrange must lay it out by hand before
        // Render, or nothing is drawn.
        canvas.Measure(new Size(int32rect.Width, int32rect.Height));
        canvas.Arrange(new Rect(canvas.DesiredSize));
        bitmap.Render(canvas);

        var kernel = new MemoryBitmap(bitmap, 4);
        var mask = new MemoryBitmap(kernel.PixelWidth, kernel.PixelHeight, 96, 96,
            PixelFormats.Gray32Float, null,
            4);
        float sum = 0;
        for (int y = 0; y < kernel.PixelHeight; y++)
        {
            byte* pKernel = (byte*) kernel.Buffer + y * kernel.Stride;
            float* pMask = (float*) (mask.Buffer + y * mask.Stride);
            for (int x = 0; x < kernel.PixelWidth; x++)
            {
                // White on black gives equal channels, so one channel is enough. ScR turns the
                // 8-bit sRGB value into linear light: 255 becomes 1.0 and 128 about 0.22.
                var v = Color.FromRgb(pKernel[0], pKernel[1], pKernel[2]).ScR;
                sum += v;
                *pMask++ = v;

                pKernel += 4;
            }
        }
        // The second pass scales every weight by 1/sum so the weights add up to 1; weights 1, 1
        // and 0.5 become 0.4, 0.4 and 0.2.
        float inverseSum = 1.0f / sum;
        for (int y = 0; y < kernel.PixelHeight; y++)
        {
            float* pMask = (float*) (mask.Buffer + y * mask.Stride);
            for (int x = 0; x < kernel.PixelWidth; x++)
            {
                *pMask++ *= inverseSum;
            }
        }

        // Frozen before it is published through Kernel, so it is not changed after consumers see
        // it.
        mask.Freeze();
        Kernel = mask;
    }
}
