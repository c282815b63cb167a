/*
 * Holds one vignetting calibration: the model, the focal length, aperture and distance it was
 * measured at, and its coefficients. The XML constructor parses a vignetting element. The
 * parameterless one lets Lens.TryGetVignettingCorrection build a blended result by setting
 * properties.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Calretec.Imaging.Lensfun
{
    public class VignettingCalibration
    {
        private VignettingModel _model;
        private float _focal;
        private float _aperture;
        private float _distance;
        private float[] _terms;

        public VignettingCalibration()
        {
            
        }

        public VignettingCalibration(XElement vignetting)
        {
            try
            {
                // Model, focal, aperture and distance are required for every model. A missing
                // attribute throws NullReferenceException, and an unknown model name makes
                // Enum.Parse throw.
                Model = (VignettingModel)Enum.Parse(typeof(VignettingModel), vignetting.Attribute("model").Value, true);
                Focal = float.Parse(vignetting.Attribute("focal").Value, CultureInfo.InvariantCulture);
                Aperture = float.Parse(vignetting.Attribute("aperture").Value, CultureInfo.InvariantCulture);
                Distance = float.Parse(vignetting.Attribute("distance").Value, CultureInfo.InvariantCulture);

                // Only PA reads coefficients here; other models return early, leaving Terms null.
                if (Model != VignettingModel.PA)
                {
                    return;
                }

                // Stores the terms in the order k1, k2, k3, the three values that Lens blends into
                // its three-term result.
                Terms = new[] {
                float.Parse(vignetting.Attribute("k1").Value, CultureInfo.InvariantCulture),
                float.Parse(vignetting.Attribute("k2").Value, CultureInfo.InvariantCulture),
                float.Parse(vignetting.Attribute("k3").Value, CultureInfo.InvariantCulture)
            }; 
            }
            catch (Exception)
            {

                throw;
            }
        }

        public VignettingModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        public float Focal
        {
            get
            {
                return _focal;
            }
            set
            {
                _focal = value;
            }
        }

        public float Aperture
        {
            get
            {
                return _aperture;
            }
            set
            {
                _aperture = value;
            }
        }

        public float Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
            }
        }

        public float[] Terms
        {
            get
            {
                return _terms;
            }
            set
            {
                _terms = value;
            }
        }
    }
}
