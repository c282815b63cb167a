/*
 * Holds crop and rotation state: a crop rectangle, a free angle, an integer Rotate value, an
 * aspect ratio and a constrained flag, plus the source pixel size. The pixel size and Aspect are
 * marked JsonIgnore. Reset and IsDefault both use the rectangle (0,0,1,1) as their starting point.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;

namespace Calretec.Engine.Models;

public class CropSettings : SettingsBase
{
    /// <summary>
    /// Plain fields with no change notification, so setting them raises no event, and reset leaves
    /// them alone.
    /// </summary>
    internal int originWidth, originHeight;

    /// <summary>Pixel size of the source image, set by the view model when the image loads.</summary>
    [JsonIgnore]
    public int OriginalWidth { get => originWidth; set => originWidth = value; }

    [JsonIgnore]
    public int OriginalHeight { get => originHeight; set => originHeight = value; }

    public CropSettings() { }

    bool constrained = true;
    Rect cropRect = new Rect(0, 0, 1, 1);
    double angle;
    int rotate;
    Rational aspect;

    public double Angle
    {
        get => angle;
        set => SetAndRaisePropertyChanged(ref angle, value, nameof(Angle));
    }

    public bool Constrained
    {
        get => constrained;
        set => SetAndRaisePropertyChanged(ref constrained, value, nameof(Constrained));
    }

    public int Rotate
    {
        get => rotate;
        set => SetAndRaisePropertyChanged(ref rotate, value, nameof(Rotate));
    }

    [JsonIgnore]
    public Rational Aspect
    {
        get => aspect;
        set => SetAndRaisePropertyChanged(ref aspect, value, nameof(Aspect));
    }

    public Rect CropRect
    {
        get => cropRect;
        set => SetAndRaisePropertyChanged(ref cropRect, value, nameof(CropRect));
    }

    /// <summary>
    /// Only Angle, CropRect and Rotate go back to their starting values; Constrained and Aspect are
    /// kept.
    /// </summary>
    protected override void OnResetCore()
    {
        Angle = 0;
        CropRect = new Rect(0, 0, 1, 1);
        Rotate = 0;
    }

    /// <summary>
    /// Rotate counts as default when its low two bits are zero, so 0, 4 and -4 qualify while 1 or 6
    /// do not. CropRect is compared with IsClose, not exact equality.
    /// </summary>
    public override bool IsDefault => Angle.IsZero() && CropRect.IsClose(new Rect(0, 0, 1, 1)) && ((Rotate & 0x3) == 0);
}
