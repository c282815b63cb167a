/*
 * Holds six selective-color adjustment values, and each setter goes through
 * SetAndRaisePropertyChanged from SettingsBase. Reset, default and identity state are all decided
 * against a freshly constructed instance. OnResetCore, IsDefault and IsIdentity reflect over the
 * public instance properties declared on the runtime type and act only on those of type double.
 * The field initializers below are therefore the one place where default values come from.
 */
using Newtonsoft.Json;

namespace Calretec.Engine.Models
{
    public class SelectiveColorSettings : SettingsBase
    {
        public SelectiveColorSettings()
        {
        }

        /// <summary>
        /// These initial values are also the defaults: HueRadius 30, Smoothness 0.5 and every other
        /// value 0.
        /// </summary>
        double hueRotation;
        double hue;
        double hueRadius = 30;
        double smoothness = 0.5;
        double saturation;
        double desaturation;

        protected override void OnResetCore()
        {
            base.OnResetCore();

            // The base reset runs first. Then each double property is copied from a new default
            // instance through its own setter, so SetAndRaisePropertyChanged runs for each value.
            SelectiveColorSettings def = new SelectiveColorSettings();
            System.Reflection.PropertyInfo[] propInfos = this.GetType().GetProperties(System.Reflection.BindingFlags.Instance |
                                                                System.Reflection.BindingFlags.Public |
                                                                System.Reflection.BindingFlags.DeclaredOnly);
            foreach (var pi in propInfos)
            {
                // Only double properties are touched, so a property of any other type would keep
                // its value on reset.
                if (pi.PropertyType == typeof(double))
                {
                    pi.SetValue(this, pi.GetValue(def, null), null);
                }
            }
        }

        public override bool IsDefault
        {
            get
            {
                SelectiveColorSettings def = new SelectiveColorSettings();
                System.Reflection.PropertyInfo[] propInfos = this.GetType().GetProperties(System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.DeclaredOnly);
                foreach (var pi in propInfos)
                {
                    if (pi.PropertyType == typeof(double))
                    {
                        double rval = (double)pi.GetValue(this, null);
                        double lval = (double)pi.GetValue(def, null);
                        // The comparison is exact, so a HueRadius of 30.0000001 already makes the
                        // settings non-default.
                        if (rval != lval)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public override bool IsIdentity
        {
            get
            {
                // Uses the same comparison as IsDefault, so both report true exactly when every
                // double property equals its initial value.
                SelectiveColorSettings def = new SelectiveColorSettings();
                System.Reflection.PropertyInfo[] propInfos = this.GetType().GetProperties(System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.DeclaredOnly);
                foreach (var pi in propInfos)
                {
                    if (pi.PropertyType == typeof(double))
                    {
                        double rval = (double)pi.GetValue(this, null);
                        double lval = (double)pi.GetValue(def, null);
                        if (rval != lval)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public double HueRotation
        {
            get { return hueRotation; }
            set { SetAndRaisePropertyChanged(ref hueRotation, value, "HueRotation"); }
        }

        public double Hue
        {
            get { return hue; }
            set { SetAndRaisePropertyChanged(ref hue, value, "Hue"); }
        }

        public double HueRadius
        {
            get { return hueRadius; }
            set { SetAndRaisePropertyChanged(ref hueRadius, value, "HueRadius"); }
        }

        public double Smoothness
        {
            get { return smoothness; }
            set { SetAndRaisePropertyChanged(ref smoothness, value, "Smoothness"); }
        }

        public double Saturation
        {
            get { return saturation; }
            set { SetAndRaisePropertyChanged(ref saturation, value, "Saturation"); }
        }

        public double Desaturation
        {
            get { return desaturation; }
            set { SetAndRaisePropertyChanged(ref desaturation, value, "Desaturation"); }
        }
    }
}
