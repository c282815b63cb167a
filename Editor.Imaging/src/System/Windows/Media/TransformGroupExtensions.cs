/*
 * Treats a TransformGroup as a fixed four-slot layout of scale, skew, rotate and translate
 * children, and reads or writes their properties through extension methods. InitCanonical builds
 * that layout by replacing all children. IsCanonical checks the layout, including that the scale,
 * skew and rotate children share one center. The setters and getters index the children by the
 * slot constants and cast with as, so they need the layout; on any other group they throw rather
 * than return a default. The center getters read only the scale child, which agrees with the other
 * two while centers are written through SetCenter, SetCenterX or SetCenterY.
 */
using System.Windows.Media;

namespace System.Windows.Media;

public static class TransformGroupExtensions
{

    /// <summary>
    /// Slot positions follow the order in which InitCanonical adds the children. A TransformGroup
    /// applies its children in collection order, so scale is applied first and translate last.
    /// </summary>
    public static readonly int ScaleIndex = 0;
    public static readonly int SkewIndex = 1;
    public static readonly int RotateIndex = 2;
    public static readonly int TranslateIndex = 3;

    /// <summary>
    /// IsCanonical requires exactly this many children, and TransformHelper's group conversion uses
    /// the same count to recognise the layout.
    /// </summary>
    public static readonly int TransformCount = 4;

    public static bool IsCanonical(this TransformGroup t)
    {
        // Count is tested first and && short-circuits, so the indexers never run on a shorter
        // group. The is tests come before the casts, so no cast can fail. Translate has no center,
        // so only three centers are compared, with exact double equality.
        return
            (t.Children.Count == TransformCount) &&
            (t.Children[ScaleIndex] is ScaleTransform) &&
            (t.Children[SkewIndex] is SkewTransform) &&
            (t.Children[RotateIndex] is RotateTransform) &&
            (t.Children[TranslateIndex] is TranslateTransform) &&
            (((ScaleTransform)t.Children[ScaleIndex]).CenterX == ((SkewTransform)t.Children[SkewIndex]).CenterX) &&
            (((ScaleTransform)t.Children[ScaleIndex]).CenterX == ((RotateTransform)t.Children[RotateIndex]).CenterX) &&
            (((ScaleTransform)t.Children[ScaleIndex]).CenterY == ((SkewTransform)t.Children[SkewIndex]).CenterY) &&
            (((ScaleTransform)t.Children[ScaleIndex]).CenterY == ((RotateTransform)t.Children[RotateIndex]).CenterY);
    }

    public static void InitCanonical(this TransformGroup t)
    {
        // Clearing first discards any existing children, whatever their type or count. The new
        // transforms start as identities with every center at 0,0.
        t.Children.Clear();
        t.Children.Add(new ScaleTransform());
        t.Children.Add(new SkewTransform());
        t.Children.Add(new RotateTransform());
        t.Children.Add(new TranslateTransform());
    }

    // Set Properties

    public static void SetCenterX(this TransformGroup t, double centerX)
    {
        (t.Children[ScaleIndex] as ScaleTransform).CenterX = centerX;
        (t.Children[SkewIndex] as SkewTransform).CenterX = centerX;
        (t.Children[RotateIndex] as RotateTransform).CenterX = centerX;
    }
    /// <summary>
    /// The same value goes to all three centered slots so the shared-center rule in IsCanonical
    /// keeps holding; the translate slot has no center and is left alone.
    /// </summary>
    public static void SetCenterY(this TransformGroup t, double centerY)
    {
        (t.Children[ScaleIndex] as ScaleTransform).CenterY = centerY;
        (t.Children[SkewIndex] as SkewTransform).CenterY = centerY;
        (t.Children[RotateIndex] as RotateTransform).CenterY = centerY;
    }
    /// <summary>
    /// For example, center (10, 20) gives CenterX 10 and CenterY 20 on the scale, skew and rotate
    /// children.
    /// </summary>
    public static void SetCenter(this TransformGroup t, Point center)
    {
        t.SetCenterX(center.X);
        t.SetCenterY(center.Y);
    }

