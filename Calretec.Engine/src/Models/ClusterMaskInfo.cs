/*
 * One cluster mask entry, an AdjustmentsLayerInfo with a Center point, an Opacity that defaults to
 * 1, a Lambda and a SigmaColor, each raising change notification. The two-argument constructor
 * writes the fields directly, so building an entry raises no notification.
 */
using Newtonsoft.Json;
using System.Windows;

namespace Calretec.Engine.Models;

public class ClusterMaskInfo : AdjustmentsLayerInfo
{
    private Point _center;
    private double _opacity = 1;
    private double _lambda;
    private double _sigmaColor;

    public ClusterMaskInfo()
    {
    }

    public ClusterMaskInfo(Point center, double opacity = 1)
    {
        _center = center;
        _opacity = opacity;
    }

    public Point Center { get => _center; set => SetAndRaisePropertyChanged(ref _center, value); }
    public double Opacity { get => _opacity; set => SetAndRaisePropertyChanged(ref _opacity, value); }
    public double Lambda { get => _lambda; set => SetAndRaisePropertyChanged(ref _lambda, value); }
    public double SigmaColor { get => _sigmaColor; set => SetAndRaisePropertyChanged(ref _sigmaColor, value); }
}
