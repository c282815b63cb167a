/*
 * Holds Lensfun calibration data and the distortion math used by lens correction.
 * DistortionCalibration reads one distortion XML element into a model, a focal length and a term
 * array whose length depends on the model. DistortionCorrector is what consumers call: Undistort
 * maps a point in place, while Model and Params describe the corrector for native kernels. Camera
 * stores identifying text and a crop factor.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace Calretec.Imaging.Lensfun
{
    public class Calibration
    {
        public Calibration()
        {
        }
    }

    public partial class Camera
    {
        private string maker;
        private string model;
        private string mount;
        private double crop;

        public Camera()
        {
        }

        public string Maker
        {
            get { return this.maker; }
            set { this.maker = value; }
        }
        public string Model
        {
            get { return this.model; }
            set { this.model = value; }
        }
        public string Mount
        {
            get { return this.mount; }
            set { this.mount = value; }
        }
        public double CropFactor
        {
            get { return this.crop; }
            set { this.crop = value; }
        }

        /// <summary>
        /// Returns Model, which is null until it is set.
        /// </summary>
        public override string ToString()
        {
            return this.Model;
        }
    }

    /*
     * <distortion model="ptlens" focal="24" real-focal="24.9898" a="0.00769159" b="-0.0100087" c="-0.00953387"/>
     */
    public class DistortionCalibration
    {
        private DistortionModel distortionModel;
        private float focal;
        private float[] terms;

        public DistortionCalibration(XElement distortion)
        {
            // Model names match without regard to case, so "ptlens" gives PtLens. An unknown name
            // makes Enum.Parse throw, and a missing model or focal attribute makes .Value throw
            // NullReferenceException. The invariant culture keeps "24.9898" parsing the same in
            // every locale.
            this.Model = (DistortionModel)Enum.Parse(typeof(DistortionModel), distortion.Attribute("model").Value, true);
            this.Focal = float.Parse(distortion.Attribute("focal").Value, CultureInfo.InvariantCulture);

            // Poly3, Poly5 and Fov1 require their attributes. Only PtLens defaults an absent a, b
            // or c to 0. Any other model leaves Terms null.
            switch (this.Model)
            {
                case DistortionModel.Poly3:
                    this.Terms = new float[]
                    {
                        float.Parse(distortion.Attribute("k1").Value, CultureInfo.InvariantCulture),
                    };
                    break;

                case DistortionModel.Poly5:
                    this.Terms = new float[]
                    {
                        float.Parse(distortion.Attribute("k1").Value, CultureInfo.InvariantCulture),
                        float.Parse(distortion.Attribute("k2").Value, CultureInfo.InvariantCulture),
                    };
                    break;

                case DistortionModel.Fov1:
                    this.Terms = new float[]
                    {
                        float.Parse(distortion.Attribute("omega").Value, CultureInfo.InvariantCulture),
                    };
                    break;

                case DistortionModel.PtLens:
                    this.Terms = new float[]
                    {
                        distortion.Attribute("a") != null ? float.Parse(distortion.Attribute("a").Value,CultureInfo.InvariantCulture) : 0,
                        distortion.Attribute("b") != null ? float.Parse(distortion.Attribute("b").Value,CultureInfo.InvariantCulture) : 0,
                        distortion.Attribute("c") != null ? float.Parse(distortion.Attribute("c").Value,CultureInfo.InvariantCulture) : 0,
                    };
                    break;
            }
        }

        public DistortionModel Model
        {
            get { return this.distortionModel; }
            set { this.distortionModel = value; }
        }
        public float Focal
        {
            get { return this.focal; }
            set { this.focal = value; }
        }
        public float[] Terms
        {
            get { return this.terms; }
            set { this.terms = value; }
        }
    }

    /// <summary>
    /// Undistort works in place on the caller's normalised coordinates. Params is read by the SSE
    /// path as up to three coefficients.
    /// </summary>
    public abstract class DistortionCorrector
    {
        public abstract void Undistort(ref float x, ref float y);

        public abstract DistortionModel Model { get; }
        public abstract float[] Params { get; }
    }

    public sealed class Fov1DistortionCorrector : DistortionCorrector
    {
        private float omega;
        private float factor;

        public Fov1DistortionCorrector(float omega)
        {
            this.omega = omega;
            // factor = 0.5 / tan(omega/2) makes 0.5 a fixed point. With omega = 1, factor ≈ 0.915:
            // x = 0.5 stays 0.5, while x = 1 maps to tan(1) x 0.915 ≈ 1.425.
            this.factor = 0.5F / (float)Math.Tan(omega / 2.0);
        }

        public override void Undistort(ref float x, ref float y)
        {
            // For tiny omega the factor grows without bound while tan(x omega) shrinks, and their
            // product tends to x. The point is therefore left unchanged.
            if (this.omega <= 0.001)
            {
                return;
            }

            x = (float)Math.Tan((double)x * this.omega) * factor;
            y = (float)Math.Tan((double)y * this.omega) * factor;
        }

        public override DistortionModel Model
        {
            get { return DistortionModel.Fov1; }
        }

        public override float[] Params
        {
            // A fresh array is returned on each call, so callers cannot change omega through it.
            get { return new float[] { this.omega }; }
        }
    }
}
