/*
 * A bindable group of numeric parameters whose setters raise change notifications through the
 * inherited SetAndRaisePropertyChanged.
 */
namespace Calretec.Engine.Models
{
    public class EffectsSettings : SettingsBase
    {
        private double clarity;
        private double vignette;
        /// <summary>
        /// A new instance starts with feather 1.0 and midpoint 0.5; every other value starts at
        /// zero.
        /// </summary>
        private double vignetteFeather = 1.0;
        private double vignetteMidpoint = 0.5;
        private double vignetteRoundness;
        private double vignetteHighlights;

        public EffectsSettings()
        {
        }

        public double Clarity
        {
            get { return clarity; }
            set { SetAndRaisePropertyChanged(ref clarity, value, "Clarity"); }
        }

        public double Vignette
        {
            get { return vignette; }
            set { SetAndRaisePropertyChanged(ref vignette, value, "Vignette"); }
        }

        public double VignetteFeather
        {
            get { return vignetteFeather; }
            set { SetAndRaisePropertyChanged(ref vignetteFeather, value, "VignetteFeather"); }
        }

        public double VignetteMidpoint
        {
            get { return vignetteMidpoint; }
            set { SetAndRaisePropertyChanged(ref vignetteMidpoint, value, "VignetteMidpoint"); }
        }

        public double VignetteRoundness
        {
            get { return vignetteRoundness; }
            set { SetAndRaisePropertyChanged(ref vignetteRoundness, value, "VignetteRoundness"); }
        }

        public double VignetteHighlights
        {
            get { return vignetteHighlights; }
            set { SetAndRaisePropertyChanged(ref vignetteHighlights, value, "VignetteHighlights"); }
        }
    }
}
