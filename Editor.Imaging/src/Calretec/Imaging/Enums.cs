/*
 * Numeric codes whose names follow IPP, DNG, FFTW and photo metadata conventions, plus the
 * editor's own option sets. Many members carry explicit, non-contiguous values or share a value
 * through aliases. Wherever a value is stored or passed on, the number carries the meaning, not
 * the name, so renaming is harmless but renumbering or reordering changes behaviour. Several enums
 * use ulong or uint as their underlying type, which fixes their size.
 */
using System.Diagnostics.CodeAnalysis;

namespace Calretec.Imaging
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, so the default value is ippAxsHorizontal.
    /// </summary>
    public enum IppiAxis
    {
        ippAxsHorizontal = 0,
        ippAxsVertical = 1,
        ippAxsBoth = 2,
        ippAxs45 = 3,
        ippAxs135 = 4
    }

    public enum IppiDitherType
    {
        ippDitherNone = 0,
        ippDitherFS = 1,
        ippDitherJJN = 2,
        ippDitherStucki = 3,
        ippDitherBayer = 4
    }

    /// <summary>
    /// Values jump from 2 to 6, 8 and 16, so casting an integer such as 3 yields an unnamed value;
    /// the explicit numbers must be kept.
    /// </summary>
    public enum IppiInterpolationType
    {
        ippHahn = 0,
        ippNearest = 1,
        ippLinear = 2,
        ippCubic = 6,
        ippSuper = 8,
        ippLanczos = 16,
    }

    /// <summary>
    /// Each value spells the mask's size as digits, such as 15 for 1x5 and 33 for 3x3; there is no
    /// zero member, so default(IppiMaskSize) is unnamed.
    /// </summary>
    public enum IppiMaskSize
    {
        ippMskSize1x3 = 13,
        ippMskSize1x5 = 15,
        ippMskSize3x1 = 31,
        ippMskSize3x3 = 33,
        ippMskSize5x1 = 51,
        ippMskSize5x5 = 55
    }

    public enum IppiPyramidState
    {
        /// <summary>
        /// Down states take 0 to 5 and up states 6 to 11, each ordered 8u, 16u, 32f for one channel
        /// and then for three, so an up state equals its down counterpart plus 6.
        /// </summary>
        IppiPyramidDownState_8u_C1R = 0,  /* Down State 1 ch. 8u   */
        IppiPyramidDownState_16u_C1R = 1,  /* Down State 1 ch. 16u  */
        IppiPyramidDownState_32f_C1R = 2,  /* Down State 1 ch. 32f  */
        IppiPyramidDownState_8u_C3R = 3,  /* Down State 3 ch. 8u   */
        IppiPyramidDownState_16u_C3R = 4,  /* Down State 3 ch. 16u  */
        IppiPyramidDownState_32f_C3R = 5,  /* Down State 3 ch. 32f  */

        IppiPyramidUpState_8u_C1R = 6,  /* Up State 1 ch. 8u  */
        IppiPyramidUpState_16u_C1R = 7,  /* Up State 1 ch. 16u */
        IppiPyramidUpState_32f_C1R = 8,  /* Up State 1 ch. 32f */
        IppiPyramidUpState_8u_C3R = 9,  /* Up State 3 ch. 8u  */
        IppiPyramidUpState_16u_C3R = 10,  /* Up State 3 ch. 16u */
        IppiPyramidUpState_32f_C3R = 11   /* Up State 3 ch. 32f */
    }

    /// <summary>
    /// ReadWrite equals Read | Write (1 | 2 = 3), although the enum is not marked [Flags].
    /// </summary>
    public enum LockFlags
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
    }

    /// <summary>
    /// Underlying type is ulong, as for the other photo setting enums except MeteringMode and
    /// PhotoOrientation, which are uint.
    /// </summary>
    public enum PhotoContrast : ulong
    {
        PHOTO_CONTRAST_NORMAL = 0,
        PHOTO_CONTRAST_SOFT = 1,
        PHOTO_CONTRAST_HARD = 2
    }

    public enum PhotoMetric : ulong
    {
        PHOTO_PHOTOMETRIC_RGB = 2,
        PHOTO_PHOTOMETRIC_YCBCR = 6
    }

    public enum LightSource : ulong
    {
        PHOTO_LIGHTSOURCE_UNKNOWN = 0,
        PHOTO_LIGHTSOURCE_DAYLIGHT = 1,
        PHOTO_LIGHTSOURCE_FLUORESCENT = 2,
        PHOTO_LIGHTSOURCE_TUNGSTEN = 3,
        /// <summary>
        /// Codes jump from 3 to 17, leaving 4 through 16 unnamed.
        /// </summary>
        PHOTO_LIGHTSOURCE_STANDARD_A = 17,
        PHOTO_LIGHTSOURCE_STANDARD_B = 18,
        PHOTO_LIGHTSOURCE_STANDARD_C = 19,
        PHOTO_LIGHTSOURCE_D55 = 20,
        PHOTO_LIGHTSOURCE_D65 = 21,
        PHOTO_LIGHTSOURCE_D75 = 22
    }

    public enum MeteringMode : uint
    {
        PHOTO_METERINGMODE_UNKNOWN = 0,
        PHOTO_METERINGMODE_AVERAGE = 1,
        PHOTO_METERINGMODE_CENTER = 2,
        PHOTO_METERINGMODE_SPOT = 3,
        PHOTO_METERINGMODE_MULTISPOT = 4,
        PHOTO_METERINGMODE_PATTERN = 5,
        PHOTO_METERINGMODE_PARTIAL = 6
    }

    public enum PhotoOrientation : uint
    {
        /// <summary>
        /// Numbering starts at 1, so default(PhotoOrientation) is 0 and matches no member.
        /// </summary>
        PHOTO_ORIENTATION_NORMAL = 1,
        PHOTO_ORIENTATION_FLIPHORIZONTAL = 2,
        PHOTO_ORIENTATION_ROTATE180 = 3,
        PHOTO_ORIENTATION_FLIPVERTICAL = 4,
        PHOTO_ORIENTATION_TRANSPOSE = 5,
        PHOTO_ORIENTATION_ROTATE270 = 6,
        PHOTO_ORIENTATION_TRANSVERSE = 7,
        PHOTO_ORIENTATION_ROTATE90 = 8,
    }

    public enum PhotoProgramMode : ulong
    {
        NOTDEFINED = 0,
        PHOTO_PROGRAMMODE_MANUAL = 1,
        PHOTO_PROGRAMMODE_NORMAL = 2,
        PHOTO_PROGRAMMODE_APERTURE = 3,
        PHOTO_PROGRAMMODE_SHUTTER = 4,
        PHOTO_PROGRAMMODE_CREATIVE = 5,
        PHOTO_PROGRAMMODE_ACTION = 6,
        PHOTO_PROGRAMMODE_PORTRAIT = 7,
        PHOTO_PROGRAMMODE_LANDSCAPE = 8
    }

    public enum PhotoSaturation : ulong
    {
        PHOTO_SATURATION_NORMAL = 0,
        PHOTO_SATURATION_LOW = 1,
        PHOTO_SATURATION_HIGH = 2
    }

    public enum PhotoSharpness : ulong
    {
        PHOTO_SHARPNESS_NORMAL = 0,
        PHOTO_SHARPNESS_SOFT = 1,
        PHOTO_SHARPNESS_HARD = 2
    }

    public enum PhotoWhiteBalance : ulong
    {
        PHOTO_WHITEBALANCE_AUTO = 0,
        PHOTO_WHITEBALANCE_MANUAL = 1
    }

    /// <summary>
    /// Contiguous from 0 to 25 in declaration order, so inserting a member would shift every later
    /// value.
    /// </summary>
    public enum RedEyeAlgo
    {
        NewRedness = 0,
        NewRednessSq = 1,
        R0 = 2,
        R1 = 3,
        R2 = 4,
        R3 = 5,
        R4 = 6,
        Redness0 = 7,
        Redness1 = 8,
        Redness = 9,
        RednessSquared = 10,
        PurpleBrown = 11,
        PurpleBrown2 = 12,
        PurpleBrown3 = 13,
        PurpleBrownSquared = 14,
        RednessOrPurpleBrown = 15,
        RednessSquaredOrPurpleBrown = 16,
        RednessSquaredOrPurpleBrownSquared = 17,
        RednessSquaredOrPurpleBrownSquared2 = 18,
        PurpleFringing = 19,
        RednessOrPurpleFringing = 20,
        RednessSquaredOrPurpleFringing = 21,
        New = 22,
        New2 = 23,
        New3 = 24,
        RedEyeTol2OldStd = 25
    }

    /// <summary>
    /// Enum of parametric mask input types.
    ///</summary>
    public enum ParametricMaskInput
    {
        Luminosity = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Cyan = 4,
        Magneta = 5,
        Yellow = 6,
        Black = 7,
        Hue = 8,
        Saturation = 9,
        Value = 10,
        /// <summary>
        /// Alias of Magneta: both names give 5.
        /// </summary>
        Magenta = Magneta,
        /// <summary>
        /// Extended inputs continue at 11 after Value, because the alias takes no new number.
        /// </summary>
        ExtLuminosity = 11,
        ExtLightness = 12
    }

    /// <summary>
    /// Enum of parametric mask easing functions.
    ///</summary>
    public enum ParametricMaskEasingFunction
    {
        None = 0,
        /// <summary>
        /// Linear aliases None at 0; each other member is its polynomial degree minus one, such as
        /// Cubic = 2 for degree 3.
        /// </summary>
        Linear = None,
        Quadratic = 1,
        Cubic = 2,
        Quartic = 3,
        Quintic = 4
    }

    /// <summary>
    /// Starts at 1, so default(SeamlessCloneFlags) is unnamed.
    /// </summary>
    public enum SeamlessCloneFlags
    {
        NORMAL_CLONE = 1,
        MIXED_CLONE = 2,
        MONOCHROME_TRANSFER = 3
    }

    public enum TiltShiftStyle
    {
        None = 0,
        Linear = 1,
        Radial = 2,
        Brush = 3,
        Geometry = 4,
        /// <summary>
        /// Circular, Paint and Freeform are aliases equal to Radial, Brush and Geometry.
        /// </summary>
        Circular = Radial,
        Paint = Brush,
        Freeform = Geometry
    }

    public enum dng_color_space_enum
    {
        sRGB = 1,
        AdobeRGB = 2,
        ProPhotoRGB = 3,
        ColorMatch = 4,
        GrayscaleGamma18 = 5,
        GrayscaleGamma22 = 6,
        /// <summary>
        /// Alias of sRGB, so both names give 1.
        /// </summary>
        dng_space_sRGB = sRGB
    }

    public enum dng_error_code
    {
        dng_error_none = 0,
        /// <summary>
        /// Errors rise by one from 100000 up to dng_error_overflow at 100016, with 0 meaning
        /// success.
        /// </summary>
        dng_error_unknown = 100000,
        dng_error_not_yet_implemented = 100001,
        dng_error_silent = 100002,
        dng_error_user_canceled = 100003,
        dng_error_host_insufficient = 100004,
        dng_error_memory = 100005,
        dng_error_bad_format = 100006,
        dng_error_matrix_math = 100007,
        dng_error_open_file = 100008,
        dng_error_read_file = 100009,
        dng_error_write_file = 100010,
        dng_error_end_of_file = 100011,
        dng_error_file_is_damaged = 100012,
        dng_error_image_too_big_dng = 100013,
        dng_error_image_too_big_tiff = 100014,
        dng_error_unsupported_dng = 100015,
        dng_error_overflow = 100016
    }

    public enum fftw_direction
    {
        /// <summary>
        /// Forward is -1 and Backward is 1, so these cannot be treated as 0 and 1.
        /// </summary>
        Forward = -1,
        Backward = 1
    }

    public enum fftw_kind : uint
    {
        /// <summary>
        /// Values 0 to 10 follow declaration order; the digits in REDFT and RODFT names are part of
        /// the name, not the value.
        /// </summary>
        R2HC = 0,
        HC2R = 1,
        DHT = 2,
        REDFT00 = 3,
        REDFT01 = 4,
        REDFT10 = 5,
        REDFT11 = 6,
        RODFT00 = 7,
        RODFT01 = 8,
        RODFT10 = 9,
        RODFT11 = 10
    }
}
