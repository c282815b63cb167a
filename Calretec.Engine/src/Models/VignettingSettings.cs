/*
 * Holds vignette amount, feather and midpoint, each raising change notification. Reset restores
 * amount 0, feather 1 and midpoint 0.5, the same values as the field initializers.
 */
namespace Calretec.Engine.Models
{
    public class VignettingSettings : SettingsBase
    {
        private double _amount;
        private double _feather = 1;
        private double _midpoint = .5;

        public VignettingSettings() { }

        protected override void OnResetCore()
        {
            Amount = 0;
            Feather = 1;
            MidPoint = .5;
        }

        /// <summary>
        /// IsDefault compares all three values to their reset values. IsIdentity looks only at
        /// amount, so a zero amount counts as no effect whatever the feather and midpoint are.
        /// </summary>
        public override bool IsDefault => Amount.IsZero() && Feather.IsClose(1)
            && MidPoint.IsClose(.5);
        public override bool IsIdentity => Amount.IsZero();
        public double Amount
        {
            get => _amount;
            set
            {
                SetAndRaisePropertyChanged(ref _amount, value);
            }
        }
        public double Feather
        {
            get => _feather;
            set
            {
                SetAndRaisePropertyChanged(ref _feather, value);
            }
        }
        public double MidPoint
        {
            get => _midpoint;
            set
            {
                SetAndRaisePropertyChanged(ref _midpoint, value);
            }
        }
    }
}
