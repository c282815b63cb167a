/*
 * Holds contrast and clarity amounts, both starting at 0, with the default and identity checks
 * left to SettingsBase.
 */
namespace Calretec.Engine.Models
{
    public class ContrastSettings : SettingsBase
    {
        public ContrastSettings() { }

        double contrast;
        public double Contrast
        {
            get => contrast;
            set => SetAndRaisePropertyChanged(ref contrast, value, nameof(Contrast));
        }

        double clarity;
        public double Clarity
        {
            get => clarity;
            set => SetAndRaisePropertyChanged(ref clarity, value, nameof(Clarity));
        }

    }
}
