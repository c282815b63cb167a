namespace Calretec.Imaging
{
    /// <summary>
    /// Result of an IPP call (Intel IPP status codes; 0 is success, negatives are errors).
    /// </summary>
    public enum IppStatus
    {
        ippStsNotSupportedModeErr = -9999,
        ippStsContextMatchErr = -13,
        ippStsStepErr = -14,
        ippStsMemAllocErr = -9,
        ippStsNullPtrErr = -8,
        ippStsSizeErr = -6,
        ippStsBadArgErr = -5,
        ippStsErr = -2,
        ippStsNoErr = 0,
        ippStsOk = 0,
        Success = 0,
    }

    /// <summary>
    /// Compositing operation of the IPP AlphaComp functions.
    /// </summary>
    public enum IppiAlphaType
    {
        ippAlphaOver = 0,
        ippAlphaIn = 1,
        ippAlphaOut = 2,
        ippAlphaATop = 3,
        ippAlphaXor = 4,
        ippAlphaPlus = 5,
        ippAlphaOverPremul = 6,
        ippAlphaInPremul = 7,
        ippAlphaOutPremul = 8,
        ippAlphaATopPremul = 9,
        ippAlphaXorPremul = 10,
        ippAlphaPlusPremul = 11,
    }

    /// <summary>
    /// How IPP filters read pixels outside the image (the InMem flags say the border is readable memory).
    /// </summary>
    [Flags]
    public enum IppiBorderType
    {
        ippBorderRepl = 1,
        Replicate = 1,
        ippBorderWrap = 2,
        ippBorderMirror = 3,
        ippBorderMirrorR = 4,
        ippBorderDefault = 5,
        ippBorderConst = 6,
        ippBorderTransp = 7,
        ippBorderInMemTop = 0x0010,
        ippBorderInMemBottom = 0x0020,
        ippBorderInMemLeft = 0x0040,
        ippBorderInMemRight = 0x0080,
        ippBorderInMem = 0x00F0,
    }

    /// <summary>
    /// How a texture is laid over the photo.
    /// </summary>
    public enum TextureBlendMode
    {
        Over,
        Overlay,
        Luminosity,
        MultiplyAndSubtractHalf,
    }
}

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// How a painted or combined value is merged with the existing one.
    /// </summary>
    public enum BlendMode
    {
        None,
        Source,
        Normal,
        Add,
        Multiply,
        Screen,
        Lighten,
        LinearBurn,
    }

    public delegate void BitmapChangedEventHandler(object sender, BitmapChangedEventArgs e);

    /// <summary>
    /// Element type of a lookup table.
    /// </summary>
    public enum TableType
    {
        Byte,
        UShort,
    }
}

namespace Calretec.Imaging.Lensfun
{
    /// <summary>
    /// Lens distortion models of the lensfun database.
    /// </summary>
    public enum DistortionModel
    {
        None,
        Poly3,
        Poly5,
        Fov1,
        PtLens,
    }

    /// <summary>
    /// Transversal chromatic aberration models of the lensfun database.
    /// </summary>
    public enum TCAModel
    {
        None,
        Linear,
        Poly3,
    }

    /// <summary>
    /// Vignetting models of the lensfun database.
    /// </summary>
    public enum VignettingModel
    {
        None,
        PA,
    }
}

namespace System.Windows.Media
{
    /// <summary>
    /// A colour channel of a pixel format.
    /// </summary>
    public enum Channel
    {
        Undefined,
        Unused,
        First,
        Red,
        Green,
        Blue,
        Alpha,
        Gray,
        Cyan,
        Magenta,
        Yellow,
        Black,
    }

    /// <summary>
    /// Order of the colour channels in memory.
    /// </summary>
    public enum ChannelOrder
    {
        Undefined,
        ChannelOrderRGB,
        ChannelOrderBGR,
        ChannelOrderRGBA,
        ChannelOrderBGRA,
        ChannelOrderARGB,
        ChannelOrderABGR,
        ChannelOrderMask,
    }

    /// <summary>
    /// Copy of WPF's internal pixel format flags; the values equal WPF's, since they are read
    /// from a PixelFormat by reflection.
    /// </summary>
    [Flags]
    public enum PixelFormatFlags
    {
        BitsPerPixelMask = 0x00FF,
        BitsPerPixelUndefined = 0,
        IsGray = 0x00000100,
        IsCMYK = 0x00000200,
        IsSRGB = 0x00000400,
        IsScRGB = 0x00000800,
        Premultiplied = 0x00001000,
        ChannelOrderMask = 0x0001E000,
        ChannelOrderRGB = 0x00002000,
        ChannelOrderBGR = 0x00004000,
        ChannelOrderARGB = 0x00008000,
        ChannelOrderABGR = 0x00010000,
        Palettized = 0x00020000,
        NChannelAlpha = 0x00040000,
        IsNChannel = 0x00080000,
    }

