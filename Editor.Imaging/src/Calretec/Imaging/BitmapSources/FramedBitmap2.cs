/*
 * Draws a four-sided frame over the source image, optionally enlarging the canvas so the frame
 * sits outside it. The constructor derives a scale from the source size, doubles it until it is at
 * least 0.5 while counting the doublings, and fetches four side bitmaps for that count and the
 * rotation. CopyPixelsCore copies the source pixels, shifted by any padding, then alpha-blends
 * each side through its own affine matrix, either plainly or tinted with the frame color. A zero
 * scale turns the class into a pass-through.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Colors = System.Windows.Media.Colors;
using Matrix = System.Windows.Media.Matrix;

namespace Calretec.Imaging.BitmapSources;

public class FramedBitmap2: ChainedBitmap
{
    private int _width;
    private int _height;
    private MemoryBitmap[] _sides;

    private bool _outside;

    private int _padding;
    private int _sidePadding;

    private int _angle;

    private Color _color;

    protected FramedBitmap2()
    {
    }

    public FramedBitmap2(BitmapSource source, Frame frame, double scale, int angle, bool outside, Color color)
        : base(source)
    {
        var fc = FrameCore.Create(frame.Id, [.. frame.SidePaths], frame.OpaqueWidth, 0);

        _color = color;
        // The scale is the larger ratio of source size to 2048 minus both opaque borders. An
        // 800x600 source with OpaqueWidth 100 gives max(800/1848, 600/1848) ≈ 0.433, before the
        // caller's factor is applied.
        _scale = Math.Max(source.PixelWidth / (2048.0 - 2 * frame.OpaqueWidth), source.PixelHeight / (2048.0 - 2 * frame.OpaqueWidth));
        _scale *= scale;
        _clipped = !frame.Clipped;

        // Taken before the doubling loop, so it follows the true scale. With scale 0.433,
        // floor(100 * 0.433) = 43, which makes an outside-framed 800x600 source 886x686.
        _sidePadding = (int)Math.Floor(frame.OpaqueWidth * _scale);
        _padding = outside ? _sidePadding : 0;

        _width = source.PixelWidth + 2 * _padding;
        _height = source.PixelHeight + 2 * _padding;

        // c3 counts the doublings and is passed to GetSideByIndex. A scale of 0.433 becomes 0.866
        // with c3 = 1, while 2.16 is left as it is with c3 = 0. The IsZero test stops a zero scale
        // from looping forever.
        var c3 = 0;
        while (!_scale.IsZero() && _scale * 2 < 1)
        {
            c3++;
            _scale *= 2.0;
        }

        _outside = outside;
        _angle = angle;

        // Integer division gives quarter turns. An angle of 90 gives 1, which shifts the side
        // indices to -1, 0, 1, 2; an angle of 45 gives 0.
        var rot = angle / 90;
        // _sides stays null here. CopyPixelsCore checks the same condition first and only forwards
        // the source pixels.
        if (_scale.IsZero())
        {
            return;
        }

        _sides = new MemoryBitmap[]
        {
            fc.GetSideByIndex(0 - rot, c3),
            fc.GetSideByIndex(1 - rot, c3),
            fc.GetSideByIndex(2 - rot, c3),
            fc.GetSideByIndex(3 - rot, c3),
        };
    }

    public override int PixelWidth => _width;

    public override int PixelHeight => _height;

    private bool _clipped;
    private double _scale;
    private CodePath _codePath;

    public CodePath CodePath
    {
        get => _codePath;
        set => _codePath = value;
    }
    /// <summary>
    /// Source pixels are copied first and the sides are blended over them, so this order matters.
    /// Byte offsets assume 16 bytes per pixel, and sourceRect is in output coordinates.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        if (_scale.IsZero())
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }

        if (_padding > 0)
        {
            // Output pixel (x, y) shows source pixel (x - padding, y - padding), so the request is
            // moved into source space before it is clipped.
            var sourceRect2 = new Int32Rect(sourceRect.X - _padding, sourceRect.Y - _padding, sourceRect.Width, sourceRect.Height);

            var sourceRect3 = sourceRect2.Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight), out var dx1, out var dy1, out var w1, out var h1);
            // The Intersect outputs locate the overlap inside the request. Turned into a byte
            // offset, they place the copied pixels correctly and leave the border bytes unwritten
            // by this copy.
            var offset = dy1 * stride + dx1 * 16;

            if (sourceRect3.Area() > 0)
            {
                base.CopyPixelsCore(sourceRect3, buffer + offset, bufferSize, stride);
            }
        }
        else
        {
            var clippedRect = sourceRect;

            clippedRect = clippedRect.Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight), out var x1, out var y1, out var w2, out var h2);
            var offset = y1 * stride + x1 * 16;

            if (clippedRect.Area() > 0)
            {
                base.CopyPixelsCore(clippedRect, buffer + offset, bufferSize, stride);
            }
        }

        var scl = (float)_scale;

        // t1 to t4 go with _sides[0] to _sides[3], and each scales by scl. t1 keeps its side at
        // the top-left, t2 rotates 90 degrees and moves it to the top-right corner, t3 rotates 180
        // degrees to the bottom-right, and t4 rotates -90 degrees to the bottom-left. Positions
        // use the full output size, not the request.
        var t1 = new CompositeTransform { ScaleX = scl, ScaleY = scl }.Value;
        var t2 = new CompositeTransform { ScaleX = scl, ScaleY = scl, Rotation = 90, TranslateX = PixelWidth }.Value;
        var t3 = new CompositeTransform { ScaleX = scl, ScaleY = scl, Rotation = 180, TranslateX = PixelWidth, TranslateY = PixelHeight }.Value;
        var t4 = new CompositeTransform { ScaleX = scl, ScaleY = scl, Rotation = -90, TranslateY = PixelHeight }.Value;

        var m1 = new XMMatrixF { M11 = (float)t1.M11, M12 = (float)t1.M12, M21 = (float)t1.M21, M22 = (float)t1.M22, OffsetX = (float)t1.OffsetX, OffsetY = (float)t1.OffsetY };
        var m2 = new XMMatrixF { M11 = (float)t2.M11, M12 = (float)t2.M12, M21 = (float)t2.M21, M22 = (float)t2.M22, OffsetX = (float)t2.OffsetX, OffsetY = (float)t2.OffsetY };
        var m3 = new XMMatrixF { M11 = (float)t3.M11, M12 = (float)t3.M12, M21 = (float)t3.M21, M22 = (float)t3.M22, OffsetX = (float)t3.OffsetX, OffsetY = (float)t3.OffsetY };
        var m4 = new XMMatrixF { M11 = (float)t4.M11, M12 = (float)t4.M12, M21 = (float)t4.M21, M22 = (float)t4.M22, OffsetX = (float)t4.OffsetX, OffsetY = (float)t4.OffsetY };

        var s1 = _sides[0];
        var s2 = _sides[1];
        var s3 = _sides[2];
        var s4 = _sides[3];

        var roi0 = sourceRect;
        var roi1 = sourceRect;
        var roi2 = sourceRect;
        var roi3 = sourceRect;

        {
            // _sides[0] is blended in two parts split at column PixelWidth/2: the right part
            // first, the left part last. As a result its left part lies over _sides[3], while
            // _sides[1] lies over its right part.
            var topHalfRect = new Int32Rect(0, 0, PixelWidth / 2, PixelHeight);
            var bottomHalfRect = new Int32Rect(PixelWidth / 2, 0, PixelWidth - PixelWidth / 2, PixelHeight);

            var roiTopIntersection = topHalfRect.Intersect(sourceRect);
            roi1 = bottomHalfRect.Intersect(sourceRect);

            // When _clipped is false, each region stops where a neighbouring strip begins, at
            // floor(strip height * scl - 1). Math.Max keeps widths from going negative. The left
            // part of _sides[0] is never cut.
            if (!_clipped)
            {
                // A side height of 120 at scl 0.866 gives floor(102.9) = 102, so on an 886-wide
                // output _sides[0] ends at column 784.
                var r = new Int32Rect(0, 0, Math.Max(0, PixelWidth - (int)Math.Floor(s2.PixelHeight * scl - 1)), PixelHeight);
                roi1 = r.Intersect(roi1);

                r = new Int32Rect(0, 0, PixelWidth, Math.Max(0, PixelHeight - (int)Math.Floor(s3.PixelHeight * scl - 1)));
                roi0 = r.Intersect(roi0);

                var x = (int)Math.Floor(s4.PixelHeight * scl - 1);
                r = new Int32Rect(x, 0, Math.Max(0, PixelWidth - x), PixelHeight);
                roi2 = r.Intersect(roi2);

                var y = (int)Math.Floor(s1.PixelHeight * scl - 1);
                r = new Int32Rect(0, y, PixelWidth, Math.Max(0, PixelHeight - y));
                roi3 = r.Intersect(roi3);
            }

            var s = new Int32Size(s1.PixelWidth, s1.PixelHeight);

            if (roi1.Area() > 0)
            {
                // The pointer moves to the region's first pixel relative to sourceRect. The region
                // itself stays in output coordinates to match the matrix.
                var roiOffset = 16 * (roi1.X - sourceRect.X) + (roi1.Y - sourceRect.Y) * stride;
                // A color equal to Colors.Transparent means no tint. Any other color passes its
                // scRGB float channels to the tinted blend.
                if (_color == Colors.Transparent)
                {
                    SSE.XMImageAlphaBlend(s1.Buffer, s1.Stride, ref s, buffer + roiOffset, stride, ref roi1, ref m1);
                }
                else
                {
                    SSE.XMImageColorAlphaBlend(s1.Buffer, s1.Stride, ref s, buffer + roiOffset, stride, ref roi1, ref m1, _color.ScR, _color.ScG, _color.ScB);
                }
            }

            if (roi0.Area() > 0)
            {
                var roiOffset = 16 * (roi0.X - sourceRect.X) + (roi0.Y - sourceRect.Y) * stride;
                s = new Int32Size(s2.PixelWidth, s2.PixelHeight);
                if (_color == Colors.Transparent)
                {
                    SSE.XMImageAlphaBlend(s2.Buffer, s2.Stride, ref s, buffer + roiOffset, stride, ref roi0, ref m2);
                }
                else
                {
                    SSE.XMImageColorAlphaBlend(s2.Buffer, s2.Stride, ref s, buffer + roiOffset, stride, ref roi0, ref m2, _color.ScR, _color.ScG, _color.ScB);
                }
            }

            if (roi2.Area() > 0)
            {
                var roiOffset = 16 * (roi2.X - sourceRect.X) + (roi2.Y - sourceRect.Y) * stride;
                s = new Int32Size(s3.PixelWidth, s3.PixelHeight);
                if (_color == Colors.Transparent)
                {
                    SSE.XMImageAlphaBlend(s3.Buffer, s3.Stride, ref s, buffer + roiOffset, stride, ref roi2, ref m3);
                }
                else
                {
                    SSE.XMImageColorAlphaBlend(s3.Buffer, s3.Stride, ref s, buffer + roiOffset, stride, ref roi2, ref m3, _color.ScR, _color.ScG, _color.ScB);
                }
            }

            if (roi3.Area() > 0)
            {
                var roiOffset = 16 * (roi3.X - sourceRect.X) + (roi3.Y - sourceRect.Y) * stride;
                s = new Int32Size(s4.PixelWidth, s4.PixelHeight);
                if (_color == Colors.Transparent)
                {
                    SSE.XMImageAlphaBlend(s4.Buffer, s4.Stride, ref s, buffer + roiOffset, stride, ref roi3, ref m4);
                }
                else
                {
                    SSE.XMImageColorAlphaBlend(s4.Buffer, s4.Stride, ref s, buffer + roiOffset, stride, ref roi3, ref m4, _color.ScR, _color.ScG, _color.ScB);
                }
            }

            if (roiTopIntersection.Area() > 0)
            {
                var roiOffset = 16 * (roiTopIntersection.X - sourceRect.X) + (roiTopIntersection.Y - sourceRect.Y) * stride;
                s = new Int32Size(s1.PixelWidth, s1.PixelHeight);
                if (_color == Colors.Transparent)
                {
                    SSE.XMImageAlphaBlend(s1.Buffer, s1.Stride, ref s, buffer + roiOffset, stride, ref roiTopIntersection, ref m1);
                }
                else
                {
                    SSE.XMImageColorAlphaBlend(s1.Buffer, s1.Stride, ref s, buffer + roiOffset, stride, ref roiTopIntersection, ref m1, _color.ScR, _color.ScG, _color.ScB);
                }
            }
        }
    }

    public FramedBitmap2 Clone()
    {
        return (FramedBitmap2)base.Clone();
    }

    public FramedBitmap2 CloneCurrentValue()
    {
        return (FramedBitmap2)base.CloneCurrentValue();
    }

    /// <summary>
    /// _sides is shared by reference, so the clone and the original blend the same side bitmaps.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var src = (FramedBitmap2)sourceBitmap;
        _clipped = src._clipped;
        _width = src._width;
        _height = src._height;
        _sides = src._sides;
        _outside = src._outside;
        _padding = src._padding;
        _sidePadding = src._sidePadding;
        _angle = src._angle;
        _color = src._color;
        _scale = src._scale;
        _codePath = src._codePath;
    }
}
