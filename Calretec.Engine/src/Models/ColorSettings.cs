/*
 * Holds four color adjustment amounts, all starting at 0. Each setter reports its change through
 * SetAndRaisePropertyChanged. Nothing is overridden here, so the default and identity checks are
 * those of SettingsBase.
 */
namespace Calretec.Engine.Models
{
    public class ColorSettings : SettingsBase
    {
        public ColorSettings() { }

        double temperature;
        public double Temperature
        {
            get => temperature;
            set => SetAndRaisePropertyChanged(ref temperature, value, nameof(Temperature));
        }

        double tint;
        public double Tint
        {
            get => tint;
            set => SetAndRaisePropertyChanged(ref tint, value, nameof(Tint));
        }

        double saturation;
        public double Saturation
        {
            get => saturation;
            set => SetAndRaisePropertyChanged(ref saturation, value, nameof(Saturation));
        }

        double vibrance;
        public double Vibrance
        {
            get => vibrance;
            set => SetAndRaisePropertyChanged(ref vibrance, value, nameof(Vibrance));
        }
    }
}
