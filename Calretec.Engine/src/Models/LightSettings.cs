/*
 * Holds seven light adjustment amounts as doubles that raise a change notification when they are
 * set to a new value. All start at zero. The class applies no limits and does no arithmetic of its
 * own, so whatever the values mean is decided by the code that reads these settings.
 */
namespace Calretec.Engine.Models
{
    using Calretec.Core.MVVM;
    using Calretec.Imaging;
    using System.Windows;

    public class LightSettings : SettingsBase
    {
        public LightSettings()
        { }

        public double Exposure
        {
            get => _exposure;
            set => SetAndRaisePropertyChanged(ref _exposure, value);
        }

        public double Brightness
        {
            get => _brightness;
            set => SetAndRaisePropertyChanged(ref _brightness, value);
        }

        public double Contrast
        {
            get => _contrast;
            set => SetAndRaisePropertyChanged(ref _contrast, value);
        }

        public double Shadows
        {
            get => _shadows;
            set => SetAndRaisePropertyChanged(ref _shadows, value);
        }

        public double Highlights
        {
            get => _highlights;
            set => SetAndRaisePropertyChanged(ref _highlights, value);
        }

        public double Blacks
        {
            get => _blacks;
            set => SetAndRaisePropertyChanged(ref _blacks, value);
        }

        public double Whites
        {
            get => _whites;
            set => SetAndRaisePropertyChanged(ref _whites, value);
        }

        private double _exposure;
        private double _brightness;
        private double _contrast;
        private double _shadows;
        private double _highlights;
        private double _blacks;
        private double _whites;
    }
}
