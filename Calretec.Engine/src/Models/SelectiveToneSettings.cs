/*
 * Holds tonal adjustment values and display options as properties whose setters each go through
 * SetAndRaisePropertyChanged from SettingsBase. No reset, default or identity override is declared
 * here, unlike the selective-color settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calretec.Engine.Models
{
    public class SelectiveToneSettings : SettingsBase
    {
        public SelectiveToneSettings()
        {
        }

        /// <summary>
        /// Power starts at 1, while every other field starts at zero or false.
        /// </summary>
        int power = 1;
        double exposure;
        double midTones;
        double blacks;
        double shadows;
        double highlights;
        double whites;
        int showMask;
        bool isLocal;

        public double Exposure
        {
            get { return exposure; }
            set { SetAndRaisePropertyChanged(ref exposure, value, "Exposure"); }
        }

        public double MidTones
        {
            get { return midTones; }
            set { SetAndRaisePropertyChanged(ref midTones, value, "MidTones"); }
        }

        public double Blacks
        {
            get { return blacks; }
            set { SetAndRaisePropertyChanged(ref blacks, value, "Blacks"); }
        }

        public double Shadows
        {
            get { return shadows; }
            set { SetAndRaisePropertyChanged(ref shadows, value, "Shadows"); }
        }

        public double Highlights
        {
            get { return highlights; }
            set { SetAndRaisePropertyChanged(ref highlights, value, "Highlights"); }
        }

        public double Whites
        {
            get { return whites; }
            set { SetAndRaisePropertyChanged(ref whites, value, "Whites"); }
        }

        /// <summary>
        /// ShowMask is stored as an int rather than a bool, so values other than 0 and 1 are kept
        /// as given.
        /// </summary>
        public int ShowMask
        {
            get { return showMask; }
            set { SetAndRaisePropertyChanged(ref showMask, value, "ShowMask"); }
        }

        public int Power
        {
            get { return power; }
            set { SetAndRaisePropertyChanged(ref power, value, "Power"); }
        }

        public bool IsLocal
        {
            get { return isLocal; }
            set { SetAndRaisePropertyChanged(ref isLocal, value, "IsLocal"); }
        }
    }
}
