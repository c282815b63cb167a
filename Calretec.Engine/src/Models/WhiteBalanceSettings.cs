/*
 * Holds white balance as a Kelvin temperature starting at DefaultTemperature, plus separate
 * temperature and tint values starting at zero. Each raises change notification when set.
 */
namespace Calretec.Engine.Models
{
    public class WhiteBalanceSettings : SettingsBase
    {
        /// <summary>
        /// Each instance copies this static field into _tempkelvin when constructed, so changing it
        /// affects only instances created afterwards.
        /// </summary>
        public static double DefaultTemperature = 5000;

        private double _tempkelvin = DefaultTemperature; //in k
        private double _temperature;
        private double _tint;

        public WhiteBalanceSettings()
        {
        }

        public double TemperatureKelvin
        {
            get => _tempkelvin;
            set
            {
                SetAndRaisePropertyChanged(ref _tempkelvin, value);
            }
        }
        public double Temperature
        {
            get => _temperature;
            set
            {
                SetAndRaisePropertyChanged(ref _temperature, value);
            }
        }
        public double Tint
        {
            get => _tint;
            set
            {
                SetAndRaisePropertyChanged(ref _tint, value);
            }
        }
    }
}
