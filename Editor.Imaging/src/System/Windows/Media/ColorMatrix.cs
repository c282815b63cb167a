/*
 * Holds a 4x4 single-precision color matrix that treats a color (r, g, b) as a row vector
 * multiplied on the left, so the fourth row (OffsetX, OffsetY, OffsetZ, M44) adds offsets and the
 * fourth column (M14, M24, M34) feeds a homogeneous divide. Builder methods such as Scale,
 * Saturate, RotateZ, HueRotation, Adaptation and ColorConvertion each form a small matrix and
 * combine it with this one. The plain forms append it, so the new step runs after the existing
 * ones, and the Prepend forms put it first. A flag stored inverted in _notDistinguishedIdentity
 * marks a matrix known to be the identity, so a zero-initialized struct counts as the identity;
 * getters, setters, multiplication, inversion and the Transform methods check it first. Products
 * and determinants are summed in double and rounded back to float, and inversion divides an
 * adjugate by the determinant, with a cheaper path when the fourth column is (0, 0, 0, 1).
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime;
using System.Windows;
using System.Windows.Media;

namespace System.Windows.Media
{
    public partial struct ColorMatrix : IFormattable
    {
        /// <summary>
        /// Channel weights used by SetLuminance and HueRotation and as the defaults of Saturate;
        /// they sum to 1.0000, so a gray input with equal r, g and b keeps its value under the
        /// luminance matrix.
        /// </summary>
        public const float c_RLum = 0.3086f;
        public const float c_GLum = 0.6094f;
        public const float c_BLum = 0.0820f;

        /// <summary>
        /// Row 1: with row vectors, input r multiplies this row, so _m1j is how much r adds to
        /// output channel j, and _m14 feeds the homogeneous w; rows 2 and 3 do the same for g and
        /// b.
        /// </summary>
        private float _m11;
        private float _m12;
        private float _m13;
        private float _m14;
        private float _m21;
        private float _m22;
        private float _m23;
        private float _m24;
        private float _m31;
        private float _m32;
        private float _m33;
        private float _m34;
        /// <summary>
        /// Fourth row: multiplied by the implicit w = 1 of a point, so these are the offsets added
        /// to the r, g and b outputs.
        /// </summary>
        private float _offsetX;
        private float _offsetY;
        private float _offsetZ;
        /// <summary>
        /// Added to the homogeneous w; an affine matrix keeps it at 1 with _m14, _m24 and _m34 at
        /// 0.
        /// </summary>
        private float _m44;
        /// <summary>
        /// Stored inverted so that default(ColorMatrix) and new ColorMatrix(), whose fields are all
        /// zero, report IsDistinguishedIdentity as true; such a matrix acts as the identity even
        /// though its diagonal fields hold 0.
        /// </summary>
        private bool _notDistinguishedIdentity;

        /// <summary>
        /// Takes all sixteen entries in row-major order, with the offset row fourth.
        /// </summary>
        public ColorMatrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                           float m31, float m32, float m33, float m34, float offsetX, float offsetY, float offsetZ, float m44)
        {
            _m11 = m11;
            _m12 = m12;
            _m13 = m13;
            _m14 = m14;
            _m21 = m21;
            _m22 = m22;
            _m23 = m23;
            _m24 = m24;
            _m31 = m31;
            _m32 = m32;
            _m33 = m33;
            _m34 = m34;
            _offsetX = offsetX;
            _offsetY = offsetY;
            _offsetZ = offsetZ;
            _m44 = m44;
            // Without this, the field would keep its zero default, the matrix would read as the
            // flagged identity, and every value above would be ignored by getters and arithmetic.
            _notDistinguishedIdentity = true;
        }

        /// <summary>
        /// Builds an affine matrix from a 3x3 color block: no offsets and fourth column (0, 0, 0,
        /// 1), so TransformPoint skips the divide for it.
        /// </summary>
        public ColorMatrix(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
        {
            _m11 = m11;
            _m12 = m12;
            _m13 = m13;
            _m14 = 0;
            _m21 = m21;
            _m22 = m22;
            _m23 = m23;
            _m24 = 0;
            _m31 = m31;
            _m32 = m32;
            _m33 = m33;
            _m34 = 0;
            _offsetX = 0;
            _offsetY = 0;
            _offsetZ = 0;
            _m44 = 1;
            _notDistinguishedIdentity = true;
        }

        /// <summary>
        /// Every reset, such as SetIdentity and the setters' materialization step, copies this
        /// instance; its fields also hold real identity values, so code that reads raw fields sees
        /// 1 on the diagonal.
        /// </summary>
        private static readonly ColorMatrix s_identity = CreateIdentityMatrix();
        /// <summary>
        /// Bradford and von Kries matrices for the adaptation methods; both have zero offsets and
        /// fourth column (0, 0, 0, 1), so both are affine.
        /// </summary>
        private static readonly ColorMatrix s_bradford = new ColorMatrix(0.8951f, -0.7502f, 0.0389f, 0, 0.2664f, 1.7135f, -0.0685f, 0, -0.1614f, 0.0367f, 1.0296f, 0, 0, 0, 0, 1);
        private static readonly ColorMatrix s_vonKries = new ColorMatrix(0.40024f, -0.22630f, 0, 0, 0.70760f, 1.16532f, 0, 0, -0.08081f, 0.04570f, 0.91822f, 0, 0, 0, 0, 1);
        /// <summary>
        /// Static initializers run in textual order, so these inverses must stay after the matrices
        /// they invert; placed earlier, Inverse would act on a zero-initialized field, which counts
        /// as the identity and comes back unchanged.
        /// </summary>
        private static readonly ColorMatrix s_bradfordI = s_bradford.Inverse();
        private static readonly ColorMatrix s_vonKriesI = s_vonKries.Inverse();

        /// <summary>
        /// Replaces this matrix with its transpose in place.
        /// </summary>
        public void Transpose()
        {
            this = GetTransposed();
        }

        /// <summary>
        /// Swaps rows and columns across the full 4x4, so the offset row becomes the fourth column
        /// and M14, M24 and M34 become the offsets; the diagonal stays put.
        /// </summary>
        public ColorMatrix GetTransposed()
        {
            // new ColorMatrix() is zero-filled and so flagged as the identity; the first setter
            // below copies s_identity in and clears the flag, and the rest then overwrite every
            // entry, so the result is never flagged.
            ColorMatrix result = new ColorMatrix();
            result.M11 = M11;
            result.M12 = M21;
            result.M13 = M31;
            result.M14 = OffsetX;
            result.M21 = M12;
            result.M22 = M22;
            result.M23 = M32;
            result.M24 = OffsetY;
            result.M31 = M13;
            result.M32 = M23;
            result.M33 = M33;
            result.M34 = OffsetZ;
            result.OffsetX = M14;
            result.OffsetY = M24;
            result.OffsetZ = M34;
            result.M44 = M44;
            return result;
        }

        /// <summary>
        /// Row-major order, the same order the 16-argument constructor and Parse take; the getters
        /// supply identity values for a flagged matrix whose diagonal fields may be zero.
        /// </summary>
        public float[] ToArray()
        {
            return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, OffsetX, OffsetY, OffsetZ, M44 };
        }

        /// <summary>
        /// Column-major order, equal to ToArray of the transpose.
        /// </summary>
        public float[] ToTransposedArray()
        {
            return new float[] { M11, M21, M31, OffsetX, M12, M22, M32, OffsetY, M13, M23, M33, OffsetZ, M14, M24, M34, M44 };
        }

        /// <summary>
        /// Appends a transform that maps colors under white point illuFrom to white point illuTo.
        /// For Bradford and von Kries it builds M * diag(gains) * M^-1, where each gain is a ratio
        /// of the two whites after both go through M; any other method scales the components
        /// directly. A zero component in the source white gives an infinite or NaN gain, because
        /// float division does not throw.
        /// </summary>
        public void ChromaticAdaptation(XYZ illuFrom, XYZ illuTo, AdaptationMethod method)
        {
            ColorMatrix mat = Identity;

            switch (method)
            {
                case AdaptationMethod.Bradford:
                    // Both whites are carried into the Bradford space with TransformVector, which
                    // ignores offsets; the ratios of the results are the per-channel gains.
                    s_bradford.TransformVector(ref illuFrom.X, ref illuFrom.Y, ref illuFrom.Z);
                    s_bradford.TransformVector(ref illuTo.X, ref illuTo.Y, ref illuTo.Z);
                    mat = s_bradford;
                    // Scale on a non-identity matrix multiplies its columns, giving s_bradford *
                    // diag(gains); appending the inverse returns results to the input space.
                    // Example: gains of (1.1, 1.0, 0.9) stretch the first transformed channel by
                    // 10% and shrink the third by 10% before converting back.
                    mat.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y, illuTo.Z / illuFrom.Z);
                    mat.Append(s_bradfordI);
                    break;
                case AdaptationMethod.VonKries:
                    // TransformPoint adds offsets, and divides only for non-affine matrices;
                    // s_vonKries has zero offsets and is affine, so this yields the same values as
                    // TransformVector.
                    s_vonKries.TransformPoint(ref illuFrom.X, ref illuFrom.Y, ref illuFrom.Z);
                    s_vonKries.TransformPoint(ref illuTo.X, ref illuTo.Y, ref illuTo.Z);
                    mat = s_vonKries;
                    mat.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y, illuTo.Z / illuFrom.Z);
                    mat.Append(s_vonKriesI);
                    break;
                // mat is still the flagged identity here, so Scale just writes a diagonal of the
                // three ratios.
                default:
                    mat.Scale(illuTo.X / illuFrom.X, illuTo.Y / illuFrom.Y, illuTo.Z / illuFrom.Z);
                    break;
            }
            // Appending keeps row-vector order: the existing steps run first and the adaptation
            // after them.
            Append(mat);
        }

        /// <summary>
        /// Same construction as ChromaticAdaptation, with the two white points looked up from the
        /// illuminants through ColorUtility.GetRefWhite.
        /// </summary>
        public void Adaptation(Illuminant source, Illuminant destination, AdaptationMethod method)
        {
            XYZ refWhite = ColorUtility.GetRefWhite(source);
            XYZ targetWhite = ColorUtility.GetRefWhite(destination);
            ColorMatrix mat = Identity;

            switch (method)
            {
                case AdaptationMethod.Bradford:
                    s_bradford.TransformVector(ref refWhite.X, ref refWhite.Y, ref refWhite.Z);
                    s_bradford.TransformVector(ref targetWhite.X, ref targetWhite.Y, ref targetWhite.Z);
                    mat = s_bradford;
                    mat.Scale(targetWhite.X / refWhite.X, targetWhite.Y / refWhite.Y, targetWhite.Z / refWhite.Z);
                    mat.Append(s_bradfordI);
                    break;
                case AdaptationMethod.VonKries:
                    s_vonKries.TransformPoint(ref refWhite.X, ref refWhite.Y, ref refWhite.Z);
                    s_vonKries.TransformPoint(ref targetWhite.X, ref targetWhite.Y, ref targetWhite.Z);
                    mat = s_vonKries;
                    mat.Scale(targetWhite.X / refWhite.X, targetWhite.Y / refWhite.Y, targetWhite.Z / refWhite.Z);
                    mat.Append(s_vonKriesI);
                    break;
                default:
                    mat.Scale(targetWhite.X / refWhite.X, targetWhite.Y / refWhite.Y, targetWhite.Z / refWhite.Z);
                    break;
            }
            Append(mat);
        }

        /// <summary>
        /// Same construction as ChromaticAdaptation, with the white points given as XYZ values.
        /// </summary>
        public void Adaptation(XYZ refWhite, XYZ targetWhite, AdaptationMethod method)
        {
            XYZ fromWhite = refWhite;
            XYZ toWhite = targetWhite;
            ColorMatrix mat = Identity;

            switch (method)
            {
                case AdaptationMethod.Bradford:
                    s_bradford.TransformVector(ref fromWhite.X, ref fromWhite.Y, ref fromWhite.Z);
                    s_bradford.TransformVector(ref toWhite.X, ref toWhite.Y, ref toWhite.Z);
                    mat = s_bradford;
                    mat.Scale(toWhite.X / fromWhite.X, toWhite.Y / fromWhite.Y, toWhite.Z / fromWhite.Z);
                    mat.Append(s_bradfordI);
                    break;
                case AdaptationMethod.VonKries:
                    s_vonKries.TransformPoint(ref fromWhite.X, ref fromWhite.Y, ref fromWhite.Z);
                    s_vonKries.TransformPoint(ref toWhite.X, ref toWhite.Y, ref toWhite.Z);
                    mat = s_vonKries;
                    mat.Scale(toWhite.X / fromWhite.X, toWhite.Y / fromWhite.Y, toWhite.Z / fromWhite.Z);
                    mat.Append(s_vonKriesI);
                    break;
                default:
                    mat.Scale(toWhite.X / fromWhite.X, toWhite.Y / fromWhite.Y, toWhite.Z / fromWhite.Z);
                    break;
            }
            Append(mat);
        }

        /// <summary>
        /// Appends source RGB to XYZ, then a white-point adaptation, then XYZ to destination RGB.
        /// All three are composed into mat first, so this matrix gets a single Append. The
        /// adaptation step runs only when the two illuminants differ; otherwise method has no
        /// effect.
        /// </summary>
        public void ColorConvertion(ColorSpace sourceModel, ColorSpace destinationModel, AdaptationMethod method = AdaptationMethod.Bradford)
        {
            ColorMatrix mat = sourceModel.RGB2XYZ;

            if (sourceModel.Illuminant != destinationModel.Illuminant)
            {
                mat.Adaptation(sourceModel.Illuminant, destinationModel.Illuminant, method);
            }
            mat.Append(destinationModel.XYZ2RGB);
            Append(mat);
        }

        /// <summary>
        /// Same chain as the ColorSpace overload. It builds both spaces from their enum values and
        /// compares the illuminants passed in, not those of the spaces.
        /// </summary>
        public void ColorConvertion(ColorSpaceEnum sourceModel, Illuminant sourceIlluminant, ColorSpaceEnum destinationModel, Illuminant destinationIlluminant, AdaptationMethod method)
        {
            ColorMatrix mat = new ColorSpace(sourceModel).RGB2XYZ;

            if (sourceIlluminant != destinationIlluminant)
            {
                mat.Adaptation(sourceIlluminant, destinationIlluminant, method);
            }
            mat.Append(new ColorSpace(destinationModel).XYZ2RGB);
            Append(mat);
        }

        /// <summary>
        /// Appends the space's RGB-to-XYZ matrix; space is only read.
        /// </summary>
        public void RgbToXyz(ref ColorSpace space)
        {
            Append(space.RGB2XYZ);
        }

        public void XyzToRgb(ref ColorSpace space)
        {
            Append(space.XYZ2RGB);
        }

        /// <summary>
        /// Returns s_identity by value; since ColorMatrix is a struct, callers get their own copy
        /// and can change it without affecting the shared identity.
        /// </summary>
        public static ColorMatrix Identity
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return s_identity;
            }
        }

        /// <summary>
        /// Checks the flag first, then compares all sixteen values exactly, so values that are only
        /// near the identity return false. A match sets the flag on this instance, so later
        /// arithmetic and Transform calls on it take the identity shortcut.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return true;
                }

                if (M11 == 1.0 && M12 == 0.0 && M13 == 0.0 && M14 == 0.0 &&
                    M21 == 0.0 && M22 == 1.0 && M23 == 0.0 && M24 == 0.0 &&
                    M31 == 0.0 && M32 == 0.0 && M33 == 1.0 && M34 == 0.0 &&
                    OffsetX == 0.0 && OffsetY == 0.0 && OffsetZ == 0.0 && M44 == 1.0)
                {
                    SetDistinguishedIdentity(true);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Affine means the fourth column is (0, 0, 0, 1), so TransformPoint needs no divide and
        /// inversion can use InvertAffineCore. The test reads raw fields, so the flag must be
        /// checked first: a zero-filled identity has _m44 == 0.
        /// </summary>
        public bool IsAffine
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return true;
                }
                return _m14 == 0 && _m24 == 0 && _m34 == 0 && _m44 == 1.0;
            }
        }

        /// <summary>
        /// A flagged identity gives 1, and affine matrices use the 3x3 determinant of the color
        /// block. Otherwise it is a Laplace expansion along the first column (M11, M21, M31,
        /// OffsetX), built on 2x2 minors of columns 3 and 4.
        /// </summary>
        public float Determinant
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return 1;
                }

                if (IsAffine)
                {
                    return GetNormalizedAffineDeterminant();
                }

                // Each value below is a 2x2 minor of columns 3 and 4 over a pair of rows:
                // cofactor11 rows 1-2, cofactor21 rows 1-3, cofactor31 rows 1-4, cofactor12 rows
                // 2-3, cofactor22 rows 2-4 and cofactor32 rows 3-4, with the offset row as row 4;
                // products run in double before rounding to float.
                float cofactor11 = (float)((double)_m13 * (double)_m24 - (double)_m23 * (double)_m14);
                float cofactor21 = (float)((double)_m13 * (double)_m34 - (double)_m33 * (double)_m14);
                float cofactor31 = (float)((double)_m13 * (double)_m44 - (double)_offsetZ * (double)_m14);
                float cofactor12 = (float)((double)_m23 * (double)_m34 - (double)_m33 * (double)_m24);
                float cofactor22 = (float)((double)_m23 * (double)_m44 - (double)_offsetZ * (double)_m24);
                float cofactor32 = (float)((double)_m33 * (double)_m44 - (double)_offsetZ * (double)_m34);

                // Each bracket is the 3x3 cofactor of one first-column entry, built from three of
                // the minors above; InvertCore computes the same brackets as adj14 to adj11 for
                // its own determinant.
                return (float)((double)_offsetX * ((double)_m22 * (double)cofactor21 - (double)_m32 * (double)cofactor11 - (double)_m12 * (double)cofactor12) +
                    (double)_m31 * ((double)_m12 * (double)cofactor22 - (double)_m22 * (double)cofactor31 + (double)_offsetY * (double)cofactor11) +
                    (double)_m21 * ((double)_m32 * (double)cofactor31 - (double)_offsetY * (double)cofactor21 - (double)_m12 * (double)cofactor32) +
                    (double)_m11 * ((double)_m22 * (double)cofactor32 - (double)_m32 * (double)cofactor22 + (double)_offsetY * (double)cofactor12));
            }
        }

        /// <summary>
        /// Uses the same System.FloatExtensions.IsZero test that the inversion paths apply to their
        /// own determinant before giving up.
        /// </summary>
        public bool HasInverse
        {
            get { return !(System.FloatExtensions.IsZero(Determinant)); }
        }

        /// <summary>
        /// Diagonal getters return 1 for a flagged matrix because a zero-filled identity holds 0 in
        /// _m11; off-diagonal getters need no such check, since those fields are 0 in every flagged
        /// matrix.
        /// </summary>
        public float M11
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return 1.0f;
                }
                return _m11;
            }

            // Writing any entry of a flagged matrix first copies s_identity's values in and clears
            // the flag, so the other fifteen entries read as identity rather than the zeros a
            // default struct holds.
            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m11 = value;
            }
        }

        public float M12
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m12;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m12 = value;
            }
        }

        public float M13
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m13;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m13 = value;
            }
        }

        /// <summary>
        /// M14, M24 and M34 form the fourth column; any nonzero value makes the matrix non-affine,
        /// so TransformPoint then divides by w.
        /// </summary>
        public float M14
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m14;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m14 = value;
            }
        }

        public float M21
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m21;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m21 = value;
            }
        }

        public float M22
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return 1.0f;
                }
                return _m22;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m22 = value;
            }
        }

        public float M23
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m23;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m23 = value;
            }
        }

        public float M24
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m24;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m24 = value;
            }
        }

        public float M31
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m31;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m31 = value;
            }
        }

        public float M32
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m32;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m32 = value;
            }
        }

        public float M33
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return 1;
                }
                return _m33;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m33 = value;
            }
        }

        public float M34
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _m34;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m34 = value;
            }
        }

        /// <summary>
        /// OffsetX to OffsetZ are added by TransformPoint after the 3x3 sum; setting one on a
        /// flagged matrix yields a pure translation once the identity values are copied in.
        /// </summary>
        public float OffsetX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _offsetX;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _offsetX = value;
            }
        }

        public float OffsetY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _offsetY;
            }
            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _offsetY = value;
            }
        }

        public float OffsetZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _offsetZ;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _offsetZ = value;
            }
        }

        /// <summary>
        /// The homogeneous term; a value other than 1 makes IsAffine false and turns on the divide
        /// in TransformPoint.
        /// </summary>
        public float M44
        {
            get
            {
                if (IsDistinguishedIdentity)
                {
                    return 1.0f;
                }
                return _m44;
            }

            set
            {
                if (IsDistinguishedIdentity)
                {
                    this = s_identity;
                    SetDistinguishedIdentity(false);
                }
                _m44 = value;
            }
        }

        /// <summary>
        /// True when the inverted flag field is false, which covers any zero-initialized struct.
        /// </summary>
        bool IsDistinguishedIdentity
        {
            get { return !_notDistinguishedIdentity; }
        }

        /// <summary>
        /// Changes only the flag: callers must make the fields agree, as CreateIdentityMatrix and
        /// IsIdentity do for true and the Set helpers do by clearing it after writing.
        /// </summary>
        void SetDistinguishedIdentity(bool b)
        {
            _notDistinguishedIdentity = !b;
        }

        /// <summary>
        /// Copies s_identity, which resets all sixteen entries and sets the flag.
        /// </summary>
        public void SetIdentity()
        {
            this = s_identity;
        }

        /// <summary>
        /// Puts matrix before the existing steps: with row vectors, color * (matrix * this) applies
        /// matrix first.
        /// </summary>
        public void Prepend(ColorMatrix matrix)
        {
            this = matrix * this;
        }

        /// <summary>
        /// Puts matrix after the existing steps: color * (this * matrix) applies this first.
        /// </summary>
        public void Append(ColorMatrix matrix)
        {
            this = this * matrix;
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public static ColorMatrix Multiply(ColorMatrix matrix1, ColorMatrix matrix2)
        {
            return matrix1 * matrix2;
        }

        /// <summary>
        /// Standard 4x4 product, with each entry summed in double and rounded once to float. A
        /// flagged operand returns the other unchanged. The 16-argument constructor leaves the
        /// result unflagged, even when the product equals the identity.
        /// </summary>
        public static ColorMatrix operator *(ColorMatrix matrix1, ColorMatrix matrix2)
        {
            if (matrix1.IsDistinguishedIdentity)
            {
                return matrix2;
            }
            if (matrix2.IsDistinguishedIdentity)
            {
                return matrix1;
            }

            // Entry (i, j) is row i of matrix1 dotted with column j of matrix2; the last four
            // arguments form the offset row, so, for instance, the new OffsetX carries matrix1's
            // offsets through matrix2's first column.
            return new ColorMatrix(
                (float)((double)matrix1._m11 * matrix2._m11 + (double)matrix1._m12 * matrix2._m21 + (double)matrix1._m13 * matrix2._m31 + (double)matrix1._m14 * matrix2._offsetX),
                (float)((double)matrix1._m11 * matrix2._m12 + (double)matrix1._m12 * matrix2._m22 + (double)matrix1._m13 * matrix2._m32 + (double)matrix1._m14 * matrix2._offsetY),
                (float)((double)matrix1._m11 * matrix2._m13 + (double)matrix1._m12 * matrix2._m23 + (double)matrix1._m13 * matrix2._m33 + (double)matrix1._m14 * matrix2._offsetZ),
                (float)((double)matrix1._m11 * matrix2._m14 + (double)matrix1._m12 * matrix2._m24 + (double)matrix1._m13 * matrix2._m34 + (double)matrix1._m14 * matrix2._m44),
                (float)((double)matrix1._m21 * matrix2._m11 + (double)matrix1._m22 * matrix2._m21 + (double)matrix1._m23 * matrix2._m31 + (double)matrix1._m24 * matrix2._offsetX),
                (float)((double)matrix1._m21 * matrix2._m12 + (double)matrix1._m22 * matrix2._m22 + (double)matrix1._m23 * matrix2._m32 + (double)matrix1._m24 * matrix2._offsetY),
                (float)((double)matrix1._m21 * matrix2._m13 + (double)matrix1._m22 * matrix2._m23 + (double)matrix1._m23 * matrix2._m33 + (double)matrix1._m24 * matrix2._offsetZ),
                (float)((double)matrix1._m21 * matrix2._m14 + (double)matrix1._m22 * matrix2._m24 + (double)matrix1._m23 * matrix2._m34 + (double)matrix1._m24 * matrix2._m44),
                (float)((double)matrix1._m31 * matrix2._m11 + (double)matrix1._m32 * matrix2._m21 + (double)matrix1._m33 * matrix2._m31 + (double)matrix1._m34 * matrix2._offsetX),
                (float)((double)matrix1._m31 * matrix2._m12 + (double)matrix1._m32 * matrix2._m22 + (double)matrix1._m33 * matrix2._m32 + (double)matrix1._m34 * matrix2._offsetY),
                (float)((double)matrix1._m31 * matrix2._m13 + (double)matrix1._m32 * matrix2._m23 + (double)matrix1._m33 * matrix2._m33 + (double)matrix1._m34 * matrix2._offsetZ),
                (float)((double)matrix1._m31 * matrix2._m14 + (double)matrix1._m32 * matrix2._m24 + (double)matrix1._m33 * matrix2._m34 + (double)matrix1._m34 * matrix2._m44),
                (float)((double)matrix1._offsetX * matrix2._m11 + (double)matrix1._offsetY * matrix2._m21 + (double)matrix1._offsetZ * matrix2._m31 + (double)matrix1._m44 * matrix2._offsetX),
                (float)((double)matrix1._offsetX * matrix2._m12 + (double)matrix1._offsetY * matrix2._m22 + (double)matrix1._offsetZ * matrix2._m32 + (double)matrix1._m44 * matrix2._offsetY),
                (float)((double)matrix1._offsetX * matrix2._m13 + (double)matrix1._offsetY * matrix2._m23 + (double)matrix1._offsetZ * matrix2._m33 + (double)matrix1._m44 * matrix2._offsetZ),
                (float)((double)matrix1._offsetX * matrix2._m14 + (double)matrix1._offsetY * matrix2._m24 + (double)matrix1._offsetZ * matrix2._m34 + (double)matrix1._m44 * matrix2._m44));
        }

        /// <summary>
        /// Inverts in place; InvertCore returns false before writing any field, so when this throws
        /// the matrix is unchanged.
        /// </summary>
        public void Invert()
        {
            if (!InvertCore())
            {
                throw new InvalidOperationException(SR.Transform_NotInvertible);
            }
        }

        /// <summary>
        /// Inverts a copy and leaves this matrix as it was; throws the same
        /// InvalidOperationException as Invert for a singular matrix.
        /// </summary>
        public ColorMatrix Inverse()
        {
            ColorMatrix copy = this;
            copy.Invert();
            return copy;
        }

        /// <summary>
        /// 3x3 determinant of the color block, expanded along its first column; it equals the full
        /// determinant only when the fourth column is (0, 0, 0, 1), which is how Determinant uses
        /// it.
        /// </summary>
        internal float GetNormalizedAffineDeterminant()
        {
            return (float)((double)_m31 * ((double)_m12 * (double)_m23 - (double)_m22 * (double)_m13) + (double)_m21 * ((double)_m32 * (double)_m13 - (double)_m12 * (double)_m33) + (double)_m11 * ((double)_m22 * (double)_m33 - (double)_m32 * (double)_m23));
        }

        /// <summary>
        /// Inverts [A 0; t 1] as [A^-1 0; -t*A^-1 1]: the 3x3 block through its adjugate over d,
        /// and the offset row through 3x3 cofactors built from the 2x2 minors below. Example:
        /// diagonal (2, 4, 5) with OffsetX 1 gives d = 40, diagonal (0.5, 0.25, 0.2) and OffsetX
        /// -0.5, so input r = 1 maps to 3 and back to 1.
        /// </summary>
        internal bool InvertAffineCore()
        {
            // m14, m24, m34, m44 are ignored...
            float adj13 = (float)((double)_m12 * (double)_m23 - (double)_m22 * (double)_m13);
            // adj11, adj12 and adj13 form the first row of the adjugate and are also the cofactors
            // that expand d along the first column.
            float adj12 = (float)((double)_m32 * (double)_m13 - (double)_m12 * (double)_m33);
            float adj11 = (float)((double)_m22 * (double)_m33 - (double)_m32 * (double)_m23);
            float d = (float)((double)_m31 * (double)adj13 + (double)_m21 * (double)adj12 + (double)_m11 * (double)adj11);
            // Returning before any write leaves every field untouched, which Invert relies on.
            if (System.FloatExtensions.IsZero(d))
            {
                return false;
            }

            float adj23 = (float)((double)_m21 * (double)_m13 - (double)_m11 * (double)_m23);
            float adj22 = (float)((double)_m11 * (double)_m33 - (double)_m31 * (double)_m13);
            float adj21 = (float)((double)_m31 * (double)_m23 - (double)_m21 * (double)_m33);
            // minorRC: the 2x2 minor of rows R and C of the first two columns (row 4 is the offset
            // row); adjRC: the adjugate entry that, divided by d, becomes the inverse's mRC.
            float minor12 = (float)((double)_m11 * (double)_m22 - (double)_m21 * (double)_m12);
            float minor13 = (float)((double)_m11 * (double)_m32 - (double)_m31 * (double)_m12);
            float minor14 = (float)((double)_m11 * (double)_offsetY - (double)_offsetX * (double)_m12);
            float minor23 = (float)((double)_m21 * (double)_m32 - (double)_m31 * (double)_m22);
            float minor24 = (float)((double)_m21 * (double)_offsetY - (double)_offsetX * (double)_m22);
            float minor34 = (float)((double)_m31 * (double)_offsetY - (double)_offsetX * (double)_m32);

            // The offset row of the inverse, as 3x3 determinants that mix the offsets with the
            // color block; in the example above adjOffsetX = 5 * -4 = -20, giving -0.5 after the
            // divide.
            float adjOffsetZ = (float)((double)_m23 * (double)minor14 - (double)_offsetZ * (double)minor12 - (double)_m13 * (double)minor24);
            float adjOffsetY = (float)((double)_m13 * (double)minor34 - (double)_m33 * (double)minor14 + (double)_offsetZ * (double)minor13);
            float adjOffsetX = (float)((double)_m33 * (double)minor24 - (double)_offsetZ * (double)minor23 - (double)_m23 * (double)minor34);

            // The third adjugate row reuses minors of the first two columns, with the sign flip on
            // adj32.
            float adj33 = minor12;
            float adj32 = -minor13;
            float adj31 = minor23;

            float inverseDeterminant;
            // One reciprocal and then multiplications; _m14, _m24, _m34 and _m44 are not written,
            // so they keep the 0, 0, 0 and 1 that IsAffine required.
            inverseDeterminant = 1.0f / d;

            _m11 = adj11 * inverseDeterminant;
            _m12 = adj12 * inverseDeterminant;
            _m13 = adj13 * inverseDeterminant;
            _m21 = adj21 * inverseDeterminant;
            _m22 = adj22 * inverseDeterminant;
            _m23 = adj23 * inverseDeterminant;
            _m31 = adj31 * inverseDeterminant;
            _m32 = adj32 * inverseDeterminant;
            _m33 = adj33 * inverseDeterminant;
            _offsetX = adjOffsetX * inverseDeterminant;
            _offsetY = adjOffsetY * inverseDeterminant;
            _offsetZ = adjOffsetZ * inverseDeterminant;
            return true;
        }

        /// <summary>
        /// A flagged identity is its own inverse, and affine matrices take the cheaper path.
        /// Otherwise the full adjugate is built from two sets of 2x2 minors, one over columns 3 and
        /// 4 and one over columns 1 and 2. Each inverse entry is its adjugate entry times 1/d.
        /// </summary>
        internal bool InvertCore()
        {
            if (IsDistinguishedIdentity)
            {
                return true;
            }

            if (IsAffine)
            {
                return InvertAffineCore();
            }

            // The same six minors of columns 3 and 4 that Determinant computes.
            float cofactor11 = (float)((double)_m13 * (double)_m24 - (double)_m23 * (double)_m14);
            float cofactor21 = (float)((double)_m13 * (double)_m34 - (double)_m33 * (double)_m14);
            float cofactor31 = (float)((double)_m13 * (double)_m44 - (double)_offsetZ * (double)_m14);
            float cofactor12 = (float)((double)_m23 * (double)_m34 - (double)_m33 * (double)_m24);
            float cofactor22 = (float)((double)_m23 * (double)_m44 - (double)_offsetZ * (double)_m24);
            float cofactor32 = (float)((double)_m33 * (double)_m44 - (double)_offsetZ * (double)_m34);

            // First adjugate row; dotted with the first column it gives d, matching Determinant's
            // expansion.
            float adj14 = (float)((double)_m22 * (double)cofactor21 - (double)_m32 * (double)cofactor11 - (double)_m12 * (double)cofactor12);
            float adj13 = (float)((double)_m12 * (double)cofactor22 - (double)_m22 * (double)cofactor31 + (double)_offsetY * (double)cofactor11);
            float adj12 = (float)((double)_m32 * (double)cofactor31 - (double)_offsetY * (double)cofactor21 - (double)_m12 * (double)cofactor32);
            float adj11 = (float)((double)_m22 * (double)cofactor32 - (double)_m32 * (double)cofactor22 + (double)_offsetY * (double)cofactor12);

            float d = (float)((double)_offsetX * (double)adj14 + (double)_m31 * (double)adj13 + (double)_m21 * (double)adj12 + (double)_m11 * (double)adj11);
            // Nothing has been written yet, so a singular matrix is left intact.
            if (System.FloatExtensions.IsZero(d))
            {
                return false;
            }

            // Second adjugate row, from the same column 3-4 minors.
            float adj24 = (float)((double)_m11 * (double)cofactor12 - (double)_m21 * (double)cofactor21 + (double)_m31 * (double)cofactor11);
            float adj23 = (float)((double)_m21 * (double)cofactor31 - (double)_offsetX * (double)cofactor11 - (double)_m11 * (double)cofactor22);
            float adj22 = (float)((double)_m11 * (double)cofactor32 - (double)_m31 * (double)cofactor31 + (double)_offsetX * (double)cofactor21);
            float adj21 = (float)((double)_m31 * (double)cofactor22 - (double)_offsetX * (double)cofactor12 - (double)_m21 * (double)cofactor32);

            // minorRC: the 2x2 minor of rows R and C of the first two columns (row 4 is the offset
            // row); adjRC: the adjugate entry that, divided by d, becomes the inverse's mRC.
            float minor12 = (float)((double)_m11 * (double)_m22 - (double)_m21 * (double)_m12);
            float minor13 = (float)((double)_m11 * (double)_m32 - (double)_m31 * (double)_m12);
            float minor14 = (float)((double)_m11 * (double)_offsetY - (double)_offsetX * (double)_m12);
            float minor23 = (float)((double)_m21 * (double)_m32 - (double)_m31 * (double)_m22);
            float minor24 = (float)((double)_m21 * (double)_offsetY - (double)_offsetX * (double)_m22);
            float minor34 = (float)((double)_m31 * (double)_offsetY - (double)_offsetX * (double)_m32);

            // Rows 3 and 4 of the adjugate come from the column 1-2 minors combined with columns 3
            // and 4 of the matrix.
            float adj44 = (float)((double)_m13 * (double)minor23 - (double)_m23 * (double)minor13 + (double)_m33 * (double)minor12);
            float adjOffsetZ = (float)((double)_m23 * (double)minor14 - (double)_offsetZ * (double)minor12 - (double)_m13 * (double)minor24);
            float adjOffsetY = (float)((double)_m13 * (double)minor34 - (double)_m33 * (double)minor14 + (double)_offsetZ * (double)minor13);
            float adjOffsetX = (float)((double)_m33 * (double)minor24 - (double)_offsetZ * (double)minor23 - (double)_m23 * (double)minor34);
            float adj34 = (float)((double)_m24 * (double)minor13 - (double)_m34 * (double)minor12 - (double)_m14 * (double)minor23);
            float adj33 = (float)((double)_m14 * (double)minor24 - (double)_m24 * (double)minor14 + (double)_m44 * (double)minor12);
            float adj32 = (float)((double)_m34 * (double)minor14 - (double)_m44 * (double)minor13 - (double)_m14 * (double)minor34);
            float adj31 = (float)((double)_m24 * (double)minor34 - (double)_m34 * (double)minor24 + (double)_m44 * (double)minor23);

            float inverseDeterminant;
            inverseDeterminant = 1.0f / d;

            // Every field is overwritten, and the flag stays cleared, since the identity case
            // returned earlier.
            _m11 = adj11 * inverseDeterminant;
            _m12 = adj12 * inverseDeterminant;
            _m13 = adj13 * inverseDeterminant;
            _m14 = adj14 * inverseDeterminant;
            _m21 = adj21 * inverseDeterminant;
            _m22 = adj22 * inverseDeterminant;
            _m23 = adj23 * inverseDeterminant;
            _m24 = adj24 * inverseDeterminant;
            _m31 = adj31 * inverseDeterminant;
            _m32 = adj32 * inverseDeterminant;
            _m33 = adj33 * inverseDeterminant;
            _m34 = adj34 * inverseDeterminant;
            _offsetX = adjOffsetX * inverseDeterminant;
            _offsetY = adjOffsetY * inverseDeterminant;
            _offsetZ = adjOffsetZ * inverseDeterminant;
            _m44 = adj44 * inverseDeterminant;
            return true;
        }

        /// <summary>
        /// If either side is flagged, equality reduces to both being the identity by value, so a
        /// flagged identity equals an unflagged matrix with identity entries. Otherwise all entries
        /// are compared with float ==, so a matrix with a NaN entry is unequal even to itself.
        /// </summary>
        public static bool operator ==(ColorMatrix matrix1, ColorMatrix matrix2)
        {
            if (matrix1.IsDistinguishedIdentity || matrix2.IsDistinguishedIdentity)
            {
                return matrix1.IsIdentity == matrix2.IsIdentity;
            }
            return (
                ((((matrix1.M11 == matrix2.M11) && (matrix1.M12 == matrix2.M12)) && ((matrix1.M13 == matrix2.M13) && (matrix1.M14 == matrix2.M14))) &&
                (((matrix1.M21 == matrix2.M21) && (matrix1.M22 == matrix2.M22)) && ((matrix1.M23 == matrix2.M23) && (matrix1.M24 == matrix2.M24)))) &&
                ((((matrix1.M31 == matrix2.M31) && (matrix1.M32 == matrix2.M32)) && ((matrix1.M33 == matrix2.M33) && (matrix1.M34 == matrix2.M34))) &&
                (((matrix1.OffsetX == matrix2.OffsetX) && (matrix1.OffsetY == matrix2.OffsetY)) && ((matrix1.OffsetZ == matrix2.OffsetZ) && (matrix1.M44 == matrix2.M44))))
                );
        }

        public static bool operator !=(ColorMatrix matrix1, ColorMatrix matrix2)
        {
            return !(matrix1 == matrix2);
        }

        /// <summary>
        /// Same shape as == but uses float.Equals, which counts NaN as equal to NaN; 0 and -0
        /// compare equal under both.
        /// </summary>
        public static bool Equals(ColorMatrix matrix1, ColorMatrix matrix2)
        {
            if (matrix1.IsDistinguishedIdentity || matrix2.IsDistinguishedIdentity)
            {
                return matrix1.IsIdentity == matrix2.IsIdentity;
            }

            return matrix1.M11.Equals(matrix2.M11) && matrix1.M12.Equals(matrix2.M12) && matrix1.M13.Equals(matrix2.M13) && matrix1.M14.Equals(matrix2.M14) &&
                matrix1.M21.Equals(matrix2.M21) && matrix1.M22.Equals(matrix2.M22) && matrix1.M23.Equals(matrix2.M23) && matrix1.M24.Equals(matrix2.M24) &&
                matrix1.M31.Equals(matrix2.M31) && matrix1.M32.Equals(matrix2.M32) && matrix1.M33.Equals(matrix2.M33) && matrix1.M34.Equals(matrix2.M34) &&
                matrix1.OffsetX.Equals(matrix2.OffsetX) && matrix1.OffsetY.Equals(matrix2.OffsetY) && matrix1.OffsetZ.Equals(matrix2.OffsetZ) && matrix1.M44.Equals(matrix2.M44);
        }

        /// <summary>
        /// Returns false for null and for any object that is not a ColorMatrix.
        /// </summary>
        public override bool Equals(object o)
        {
            if ((o == null) || !(o is ColorMatrix))
            {
                return false;
            }

            return Equals(this, (ColorMatrix)o);
        }

        public bool Equals(ColorMatrix value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// A flagged identity hashes to 0; otherwise the sixteen component hashes are XORed, so
        /// matrices whose entries are permutations of each other share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsDistinguishedIdentity)
            {
                return 0;
            }

            return M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode() ^ M14.GetHashCode() ^
                    M21.GetHashCode() ^ M22.GetHashCode() ^ M23.GetHashCode() ^ M24.GetHashCode() ^
                    M31.GetHashCode() ^ M32.GetHashCode() ^ M33.GetHashCode() ^ M34.GetHashCode() ^
                    OffsetX.GetHashCode() ^ OffsetY.GetHashCode() ^ OffsetZ.GetHashCode() ^ M44.GetHashCode();
        }

        /// <summary>
        /// Reads tokens with the invariant culture: either the single word Identity, giving the
        /// flagged identity, or sixteen numbers in the constructor's row-major order.
        /// Convert.ToSingle throws FormatException for a token that is not a number. Token counting
        /// is done through NextTokenRequired and LastTokenRequired.
        /// </summary>
        public static ColorMatrix Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;
            TokenizerHelper helper = new TokenizerHelper(source, formatProvider);
            string str = helper.NextTokenRequired();

            ColorMatrix matrix = (str == "Identity") ?
                                  Identity :
                                  new ColorMatrix(Convert.ToSingle(str, formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                                            Convert.ToSingle(helper.NextTokenRequired(), formatProvider));

            helper.LastTokenRequired();
            return matrix;
        }

        /// <summary>
        /// All three ToString forms delegate to ConvertToString; this one and the provider overload
        /// pass a null format.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Builds the flagged identity with real identity values in its fields, so s_identity reads
        /// correctly through raw fields as well as through the getters.
        /// </summary>
        private static ColorMatrix CreateIdentityMatrix()
        {
            ColorMatrix matrix = new ColorMatrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
            matrix.SetDistinguishedIdentity(true);
            return matrix;
        }

        /// <summary>
        /// Writes only the 3x3 block and M44 and clears the flag; other fields are left alone, so
        /// callers start from an identity, as Bradford does.
        /// </summary>
        internal void SetBradfordMatrix()
        {
            _m11 = 0.8951f;
            _m12 = -0.7502f;
            _m13 = 0.0389f;
            _m21 = 0.2664f;
            _m22 = 1.7135f;
            _m23 = -0.0685f;
            _m31 = -0.1614f;
            _m32 = 0.0367f;
            _m33 = 1.0296f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Holds the transpose of the values in SetBradfordMatrix, with the same partial write.
        /// </summary>
        internal void SetBradfordMatrixI()
        {
            _m11 = 0.8951f;
            _m12 = 0.2664f;
            _m13 = -0.1614f;
            _m21 = -0.7502f;
            _m22 = 1.7135f;
            _m23 = 0.0367f;
            _m31 = 0.0389f;
            _m32 = -0.0685f;
            _m33 = 1.0296f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Same partial write, with values that match s_vonKries.
        /// </summary>
        internal void SetVonKriesMatrix()
        {
            _m11 = 0.40024f;
            _m12 = -0.2263f;
            _m13 = 0.0f;
            _m21 = 0.7076f;
            _m22 = 1.16532f;
            _m23 = 0.0f;
            _m31 = -0.08081f;
            _m32 = 0.0457f;
            _m33 = 0.91822f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Each fixed conversion setter from here on writes its 3x3 values and M44 = 1, clears the
        /// flag, and touches nothing else.
        /// </summary>
        internal void SetProPhotoRGBToXYZMatrix()
        {
            _m11 = 0.7976749f;
            _m12 = 0.2880402f;
            _m13 = 0.0f;
            _m21 = 0.1351917f;
            _m22 = 0.7118741f;
            _m23 = 0.0f;
            _m31 = 0.0313534f;
            _m32 = 8.57e-05f;
            _m33 = 0.82521f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }


        internal void SetD65RGBToXYZMatrix()
        {
            _m11 = 0.4124564f;
            _m12 = 0.2126729f;
            _m13 = 0.0193339f;
            _m21 = 0.3575761f;
            _m22 = 0.7151522f;
            _m23 = 0.119192f;
            _m31 = 0.1804375f;
            _m32 = 0.072175f;
            _m33 = 0.9503041f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        internal void SetD50RGBToXYZMatrix()
        {
            _m11 = 0.4360747f;
            _m12 = 0.2225045f;
            _m13 = 0.0139322f;
            _m21 = 0.3850649f;
            _m22 = 0.7168786f;
            _m23 = 0.0971045f;
            _m31 = 0.1430804f;
            _m32 = 0.0606169f;
            _m33 = 0.7141733f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        internal void SetXYZToProPhotoRGBMatrix()
        {
            _m11 = 1.345943f;
            _m12 = -0.5445989f;
            _m13 = 0.0f;
            _m21 = -0.2556075f;
            _m22 = 1.508167f;
            _m23 = 0.0f;
            _m31 = -0.0511118f;
            _m32 = 0.0205351f;
            _m33 = 1.211813f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        internal void SetD65XYZToRGBMatrix()
        {
            _m11 = 3.240454f;
            _m12 = -0.969266f;
            _m13 = 0.0556434f;
            _m21 = -1.537138f;
            _m22 = 1.876011f;
            _m23 = -0.2040259f;
            _m31 = -0.4985314f;
            _m32 = 0.041556f;
            _m33 = 1.057225f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        internal void SetD50XYZToRGBMatrix()
        {
            _m11 = 3.133856f;
            _m12 = -0.9787684f;
            _m13 = 0.0719453f;
            _m21 = -1.616867f;
            _m22 = 1.916142f;
            _m23 = -0.2289914f;
            _m31 = -0.4906146f;
            _m32 = 0.033454f;
            _m33 = 1.405243f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Composes RGB to XYZ and then XYZ to ProPhoto in row-vector order. On a flagged matrix
        /// the first block is written directly, which clears the flag, so the second call appends;
        /// otherwise both are appended.
        /// </summary>
        public void sRgbD50ToProPhotoRgbD50()
        {
            if (IsDistinguishedIdentity)
            {
                SetD50RGBToXYZMatrix();
                XyzToProPhotoRgbD50();
            }
            else
            {
                sRgbD50ToXyz();
                XyzToProPhotoRgbD50();
            }
        }

        /// <summary>
        /// Mirror of sRgbD50ToProPhotoRgbD50 with the two blocks swapped.
        /// </summary>
        public void ProPhotoRgbD50TosRgbD50()
        {
            if (IsDistinguishedIdentity)
            {
                SetProPhotoRGBToXYZMatrix();
                XyzTosRgbD50();
            }
            else
            {
                ProPhotoRgbD50ToXyz();
                XyzTosRgbD50();
            }
        }

        /// <summary>
        /// Each of these builders writes its block straight into a flagged matrix, since identity *
        /// M is M; otherwise it builds the block on a copy of Identity and appends it.
        /// </summary>
        public void ProPhotoRgbD50ToXyz()
        {
            if (IsDistinguishedIdentity)
            {
                SetProPhotoRGBToXYZMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetProPhotoRGBToXYZMatrix();
                Append(mat);
            }
        }

        public void sRgbD65ToXyz()
        {
            if (IsDistinguishedIdentity)
            {
                SetD65RGBToXYZMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetD65RGBToXYZMatrix();
                Append(mat);
            }
        }

        public void sRgbD50ToXyz()
        {
            if (IsDistinguishedIdentity)
            {
                SetD50RGBToXYZMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetD50RGBToXYZMatrix();
                Append(mat);
            }
        }

        public void XyzToProPhotoRgbD50()
        {
            if (IsDistinguishedIdentity)
            {
                SetXYZToProPhotoRGBMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetXYZToProPhotoRGBMatrix();
                Append(mat);
            }
        }

        public void XyzTosRgbD65()
        {
            if (IsDistinguishedIdentity)
            {
                SetD65XYZToRGBMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetD65XYZToRGBMatrix();
                Append(mat);
            }
        }

        public void XyzTosRgbD50()
        {
            if (IsDistinguishedIdentity)
            {
                SetD50XYZToRGBMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetD50XYZToRGBMatrix();
                Append(mat);
            }
        }

        /// <summary>
        /// Appends the Bradford block, whose values equal s_bradford's.
        /// </summary>
        public void Bradford()
        {
            if (IsDistinguishedIdentity)
            {
                SetBradfordMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetBradfordMatrix();
                Append(mat);
            }
        }

        public void VonKries()
        {
            if (IsDistinguishedIdentity)
            {
                SetVonKriesMatrix();
            }
            else
            {
                ColorMatrix mat = Identity;
                mat.SetVonKriesMatrix();
                Append(mat);
            }
        }


        /// <summary>
        /// Writes the diagonal and offsets and relies on the off-diagonal and fourth-column fields
        /// already being zero; it is called only on flagged matrices.
        /// </summary>
        internal void SetTranslation(float offsetX, float offsetY, float offsetZ)
        {
            _m11 = _m22 = _m33 = _m44 = 1;
            _offsetX = offsetX;
            _offsetY = offsetY;
            _offsetZ = offsetZ;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Appends a translation. Each column j of a translation is e_j plus o_j in the offset row,
        /// so every row gains its fourth-column value times o. Example: an affine row has M14 = 0
        /// and is unchanged, while the offset row, with M44 = 1, gets OffsetX += offsetX.
        /// </summary>
        public void Offset(float offsetX, float offsetY, float offsetZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetTranslation(offsetX, offsetY, offsetZ);
                return;
            }
            _m11 += _m14 * offsetX;
            _m12 += _m14 * offsetY;
            _m13 += _m14 * offsetZ;
            _m21 += _m24 * offsetX;
            _m22 += _m24 * offsetY;
            _m23 += _m24 * offsetZ;
            _m31 += _m34 * offsetX;
            _m32 += _m34 * offsetY;
            _m33 += _m34 * offsetZ;
            _offsetX += _m44 * offsetX;
            _offsetY += _m44 * offsetY;
            _offsetZ += _m44 * offsetZ;
        }

        /// <summary>
        /// Prepends the translation: rows 1 to 3 stay, and the offset row gains o times rows 1 to
        /// 3, including M44 when the fourth column is nonzero. Example: with M11 = 2 and offsetX =
        /// 0.1, OffsetX grows by 0.2, because the offset is applied before the scale.
        /// </summary>
        public void OffsetPrepend(float offsetX, float offsetY, float offsetZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetTranslation(offsetX, offsetY, offsetZ);
                return;
            }

            _offsetX += (float)((double)_m11 * offsetX + (double)_m21 * offsetY + (double)_m31 * offsetZ);
            _offsetY += (float)((double)_m12 * offsetX + (double)_m22 * offsetY + (double)_m32 * offsetZ);
            _offsetZ += (float)((double)_m13 * offsetX + (double)_m23 * offsetY + (double)_m33 * offsetZ);
            _m44 += (float)((double)_m14 * offsetX + (double)_m24 * offsetY + (double)_m34 * offsetZ);
        }

        /// <summary>
        /// Every output channel becomes the same weighted sum 0.3086 r + 0.6094 g + 0.0820 b, since
        /// each row repeats one weight across its columns; for example (1, 0, 0) maps to (0.3086,
        /// 0.3086, 0.3086).
        /// </summary>
        internal void SetLuminance()
        {
            _m11 = c_RLum;
            _m12 = c_RLum;
            _m13 = c_RLum;
            _m21 = c_GLum;
            _m22 = c_GLum;
            _m23 = c_GLum;
            _m31 = c_BLum;
            _m32 = c_BLum;
            _m33 = c_BLum;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Appends the luminance block so it runs after the existing steps.
        /// </summary>
        public void Luminance()
        {
            if (IsDistinguishedIdentity)
            {
                SetLuminance();
            }
            else
            {
                ColorMatrix matrix = Identity;
                matrix.SetLuminance();
                Append(matrix);
            }
        }


        /// <summary>
        /// Prepends the luminance block so it runs before the existing steps.
        /// </summary>
        public void LuminancePrepend()
        {
            if (IsDistinguishedIdentity)
            {
                SetLuminance();
            }
            else
            {
                ColorMatrix matrix = Identity;
                matrix.SetLuminance();
                Prepend(matrix);
            }
        }

        /// <summary>
        /// Blends the luminance matrix and the identity: saturation 0 gives the luminance block, 1
        /// gives the identity, and values outside 0 to 1 extrapolate. Each column sums to (1 - s) *
        /// (RLum + GLum + BLum) + s, which is 1 for the default weights, so gray inputs keep their
        /// value. Example: s = 2 makes M11 = 1.6914 and M12 = -0.3086.
        /// </summary>
        internal void SetSaturate(float saturation, float RLum, float GLum, float BLum)
        {
            _m11 = (1.0f - saturation) * RLum + saturation;
            _m12 = (1.0f - saturation) * RLum;
            _m13 = (1.0f - saturation) * RLum;
            _m21 = (1.0f - saturation) * GLum;
            _m22 = (1.0f - saturation) * GLum + saturation;
            _m23 = (1.0f - saturation) * GLum;
            _m31 = (1.0f - saturation) * BLum;
            _m32 = (1.0f - saturation) * BLum;
            _m33 = (1.0f - saturation) * BLum + saturation;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Appends the saturation block; the weight parameters default to the luminance constants.
        /// </summary>
        public void Saturate(float saturation, float RLum = c_RLum, float GLum = c_GLum, float BLum = c_BLum)
        {
            if (IsDistinguishedIdentity)
            {
                SetSaturate(saturation, RLum, GLum, BLum);
            }
            else
            {
                ColorMatrix matrix = Identity;
                matrix.SetSaturate(saturation, RLum, GLum, BLum);
                Append(matrix);
            }
        }

        public void SaturatePrepend(float saturation, float RLum = c_RLum, float GLum = c_GLum, float BLum = c_BLum)
        {
            if (IsDistinguishedIdentity)
            {
                SetSaturate(saturation, RLum, GLum, BLum);
            }
            else
            {
                ColorMatrix matrix = Identity;
                matrix.SetSaturate(saturation, RLum, GLum, BLum);
                Prepend(matrix);
            }
        }

        /// <summary>
        /// Writes only the diagonal and M44, relying on the other fields already holding identity
        /// values.
        /// </summary>
        internal void SetScaling(float scaleX, float scaleY, float scaleZ)
        {
            _m11 = scaleX;
            _m22 = scaleY;
            _m33 = scaleZ;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Offsets of c - s * c keep the center fixed: center 0.5 with scale 2 gives offset -0.5,
        /// so 0.5 maps to 0.5 and 1 maps to 1.5.
        /// </summary>
        internal void SetScaling(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
        {
            _m11 = scaleX;
            _m22 = scaleY;
            _m33 = scaleZ;
            _m44 = 1;
            _offsetX = centerX - scaleX * centerX;
            _offsetY = centerY - scaleY * centerY;
            _offsetZ = centerZ - scaleZ * centerZ;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Appends a scale by multiplying columns 1 to 3, offset row included, so existing offsets
        /// are scaled too; the fourth column is untouched. Example: OffsetX 0.1 followed by
        /// Scale(2, 1, 1) gives OffsetX 0.2.
        /// </summary>
        public void Scale(float scaleX, float scaleY, float scaleZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetScaling(scaleX, scaleY, scaleZ);
                return;
            }
            _m11 *= scaleX;
            _m12 *= scaleY;
            _m13 *= scaleZ;
            _m21 *= scaleX;
            _m22 *= scaleY;
            _m23 *= scaleZ;
            _m31 *= scaleX;
            _m32 *= scaleY;
            _m33 *= scaleZ;
            _offsetX *= scaleX;
            _offsetY *= scaleY;
            _offsetZ *= scaleZ;
        }

        /// <summary>
        /// Prepends a scale by multiplying rows 1 to 3, M14 to M34 included, while the offset row
        /// stays, so existing offsets are not scaled.
        /// </summary>
        public void ScalePrepend(float scaleX, float scaleY, float scaleZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetScaling(scaleX, scaleY, scaleZ);
                return;
            }
            _m11 *= scaleX;
            _m12 *= scaleX;
            _m13 *= scaleX;
            _m14 *= scaleX;
            _m21 *= scaleY;
            _m22 *= scaleY;
            _m23 *= scaleY;
            _m24 *= scaleY;
            _m31 *= scaleZ;
            _m32 *= scaleZ;
            _m33 *= scaleZ;
            _m34 *= scaleZ;
        }

        /// <summary>
        /// Appends a scale about a center. Each entry becomes w*c + s*(entry - w*c), with w the
        /// row's fourth-column value, which is a translate by -c, a scale and a translate back. An
        /// affine row (w = 0) just scales, while the offset row (w = 1) also gains c - s*c.
        /// </summary>
        public void ScaleAt(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetScaling(scaleX, scaleY, scaleZ, centerX, centerY, centerZ);
                return;
            }
            float row1CenterX = _m14 * centerX;
            _m11 = row1CenterX + scaleX * (_m11 - row1CenterX);
            float row1CenterY = _m14 * centerY;
            _m12 = row1CenterY + scaleY * (_m12 - row1CenterY);
            float row1CenterZ = _m14 * centerZ;
            _m13 = row1CenterZ + scaleZ * (_m13 - row1CenterZ);
            float row2CenterX = _m24 * centerX;
            _m21 = row2CenterX + scaleX * (_m21 - row2CenterX);
            float row2CenterY = _m24 * centerY;
            _m22 = row2CenterY + scaleY * (_m22 - row2CenterY);
            float row2CenterZ = _m24 * centerZ;
            _m23 = row2CenterZ + scaleZ * (_m23 - row2CenterZ);
            float row3CenterX = _m34 * centerX;
            _m31 = row3CenterX + scaleX * (_m31 - row3CenterX);
            float row3CenterY = _m34 * centerY;
            _m32 = row3CenterY + scaleY * (_m32 - row3CenterY);
            float row3CenterZ = _m34 * centerZ;
            _m33 = row3CenterZ + scaleZ * (_m33 - row3CenterZ);
            float row4CenterX = _m44 * centerX;
            _offsetX = row4CenterX + scaleX * (_offsetX - row4CenterX);
            float row4CenterY = _m44 * centerY;
            _offsetY = row4CenterY + scaleY * (_offsetY - row4CenterY);
            float row4CenterZ = _m44 * centerZ;
            _offsetZ = row4CenterZ + scaleZ * (_offsetZ - row4CenterZ);
        }

        /// <summary>
        /// Prepends the centered scale. The translation is folded into the offset row using rows 1
        /// to 3 before they are scaled; scaling the rows first would also scale the added offset.
        /// </summary>
        public void ScaleAtPrepend(float scaleX, float scaleY, float scaleZ, float centerX, float centerY, float centerZ)
        {
            if (IsDistinguishedIdentity)
            {
                SetScaling(scaleX, scaleY, scaleZ, centerX, centerY, centerZ);
                return;
            }
            float translateX = centerX - centerX * scaleX;
            float translateY = centerY - centerY * scaleY;
            float translateZ = centerZ - centerZ * scaleZ;
            _offsetX += (float)((double)_m11 * translateX + (double)_m21 * translateY + (double)_m31 * translateZ);
            _offsetY += (float)((double)_m12 * translateX + (double)_m22 * translateY + (double)_m32 * translateZ);
            _offsetZ += (float)((double)_m13 * translateX + (double)_m23 * translateY + (double)_m33 * translateZ);
            _m44 += (float)((double)_m14 * translateX + (double)_m24 * translateY + (double)_m34 * translateZ);

            _m11 *= scaleX;
            _m12 *= scaleX;
            _m13 *= scaleX;
            _m14 *= scaleX;
            _m21 *= scaleY;
            _m22 *= scaleY;
            _m23 *= scaleY;
            _m24 *= scaleY;
            _m31 *= scaleZ;
            _m32 *= scaleZ;
            _m33 *= scaleZ;
            _m34 *= scaleZ;
        }

        /// <summary>
        /// Adds shearX * r and shearY * g into the blue output while r and g pass through; writes
        /// only these entries and the diagonal.
        /// </summary>
        internal void SetShear(float shearX, float shearY)
        {
            _m11 = 1.0f;
            _m13 = shearX;
            _m22 = 1.0f;
            _m23 = shearY;
            _m33 = 1.0f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Appends the shear; (-shearX, -shearY) undoes it exactly, because the shear leaves r and
        /// g unchanged.
        /// </summary>
        public void ShearZ(float shearX, float shearY)
        {
            if (IsDistinguishedIdentity)
            {
                SetShear(shearX, shearY);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetShear(shearX, shearY);
            Append(matrix);
        }

        public void ShearZPrepend(float shearX, float shearY)
        {
            if (IsDistinguishedIdentity)
            {
                SetShear(shearX, shearY);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetShear(shearX, shearY);
            Prepend(matrix);
        }

        /// <summary>
        /// Radian forms of the rotation setters; the public Rotate methods take degrees.
        /// </summary>
        internal void SetRotationRadiansX(double angle)
        {
            SetRotationCosSinX((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        internal void SetRotationRadiansY(double angle)
        {
            SetRotationCosSinY((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        internal void SetRotationRadiansZ(double angle)
        {
            SetRotationCosSin((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Rotation in the r-g plane about the blue axis: r' = c r - s g, g' = s r + c g, and blue
        /// is unchanged.
        /// </summary>
        internal void SetRotationCosSin(float c, float s)
        {
            _m11 = c;
            _m12 = s;
            _m21 = -s;
            _m22 = c;
            _m33 = 1.0f;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Rotation about the red axis: g' = c g - s b and b' = s g + c b.
        /// </summary>
        internal void SetRotationCosSinX(float c, float s)
        {
            _m11 = 1;
            _m22 = c;
            _m23 = s;
            _m32 = -s;
            _m33 = c;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// Rotation about the green axis: r' = c r + s b and b' = c b - s r.
        /// </summary>
        internal void SetRotationCosSinY(float c, float s)
        {
            _m11 = c;
            _m13 = -s;
            _m22 = 1;
            _m31 = s;
            _m33 = c;
            _m44 = 1;
            SetDistinguishedIdentity(false);
        }

        /// <summary>
        /// The angle is in degrees; % keeps the sign of the input, so 450 becomes 90 and -450
        /// becomes -90, each with the same cosine and sine as before.
        /// </summary>
        public void RotateX(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinX(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSinX(c, s);
            Append(matrix);
        }

        /// <summary>
        /// Same as RotateX, but the rotation runs before the existing steps.
        /// </summary>
        public void RotateXPrepend(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinX(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSinX(c, s);
            Prepend(matrix);
        }

        public void RotateY(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinY(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSinY(c, s);
            Append(matrix);
        }

        public void RotateYPrepend(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinY(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSinY(c, s);
            Prepend(matrix);
        }

        public void RotateZ(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSin(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSin(c, s);
            Append(matrix);
        }

        public void RotateZPrepend(double angle)
        {
            angle = angle % 360.0;
            angle = angle * (Math.PI / 180.0);  // Convert to radians
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSin(c, s);
                return;
            }
            ColorMatrix matrix = Identity;
            matrix.SetRotationCosSin(c, s);
            Prepend(matrix);
        }

        /// <summary>
        /// Appends an X rotation given as cosine and sine, or writes it directly into a flagged
        /// matrix; the PR forms below prepend instead.
        /// </summary>
        internal void SetRotateRAboutX(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinX(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSinX(c, s);
            Append(mat);
        }

        internal void SetRotatePRAboutX(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinX(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSinX(c, s);
            Prepend(mat);
        }

        internal void SetRotateRAboutY(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinY(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSinY(c, s);
            Append(mat);
        }
        internal void SetRotatePRAboutY(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSinY(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSinY(c, s);
            Prepend(mat);
        }
        internal void SetRotateRAboutZ(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSin(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSin(c, s);
            Append(mat);
        }

        internal void SetRotatePRAboutZ(float c, float s)
        {
            if (IsDistinguishedIdentity)
            {
                SetRotationCosSin(c, s);
                return;
            }
            ColorMatrix mat = Identity;
            mat.SetRotationCosSin(c, s);
            Prepend(mat);
        }

        /// <summary>
        /// Rotates hue by turning colors about the gray axis (1, 1, 1). The X and then Y rotations
        /// carry gray onto the blue axis, RotateZ turns by angle degrees, and the inverse rotations
        /// bring it back. Traced: (1, 1, 1) becomes (1, 0, sqrt 2) after X and (0, 0, sqrt 3) after
        /// Y, so gray is unchanged by the Z rotation.
        /// </summary>
        public void SimpleHueRotation(float angle)
        {
            double sqrt2 = Math.Sqrt(2.0);
            float sqrt2Float = (float)sqrt2;
            float sinX = 1.0f / sqrt2Float;
            float cosX = 1.0f / sqrt2Float;
            ColorMatrix rotation = Identity;
            rotation.SetRotateRAboutX(cosX, sinX);

            float sqrt3 = (float)Math.Sqrt(3.0);
            float cosY;
            float sinY;
            // sin = -1/sqrt 3 and cos = sqrt 2/sqrt 3 give the tilt that zeroes the red component
            // left after the 45-degree X rotation.
            sinY = -1.0f / sqrt3;
            cosY = (float)(sqrt2 / sqrt3);
            rotation.SetRotateRAboutY(cosY, sinY);
            rotation.RotateZ(angle);
            // Negating the sine inverts each rotation, and running them in reverse order unwinds
            // the chain around the Z step.
            rotation.SetRotateRAboutY(cosY, -sinY);
            rotation.SetRotateRAboutX(cosX, -sinX);
            Append(rotation);
        }

        /// <summary>
        /// Builds the hue rotation on a fresh identity and prepends it; calling SimpleHueRotation
        /// on this directly would append it instead.
        /// </summary>
        public void SimpleHueRotationPrepend(float angle)
        {
            ColorMatrix matrix = Identity;
            matrix.SimpleHueRotation(angle);
            Prepend(matrix);
        }

        /// <summary>
        /// Same gray-axis rotation as SimpleHueRotation, with a shear along blue placed around the
        /// Z rotation; the shear is derived from the luminance weights after the X and Y rotations.
        /// </summary>
        public void HueRotation(float angle)
        {
            double sqrt2 = Math.Sqrt(2.0);
            float sqrt2Float = (float)sqrt2;
            float sinX = 1.0f / sqrt2Float;
            float cosX = 1.0f / sqrt2Float;
            ColorMatrix rotation = Identity;
            rotation.SetRotateRAboutX(cosX, sinX);

            float sqrt3 = (float)Math.Sqrt(3.0);
            float cosY;
            float sinY;
            sinY = -1.0f / sqrt3;
            cosY = (float)(sqrt2 / sqrt3);
            rotation.SetRotateRAboutY(cosY, sinY);

            float r = ColorMatrix.c_RLum;
            float g = ColorMatrix.c_GLum;
            float b = ColorMatrix.c_BLum;
            // With the default weights the result is about (-0.030, 0.373, 0.577); blue equals the
            // weights' sum over sqrt 3, so the divisions below are by about 0.577.
            rotation.TransformPoint(ref r, ref g, ref b);
            float shearX = r / b;
            float shearY = g / b;
            // For the defaults shearX is about -0.052 and shearY about 0.646; the negated shear
            // after RotateZ cancels this one exactly.
            rotation.ShearZ(shearX, shearY);

            rotation.RotateZ(angle);
            rotation.ShearZ(-shearX, -shearY);
            rotation.SetRotateRAboutY(cosY, -sinY);
            rotation.SetRotateRAboutX(cosX, -sinX);
            Append(rotation);
        }

        public void HueRotationPrepend(float angle)
        {
            ColorMatrix matrix = Identity;
            matrix.HueRotation(angle);
            Prepend(matrix);
        }

        /// <summary>
        /// Treats (r, g, b) as a point with w = 1: the 3x3 sum runs in double and is rounded, then
        /// the offsets are added. For a non-affine matrix the results are divided by w, which is
        /// (r, g, b, 1) dotted with the fourth column; a w of 0 gives infinities or NaN.
        /// </summary>
        public void TransformPoint(ref float r, ref float g, ref float b)
        {
            if (IsDistinguishedIdentity)
                return;

            // Copies are needed because r, g and b are overwritten while the original values are
            // still used for later channels and for w.
            float x = r;
            float y = g;
            float z = b;

            r = (float)((double)x * (double)_m11 + (double)y * (double)_m21 + (double)z * (double)_m31) + _offsetX;
            g = (float)((double)x * (double)_m12 + (double)y * (double)_m22 + (double)z * (double)_m32) + _offsetY;
            b = (float)((double)x * (double)_m13 + (double)y * (double)_m23 + (double)z * (double)_m33) + _offsetZ;

            if (IsAffine)
                return;

            float w = (float)((double)x * (double)_m14 + (double)y * (double)_m24 + (double)z * (double)_m34) + _m44;
            r /= w;
            g /= w;
            b /= w;
        }

        /// <summary>
        /// Full four-component transform with a as the fourth coordinate and no divide, so a
        /// receives the transformed w; with a = 1 and an affine matrix the colors match the
        /// three-argument overload.
        /// </summary>
        public void TransformPoint(ref float r, ref float g, ref float b, ref float a)
        {
            if (IsDistinguishedIdentity)
                return;

            float x = r;
            float y = g;
            float z = b;
            float alpha = a;

            r = (float)((double)x * (double)_m11 + (double)y * (double)_m21 + (double)z * (double)_m31 + (double)alpha * (double)_offsetX);
            g = (float)((double)x * (double)_m12 + (double)y * (double)_m22 + (double)z * (double)_m32 + (double)alpha * (double)_offsetY);
            b = (float)((double)x * (double)_m13 + (double)y * (double)_m23 + (double)z * (double)_m33 + (double)alpha * (double)_offsetZ);
            a = (float)((double)x * (double)_m14 + (double)y * (double)_m24 + (double)z * (double)_m34 + (double)alpha * (double)_m44);
        }

        /// <summary>
        /// Applies only the 3x3 block and ignores the offsets and the fourth column.
        /// </summary>
        public float3 Transform(float3 xyz)
        {
            if (IsDistinguishedIdentity)
                return xyz;

            return new float3((float)((double)xyz.X * (double)_m11 + (double)xyz.Y * (double)_m21 + (double)xyz.Z * (double)_m31),
                             (float)((double)xyz.X * (double)_m12 + (double)xyz.Y * (double)_m22 + (double)xyz.Z * (double)_m32),
                             (float)((double)xyz.X * (double)_m13 + (double)xyz.Y * (double)_m23 + (double)xyz.Z * (double)_m33));
        }

        /// <summary>
        /// XYZ overload of the same 3x3-only transform.
        /// </summary>
        public XYZ Transform(XYZ xyz)
        {
            if (IsDistinguishedIdentity)
                return xyz;

            return new XYZ((float)((double)xyz.X * (double)_m11 + (double)xyz.Y * (double)_m21 + (double)xyz.Z * (double)_m31),
                             (float)((double)xyz.X * (double)_m12 + (double)xyz.Y * (double)_m22 + (double)xyz.Z * (double)_m32),
                             (float)((double)xyz.X * (double)_m13 + (double)xyz.Y * (double)_m23 + (double)xyz.Z * (double)_m33));
        }

        /// <summary>
        /// In-place 3x3-only transform; the adaptation methods use it to carry white points into
        /// the Bradford space.
        /// </summary>
        public void TransformVector(ref float r, ref float g, ref float b)
        {
            if (IsDistinguishedIdentity)
                return;

            float x = r;
            float y = g;
            float z = b;
            r = (float)((double)x * (double)_m11 + (double)y * (double)_m21 + (double)z * (double)_m31);
            g = (float)((double)x * (double)_m12 + (double)y * (double)_m22 + (double)z * (double)_m32);
            b = (float)((double)x * (double)_m13 + (double)y * (double)_m23 + (double)z * (double)_m33);
        }
    }
}
