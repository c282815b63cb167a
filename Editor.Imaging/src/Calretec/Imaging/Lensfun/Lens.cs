/*
 * Builds one lens record from a lensfun-style XML lens element and answers correction queries from
 * its calibrations. The constructor reads maker, model, crop factor and mounts, and parses every
 * distortion, vignetting and TCA calibration below the element. It then sets the focal and
 * aperture ranges from explicit elements or, failing those, from the calibrations.
 * TryGetDistortionCorrection interpolates distortion terms across calibrated focal lengths.
 * TryGetVignettingCorrection blends vignetting terms, weighting each by an inverse power of the
 * gap that Distance computes; Distance relies on MinFocal and MaxFocal already being set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Calretec.Imaging.Lensfun
{
    public class Lens
    {
        private string _Maker;
        private string _Model;
        private List<string> _Mounts;
        /// <summary>
        /// Stays null unless the element has a cropfactor child.
        /// </summary>
        private float? _CropFactor;
        private float _MinFocal;
        private float _MaxFocal;
        private float _MinAperture;
        private float _MaxAperture;
        private float _CenterX;
        private float _CenterY;
        private List<DistortionCalibration> _DistortionCalibrations;
        private List<VignettingCalibration> _VignettingCalibrations;
        private List<TCACalibration> _TCACalibrations;

        /// <summary>
        /// A missing maker or model child makes Element return null, so reading Value throws
        /// NullReferenceException; that and any parse failure leave the constructor, since the
        /// catch rethrows them unchanged.
        /// </summary>
        public Lens(XElement lens)
        {
            try
            {
                Maker = lens.Element("maker").Value; 
                Model = lens.Element("model").Value;
                if (lens.Element("cropfactor") != null)
                {
                    // Invariant culture makes "1.5" parse the same under any machine locale; every
                    // number in this constructor is parsed this way.
                    CropFactor = float.Parse(lens.Element("cropfactor").Value, CultureInfo.InvariantCulture);
                }
                // Descendants searches the whole subtree, so mount and calibration elements count
                // at any depth, in document order.
                Mounts = lens.Descendants("mount").Select(x => x.Value).ToList();
                DistortionCalibrations = lens.Descendants("distortion").Select(x => new DistortionCalibration(x)).ToList();
                VignettingCalibrations = lens.Descendants("vignetting").Select(x => new VignettingCalibration(x)).ToList();
                TCACalibrations = lens.Descendants("tca").Select(x => new TCACalibration(x)).ToList();

                // An explicit focal element wins over calibration data. A focal attribute gives
                // equal min and max; otherwise both the min and max attributes are required.
                var focal = lens.Element("focal");
                if (focal != null)
                {
                    if (focal.Attribute("focal") != null)
                    {
                        MinFocal = MaxFocal = float.Parse(focal.Attribute("focal").Value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        MinFocal = float.Parse(focal.Attribute("min").Value, CultureInfo.InvariantCulture);
                        MaxFocal = float.Parse(focal.Attribute("max").Value, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // Without a focal element the range spans every focal length seen in any
                    // calibration. For example, distortion at 18 and 55 plus vignetting at 35
                    // gives 18 to 55; with no calibrations both values stay 0.
                    List<float> foci = new List<float>();
                    foci.AddRange(DistortionCalibrations.Select(x => x.Focal).Distinct());
                    foci.AddRange(VignettingCalibrations.Select(x => x.Focal).Distinct());
                    foci.AddRange(TCACalibrations.Select(x => x.Focal).Distinct());

                    if (foci.Count > 0)
                    {
                        MinFocal = foci.Min();
                        MaxFocal = foci.Max();
                    }
                }

                // Follows the same pattern as focal, except that the fallback draws only on
                // vignetting calibrations, the only kind here that records an aperture.
                var aperture = lens.Element("aperture");
                if (aperture != null)
                {
                    if (aperture.Attribute("aperture") != null)
                    {
                        // single value
                        MinAperture = MaxAperture = float.Parse(aperture.Attribute("aperture").Value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // range
                        MinAperture = float.Parse(aperture.Attribute("min").Value, CultureInfo.InvariantCulture);
                        MaxAperture = float.Parse(aperture.Attribute("max").Value, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    List<float> apertures = new List<float>();
                    apertures.AddRange(VignettingCalibrations.Select(x => x.Aperture).Distinct());

                    if (apertures.Count > 0)
                    {
                        MinAperture = apertures.Min();
                        MaxAperture = apertures.Max();
                    }
                    else
                    {
                        // Leaves MinAperture and MaxAperture at 0 when nothing supplies an
                        // aperture.
                        return;
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
             
        }

        /// <summary>
        /// Leaves every list null, so DistortionCalibrations and VignettingCalibrations must be set
        /// before the correction methods are used.
        /// </summary>
        public Lens()
        {
        }
         
        /// <summary>
        /// The first calibration fixes the model and the number of term envelopes. Every other
        /// calibration must hold at least as many terms, or Terms[i] throws. Returns false with
        /// null terms when there are no calibrations or when the first one has model None.
        /// </summary>
        public bool TryGetDistortionCorrection(float focal, out DistortionModel model, out float[] terms)
        {
            if (DistortionCalibrations.Count > 0)
            {
                var firstCalibration = DistortionCalibrations.First();
                if ((model = firstCalibration.Model) != DistortionModel.None)
                {
                    // Builds one envelope per term index, holding that term's value at each
                    // calibration's focal length, so each term can be evaluated at the requested
                    // focal.
                    List<Envelope> paramSplines = new List<Envelope>(firstCalibration.Terms.Length);

                    for (int i = 0; i < firstCalibration.Terms.Length; ++i)
                    {
                        Envelope paramSpline = new Envelope
                        {
                            PreBehavior = EnvelopeBehavior.Constant,
                            PostBehavior = EnvelopeBehavior.Constant
                        };

                        foreach (var calibration in DistortionCalibrations)
                        {
                            paramSpline.AddKeyFrame(calibration.Terms[i], calibration.Focal);
                        }

                        paramSplines.Add(paramSpline);
                    }

                    terms = null;

                    // Poly3 and Fov1 take one term, Poly5 two and PtLens three; any other model
                    // leaves terms null, yet the method still returns true.
                    switch (model)
                    {
                        case DistortionModel.Poly3:
                            terms = new[] { (float)paramSplines[0].Evaluate(focal) };
                            break;
                        case DistortionModel.Poly5:
                            terms = new[] { (float)paramSplines[0].Evaluate(focal), (float)paramSplines[1].Evaluate(focal) };
                            break;
                        case DistortionModel.Fov1:
                            terms = new[] { (float)paramSplines[0].Evaluate(focal) };
                            break;
                        case DistortionModel.PtLens:
                            terms = new[] { (float)paramSplines[0].Evaluate(focal), (float)paramSplines[1].Evaluate(focal), (float)paramSplines[2].Evaluate(focal) };
                            break;
                    }

                    return true;
                }
            }

            model = DistortionModel.None;
            terms = null;
            return false;
        }

        /// <summary>
        /// Measures how far a calibration lies from the requested shot along three axes: focal
        /// normalised to the lens range, aperture as 8 divided by the f-number, and distance as 0.1
        /// divided by the distance. Example: a lens from 18 to 55 with a calibration at 35, f/4,
        /// 10, queried at 18, f/8, 10, gives a focal gap of 17/37 ≈ 0.459, an aperture gap of 2 − 1
        /// = 1 and a distance gap of 0, so the result is ≈ 1.100.
        /// </summary>
        private float Distance(Lens lens, VignettingCalibration calibration, float focal, float aperture, float distance)
        {
            float dx = (focal - lens.MinFocal);
            float calibrationFocal = calibration.Focal - lens.MinFocal;
            float focalDiff = lens.MaxFocal - lens.MinFocal;
            // When MinFocal equals MaxFocal the division is skipped, which avoids dividing by zero
            // and keeps the raw focal difference.
            if (focalDiff != 0.0f)
            {
                dx /= focalDiff;
                calibrationFocal /= focalDiff;
            }

            float dy, dz, result;
            const float scale = 8.0f;
            float x = scale / aperture;
            float calibrationAperture = scale / calibration.Aperture;
            const float ideal = 0.1f;
            float k = ideal / distance;
            const float calibrationFix = 0.1f;
            var calibrationDistance = calibrationFix / calibration.Distance;
            // dy captures the focal gap before dx is reused below for the distance gap, so this
            // order matters.
            dy = calibrationFocal - dx;
            dz = calibrationAperture - x;
            double fixedK = k;
            dx = (float)(calibrationDistance - fixedK);
            result = (float)System.Math.Sqrt(dy * dy + dz * dz + dx * dx);
            return result;
        }

        /// <summary>
        /// The out value starts as a fresh calibration with three zero terms and model None, and it
        /// is assigned even when the method returns false.
        /// </summary>
        public bool TryGetVignettingCorrection(float focal, float aperture, float distance, out VignettingCalibration correction)
        {
            correction = new VignettingCalibration
            {
                Focal = focal, 
                Aperture = aperture, 
                Distance = distance,
                Model = VignettingModel.None,
                Terms = new float[3]
            };

            const float pow = 3.5f;
            float width = 0;
            float md = float.MaxValue;

            foreach (VignettingCalibration calibration in VignettingCalibrations)
            {
                // The first calibration sets the model, and later ones with a different model are
                // skipped, so terms of different models never mix.
                if (correction.Model == VignettingModel.None)
                {
                    correction.Model = calibration.Model;
                }
                else if (correction.Model != calibration.Model)
                {
                    continue;
                }

                float d = Distance(this, calibration, focal, aperture, distance);
                // A near-exact match returns the stored calibration object itself rather than a
                // blend, so any change to its terms also reaches this lens's list.
                if (d < 0.0001)
                {
                    correction = calibration;
                    return true;
                }

                md = System.Math.Min(md, d);

                // Weights fall off as 1 / d^3.5. Calibrations at d = 0.5 and d = 1 get weights of
                // about 11.31 and 1, so the final term is (11.31·t1 + t2) / 12.31. Each counted
                // calibration needs at least three terms.
                float w = System.Math.Abs(1 / (float)System.Math.Pow(d, pow));
                for (int i = 0; i < correction.Terms.Length; ++i)
                {
                    correction.Terms[i] += w * calibration.Terms[i];
                }
                width += w;
            }

            // Fails when no calibration was counted or when the nearest one lies more than 1 away
            // in the Distance space.
            if (md > 1d || width <= 0 || md >= float.MaxValue)
            {
                return false;
            }

            // Dividing by the summed weights turns the weighted sums into a weighted average.
            for (int i = 0; i < correction.Terms.Length; ++i)
            {
                correction.Terms[i] /= width;
            }

            return true;
        }

        public string Maker
        {
            get
            {
                return _Maker;
            }
            set
            {
                _Maker = value;
            }
        }

        public string Model
        {
            get
            {
                return _Model;
            }
            set
            {
                _Model = value;
            }
        }

        public List<string> Mounts
        {
            get
            {
                return _Mounts;
            }
            set
            {
                _Mounts = value;
            }
        }

        public float? CropFactor
        {
            get
            {
                return _CropFactor;
            }
            set
            {
                _CropFactor = value;
            }
        }

        public float MinFocal
        {
            get
            {
                return _MinFocal;
            }
            set
            {
                _MinFocal = value;
            }
        }

        public float MaxFocal
        {
            get
            {
                return _MaxFocal;
            }
            set
            {
                _MaxFocal = value;
            }
        }

        public float MinAperture
        {
            get
            {
                return _MinAperture;
            }
            set
            {
                _MinAperture = value;
            }
        }

        public float MaxAperture
        {
            get
            {
                return _MaxAperture;
            }
            set
            {
                _MaxAperture = value;
            }
        }

        public float CenterX
        {
            get
            {
                return _CenterX;
            }
            set
            {
                _CenterX = value;
            }
        }

        public float CenterY
        {
            get
            {
                return _CenterY;
            }
            set
            {
                _CenterY = value;
            }
        }

        public List<DistortionCalibration> DistortionCalibrations
        {
            get
            {
                return _DistortionCalibrations;
            }
            set
            {
                _DistortionCalibrations = value;
            }
        }

        public List<VignettingCalibration> VignettingCalibrations
        {
            get
            {
                return _VignettingCalibrations;
            }
            set
            {
                _VignettingCalibrations = value;
            }
        }

        public List<TCACalibration> TCACalibrations
        {
            get
            {
                return _TCACalibrations;
            }
            set
            {
                _TCACalibrations = value;
            }
        }

        /// <summary>
        /// Returns the model name for display.
        /// </summary>
        public override string ToString()
        {
            return Model;
        }
    }
}