    public static void SetScaleX(this TransformGroup t, double scaleX)
    {
        (t.Children[ScaleIndex] as ScaleTransform).ScaleX = scaleX;
    }
    public static void SetScaleY(this TransformGroup t, double scaleY)
    {
        (t.Children[ScaleIndex] as ScaleTransform).ScaleY = scaleY;
    }
    public static void SetScale(this TransformGroup t, Point scale)
    {
        t.SetScaleX(scale.X);
        t.SetScaleY(scale.Y);
    }

    public static void SetSkewX(this TransformGroup t, double skewX)
    {
        (t.Children[SkewIndex] as SkewTransform).AngleX = skewX;
    }
    public static void SetSkewY(this TransformGroup t, double skewY)
    {
        (t.Children[SkewIndex] as SkewTransform).AngleY = skewY;
    }
    /// <summary>
    /// The Point's X and Y are the two skew angles in degrees, not coordinates.
    /// </summary>
    public static void SetSkew(this TransformGroup t, Point skew)
    {
        (t.Children[SkewIndex] as SkewTransform).AngleX = skew.X;
        (t.Children[SkewIndex] as SkewTransform).AngleY = skew.Y;
    }

    public static void SetTranslateX(this TransformGroup t, double translateX)
    {
        (t.Children[TranslateIndex] as TranslateTransform).X = translateX;
    }
    public static void SetTranslateY(this TransformGroup t, double translateY)
    {
        (t.Children[TranslateIndex] as TranslateTransform).Y = translateY;
    }
    public static void SetTranslate(this TransformGroup t, Point translate)
    {
        (t.Children[TranslateIndex] as TranslateTransform).X = translate.X;
        (t.Children[TranslateIndex] as TranslateTransform).Y = translate.Y;
    }

    /// <summary>
    /// The angle is in degrees and turns about the shared center set on the rotate slot.
    /// </summary>
    public static void SetRotation(this TransformGroup t, double angle)
    {
        (t.Children[RotateIndex] as RotateTransform).Angle = angle;
    }

    // Access Properties

    public static double GetCenterX(this TransformGroup t)
    {
        // Only the scale slot is read. The skew and rotate centers match it after InitCanonical or
        // SetCenter, but not if a child's center is changed directly.
        return (t.Children[ScaleIndex] as ScaleTransform).CenterX;
    }
    public static double GetCenterY(this TransformGroup t)
    {
        return (t.Children[ScaleIndex] as ScaleTransform).CenterY;
    }
    public static Point GetCenter(this TransformGroup t)
    {
        return new Point(t.GetCenterX(), t.GetCenterY());
    }

    public static double GetScaleX(this TransformGroup t)
    {
        return (t.Children[ScaleIndex] as ScaleTransform).ScaleX;
    }
    public static double GetScaleY(this TransformGroup t)
    {
        return (t.Children[ScaleIndex] as ScaleTransform).ScaleY;
    }
    public static Point GetScale(this TransformGroup t)
    {
        return new Point(t.GetScaleX(), t.GetScaleY());
    }

    public static double GetSkewX(this TransformGroup t)
    {
        return (t.Children[SkewIndex] as SkewTransform).AngleX;
    }
    public static double GetSkewY(this TransformGroup t)
    {
        return (t.Children[SkewIndex] as SkewTransform).AngleY;
    }
    /// <summary>
    /// Packs the two skew angles into a Point, mirroring the argument SetSkew takes.
    /// </summary>
    public static Point GetSkew(this TransformGroup t)
    {
        return new Point(t.GetSkewX(), t.GetSkewY());
    }

    public static double GetTranslateX(this TransformGroup t)
    {
        return (t.Children[TranslateIndex] as TranslateTransform).X;
    }
    public static double GetTranslateY(this TransformGroup t)
    {
        return (t.Children[TranslateIndex] as TranslateTransform).Y;
    }
    public static Point GetTranslate(this TransformGroup t)
    {
        return new Point(t.GetTranslateX(), t.GetTranslateY());
    }

    public static double GetRotation(this TransformGroup t)
    {
        return (t.Children[RotateIndex] as RotateTransform).Angle;
    }

}
