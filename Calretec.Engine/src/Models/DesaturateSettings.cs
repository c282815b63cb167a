/*
 * Stores the parameters of a desaturation effect: a style, gradient start and end points, a center
 * with radii and angle, a feather, an optional geometry string and a list of strokes. Additions
 * and removals in the stroke list go out through the CollectionChanged event as one detailed
 * record per item. Property changes on a stroke are raised again under an indexed name.
 * OnResetCore, IsDefault and the field initializers share one set of default values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Imaging;

namespace Calretec.Engine.Models;

public class DesaturateSettings : SettingsBase
{
    public DesaturateSettings()
    {
        strokes = new ObservableCollection<StrokeInfo>();

        Strokes.CollectionChanged += OnStrokesCollectionChanged;
    }

    /// <summary>
    /// Raised once for each stroke reported, with the stroke list name, the index and the old or
    /// new item.
    /// </summary>
    public event DetailedCollectionChangedEventHandler CollectionChanged;

    void OnStrokesCollectionChanged(object? @object, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action)
        {
            // Only the first new item is reported, which matches the single-item Add that
            // ObservableCollection raises for both Add and Insert.
            case NotifyCollectionChangedAction.Add:
                if (null != CollectionChanged)
                    CollectionChanged(this, new DetailedCollectionChangedEventArgs(nameof(Strokes), args.NewStartingIndex, null,
                        args.NewItems[0]));
                break;

            case NotifyCollectionChangedAction.Remove:
                if (null != CollectionChanged)
                    CollectionChanged(this, new DetailedCollectionChangedEventArgs(nameof(Strokes), args.OldStartingIndex,
                        args.OldItems[0], null));
                break;

            // Reports each old item as a separate removal, walking from the last index down; three
            // old items starting at index 0 give indexes 2, 1 and 0.
            case NotifyCollectionChangedAction.Reset:
                if (null != CollectionChanged && args.OldItems != null)
                {
                    int count = args.OldItems.Count;
                    while (count-- > 0) CollectionChanged(this, new DetailedCollectionChangedEventArgs(nameof(Strokes), args.OldStartingIndex + count, args.OldItems[count], null));
                }
                break;

            // Move and Replace end here with an exception, before any handler is attached or
            // detached.
            default: throw new NotImplementedException("Reserve method for future implementation.");
        }

        // Handlers are rewired only after the event has gone out. foreach casts each item to
        // NotificationObject and throws for any other type.
        if (args.OldItems != null)
        {
            foreach (NotificationObject child in args.OldItems) child.PropertyChanged -= OnChildPropertyChanged;
        }
        if (args.NewItems != null)
        {
            foreach (NotificationObject child in args.NewItems) child.PropertyChanged += OnChildPropertyChanged;
        }
    }

    void OnChildPropertyChanged(object? @object, PropertyChangedEventArgs args)
    {
        // The sender is cast before the arguments are checked, so a sender that is not a
        // StrokeInfo throws even for a plain change notice.
        var info = (StrokeInfo) @object!;

        if (args is not DetailedPropertyChangedEventArgs detailed) return;

        // A change of property P on the third stroke is raised as Strokes[2].P.
        string name = $"{nameof(Strokes)}[{Strokes.IndexOf(info)}].{args.PropertyName}";

        RaisePropertyChanged(detailed.OldValue, detailed.NewValue, name);
    }

    /// <summary>
    /// Counts as no effect when the style is Global, or when Saturation equals 0 exactly.
    /// </summary>
    public override bool IsIdentity => Style == DesaturateStyle.Global || Saturation == 0;

    /// <summary>
    /// Compares with IsClose against the same constants used by OnResetCore and the field
    /// initializers, so a new default has to be changed in all three places. Strokes, RadiusX,
    /// RadiusY, Angle, Geometry and FillRule are not compared.
    /// </summary>
    public override bool IsDefault => Style == DesaturateStyle.Global &&
                                     StartPoint.IsClose(new Point(0.5, 0.75)) &&
                                     EndPoint.IsClose(new Point(0.5, 0.25)) &&
                                     Center.IsClose(new Point(0.5, 0.5)) &&
                                     radius.IsClose(0.25) &&
                                     midPoint.IsClose(0.5) &&
                                     feather.IsClose(0.5) &&
                                     saturation.IsClose(-1);

    protected override void OnResetCore()
    {
        // Strokes are cleared first. Each property setter then raises its own change, and
        // base.OnResetCore runs last, after all the values are set.
        Strokes.Clear();
        Style = DesaturateStyle.Global;
        StartPoint = new Point(0.5, 0.75);
        EndPoint = new Point(0.5, 0.25);
        Center = new Point(0.5, 0.5);
        Saturation = -1;
        Radius = 0.25;
        Feather = 0.5;
        MidPoint = 0.5;

        base.OnResetCore();
    }

    DesaturateStyle style;
    public DesaturateStyle Style
    {
        get => style;
        set => SetAndRaisePropertyChanged(ref style, value, nameof(Style));
    }

    Point startPoint = new Point(0.5, 0.75);
    public Point StartPoint
    {
        get => startPoint;
        set => SetAndRaisePropertyChanged(ref startPoint, value, nameof(StartPoint));
    }

    Point endPoint = new Point(0.5, 0.25);
    public Point EndPoint
    {
        get => endPoint;
        set => SetAndRaisePropertyChanged(ref endPoint, value, nameof(EndPoint));
    }

    double midPoint = 0.5;
    public double MidPoint
    {
        get => midPoint;
        set => SetAndRaisePropertyChanged(ref midPoint, value, nameof(MidPoint));
    }

    Point center = new Point(0.5, 0.5);
    public Point Center
    {
        get => center;
        set => SetAndRaisePropertyChanged(ref center, value, nameof(Center));
    }

    double radius = 0.25;
    public double Radius
    {
        get => radius;
        set => SetAndRaisePropertyChanged(ref radius, value, nameof(Radius));
    }

    double radiusX = 0.25;
    public double RadiusX
    {
        get => radiusX;
        set => SetAndRaisePropertyChanged(ref radiusX, value, nameof(RadiusX));
    }

    double radiusY = 0.25;
    public double RadiusY
    {
        get => radiusY;
        set => SetAndRaisePropertyChanged(ref radiusY, value, nameof(RadiusY));
    }

    double angle;
    public double Angle
    {
        get => angle;
        set => SetAndRaisePropertyChanged(ref angle, value, nameof(Angle));
    }

    double feather = 0.5;
    public double Feather
    {
        get => feather;
        set => SetAndRaisePropertyChanged(ref feather, value, nameof(Feather));
    }

    string? geometry;
    public string? Geometry
    {
        get => geometry;
        set => SetAndRaisePropertyChanged(ref geometry, value, nameof(Geometry));
    }

    FillRule fillRule = FillRule.Nonzero;
    public FillRule FillRule
    {
        get => fillRule;
        set => SetAndRaisePropertyChanged(ref fillRule, value, nameof(FillRule));
    }

    readonly ObservableCollection<StrokeInfo> strokes;
    public ObservableCollection<StrokeInfo> Strokes => strokes;

    /// <summary>
    /// The default strength is -1, and both IsDefault and OnResetCore expect that value.
    /// </summary>
    double saturation = -1;
    public double Saturation
    {
        get => saturation;
        set => SetAndRaisePropertyChanged(ref saturation, value, nameof(Saturation));
    }
}
