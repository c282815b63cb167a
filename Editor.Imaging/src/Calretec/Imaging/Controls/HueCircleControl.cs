/*
 * Draws an adjustable hue wheel: a bitmap with hue by angle and saturation by distance from the
 * centre fills the control's background, six draggable boundary handles sit on the rim, and a
 * closed curve shows six per-hue values interpolated around the circle. Everything is sized from
 * the template's Grid part. Each size change of that grid calls buildBackground, which repaints
 * the bitmap and then calls OnPositionChanged to rebuild every output geometry from the current
 * center and radius. Dragging a handle sets one Position property, whose change callback rebuilds
 * the geometries, while Value and Smoothness changes go through buildBackground. Geometries are
 * rebuilt only once the template has supplied the grid, and the bitmap only when that grid has a
 * nonzero size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Controls;

/// <summary>
/// Mouse positions are taken relative to the template grid, and drawing and hit testing use the
/// center and radius derived from that grid's size.
/// </summary>
public class HueCircleControl : Control
{
    /// <summary>
    /// One interpolation key for the value curve: Angle is in degrees around the wheel, and Value
    /// is the height the curve takes there. OnPositionChanged builds, sorts and pads a list of
    /// these.
    /// </summary>
    public class Stop
    {
        public double Angle { get; set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// Output written by OnPositionChanged: four concentric circles at 0.2, 0.4, 0.6 and 0.8 of the
    /// radius. The control itself never reads it.
    /// </summary>
    public static readonly DependencyProperty GuideGeometryProperty =
        DependencyProperty.Register(nameof(GuideGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    /// <summary>
    /// Output written by OnPositionChanged: the closed value curve, with one point for each whole
    /// degree from 0 to 359.
    /// </summary>
    public static readonly DependencyProperty HexGeometryProperty =
        DependencyProperty.Register(nameof(HexGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    /// <summary>
    /// Output written by OnPositionChanged: a disc of the full radius around center.
    /// </summary>
    public static readonly DependencyProperty BackgroundGeometryProperty =
        DependencyProperty.Register(nameof(BackgroundGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    /// <summary>
    /// Output handle shapes. Each one is rebuilt by createHandle from the boundary named before it
    /// in the hue order: RedGeometry follows PositionMagentaRed, YellowGeometry follows
    /// PositionRedYellow, and so on round to MagentaGeometry, which follows PositionBlueMagenta.
    /// </summary>
    public static readonly DependencyProperty RedGeometryProperty =
        DependencyProperty.Register(nameof(RedGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty YellowGeometryProperty =
        DependencyProperty.Register(nameof(YellowGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty GreenGeometryProperty =
        DependencyProperty.Register(nameof(GreenGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty CyanGeometryProperty =
        DependencyProperty.Register(nameof(CyanGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty BlueGeometryProperty =
        DependencyProperty.Register(nameof(BlueGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty MagentaGeometryProperty =
        DependencyProperty.Register(nameof(MagentaGeometry), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata((object?)null));

    /// <summary>
    /// Boundary angles in degrees, measured clockwise from the positive X axis in screen
    /// coordinates. They default to 330, 30, 90, 150, 210 and 270, which are 60 apart. Dragging
    /// keeps each one within 25 degrees of its default, but values set from code are not clamped.
    /// Any change rebuilds all geometries through OnPositionChanged.
    /// </summary>
    public static readonly DependencyProperty PositionMagentaRedProperty =
        DependencyProperty.Register(nameof(PositionMagentaRed), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(330d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty PositionRedYellowProperty =
        DependencyProperty.Register(nameof(PositionRedYellow), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(30d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty PositionYellowGreenProperty =
        DependencyProperty.Register(nameof(PositionYellowGreen), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty PositionGreenCyanProperty =
        DependencyProperty.Register(nameof(PositionGreenCyan), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(150d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty PositionCyanBlueProperty =
        DependencyProperty.Register(nameof(PositionCyanBlue), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(210d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty PositionBlueMagentaProperty =
        DependencyProperty.Register(nameof(PositionBlueMagenta), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(270d, FrameworkPropertyMetadataOptions.AffectsRender, OnPositionChanged));

    public static readonly DependencyProperty HandleMagentaRedProperty =
        DependencyProperty.Register(nameof(HandleMagentaRed), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty HandleRedYellowProperty =
        DependencyProperty.Register(nameof(HandleRedYellow), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty HandleYellowGreenProperty =
        DependencyProperty.Register(nameof(HandleYellowGreen), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty HandleGreenCyanProperty =
        DependencyProperty.Register(nameof(HandleGreenCyan), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty HandleCyanBlueProperty =
        DependencyProperty.Register(nameof(HandleCyanBlue), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty HandleBlueMagentaProperty =
        DependencyProperty.Register(nameof(HandleBlueMagenta), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    /// <summary>
    /// Per-hue heights of the value curve, two-way by default. Each one sits at the midpoint of its
    /// hue's two boundaries. The curve lies at radius * (value * 0.5 + 0.5), so -1 reaches the
    /// centre, 0 half the radius and 1 the rim. Any change runs buildBackground, which repaints the
    /// whole bitmap before rebuilding the geometries.
    /// </summary>
    public static readonly DependencyProperty ValueRedProperty =
        DependencyProperty.Register(nameof(ValueRed), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ValueYellowProperty =
        DependencyProperty.Register(nameof(ValueYellow), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ValueGreenProperty =
        DependencyProperty.Register(nameof(ValueGreen), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ValueCyanProperty =
        DependencyProperty.Register(nameof(ValueCyan), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ValueBlueProperty =
        DependencyProperty.Register(nameof(ValueBlue), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ValueMagentaProperty =
        DependencyProperty.Register(nameof(ValueMagenta), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty GeometryMagentaRedProperty =
        DependencyProperty.Register(nameof(GeometryMagentaRed), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryRedYellowProperty =
        DependencyProperty.Register(nameof(GeometryRedYellow), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryYellowGreenProperty =
        DependencyProperty.Register(nameof(GeometryYellowGreen), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryGreenCyanProperty =
        DependencyProperty.Register(nameof(GeometryGreenCyan), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryCyanBlueProperty =
        DependencyProperty.Register(nameof(GeometryCyanBlue), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    public static readonly DependencyProperty GeometryBlueMagentaProperty =
        DependencyProperty.Register(nameof(GeometryBlueMagenta), typeof(Geometry), typeof(HueCircleControl), new PropertyMetadata(null));

    /// <summary>
    /// Mixes linear interpolation (0) with smoothstep interpolation (1) between neighbouring stops,
    /// with a default of 1. The formula weight = fraction + (smoothstep - fraction) * Smoothness is
    /// not clamped, so values outside 0..1 extrapolate the mix.
    /// </summary>
    public static readonly DependencyProperty SmoothnessProperty =
        DependencyProperty.Register(nameof(Smoothness), typeof(double), typeof(HueCircleControl), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender, OnSmoothnessChanged));

    /// <summary>
    /// Index of the handle being dragged, in the order MagentaRed, RedYellow, YellowGreen,
    /// GreenCyan, CyanBlue, BlueMagenta (0 to 5). This order matches mouseCheck and startPositions,
    /// and -1 means no drag is in progress.
    /// </summary>
    private int mouseHandle = -1;

    /// <summary>
    /// Template part named "Grid". Its actual size sets center and radius, and mouse positions are
    /// read relative to it.
    /// </summary>
    private Grid grid;

    private WriteableBitmap bitmap;

    /// <summary>
    /// The grid centre, in grid coordinates. buildBackground sets it, and every geometry and hit
    /// test uses it.
    /// </summary>
    private Point center;

    /// <summary>
    /// The largest radius that fits in the grid, which is half the smaller side. A value of 0 is
    /// possible before the first build.
    /// </summary>
    private double radius;

    /// <summary>
    /// Pointer position at button-down, so a drag is applied as a rotation from where it began
    /// rather than from the absolute pointer angle.
    /// </summary>
    private Point startPoint;

    /// <summary>
    /// All six Position values captured at button-down, indexed like mouseHandle.
    /// </summary>
    private double[] startPositions;

    public Geometry GuideGeometry
    {
        get
        {
            return (Geometry)GetValue(GuideGeometryProperty);
        }
        set
        {
            SetValue(GuideGeometryProperty, value);
        }
    }

    public Geometry HexGeometry
    {
        get
        {
            return (Geometry)GetValue(HexGeometryProperty);
        }
        set
        {
            SetValue(HexGeometryProperty, value);
        }
    }

    public Geometry BackgroundGeometry
    {
        get
        {
            return (Geometry)GetValue(BackgroundGeometryProperty);
        }
        set
        {
            SetValue(BackgroundGeometryProperty, value);
        }
    }

    public Geometry RedGeometry
    {
        get
        {
            return (Geometry)GetValue(RedGeometryProperty);
        }
        set
        {
            SetValue(RedGeometryProperty, value);
        }
    }

    public Geometry YellowGeometry
    {
        get
        {
            return (Geometry)GetValue(YellowGeometryProperty);
        }
        set
        {
            SetValue(YellowGeometryProperty, value);
        }
    }

    public Geometry GreenGeometry
    {
        get
        {
            return (Geometry)GetValue(GreenGeometryProperty);
        }
        set
        {
            SetValue(GreenGeometryProperty, value);
        }
    }

    public Geometry CyanGeometry
    {
        get
        {
            return (Geometry)GetValue(CyanGeometryProperty);
        }
        set
        {
            SetValue(CyanGeometryProperty, value);
        }
    }

    public Geometry BlueGeometry
    {
        get
        {
            return (Geometry)GetValue(BlueGeometryProperty);
        }
        set
        {
            SetValue(BlueGeometryProperty, value);
        }
    }

    public Geometry MagentaGeometry
    {
        get
        {
            return (Geometry)GetValue(MagentaGeometryProperty);
        }
        set
        {
            SetValue(MagentaGeometryProperty, value);
        }
    }

    public double PositionMagentaRed
    {
        get
        {
            return (double)GetValue(PositionMagentaRedProperty);
        }
        set
        {
            SetValue(PositionMagentaRedProperty, value);
        }
    }

    public double PositionRedYellow
    {
        get
        {
            return (double)GetValue(PositionRedYellowProperty);
        }
        set
        {
            SetValue(PositionRedYellowProperty, value);
        }
    }

    public double PositionYellowGreen
    {
        get
        {
            return (double)GetValue(PositionYellowGreenProperty);
        }
        set
        {
            SetValue(PositionYellowGreenProperty, value);
        }
    }

    public double PositionGreenCyan
    {
        get
        {
            return (double)GetValue(PositionGreenCyanProperty);
        }
        set
        {
            SetValue(PositionGreenCyanProperty, value);
        }
    }

    public double PositionCyanBlue
    {
        get
        {
            return (double)GetValue(PositionCyanBlueProperty);
        }
        set
        {
            SetValue(PositionCyanBlueProperty, value);
        }
    }

    public double PositionBlueMagenta
    {
        get
        {
            return (double)GetValue(PositionBlueMagentaProperty);
        }
        set
        {
            SetValue(PositionBlueMagentaProperty, value);
        }
    }

    public Geometry HandleMagentaRed
    {
        get
        {
            return (Geometry)GetValue(HandleMagentaRedProperty);
        }
        set
        {
            SetValue(HandleMagentaRedProperty, value);
        }
    }

    public Geometry HandleRedYellow
    {
        get
        {
            return (Geometry)GetValue(HandleRedYellowProperty);
        }
        set
        {
            SetValue(HandleRedYellowProperty, value);
        }
    }

    public Geometry HandleYellowGreen
    {
        get
        {
            return (Geometry)GetValue(HandleYellowGreenProperty);
        }
        set
        {
            SetValue(HandleYellowGreenProperty, value);
        }
    }

    public Geometry HandleGreenCyan
    {
        get
        {
            return (Geometry)GetValue(HandleGreenCyanProperty);
        }
        set
        {
            SetValue(HandleGreenCyanProperty, value);
        }
    }

    public Geometry HandleCyanBlue
    {
        get
        {
            return (Geometry)GetValue(HandleCyanBlueProperty);
        }
        set
        {
            SetValue(HandleCyanBlueProperty, value);
        }
    }

    public Geometry HandleBlueMagenta
    {
        get
        {
            return (Geometry)GetValue(HandleBlueMagentaProperty);
        }
        set
        {
            SetValue(HandleBlueMagentaProperty, value);
        }
    }

    public double ValueRed
    {
        get
        {
            return (double)GetValue(ValueRedProperty);
        }
        set
        {
            SetValue(ValueRedProperty, value);
        }
    }

    public double ValueYellow
    {
        get
        {
            return (double)GetValue(ValueYellowProperty);
        }
        set
        {
            SetValue(ValueYellowProperty, value);
        }
    }

    public double ValueGreen
    {
        get
        {
            return (double)GetValue(ValueGreenProperty);
        }
        set
        {
            SetValue(ValueGreenProperty, value);
        }
    }

    public double ValueCyan
    {
        get
        {
            return (double)GetValue(ValueCyanProperty);
        }
        set
        {
            SetValue(ValueCyanProperty, value);
        }
    }

    public double ValueBlue
    {
        get
        {
            return (double)GetValue(ValueBlueProperty);
        }
        set
        {
            SetValue(ValueBlueProperty, value);
        }
    }

    public double ValueMagenta
    {
        get
        {
            return (double)GetValue(ValueMagentaProperty);
        }
        set
        {
            SetValue(ValueMagentaProperty, value);
        }
    }

    public Geometry GeometryMagentaRed
    {
        get
        {
            return (Geometry)GetValue(GeometryMagentaRedProperty);
        }
        set
        {
            SetValue(GeometryMagentaRedProperty, value);
        }
    }

    public Geometry GeometryRedYellow
    {
        get
        {
            return (Geometry)GetValue(GeometryRedYellowProperty);
        }
        set
        {
            SetValue(GeometryRedYellowProperty, value);
        }
    }

    public Geometry GeometryYellowGreen
    {
        get
        {
            return (Geometry)GetValue(GeometryYellowGreenProperty);
        }
        set
        {
            SetValue(GeometryYellowGreenProperty, value);
        }
    }

    public Geometry GeometryGreenCyan
    {
        get
        {
            return (Geometry)GetValue(GeometryGreenCyanProperty);
        }
        set
        {
            SetValue(GeometryGreenCyanProperty, value);
        }
    }

    public Geometry GeometryCyanBlue
    {
        get
        {
            return (Geometry)GetValue(GeometryCyanBlueProperty);
        }
        set
        {
            SetValue(GeometryCyanBlueProperty, value);
        }
    }

    public Geometry GeometryBlueMagenta
    {
        get
        {
            return (Geometry)GetValue(GeometryBlueMagentaProperty);
        }
        set
        {
            SetValue(GeometryBlueMagentaProperty, value);
        }
    }

    public double Smoothness
    {
        get
        {
            return (double)GetValue(SmoothnessProperty);
        }
        set
        {
            SetValue(SmoothnessProperty, value);
        }
    }

    /// <summary>
    /// Looks up the default style by this type, so a theme style supplies the template that must
    /// contain the Grid part.
    /// </summary>
    static HueCircleControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HueCircleControl), new FrameworkPropertyMetadata(typeof(HueCircleControl)));
    }

    /// <summary>
    /// Returns the signed shortest rotation from angle2 to angle1. For inputs in -360..360 the
    /// result lies in (-180, 180]. Negative inputs get one 360 added first, which covers GetAngle
    /// results. Example: angle1 = 10 and angle2 = 350 gives -340, raised to 20; angle1 = 350 and
    /// angle2 = 10 gives 340, lowered to -20.
    /// </summary>
    private double angleDifference(double angle1, double angle2)
    {
        if (angle1 < 0.0)
        {
            angle1 += 360.0;
        }

        if (angle2 < 0.0)
        {
            angle2 += 360.0;
        }

        double difference = angle1 - angle2;
        if (difference <= -180.0)
        {
            difference += 360.0;
        }
        else if (difference > 180.0)
        {
            difference -= 360.0;
        }

        return difference;
    }

    /// <summary>
    /// Moves angle toward blendAngle the shorter way by blendFactor, then wraps once into 0..360.
    /// With the defaults, blend(330, 30, 0.5) adds half of the 60-degree gap and reaches exactly
    /// 360. That value is kept, because only values above 360 are reduced. OnPositionChanged uses
    /// factor 0.5 to place each hue's stop midway between its boundaries.
    /// </summary>
    private double blend(double angle, double blendAngle, double blendFactor)
    {
        double blended = angle + angleDifference(blendAngle, angle) * blendFactor;
        if (blended < 0.0)
        {
            blended += 360.0;
        }
        else if (blended > 360.0)
        {
            blended -= 360.0;
        }

        return blended;
    }

    /// <summary>
    /// Detaches the size handler from any previous grid before taking the new one, so a reapplied
    /// template doesn't leave the old grid repainting this control. If the template has no Grid,
    /// grid becomes null, and buildBackground and OnPositionChanged then do nothing.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (grid != null)
        {
            grid.SizeChanged -= handleGridSizeChanged;
        }

        grid = GetTemplateChild("Grid") as Grid;
        if (grid != null)
        {
            grid.SizeChanged += handleGridSizeChanged;
        }
    }

    /// <summary>
    /// Repaints the colour wheel at one bitmap pixel per device-independent unit (96 dpi), then
    /// rebuilds the geometries. center and radius are updated before the size check. A zero-size
    /// grid therefore sets them to that size but keeps the old bitmap and geometries in place.
    /// </summary>
    private unsafe void buildBackground()
    {
        if (grid == null)
        {
            return;
        }

        center = new Point(grid.ActualWidth * 0.5, grid.ActualHeight * 0.5);
        radius = Math.Min(center.X, center.Y);
        if (grid.ActualWidth <= 0.0 || grid.ActualHeight <= 0.0)
        {
            return;
        }

        // Ceiling makes sure fractional layout sizes are fully covered. Pixels beyond the circle
        // still get colour, at full saturation.
        bitmap = new WriteableBitmap((int)Math.Ceiling(grid.ActualWidth), (int)Math.Ceiling(grid.ActualHeight), 96.0, 96.0, PixelFormats.Bgra32, null);
        bitmap.Lock();
        for (int i = 0; i < bitmap.PixelHeight; i++)
        {
            // Each row starts at BackBuffer plus its stride, and the stride may be wider than the
            // row's pixel bytes, so the row pointer is recomputed for every row rather than
            // carried on.
            byte* pBuff = (byte*)(bitmap.BackBuffer + i * bitmap.BackBufferStride);
            for (int j = 0; j < bitmap.PixelWidth; j++)
            {
                // Sampling at the pixel centre (+0.5) keeps the wheel symmetric about center.
                Vector v = new Point(j + 0.5, i + 0.5) - center;
                // Atan2 in screen coordinates (Y pointing down) makes hue grow clockwise from the
                // positive X axis. getDirection uses the same convention, so a handle at angle d
                // lies over hue d / 360. Dividing by a full turn gives a fraction from -0.5 to
                // 0.5, and negative fractions are shifted up by one.
                double hue = Math.Atan2(v.Y, v.X) / (Math.PI * 2.0);
                if (hue < 0.0)
                {
                    hue += 1.0;
                }

                // Lightness stays at 0.5. The saturation of 0.5 set here is replaced on the next
                // line by the distance from center as a fraction of radius, capped at 1. For
                // example, a pixel a quarter of the way out gets 0.25.
                HSL hsl = new HSL((float)hue, 0.5f, 0.5f);
                float distance = (float)v.Length;
                hsl.Saturation = ((distance > radius) ? 1f : (distance / (float)radius));
                RGB rGB = new RGB(1f, 1f, 1f);
                ColorUtility.HlsToRgb(hsl, ref rGB);
                // The float channels are passed as scRGB with full alpha. The resulting bytes are
                // then written in B, G, R, A order to match Bgra32.
                Color color = Color.FromScRgb(1f, rGB.Red, rGB.Green, rGB.Blue);
                *pBuff++ = color.B;
                *pBuff++ = color.G;
                *pBuff++ = color.R;
                *pBuff++ = color.A;
            }
        }

        // Marking the whole bitmap dirty before Unlock makes the new back-buffer contents show.
        bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
        bitmap.Unlock();
        base.Background = new ImageBrush(bitmap);
        // Center and radius may have changed, so every geometry is rebuilt to match the new size.
        OnPositionChanged(0.0, 0.0);
    }

    private void handleGridSizeChanged(object sender, SizeChangedEventArgs e)
    {
        buildBackground();
    }

    /// <summary>
    /// Returns the point on the rim at the given degree, which is where a handle's end circle is
    /// drawn and hit-tested.
    /// </summary>
    private Point getPoint(double degree)
    {
        return center + radius * getDirection(degree);
    }

    /// <summary>
    /// Returns the index of the first handle whose rim point lies within 9 units of point. Handles
    /// are tested in the fixed order 0 to 5, so where handles overlap the lower index wins. Returns
    /// -1 if no handle is hit.
    /// </summary>
    private int mouseCheck(Point point)
    {
        int result = -1;
        int hitRadius = 9;
        if ((point - getPoint(PositionMagentaRed)).Length < hitRadius)
        {
            result = 0;
        }
        else if ((point - getPoint(PositionRedYellow)).Length < hitRadius)
        {
            result = 1;
        }
        else if ((point - getPoint(PositionYellowGreen)).Length < hitRadius)
        {
            result = 2;
        }
        else if ((point - getPoint(PositionGreenCyan)).Length < hitRadius)
        {
            result = 3;
        }
        else if ((point - getPoint(PositionCyanBlue)).Length < hitRadius)
        {
            result = 4;
        }
        else if ((point - getPoint(PositionBlueMagenta)).Length < hitRadius)
        {
            result = 5;
        }

        return result;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // The six positions are snapshotted on every press, even one that misses.
        Point point = (startPoint = e.GetPosition(grid));
        startPositions = new double[6] { PositionMagentaRed, PositionRedYellow, PositionYellowGreen, PositionGreenCyan, PositionCyanBlue, PositionBlueMagenta };
        mouseHandle = mouseCheck(point);
        if (mouseHandle != -1)
        {
            // Capture is taken only on a hit, so pointer moves outside the control keep driving
            // the drag until the button is released.
            CaptureMouse();
        }

        base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        e.GetPosition(grid);
        // Only a press that hit a handle has capture to release. Clearing mouseHandle stops
        // OnMouseMove from dragging.
        if (mouseHandle != -1)
        {
            ReleaseMouseCapture();
            mouseHandle = -1;
        }

        base.OnMouseLeftButtonUp(e);
    }

    /// <summary>
    /// Returns the angle of point around center in degrees, in the range -180 to 180, using the
    /// screen Y-down convention. The constant converts radians to degrees.
    /// </summary>
    public double GetAngle(Point point, Point center)
    {
        return Math.Atan2(point.Y - center.Y, point.X - center.X) / 0.017453292519943295;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Point point = e.GetPosition(grid);
        if (mouseHandle != -1)
        {
            base.Cursor = Cursors.Hand;
            // The new position is the start value plus the signed rotation of the pointer around
            // center since the press. Grabbing a handle slightly off its rim point therefore
            // causes no jump.
            double angle = GetAngle(startPoint, center);
            double newPosition = startPositions[mouseHandle] + angleDifference(GetAngle(point, center), angle);
            double maxTravel = 25.0;
            // Default angle of the dragged handle: index 0 gives 330, index 1 gives 390 % 360 =
            // 30, then 90, 150, 210 and 270 for indexes 2 to 5. These match the property defaults.
            double defaultPosition = (mouseHandle * 60.0 + 330.0) % 360.0;
            // Shifts the candidate by a full turn when it is more than 180 degrees from that
            // default, so the clamp below compares on the same side of 0/360. For example, a
            // handle 0 candidate of 10 becomes 370 and clamps to 355. Without the shift it would
            // clamp to 305.
            if (newPosition < defaultPosition - 180.0)
            {
                newPosition += 360.0;
            }
            else if (newPosition > defaultPosition + 180.0)
            {
                newPosition -= 360.0;
            }

            // Each handle is clamped to 25 degrees on either side of its default. Neighbours start
            // 60 apart, so dragging leaves a gap of at least 10 degrees and they can't cross.
            if (mouseHandle == 0)
            {
                PositionMagentaRed = Math.Max(330.0 - maxTravel, Math.Min(330.0 + maxTravel, newPosition));
            }
            else if (mouseHandle == 1)
            {
                PositionRedYellow = Math.Max(30.0 - maxTravel, Math.Min(30.0 + maxTravel, newPosition));
            }
            else if (mouseHandle == 2)
            {
                PositionYellowGreen = Math.Max(90.0 - maxTravel, Math.Min(90.0 + maxTravel, newPosition));
            }
            else if (mouseHandle == 3)
            {
                PositionGreenCyan = Math.Max(150.0 - maxTravel, Math.Min(150.0 + maxTravel, newPosition));
            }
            else if (mouseHandle == 4)
            {
                PositionCyanBlue = Math.Max(210.0 - maxTravel, Math.Min(210.0 + maxTravel, newPosition));
            }
            else if (mouseHandle == 5)
            {
                PositionBlueMagenta = Math.Max(270.0 - maxTravel, Math.Min(270.0 + maxTravel, newPosition));
            }
        }
        else
        {
            // Without a drag, the hand cursor only marks hovering over a handle. Null clears the
            // local cursor.
            base.Cursor = ((mouseCheck(point) != -1) ? Cursors.Hand : null);
        }

        base.OnMouseMove(e);
    }

    /// <summary>
    /// Routes all six Position properties to the instance method that rebuilds the geometries.
    /// </summary>
    private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HueCircleControl)d).OnPositionChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Any Value change repaints the bitmap too, because buildBackground ends by rebuilding the
    /// geometries that draw the value curve.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HueCircleControl)d).buildBackground();
    }

    /// <summary>
    /// Returns the unit vector for an angle in degrees. Y points down, so increasing angles run
    /// clockwise on screen.
    /// </summary>
    private Vector getDirection(double degree)
    {
        degree *= 0.017453292519943295;
        return new Vector(Math.Cos(degree), Math.Sin(degree));
    }

    private Geometry createArc(Point center, double radius, double startDegree, double endDegree)
    {
        StreamGeometry streamGeometry = new StreamGeometry();
        StreamGeometryContext streamGeometryContext = streamGeometry.Open();
        try
        {
            streamGeometryContext.BeginFigure(center, isFilled: true, isClosed: false);
            Point startPoint = center + radius * getDirection(startDegree);
            Point endPoint = center + radius * getDirection(endDegree);
            streamGeometryContext.LineTo(startPoint, isStroked: true, isSmoothJoin: true);
            streamGeometryContext.ArcTo(endPoint, new Size(radius, radius), Math.Abs(endDegree - startDegree), isLargeArc: false, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
        }
        finally
        {
            ((IDisposable)streamGeometryContext)?.Dispose();
        }

        PathGeometry pathGeometry = new PathGeometry();
        pathGeometry.AddGeometry(streamGeometry);
        pathGeometry.AddGeometry(new EllipseGeometry(center + radius * getDirection(startDegree), 5.0, 5.0));
        return pathGeometry;
    }

    /// <summary>
    /// Builds a handle shape: a spoke from center that stops 5 units short of the rim, plus a
    /// circle of radius 5 centred on the rim point. The spoke therefore ends at the circle's inner
    /// edge.
    /// </summary>
    private Geometry createHandle(double angle)
    {
        Vector vector = getDirection(angle);
        PathGeometry pathGeometry = new PathGeometry();
        pathGeometry.AddGeometry(new LineGeometry(center, center + vector * (radius - 5.0)));
        pathGeometry.AddGeometry(new EllipseGeometry(center + vector * radius, 5.0, 5.0));
        return pathGeometry;
    }

    /// <summary>
    /// Computes the cubic 3x^2 - 2x^3, clamped to 0 below 0 and to 1 above 1, with zero slope at
    /// both ends. Example: x = 0.25 gives 0.1875 - 0.03125 = 0.15625, against 0.25 for linear
    /// interpolation.
    /// </summary>
    public double Smoothstep(double x)
    {
        if (x < 0.0)
        {
            return 0.0;
        }

        if (x > 1.0)
        {
            return 1.0;
        }

        double xSquared = x * x;
        return -2.0 * (x * xSquared) + 3.0 * xSquared;
    }

    /// <summary>
    /// Rebuilds all output geometries from the current positions, values, Smoothness, center and
    /// radius. Does nothing until a template grid exists.
    /// </summary>
    protected virtual void OnPositionChanged(double oldValue, double newValue)
    {
        if (grid == null)
        {
            return;
        }

        RedGeometry = createHandle(PositionMagentaRed);
        YellowGeometry = createHandle(PositionRedYellow);
        GreenGeometry = createHandle(PositionYellowGreen);
        CyanGeometry = createHandle(PositionGreenCyan);
        BlueGeometry = createHandle(PositionCyanBlue);
        MagentaGeometry = createHandle(PositionBlueMagenta);
        PathGeometry pathGeometry = new PathGeometry();
        pathGeometry.AddGeometry(new EllipseGeometry(center, radius * 0.8, radius * 0.8));
        pathGeometry.AddGeometry(new EllipseGeometry(center, radius * 0.6, radius * 0.6));
        pathGeometry.AddGeometry(new EllipseGeometry(center, radius * 0.4, radius * 0.4));
        pathGeometry.AddGeometry(new EllipseGeometry(center, radius * 0.2, radius * 0.2));
        StreamGeometry streamGeometry = new StreamGeometry();
        new StreamGeometry();
        // Creates one stop per hue at the midpoint between that hue's two boundaries, carrying the
        // hue's value. With the defaults the angles are 360 (red), 60, 120, 180, 240 and 300, so
        // sorting puts red last.
        List<Stop> stops = new List<Stop>
        {
            new Stop
            {
                Angle = blend(PositionMagentaRed, PositionRedYellow, 0.5),
                Value = ValueRed
            },
            new Stop
            {
                Angle = blend(PositionRedYellow, PositionYellowGreen, 0.5),
                Value = ValueYellow
            },
            new Stop
            {
                Angle = blend(PositionYellowGreen, PositionGreenCyan, 0.5),
                Value = ValueGreen
            },
            new Stop
            {
                Angle = blend(PositionGreenCyan, PositionCyanBlue, 0.5),
                Value = ValueCyan
            },
            new Stop
            {
                Angle = blend(PositionCyanBlue, PositionBlueMagenta, 0.5),
                Value = ValueBlue
            },
            new Stop
            {
                Angle = blend(PositionBlueMagenta, PositionMagentaRed, 0.5),
                Value = ValueMagenta
            }
        }.OrderBy((Stop i) => i.Angle).ToList();
        // Pads the sorted list with the last stop moved one turn back and the first stop moved one
        // turn forward, so each degree from 0 to 360 has a stop on either side. With the defaults
        // the list becomes 0 (red), 60, 120, 180, 240, 300, 360 (red) and 420 (yellow).
        stops.Insert(0, new Stop
        {
            Angle = stops.Last().Angle - 360.0,
            Value = stops.Last().Value
        });
        // stops[1] is read after the insert above, so it is the original first stop rather than
        // the padding.
        stops.Add(new Stop
        {
            Angle = stops[1].Angle + 360.0,
            Value = stops[1].Value
        });
        List<double> values = new List<double>();
        // Samples the curve at each whole degree from 0 to 360.
        for (int i = 0; i <= 360; i++)
        {
            double degree = i;
            int j = 0;
            // Finds the first segment whose upper stop is at or past the degree. The padding keeps
            // this search within the list.
            for (; j < stops.Count && !(degree <= stops[j + 1].Angle); j++)
            {
            }

            int index = j + 1;
            // Gives the position within the segment: 0 at the lower stop and 1 at the upper. For
            // example, degree 15 between stops at 0 and 60 gives 0.25, and smoothstep turns that
            // into 0.15625. With Smoothness 1, the value then moves 15.6% of the way from red's
            // value toward yellow's.
            double fraction = (degree - stops[j].Angle) / (stops[index].Angle - stops[j].Angle);
            double smoothFraction = Smoothstep(fraction);
            double weight = fraction + (smoothFraction - fraction) * Smoothness;
            values.Add(stops[j].Value + (stops[index].Value - stops[j].Value) * weight);
        }

        StreamGeometryContext streamGeometryContext = streamGeometry.Open();
        try
        {
            List<Point> points = new List<Point>();
            // Builds curve points for degrees 0 to 359, each at a distance of radius * (value *
            // 0.5 + 0.5) from center. The figure is closed, so the last point joins back to degree
            // 0.
            points.Add(center + radius * (values[0] * 0.5 + 0.5) * getDirection(0.0));
            for (int i = 1; i < 360; i++)
            {
                points.Add(center + radius * (values[i] * 0.5 + 0.5) * getDirection(i));
            }

            streamGeometryContext.BeginFigure(points[0], isFilled: false, isClosed: true);
            // The first point starts the figure, so it is removed before the remaining points are
            // added as one polyline.
            points.RemoveAt(0);
            streamGeometryContext.PolyLineTo(points, isStroked: true, isSmoothJoin: true);
        }
        finally
        {
            ((IDisposable)streamGeometryContext)?.Dispose();
        }

        // The guide rings, the value curve and the full-radius disc are published together, after
        // the curve is built.
        GuideGeometry = pathGeometry;
        HexGeometry = streamGeometry;
        BackgroundGeometry = new EllipseGeometry(center, radius, radius);
    }

    /// <summary>
    /// Routes Smoothness changes to the instance handler.
    /// </summary>
    private static void OnSmoothnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HueCircleControl)d).OnSmoothnessChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnSmoothnessChanged(double oldValue, double newValue)
    {
        // Smoothness only shapes the value curve, but this runs the full buildBackground, which
        // repaints the bitmap before rebuilding the geometries.
        buildBackground();
    }
}
