/*
 * Holds tuning values: a bitmap channel choice, an alpha type, a radius, a factor, color smoothing
 * and three HDR values. Nothing here overrides the SettingsBase checks. Each setter goes through
 * SetAndRaisePropertyChanged, so every change is reported by its property name.
 */
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class DebugSettings : SettingsBase
    {
        public DebugSettings()
        {

        }

        BitmapChannel bitmapChannel;
        public BitmapChannel BitmapChannel
        {
            get => bitmapChannel;
            set => SetAndRaisePropertyChanged(ref bitmapChannel, value, nameof(BitmapChannel));
        }

        /// <summary>
        /// Radius and Factor start at 1 and HdrOpacity at 0.25. Every other value starts at the
        /// zero value of its type.
        /// </summary>
        int radius = 1;
        public int Radius
        {
            get => radius;
            set => SetAndRaisePropertyChanged(ref radius, value, nameof(Radius));
        }

        double factor = 1;
        public double Factor
        {
            get => factor;
            set => SetAndRaisePropertyChanged(ref factor, value, nameof(Factor));
        }

        IppiAlphaType alphaType;
        public IppiAlphaType AlphaType
        {
            get => alphaType;
            set => SetAndRaisePropertyChanged(ref alphaType, value, nameof(AlphaType));
        }

        double smoothColor;
        public double SmoothColor
        {
            get => smoothColor;
            set => SetAndRaisePropertyChanged(ref smoothColor, value, nameof(SmoothColor));
        }

        double hdrintensity;
        public double HdrIntensity
        {
            get => hdrintensity;
            set => SetAndRaisePropertyChanged(ref hdrintensity, value, nameof(HdrIntensity));
        }

        double hdrradius;
        public double HdrRadius
        {
            get => hdrradius;
            set => SetAndRaisePropertyChanged(ref hdrradius, value, nameof(HdrRadius));
        }

        double hdropacity = 0.25;
        public double HdrOpacity
        {
            get => hdropacity;
            set => SetAndRaisePropertyChanged(ref hdropacity, value, nameof(HdrOpacity));
        }
    }
}
