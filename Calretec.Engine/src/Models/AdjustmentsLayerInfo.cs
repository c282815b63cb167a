/*
 * Holds the settings of an adjustments layer: exposure, saturation, contrast, temperature,
 * brightness and the other tonal sliders as doubles, plus a flag that inverts the layer's mask.
 * Each setter goes through the LayerInfo base class's SetAndRaisePropertyChanged, passing the
 * backing field by reference along with the property's own name, so bound views learn of changes.
 * Newtonsoft.Json serializes the public properties, except the four marked JsonIgnore, which are
 * left out of saved data.
 */
using System.Windows;
using System.Windows.Media.Effects;
using Newtonsoft.Json;

namespace Calretec.Engine.Models
{
    public class AdjustmentsLayerInfo:LayerInfo,IAdjustmentsLayerInfo
    {
        /// <summary>
        /// Leaves every value at its default, which is 0 for each slider and false for InvertMask.
        /// </summary>
        public AdjustmentsLayerInfo()
        {
            
        }

        public double Exposure
        {
            get
            {
                return this.exposure;
            }
            set
            {
                // The name string must match the property name exactly, since it is what listeners
                // receive; renaming a property means changing its string too.
                this.SetAndRaisePropertyChanged<double>(ref this.exposure, value, "Exposure");
            }
        }

        public double Saturation
        {
            get
            {
                return this.saturation;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.saturation, value, "Saturation");
            }
        }


        public double Contrast
        {
            get
            {
                return this.contrast;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.contrast, value, "Contrast");
            }
        }

        /// <summary>
        /// Not written to or read from JSON, so a layer restored from saved data keeps Temperature
        /// at 0; the same holds for Vibrance, Sharpness and Hair.
        /// </summary>
        [JsonIgnore]
        public double Temperature
        {
            get
            {
                return this.temperature;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.temperature, value, "Temperature");
            }
        }

        public double Brightness
        {
            get
            {
                return this.brightness;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.brightness, value, "Brightness");
            }
        }

        [JsonIgnore]
        public double Vibrance
        {
            get
            {
                return this.vibrance;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.vibrance, value, "Vibrance");
            }
        }

        public double Highlights
        {
            get
            {
                return this.highlights;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.highlights, value, "Highlights");
            }
        }

        public double Shadows
        {
            get
            {
                return this.shadows;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.shadows, value, "Shadows");
            }
        }

        public double Clarity
        {
            get
            {
                return this.clarity;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.clarity, value, "Clarity");
            }
        }

        public double Blur
        {
            get
            {
                return this.blur;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.blur, value, "Blur");
            }
        }

        [JsonIgnore]
        public double Sharpness
        {
            get
            {
                return this.sharpness;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.sharpness, value, "Sharpness");
            }
        }

        [JsonIgnore]
        public double Hair
        {
            get
            {
                return this.hair;
            }
            set
            {
                this.SetAndRaisePropertyChanged<double>(ref this.hair, value, "Hair");
            }
        }



        /// <summary>
        /// The only bool setting, and unlike Temperature, Vibrance, Sharpness and Hair it is kept
        /// in saved JSON.
        /// </summary>
        public bool InvertMask
        {
            get
            {
                return this.invertMask;
            }
            set
            {
                this.SetAndRaisePropertyChanged<bool>(ref this.invertMask, value, "InvertMask");
            }
        }

        /// <summary>
        /// Backing fields, one per property, passed by reference to SetAndRaisePropertyChanged;
        /// being private, only the setters above write them.
        /// </summary>
        double exposure;

        double saturation;

        double contrast;

        double temperature;

        double brightness;

        double vibrance;

        double highlights;

        double shadows;

        double clarity;

        double blur;

        double hair;

        double sharpness;


        bool invertMask;

    }
}
