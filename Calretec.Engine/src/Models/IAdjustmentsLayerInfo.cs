/*
 * Declares the readable and writable settings an adjustments layer exposes on top of ILayerInfo:
 * twelve double sliders and an InvertMask flag, implemented by AdjustmentsLayerInfo.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Calretec.Engine.Models
{
    public interface IAdjustmentsLayerInfo : ILayerInfo
    {
        double Exposure { get; set; }

        double Saturation { get; set; }

        double Contrast { get; set; }

        double Temperature { get; set; }

        double Brightness { get; set; }

        double Vibrance { get; set; }

        double Highlights { get; set; }

        double Shadows { get; set; }

        double Clarity { get; set; }

        double Blur { get; set; }

        double Hair { get; set; }

        double Sharpness { get; set; }

        bool InvertMask { get; set; }
    }
}
