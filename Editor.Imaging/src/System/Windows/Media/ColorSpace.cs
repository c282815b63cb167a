/*
 * Builds an RGB color space from a ColorSpaceEnum value. The constructor picks hard-coded
 * primaries, reference white, gamma, luminance weights and illuminant for the chosen space. It
 * then derives the RGB-to-XYZ matrix from the primaries and the white point, and stores it
 * together with its inverse. All fields are public and writable, and nothing recomputes RGB2XYZ or
 * XYZ2RGB if a field changes after construction. Equality looks only at the six chromaticity
 * coordinates.
 */
using System.Security;

namespace System.Windows.Media
{
    /// <summary>
    /// Holds the parameters of an RGB color space and calculates its conversion matrices to and from XYZ.
    /// </summary>
    public class ColorSpace : IEquatable<ColorSpace>
    {
        /// <summary>
        /// Named illuminant of the reference white, set in each branch to match the XYZ preset that
        /// is copied into RefWhiteRGB.
        /// </summary>
        public Illuminant Illuminant;
        public float xr, yr, xg, yg, xb, yb; // chromaticity coordinates of Red, Green and Blue
        /// <summary>
        /// Reference white in XYZ, copied from the XYZ preset that matches Illuminant; the
        /// constructor solves for the primary scale factors against this vector.
        /// </summary>
        public float RefWhiteRGB_X, RefWhiteRGB_Y, RefWhiteRGB_Z;
        /// <summary>
        /// Set per space to 2.2, 1.8, 0 or -2.2; no code in this class reads it.
        /// </summary>
        public float GammaRGB;
        /// <summary>
        /// Luminance share of each primary, taken from the table in the constructor rather than
        /// computed; for Default they add up to 1 (0.212656 + 0.715158 + 0.072186 = 1.0).
        /// </summary>
        public float Yr, Yg, Yb;
        /// <summary>
        /// Both are assigned once, at the end of the constructor, and XYZ2RGB is the inverse of
        /// RGB2XYZ.
        /// </summary>
        public ColorMatrix RGB2XYZ, XYZ2RGB;
        /// <summary>
        /// The profile description of the space ("sRGB IEC61966-2.1" for sRGB, else its name).
        /// </summary>
        public string Description;

