/*
 * Holds levels parameters as notifying doubles. Input and output black and white points default to
 * the 0 to 255 range, and Gamma defaults to 0.5. No range checks are made, so a black point above
 * a white point is stored as given.
 */
namespace Calretec.Engine.Models
{
    public class LevelsSettings : SettingsBase
    {
        public LevelsSettings()
        { }

        public double InputBlackPoint
        {
            get => _inputBlackPoint;
            set => SetAndRaisePropertyChanged(ref _inputBlackPoint, value);
        }

        public double InputWhitePoint
        {
            get => _inputWhitePoint;
            set => SetAndRaisePropertyChanged(ref _inputWhitePoint, value);
        }

        public double OutputBlackPoint
        {
            get => _outputBlackPoint;
            set => SetAndRaisePropertyChanged(ref _outputBlackPoint, value);
        }

        public double OutputWhitePoint
        {
            get => _outputWhitePoint;
            set => SetAndRaisePropertyChanged(ref _outputWhitePoint, value);
        }

        public double Gamma
        {
            get => _gamma;
            set => SetAndRaisePropertyChanged(ref _gamma, value);
        }

        private double _inputWhitePoint = 255d;
        private double _outputWhitePoint = 255d;
        private double _gamma = 0.5;
        private double _inputBlackPoint;
        private double _outputBlackPoint;
    }
}
