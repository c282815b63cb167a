/*
 * Holds camera EXIF values for an image. SetDefaults builds an EXIF from WPF BitmapMetadata and
 * copies its exposure time, f-number and exposure program into change-notifying properties. All
 * public properties here are JsonIgnore, so Newtonsoft.Json serialization writes none of them.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class ExifSettings : SettingsBase 
    {
        //Private Members Region Start
        private EXIF _exif;

        private IEnumerable<IMetadataProperty> _properties;

        private double? _exposureTime;

        private double? _fNumber;

        private ExifExposureProgram? _exposureProgram;

        //Private Members Region End 


        [JsonIgnore]
        public EXIF EXIF
        {
            get
            {
                return this._exif;
            }
            set
            {
                base.SetAndRaisePropertyChanged<EXIF>(ref this._exif, value, "EXIF");
            }
        }

        /// <summary>
        /// Properties stays null until this runs; it is reset here to an empty list. EXIF is
        /// assigned first, then the three values are read through .Value.
        /// </summary>
        public void SetDefaults(BitmapMetadata metadata)
        {
            var exif = new EXIF(metadata);
            _properties = new List<IMetadataProperty>();
            this.EXIF = exif;
            this.ExposureTime = exif.ExposureTime.Value;
            this.FNumber = exif.FNumber.Value;
            this.ExposureProgram = exif.ExposureProgram.Value;
        }

        [JsonIgnore]
        public IEnumerable<IMetadataProperty> Properties
        {
            get
            {
                return this._properties;
            }
        }

        [JsonIgnore]
        public double? ExposureTime
        {
            get
            {
                return this._exposureTime;
            }
            set
            {
                base.SetAndRaisePropertyChanged<double?>(ref this._exposureTime, value, "ExposureTime");
            }
        }

        [JsonIgnore]
        public double? FNumber
        {
            get
            {
                return this._fNumber;
            }
            set
            {
                base.SetAndRaisePropertyChanged<double?>(ref this._fNumber, value, "FNumber");
            }
        }

        [JsonIgnore]
        public ExifExposureProgram? ExposureProgram
        {
            get
            {
                return this._exposureProgram;
            }
            set
            {
                base.SetAndRaisePropertyChanged<ExifExposureProgram?>(ref this._exposureProgram, value, "ExposureProgram");
            }
        }
    }
}
