/*
 * Reads one tca calibration from an XML element: its model, the focal length it applies to and
 * that model's coefficients. Lens collects these for each lens, and their focal lengths feed the
 * lens's focal range fallback.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Calretec.Imaging.Lensfun
{
    public class TCACalibration
    {
        private TCAModel _model;
        private float _focal;
        private float[] _terms;

        public TCACalibration(XElement tca)
        {
            try
            {
                // The model attribute is matched to a TCAModel name ignoring case. An unknown name
                // makes Enum.Parse throw, and a missing model or focal attribute throws
                // NullReferenceException.
                Model = (TCAModel)Enum.Parse(typeof(TCAModel), tca.Attribute("model").Value, true);
                Focal = float.Parse(tca.Attribute("focal").Value, CultureInfo.InvariantCulture);

                // Linear needs kr and kb and yields two terms. Poly3 yields six terms in the order
                // vr, vb, cr, cb, br, bb, each 0 when its attribute is absent. Any other model
                // leaves Terms null.
                switch (Model)
                {
                    case TCAModel.Linear:
                        Terms = new float[]
                        {
                            float.Parse(tca.Attribute("kr").Value, CultureInfo.InvariantCulture),
                            float.Parse(tca.Attribute("kb").Value, CultureInfo.InvariantCulture),
                        };
                        break;

                    case TCAModel.Poly3:
                        Terms = new float[]
                        {
                            tca.Attribute("vr") == null ? 0f : float.Parse(tca.Attribute("vr").Value, CultureInfo.InvariantCulture),
                            tca.Attribute("vb") == null ? 0f : float.Parse(tca.Attribute("vb").Value, CultureInfo.InvariantCulture),

                            tca.Attribute("cr") == null ? 0f : float.Parse(tca.Attribute("cr").Value, CultureInfo.InvariantCulture),
                            tca.Attribute("cb") == null ? 0f : float.Parse(tca.Attribute("cb").Value, CultureInfo.InvariantCulture),

                            tca.Attribute("br") == null ? 0f : float.Parse(tca.Attribute("br").Value, CultureInfo.InvariantCulture),
                            tca.Attribute("bb") == null ? 0f : float.Parse(tca.Attribute("bb").Value, CultureInfo.InvariantCulture),
                            
                        };
                        break;
                }
            }
            catch (Exception)
            {

                // Rethrows unchanged, so a bad element fails the Lens being built and, through
                // LensfunDatabase.Init, every lens in its file.
                throw;
            }

        }

        public TCAModel Model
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