    /// <summary>
    /// Chromatic adaptation used when white points differ.
    /// </summary>
    public enum AdaptationMethod
    {
        None,
        NoAdaption = None,
        Bradford,
        VonKries,
    }

    /// <summary>
    /// The RGB working spaces ColorSpace knows.
    /// </summary>
    public enum ColorSpaceEnum
    {
        Default,
        AdobeRGB,
        AppleRGB,
        BestRGB,
        BetaRGB,
        BruceRGB,
        CIERGB,
        ColorMatchRGB,
        DonRGB,
        ECIRGB,
        EktaSpacePS5,
        NTSC,
        PalSecam,
        ProPhotoRGB,
        ProPhotoRGBNonLinear,
        SMPTEC,
        sRGB,
        SRGB = sRGB,
        sRGB_D50,
        WideGamutRGB,
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Whether a row callback reads rows, writes them back, or both.
    /// </summary>
    [Flags]
    public enum BitmapRowAccess
    {
        Read = 1,
        Write = 2,
        ReadWrite = Read | Write,
    }
}

namespace System
{
    /// <summary>
    /// Standard illuminants (CIE white points).
    /// </summary>
    public enum Illuminant
    {
        Unknown,
        A,
        B,
        C,
        D50,
        D55,
        D65,
        D75,
        E,
        F2,
        F7,
        F11,
    }
}

namespace System.Colorimetry
{
    /// <summary>
    /// ICC tag signatures.
    /// </summary>
    public enum ProfileTag
    {
        RedMatrixColor = 0x7258595A,   // 'rXYZ'
        GreenMatrixColor = 0x6758595A, // 'gXYZ'
        BlueMatrixColor = 0x6258595A,  // 'bXYZ'
        RedTRC = 0x72545243,           // 'rTRC'
        GreenTRC = 0x67545243,         // 'gTRC'
        BlueTRC = 0x62545243,          // 'bTRC'
        GrayTRC = 0x6B545243,          // 'kTRC'
        MediaWhitePoint = 0x77747074,  // 'wtpt'
        MediaBlackPoint = 0x626B7074,  // 'bkpt'
        ProfileDescription = 0x64657363, // 'desc'
        Copyright = 0x63707274,        // 'cprt'
        ChromaticAdaptation = 0x63686164, // 'chad'
    }

    /// <summary>
    /// ICC tag type signatures.
    /// </summary>
    public enum ProfileType : uint
    {
        Curve = 0x63757276,           // 'curv'
        ParametricCurve = 0x70617261, // 'para'
        Text = 0x74657874,            // 'text'
        TextDescription = 0x64657363, // 'desc'
        MultiLocalizedUnicode = 0x6D6C7563, // 'mluc'
        XYZ = 0x58595A20,             // 'XYZ '
        S15Fixed16Array = 0x73663332, // 'sf32'
    }

    /// <summary>
    /// ICC colour space signatures.
    /// </summary>
    public enum ColorSpaceSignature : uint
    {
        XYZData = 0x58595A20,  // 'XYZ '
        labData = 0x4C616220,  // 'Lab '
        luvData = 0x4C757620,  // 'Luv '
        YCbCrData = 0x59436272, // 'YCbr'
        YxyData = 0x59787920,  // 'Yxy '
        rgbData = 0x52474220,  // 'RGB '
        grayData = 0x47524159, // 'GRAY'
        hsvData = 0x48535620,  // 'HSV '
        hlsData = 0x484C5320,  // 'HLS '
        cmykData = 0x434D594B, // 'CMYK'
        cmyData = 0x434D5920,  // 'CMY '
    }

    /// <summary>
    /// ICC profile/device classes.
    /// </summary>
    public enum DeviceClassEnum : uint
    {
        InputDevice = 0x73636E72,   // 'scnr'
        DisplayDevice = 0x6D6E7472, // 'mntr'
        OutputDevice = 0x70727472,  // 'prtr'
        DeviceLink = 0x6C696E6B,    // 'link'
        ColorSpace = 0x73706163,    // 'spac'
        Abstract = 0x61627374,      // 'abst'
        NamedColor = 0x6E6D636C,    // 'nmcl'
    }

    /// <summary>
    /// ICC header profile flags.
    /// </summary>
    [Flags]
    public enum ProfileFlags : uint
    {
        None = 0,
        Embedded = 1,
        NotIndependent = 2,
    }

    /// <summary>
    /// ICC header device attributes.
    /// </summary>
    [Flags]
    public enum ProfileAttributes : ulong
    {
        Reflective = 0,
        Transparency = 1,
        Matte = 2,
        Negative = 4,
        BlackAndWhite = 8,
    }

    /// <summary>
    /// ICC rendering intents.
    /// </summary>
    public enum ProfileRenderingIntent : uint
    {
        Perceptual = 0,
        MediaRelativeColorimetric = 1,
        Saturation = 2,
        ICCAbsoluteColorimetric = 3,
    }
}
