/*
 * Holds three product-tier flags as observable settings; because IsDefault is fixed at true, they
 * never register as a change from defaults, whatever their values.
 */
using Newtonsoft.Json;

namespace Calretec.Engine.Models
{
    public class InternalSettings : SettingsBase
    {
        private bool isPro;
        private bool isPlus;
        private bool isFeatured;

        public InternalSettings()
        {
        }

        public override bool IsDefault { get { return true; } }

        public bool IsPro
        {
            get { return isPro; }
            set { SetAndRaisePropertyChanged(ref isPro, value); }
        }

        public bool IsPlus
        {
            get { return isPlus; }
            set { SetAndRaisePropertyChanged(ref isPlus, value); }
        }

        public bool IsFeatured
        {
            get { return isFeatured; }
            set { SetAndRaisePropertyChanged(ref isFeatured, value); }
        }
    }
}
