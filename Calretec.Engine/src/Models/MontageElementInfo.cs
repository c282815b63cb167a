/*
 * Describes one element of a montage: size and translation are stored as fractions of the
 * background, while scale, rotation and opacity are plain values. GetRenderSize and
 * GetEffectiveRenderTransform turn those fractions into pixels for a given background, and the
 * transform also fits a foreground image inside the element's box. Text elements start with
 * default XAML for their content, background and border, taken from TextInfo.
 */
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Models;

public class MontageElementInfo : LayerInfo
{
    private double _angle;
    private double _translateX;
    private double _translateY;
    private double _width;
    private double _height;
    private string? _data;
    private VerticalAlignment _verticalAlignment;
    private string? _backgroundXaml;
    private string? _borderXaml;

    /// <summary>
    /// Scale and opacity default to 1, so a new element draws at full size and fully opaque.
    /// </summary>
    private double _scaleX = 1.0;
    private double _scaleY = 1.0;
    private double _opacity = 1.0;
    private Thickness _borderThickness = new(0.0);
    private Thickness _padding = new(0.0);
    private ShapeType _shapeType = ShapeType.Foreground;

    public MontageElementInfo()
    {
    }

    public MontageElementInfo(ShapeType shapeType)
    {
        ShapeType = shapeType;
        if (shapeType == ShapeType.Text)
        {
            _data = TextInfo.s_defaultXamlText;
            _backgroundXaml = TextInfo.s_BackgroundXaml;
            _borderXaml = TextInfo.s_BorderXaml;
        }
    }

    /// <summary>
    /// Data goes through its setter first; for a Text element, a null or empty payload is then
    /// replaced directly in the fields with the TextInfo defaults, with no further notification.
    /// </summary>
    public MontageElementInfo(ShapeType shapeType, string data)
    {
        ShapeType = shapeType;
        Data = data;
        if (shapeType == ShapeType.Text && string.IsNullOrEmpty(data))
        {
            _data = TextInfo.s_defaultXamlText;
            _backgroundXaml = TextInfo.s_BackgroundXaml;
            _borderXaml = TextInfo.s_BorderXaml;
        }
    }

    public double Angle
    {
        get => _angle;
        set => SetAndRaisePropertyChanged(ref _angle, value);
    }

    public double ScaleX
    {
        get => _scaleX;
        set => SetAndRaisePropertyChanged(ref _scaleX, value);
    }

    public double ScaleY
    {
        get => _scaleY;
        set => SetAndRaisePropertyChanged(ref _scaleY, value);
    }

    public double TranslateX
    {
        get => _translateX;
        set => SetAndRaisePropertyChanged(ref _translateX, value);
    }

    public double TranslateY
    {
        get => _translateY;
        set => SetAndRaisePropertyChanged(ref _translateY, value);
    }

    public double Width
    {
        get => _width;
        set => SetAndRaisePropertyChanged(ref _width, value);
    }

    public double Height
    {
        get => _height;
        set => SetAndRaisePropertyChanged(ref _height, value);
    }

    /// <summary>
    /// Width and Height are fractions: a Width of 0.25 on a 2000-pixel-wide size gives 500.
    /// </summary>
    public Size GetRenderSize(Int32Size size)
    {
        return new(Width * size.Width, Height * size.Height);
    }

    /// <summary>
    /// Fits the foreground into the element's box keeping its aspect ratio and centres it there,
    /// then applies the element's own transform. Example: a 1000x800 background with Width and
    /// Height of 0.5 gives a 500x400 box; a 1000x500 foreground gets scale min(0.5, 0.8) = 0.5,
    /// becomes 500x250, and shifts down by (400 - 250) / 2 = 75.
    /// </summary>
    public Matrix GetEffectiveRenderTransform(Int32Size backgroundSize, Int32Size foregroundSize)
    {
        double w = Width * backgroundSize.Width;
        double h = Height * backgroundSize.Height;

        double scale = Math.Min(w / foregroundSize.Width, h / foregroundSize.Height);
        double scaledWidth = foregroundSize.Width * scale;
        double scaledHeight = foregroundSize.Height * scale;

        double shiftX = (w - scaledWidth) * 0.5;
        double shiftY = (h - scaledHeight) * 0.5;

        Matrix foregroundScaleMatrix = new();
        foregroundScaleMatrix.Scale(scale, scale);
        foregroundScaleMatrix.Translate(shiftX, shiftY);

        Matrix renderMatrix = new CompositeTransform
        {
            TranslateX = TranslateX * backgroundSize.Width,
            TranslateY = TranslateY * backgroundSize.Height,
            ScaleX = ScaleX,
            ScaleY = ScaleY,
            Rotation = Angle
        }.Value;

        // Moving the box centre to the origin before the element transform, and back after it,
        // makes scale and rotation act about that centre rather than the top-left corner.
        Point center = new(w * 0.5, h * 0.5);
        renderMatrix.TranslatePrepend(-center.X, -center.Y);
        renderMatrix.Translate(center.X, center.Y);

        // With WPF matrices the left operand applies first, so the fit-and-centre step comes
        // before the element transform.
        return foregroundScaleMatrix * renderMatrix;
    }

    public ShapeType ShapeType { get => _shapeType; set => _shapeType = value; }

    public string? Data
    {
        get => _data;
        set => SetAndRaisePropertyChanged(ref _data, value);
    }

    public double Opacity
    {
        get => _opacity;
        set => SetAndRaisePropertyChanged(ref _opacity, value);
    }

    public VerticalAlignment VerticalAlignment
    {
        get => _verticalAlignment;
        set => SetAndRaisePropertyChanged(ref _verticalAlignment, value);
    }

    public Thickness BorderThickness
    {
        get => _borderThickness;
        set => SetAndRaisePropertyChanged(ref _borderThickness, value);
    }

    public Thickness Padding
    {
        get => _padding;
        set => SetAndRaisePropertyChanged(ref _padding, value);
    }

    public string? BackgroundXaml { get => _backgroundXaml; set => SetAndRaisePropertyChanged(ref _backgroundXaml, value); }

    public string? BorderXaml { get => _borderXaml; set => SetAndRaisePropertyChanged(ref _borderXaml, value); }
}
