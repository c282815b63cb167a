/*
 * Stores a grain amount, default 0, whose setter raises a change notification through
 * SettingsBase.
 */
namespace Calretec.Engine.Models
{
    public class GrainSettings : SettingsBase
    {
        #region Properties

        public double Amount
        {
            get => amount;
            set => SetAndRaisePropertyChanged(ref amount, value, nameof(Amount));
        }

        #endregion

        #region Fields

        private double amount;

        #endregion
    }
}
