/*
 * Stores hue and saturation for shadows and highlights plus a balance between them, each raising
 * change notification when set.
 */
namespace Calretec.Engine.Models
{
    public class SplitToningSettings : SettingsBase
    {
        private double _HighlightHue;
        private double _HighlightSaturation;
        private double _Balance;
        private double _ShadowHue;
        private double _ShadowSaturation;

        /// <summary>
        /// Replaces the base check entirely: the effect counts as identity whenever both
        /// saturations are zero, whatever the hues or Balance hold, so AffectsRender turns false
        /// even if those differ from their defaults.
        /// </summary>
        public override bool IsIdentity => ShadowSaturation.IsZero() && HighlightSaturation.IsZero();

        public double HighlightHue
        {
            get => _HighlightHue;
            set => SetAndRaisePropertyChanged(ref _HighlightHue, value);
        }

        public double HighlightSaturation
        {
            get => _HighlightSaturation;
            set => SetAndRaisePropertyChanged(ref _HighlightSaturation, value);
        }

        public double Balance
        {
            get => _Balance;
            set => SetAndRaisePropertyChanged(ref _Balance, value);
        }

        public double ShadowHue
        {
            get => _ShadowHue;
            set => SetAndRaisePropertyChanged(ref _ShadowHue, value);
        }

        public double ShadowSaturation
        {
            get => _ShadowSaturation;
            set => SetAndRaisePropertyChanged(ref _ShadowSaturation, value);
        }

    }
}