        /// <summary>
        /// Assigns every parameter in the switch before building the matrices, because the matrix
        /// step reads the chromaticities and reference white that the switch sets.
        /// </summary>
        public ColorSpace(ColorSpaceEnum space)
        {
            // Only sRGB gets the profile description string; every other value, Default included,
            // uses its enum name, e.g. "AdobeRGB".
            Description = space == ColorSpaceEnum.sRGB ? "sRGB IEC61966-2.1" : space.ToString();
            // There is no case for ColorSpaceEnum.sRGB, so it falls to the default branch together
            // with Default and any value not listed.
            switch (space)
            {
                case ColorSpaceEnum.AdobeRGB:
                    xr = 0.64f;
                    yr = 0.33f;
                    xg = 0.210000f;
                    yg = 0.71f;
                    xb = 0.150000f;
                    yb = 0.06f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.297361f;
                    Yg = 0.627355f;
                    Yb = 0.075285f;
                    Illuminant = Illuminant.D65;
                    break;

                case ColorSpaceEnum.AppleRGB:
                    xr = 0.625f;
                    yr = 0.34f;
                    xg = 0.280000f;
                    yg = 0.595f;
                    xb = 0.155000f;
                    yb = 0.07f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = 1.8f;
                    Yr = 0.244634f;
                    Yg = 0.672034f;
                    Yb = 0.083332f;
                    Illuminant = Illuminant.D65;
                    break;

                case ColorSpaceEnum.BestRGB:
                    xr = 0.7347f;
                    yr = 0.2653f;
                    xg = 0.215000f;
                    yg = 0.775f;
                    xb = 0.130000f;
                    yb = 0.035f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.228457f;
                    Yg = 0.737352f;
                    Yb = 0.034191f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.BetaRGB:
                    xr = 0.688800f;
                    yr = 0.311200f;
                    xg = 0.198600f;
                    yg = 0.755100f;
                    xb = 0.126500f;
                    yb = 0.035200f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.303273f;
                    Yg = 0.663786f;
                    Yb = 0.032941f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.BruceRGB:
                    xr = 0.64f;
                    yr = 0.33f;
                    xg = 0.280000f;
                    yg = 0.65f;
                    xb = 0.150000f;
                    yb = 0.06f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.240995f;
                    Yg = 0.683554f;
                    Yb = 0.075452f;
                    Illuminant = Illuminant.D65;
                    break;

                // CIERGB is the only space here with the equal-energy white E.
                case ColorSpaceEnum.CIERGB:
                    xr = 0.735f;
                    yr = 0.265f;
                    xg = 0.274000f;
                    yg = 0.717f;
                    xb = 0.167000f;
                    yb = 0.009f;
                    RefWhiteRGB_X = XYZ.E.X;
                    RefWhiteRGB_Y = XYZ.E.Y;
                    RefWhiteRGB_Z = XYZ.E.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.176204f;
                    Yg = 0.812985f;
                    Yb = 0.010811f;
                    Illuminant = Illuminant.E;
                    break;

                case ColorSpaceEnum.ColorMatchRGB:
                    xr = 0.63f;
                    yr = 0.34f;
                    xg = 0.295000f;
                    yg = 0.605f;
                    xb = 0.150000f;
                    yb = 0.075f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 1.8f;
                    Yr = 0.274884f;
                    Yg = 0.658132f;
                    Yb = 0.066985f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.DonRGB:
                    xr = 0.696f;
                    yr = 0.3f;
                    xg = 0.215000f;
                    yg = 0.765f;
                    xb = 0.130000f;
                    yb = 0.035f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.278350f;
                    Yg = 0.687970f;
                    Yb = 0.033680f;
                    Illuminant = Illuminant.D50;
                    break;

                // ECIRGB has the same six chromaticities as NTSC but a D50 white and a gamma of 0,
                // so Equals reports the two as equal even though their matrices differ.
                case ColorSpaceEnum.ECIRGB:
                    xr = 0.67f;
                    yr = 0.33f;
                    xg = 0.210000f;
                    yg = 0.71f;
                    xb = 0.140000f;
                    yb = 0.08f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 0;
                    Yr = 0.320250f;
                    Yg = 0.602071f;
                    Yb = 0.077679f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.EktaSpacePS5:
                    xr = 0.695f;
                    yr = 0.305f;
                    xg = 0.26f;
                    yg = 0.7f;
                    xb = 0.11f;
                    yb = 0.005f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.2606290f;
                    Yg = 0.734946f;
                    Yb = 0.004425f;
                    Illuminant = Illuminant.D50;
                    break;

                // NTSC is the only space here whose white is illuminant C.
                case ColorSpaceEnum.NTSC:
                    xr = 0.67f;
                    yr = 0.33f;
                    xg = 0.210000f;
                    yg = 0.71f;
                    xb = 0.140000f;
                    yb = 0.08f;
                    RefWhiteRGB_X = XYZ.C.X;
                    RefWhiteRGB_Y = XYZ.C.Y;
                    RefWhiteRGB_Z = XYZ.C.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.298839f;
                    Yg = 0.586811f;
                    Yb = 0.114350f;
                    Illuminant = Illuminant.C;
                    break;

                case ColorSpaceEnum.PalSecam:
                    xr = 0.64f;
                    yr = 0.33f;
                    xg = 0.29f;
                    yg = 0.6f;
                    xb = 0.150000f;
                    yb = 0.06f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.222021f;
                    Yg = 0.706645f;
                    Yb = 0.071334f;
                    Illuminant = Illuminant.D65;
                    break;

                case ColorSpaceEnum.ProPhotoRGB:
                    xr = 0.7347f;
                    yr = 0.2653f;
                    xg = 0.159600f;
                    yg = 0.840400f;
                    xb = 0.036600f;
                    yb = 0.000100f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 1.8f;
                    Yr = 0.288040f;
                    Yg = 0.711874f;
                    Yb = 0.000086f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.SMPTEC:
                    xr = 0.630000f;
                    yr = 0.340000f;
                    xg = 0.310000f;
                    yg = 0.595f;
                    xb = 0.155000f;
                    yb = 0.070000f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.212395f;
                    Yg = 0.701049f;
                    Yb = 0.086556f;
                    Illuminant = Illuminant.D65;
                    break;

                // Uses the same negative gamma as the default branch, but with its own primaries
                // and a D50 white.
                case ColorSpaceEnum.sRGB_D50:
                    xr = 0.648431f;
                    yr = 0.330856f;
                    xg = 0.321152f;
                    yg = 0.597871f;
                    xb = 0.155886f;
                    yb = 0.066044f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = -2.2f;
                    Yr = 0.222491f;
                    Yg = 0.716888f;
                    Yb = 0.060621f;
                    Illuminant = Illuminant.D50;
                    break;

                case ColorSpaceEnum.WideGamutRGB:
                    xr = 0.735000f;
                    yr = 0.265f;
                    xg = 0.115f;
                    yg = 0.826f;
                    xb = 0.157f;
                    yb = 0.018000f;
                    RefWhiteRGB_X = XYZ.D50.X;
                    RefWhiteRGB_Y = XYZ.D50.Y;
                    RefWhiteRGB_Z = XYZ.D50.Z;
                    GammaRGB = 2.2f;
                    Yr = 0.258187f;
                    Yg = 0.724938f;
                    Yb = 0.016875f;
                    Illuminant = Illuminant.D50;
                    break;

                // Reached for sRGB, Default and any other value not listed above; D65 white and
                // gamma -2.20.
                default:
                    xr = 0.640f;
                    yr = 0.33f;
                    xg = 0.300f;
                    yg = 0.6f;
                    xb = 0.150000f;
                    yb = 0.06f;
                    RefWhiteRGB_X = XYZ.D65.X;
                    RefWhiteRGB_Y = XYZ.D65.Y;
                    RefWhiteRGB_Z = XYZ.D65.Z;
                    GammaRGB = -2.20f;
                    Yr = 0.212656f;
                    Yg = 0.715158f;
                    Yb = 0.072186f;
                    Illuminant = Illuminant.D65;
                    break;
            }
            // Each row is one primary's XYZ at Y = 1, from its chromaticity: X = x / y, Z = (1 - x
            // - y) / y. For the default red, x = 0.64 and y = 0.33 give X = 1.939 and Z = 0.091. A
            // small y gives large entries: ProPhoto blue with y = 0.0001 gives X = 366, and a y of
            // 0 would divide by zero.
            ColorMatrix primaries = new ColorMatrix((float)(xr / yr), 1.0f, (float)((1.0f - xr - yr) / yr),
                            (float)(xg / yg), 1.0f, (float)((1.0f - xg - yg) / yg),
                            (float)(xb / yb), 1.0f, (float)((1.0f - xb - yb) / yb));
            ColorMatrix inversePrimaries = primaries;
            // Invert is applied to inversePrimaries before that matrix is used to solve for the
            // scale factors.
            inversePrimaries.Invert();
            float scaleRed, scaleGreen, scaleBlue;
            // Seeding the vector with the reference white lets the inverse map it onto the amount
            // of each primary whose sum gives that white.
            scaleRed = RefWhiteRGB_X; scaleGreen = RefWhiteRGB_Y; scaleBlue = RefWhiteRGB_Z;
            // After this call, scaleRed to scaleBlue hold the factors for the three primaries.
            inversePrimaries.TransformVector(ref scaleRed, ref scaleGreen, ref scaleBlue);
            ColorMatrix rgbToXyz;

            rgbToXyz = primaries;
            // Weights the primaries by those factors, so the resulting matrix sends RGB (1, 1, 1)
            // to the reference white and each primary to its chromaticity at the matching
            // luminance.
            rgbToXyz.ScalePrepend(scaleRed, scaleGreen, scaleBlue);

            RGB2XYZ = rgbToXyz;
            // The reverse matrix, XYZ to RGB, comes from Inverse on the finished matrix rather
            // than from the primaries alone.
            XYZ2RGB = rgbToXyz.Inverse();
        }

        /// <summary>
        /// Compares the six chromaticity coordinates with exact float equality and ignores
        /// reference white, gamma, illuminant and Description, so the eci ProPhoto variants equal
        /// ProPhotoRGB. other is dereferenced directly, so callers must pass a non-null value.
        /// </summary>
        public bool Equals(ColorSpace other)
        {
            return xr == other.xr &&
                yr == other.yr &&
                xg == other.xg &&
                yg == other.yg &&
                xb == other.xb && yb == other.yb;
        }
    }

}
