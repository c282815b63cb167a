/*
 * A bindable group of numeric and boolean parameters with no behaviour of its own: every setter
 * goes through the inherited SetAndRaisePropertyChanged, so each change reaches listeners under
 * the property's name. Whether the group counts as an identity depends on Amount alone.
 */
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class DetailSettings : SettingsBase
    {
        private double amount;
        private double mask;
        /// <summary>
        /// These initial values are what a new instance starts with. The amount fields start at
        /// zero, so a freshly built instance reports IsIdentity as true.
        /// </summary>
        private double radius = 0.6;
        private bool morePrecise;
        private bool luminosityOnly;
        private double denoiseAmount;
        private double denoiseK = 0.4;
        private int denoisePatchRadius = 3;
        private int denoiseWindowRadius = 6;

        public DetailSettings()
        {
        }

        public override bool IsIdentity
        {
            // Only Amount is checked. A non-zero DenoiseAmount with a zero Amount still counts as
            // identity, and the IsZero extension, rather than ==, decides what counts as zero.
            get { return Amount.IsZero(); }
        }

        public double Amount
        {
            get { return amount; }
            // Every setter in this class follows this pattern; the string argument must match the
            // property name so listeners see the right name.
            set { SetAndRaisePropertyChanged(ref amount, value, "Amount"); }
        }

        public double Radius
        {
            get { return radius; }
            set { SetAndRaisePropertyChanged(ref radius, value, "Radius"); }
        }

        public double Mask
        {
            get { return mask; }
            set { SetAndRaisePropertyChanged(ref mask, value, "Mask"); }
        }

        public bool MorePrecise
        {
            get { return morePrecise; }
            set { SetAndRaisePropertyChanged(ref morePrecise, value, "MorePrecise"); }
        }

        public bool LuminosityOnly
        {
            get { return luminosityOnly; }
            set { SetAndRaisePropertyChanged(ref luminosityOnly, value, "LuminosityOnly"); }
        }

        public double DenoiseAmount
        {
            get { return denoiseAmount; }
            // DenoiseAmount and the other denoise values below have no part in IsIdentity.
            set { SetAndRaisePropertyChanged(ref denoiseAmount, value, "DenoiseAmount"); }
        }

        public double DenoiseK
        {
            get { return denoiseK; }
            set { SetAndRaisePropertyChanged(ref denoiseK, value, "DenoiseK"); }
        }

        public int DenoisePatchRadius
        {
            get { return denoisePatchRadius; }
            set { SetAndRaisePropertyChanged(ref denoisePatchRadius, value, "DenoisePatchRadius"); }
        }

        public int DenoiseWindowRadius
        {
            get { return denoiseWindowRadius; }
            set { SetAndRaisePropertyChanged(ref denoiseWindowRadius, value, "DenoiseWindowRadius"); }
        }
    }
}
