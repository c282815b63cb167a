/*
 * Extends the layer view model contract with numeric adjustment settings and a mask-invert switch,
 * and implementers must raise property change notifications for them.
 */
using System.ComponentModel;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IAdjustmentsLayerInfoViewModel : ILayerInfoViewModel, INotifyPropertyChanged
        {
        double Temperature { get; set; }

        double Exposure { get; set; }

        double Brightness { get; set; }

        double Contrast { get; set; }

        double Blur { get; set; }

        double Clarity { get; set; }



        double Saturation { get; set; }

        double Sharpness { get; set; }

        double Vibrance { get; set; }

        double Shadows { get; set; }

        double Highlights { get; set; }

        bool InvertMask { get; set; }

    }
}
