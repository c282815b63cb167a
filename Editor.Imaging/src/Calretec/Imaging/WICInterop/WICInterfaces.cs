using System.Runtime.InteropServices;
using System.Text;

namespace Calretec.Imaging.WICInterop;

// Windows Imaging Component COM interfaces (wincodec.h), in vtable order. Methods whose HRESULT
// the callers check return it (PreserveSig); the others throw on failure.

[StructLayout(LayoutKind.Sequential)]
public class WICRect
{
    public int X;
    public int Y;
    public int Width;
    public int Height;
}

[StructLayout(LayoutKind.Sequential)]
public struct WICBitmapPattern
{
    public ulong Position;
    public uint Length;
    public IntPtr Pattern;
    public IntPtr Mask;
    public int EndOfStream;
}

[Flags]
public enum WICComponentType : uint
{
    WICDecoder = 0x1,
    WICEncoder = 0x2,
    WICPixelFormatConverter = 0x4,
    WICMetadataReader = 0x8,
    WICMetadataWriter = 0x10,
    WICPixelFormat = 0x20,
    WICAllComponents = 0x3f,
}

[Flags]
public enum WICComponentEnumerateOptions : uint
{
    WICComponentEnumerateDefault = 0x0,
    WICComponentEnumerateRefresh = 0x1,
    WICComponentEnumerateBuiltInOnly = 0x20000000,
    WICComponentEnumerateUnsigned = 0x40000000,
    WICComponentEnumerateDisabled = 0x80000000,
}

[Flags]
public enum WICComponentSigning : uint
{
    WICComponentSigned = 0x1,
    WICComponentUnsigned = 0x2,
    WICComponentSafe = 0x4,
    WICComponentDisabled = 0x80000000,
}

public enum WICColorContextType : uint
{
    WICColorContextUninitialized = 0,
    WICColorContextProfile = 1,
    WICColorContextExifColorSpace = 2,
}

public enum ExifColorSpace : uint
{
    sRGB = 1,
    AdobeRGB = 2,
    Uncalibrated = 0xFFFF,
}

public enum WICNamedWhitePoint : uint
{
    WICWhitePointDefault = 0x1,
    WICWhitePointDaylight = 0x2,
    WICWhitePointCloudy = 0x4,
    WICWhitePointShade = 0x8,
    WICWhitePointTungsten = 0x10,
    WICWhitePointFluorescent = 0x20,
    WICWhitePointFlash = 0x40,
    WICWhitePointUnderwater = 0x80,
    WICWhitePointCustom = 0x100,
    WICWhitePointAutoWhiteBalance = 0x200,
    WICWhitePointAsShot = WICWhitePointDefault,
}

public enum WICRawParameterSet : uint
{
    WICAsShotParameterSet = 1,
    WICUserAdjustedParameterSet = 2,
    WICAutoAdjustedParameterSet = 3,
}

public enum WICRawRenderMode : uint
{
    WICRawRenderModeDraft = 1,
    WICRawRenderModeNormal = 2,
    WICRawRenderModeBestQuality = 3,
}

public enum WICDecodeOptions : uint
{
    WICDecodeMetadataCacheOnDemand = 0,
    WICDecodeMetadataCacheOnLoad = 1,
}

[ComImport, Guid("00000040-a8f2-4877-ba0a-fd2b6645fb94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICPalette
{
}

[ComImport, Guid("30989668-E1C9-4597-B395-458EED8B808E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICMetadataQueryReader
{
    void GetContainerFormat(out Guid pguidContainerFormat);
}

[ComImport, Guid("00000100-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEnumUnknown
{
    [PreserveSig]
    int Next(uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown, SizeParamIndex = 0)] object[] rgelt, ref uint pceltFetched);

    [PreserveSig]
    int Skip(uint celt);

    void Reset();

    void Clone(out IEnumUnknown ppenum);
}

[ComImport, Guid("00000120-a8f2-4877-ba0a-fd2b6645fb94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICBitmapSource
{
    void GetSize(out uint puiWidth, out uint puiHeight);

    void GetPixelFormat(out Guid pPixelFormat);

    void GetResolution(out double pDpiX, out double pDpiY);

    void CopyPalette(IWICPalette pIPalette);

    void CopyPixels([In] WICRect prc, uint cbStride, uint cbBufferSize, IntPtr pbBuffer);
}

[ComImport, Guid("3C613A02-34B2-44ea-9A7C-45AEA9C6FD6D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICColorContext
{
    void InitializeFromFilename([MarshalAs(UnmanagedType.LPWStr)] string wzFilename);

    void InitializeFromMemory([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pbBuffer, uint cbBufferSize);

    void InitializeFromExifColorSpace(ExifColorSpace value);

    /// <summary>
    /// The kind of colour context (the COM method is named GetType, so it hides object.GetType).
    /// </summary>
    new WICColorContextType GetType();

    [PreserveSig]
    int GetProfileBytes(uint cbBuffer, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] pbBuffer, out uint pcbActual);

    ExifColorSpace GetExifColorSpace();
}

[ComImport, Guid("3B16811B-6A43-4ec9-A813-3D930C13B940"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICBitmapFrameDecode : IWICBitmapSource
{
    new void GetSize(out uint puiWidth, out uint puiHeight);

    new void GetPixelFormat(out Guid pPixelFormat);

    new void GetResolution(out double pDpiX, out double pDpiY);

    new void CopyPalette(IWICPalette pIPalette);

    new void CopyPixels([In] WICRect prc, uint cbStride, uint cbBufferSize, IntPtr pbBuffer);

    IWICMetadataQueryReader GetMetadataQueryReader();

    [PreserveSig]
    int GetColorContexts(uint cCount, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IWICColorContext[] ppIColorContexts, out uint pcActualCount);

    IWICBitmapSource GetThumbnail();
}

[ComImport, Guid("9EDDE9E7-8DEE-47ea-99DF-E6FAF2ED44BF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICBitmapDecoder
{
    uint QueryCapability(System.Runtime.InteropServices.ComTypes.IStream pIStream);

    void Initialize(System.Runtime.InteropServices.ComTypes.IStream pIStream, WICDecodeOptions cacheOptions);

    void GetContainerFormat(out Guid pguidContainerFormat);

    IWICBitmapDecoderInfo GetDecoderInfo();

    void CopyPalette(IWICPalette pIPalette);

    IWICMetadataQueryReader GetMetadataQueryReader();

    IWICBitmapSource GetPreview();

    [PreserveSig]
    int GetColorContexts(uint cCount, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IWICColorContext[] ppIColorContexts, out uint pcActualCount);

    IWICBitmapSource GetThumbnail();

    uint GetFrameCount();

    IWICBitmapFrameDecode GetFrame(uint index);
}

[ComImport, Guid("23BC3F0A-698B-4357-886B-F24D50671334"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICComponentInfo
{
    WICComponentType GetComponentType();

    void GetCLSID(out Guid pclsid);

    WICComponentSigning GetSigningStatus();

    uint GetAuthor(uint cchAuthor, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzAuthor);

    void GetVendorGUID(out Guid pguidVendor);

    uint GetVersion(uint cchVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzVersion);

    uint GetSpecVersion(uint cchSpecVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzSpecVersion);

    uint GetFriendlyName(uint cchFriendlyName, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFriendlyName);
}

[ComImport, Guid("E87A44C4-B76E-4c47-8B09-298EB12A2714"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICBitmapCodecInfo : IWICComponentInfo
{
    new WICComponentType GetComponentType();

    new void GetCLSID(out Guid pclsid);

    new WICComponentSigning GetSigningStatus();

    new uint GetAuthor(uint cchAuthor, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzAuthor);

    new void GetVendorGUID(out Guid pguidVendor);

    new uint GetVersion(uint cchVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzVersion);

    new uint GetSpecVersion(uint cchSpecVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzSpecVersion);

    new uint GetFriendlyName(uint cchFriendlyName, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFriendlyName);

    void GetContainerFormat(out Guid pguidContainerFormat);

    uint GetPixelFormats(uint cFormats, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] pguidPixelFormats);

    uint GetColorManagementVersion(uint cchColorManagementVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzColorManagementVersion);

    uint GetDeviceManufacturer(uint cchDeviceManufacturer, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzDeviceManufacturer);

    uint GetDeviceModels(uint cchDeviceModels, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzDeviceModels);

    uint GetMimeTypes(uint cchMimeTypes, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzMimeTypes);

    uint GetFileExtensions(uint cchFileExtensions, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFileExtensions);

    [return: MarshalAs(UnmanagedType.Bool)]
    bool DoesSupportAnimation();

    [return: MarshalAs(UnmanagedType.Bool)]
    bool DoesSupportChromakey();

    [return: MarshalAs(UnmanagedType.Bool)]
    bool DoesSupportLossless();

    [return: MarshalAs(UnmanagedType.Bool)]
    bool DoesSupportMultiframe();

    [return: MarshalAs(UnmanagedType.Bool)]
    bool MatchesMimeType([MarshalAs(UnmanagedType.LPWStr)] string wzMimeType);
}

[ComImport, Guid("D8CD007F-D08F-4191-9BFC-236EA7F0E4B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICBitmapDecoderInfo : IWICBitmapCodecInfo
{
    new WICComponentType GetComponentType();

    new void GetCLSID(out Guid pclsid);

    new WICComponentSigning GetSigningStatus();

    new uint GetAuthor(uint cchAuthor, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzAuthor);

    new void GetVendorGUID(out Guid pguidVendor);

    new uint GetVersion(uint cchVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzVersion);

    new uint GetSpecVersion(uint cchSpecVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzSpecVersion);

    new uint GetFriendlyName(uint cchFriendlyName, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFriendlyName);

    new void GetContainerFormat(out Guid pguidContainerFormat);

    new uint GetPixelFormats(uint cFormats, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] pguidPixelFormats);

    new uint GetColorManagementVersion(uint cchColorManagementVersion, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzColorManagementVersion);

    new uint GetDeviceManufacturer(uint cchDeviceManufacturer, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzDeviceManufacturer);

    new uint GetDeviceModels(uint cchDeviceModels, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzDeviceModels);

    new uint GetMimeTypes(uint cchMimeTypes, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzMimeTypes);

    new uint GetFileExtensions(uint cchFileExtensions, [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFileExtensions);

    [return: MarshalAs(UnmanagedType.Bool)]
    new bool DoesSupportAnimation();

    [return: MarshalAs(UnmanagedType.Bool)]
    new bool DoesSupportChromakey();

    [return: MarshalAs(UnmanagedType.Bool)]
    new bool DoesSupportLossless();

    [return: MarshalAs(UnmanagedType.Bool)]
    new bool DoesSupportMultiframe();

    [return: MarshalAs(UnmanagedType.Bool)]
    new bool MatchesMimeType([MarshalAs(UnmanagedType.LPWStr)] string wzMimeType);

    [PreserveSig]
    int GetPatterns(uint cbSizePatterns, IntPtr pPatterns, out uint pcPatterns, out uint pcbPatternsActual);

    [return: MarshalAs(UnmanagedType.Bool)]
    bool MatchesPattern(System.Runtime.InteropServices.ComTypes.IStream pIStream);

    IWICBitmapDecoder CreateInstance();
}

[ComImport, Guid("fbec5e44-f7be-4b65-b7f8-c0c81fef026d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICDevelopRaw : IWICBitmapFrameDecode
{
    new void GetSize(out uint puiWidth, out uint puiHeight);

    new void GetPixelFormat(out Guid pPixelFormat);

    new void GetResolution(out double pDpiX, out double pDpiY);

    new void CopyPalette(IWICPalette pIPalette);

    new void CopyPixels([In] WICRect prc, uint cbStride, uint cbBufferSize, IntPtr pbBuffer);

    new IWICMetadataQueryReader GetMetadataQueryReader();

    [PreserveSig]
    new int GetColorContexts(uint cCount, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IWICColorContext[] ppIColorContexts, out uint pcActualCount);

    new IWICBitmapSource GetThumbnail();

    void QueryRawCapabilitiesInfo(IntPtr pInfo);

    void LoadParameterSet(WICRawParameterSet ParameterSet);

    void GetCurrentParameterSet([MarshalAs(UnmanagedType.IUnknown)] out object ppCurrentParameterSet);

    void SetExposureCompensation(double ev);

    double GetExposureCompensation();

    void SetWhitePointRGB(uint Red, uint Green, uint Blue);

    void GetWhitePointRGB(out uint pRed, out uint pGreen, out uint pBlue);

    void SetNamedWhitePoint(WICNamedWhitePoint WhitePoint);

    WICNamedWhitePoint GetNamedWhitePoint();

    void SetWhitePointKelvin(uint WhitePointKelvin);

    uint GetWhitePointKelvin();

    void GetKelvinRangeInfo(out uint pMinKelvinTemp, out uint pMaxKelvinTemp, out uint pKelvinTempStepValue);

    void SetContrast(double Contrast);

    double GetContrast();

    void SetGamma(double Gamma);

    double GetGamma();

    void SetSharpness(double Sharpness);

    double GetSharpness();

    void SetSaturation(double Saturation);

    double GetSaturation();

    void SetTint(double Tint);

    double GetTint();

    void SetNoiseReduction(double NoiseReduction);

    double GetNoiseReduction();

    void SetDestinationColorContext(IWICColorContext pColorContext);

    void SetToneCurve(uint cbToneCurveSize, IntPtr pToneCurve);

    void GetToneCurve(uint cbToneCurveBufferSize, IntPtr pToneCurve, out uint pcbActualToneCurveBufferSize);

    void SetRotation(double Rotation);

    double GetRotation();

    void SetRenderMode(WICRawRenderMode RenderMode);

    WICRawRenderMode GetRenderMode();

    void SetNotificationCallback(IntPtr pCallback);
}

[ComImport, Guid("ec5ec8a9-c395-4314-9c77-54d7a935ff70"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IWICImagingFactory
{
    // Slots before CreateComponentEnumerator, which is the only method called.
    void CreateDecoderFromFilename();
    void CreateDecoderFromStream();
    void CreateDecoderFromFileHandle();
    void CreateComponentInfo();
    void CreateDecoder();
    void CreateEncoder();
    void CreatePalette();
    void CreateFormatConverter();
    void CreateBitmapScaler();
    void CreateBitmapClipper();
    void CreateBitmapFlipRotator();
    void CreateStream();
    void CreateColorContext();
    void CreateColorTransformer();
    void CreateBitmap();
    void CreateBitmapFromSource();
    void CreateBitmapFromSourceRect();
    void CreateBitmapFromMemory();
    void CreateBitmapFromHBITMAP();
    void CreateBitmapFromHICON();

    IEnumUnknown CreateComponentEnumerator(WICComponentType componentTypes, WICComponentEnumerateOptions options);
}

[ComImport, Guid("cacaf262-9370-4615-a13b-9f5539da4c0a")]
public class WICImagingFactory
{
}

public static partial class WicHelper
{
    /// <summary>
    /// A WIC string getter: called with a zero-length buffer it answers the length needed.
    /// </summary>
    public delegate uint GetStringMethod(uint cch, StringBuilder wz);

    public static string GetString(GetStringMethod method)
    {
        uint length = method(0, null);
        if (length == 0)
            return string.Empty;
        var sb = new StringBuilder((int)length);
        method(length, sb);
        return sb.ToString();
    }

    public static IEnumerable<IWICBitmapDecoderInfo> GetBitmapDecoderInfos()
    {
        return GetComponents(WICComponentType.WICDecoder).OfType<IWICBitmapDecoderInfo>();
    }

    public static void ReleaseComObject(object comObject)
    {
        if (comObject != null && Marshal.IsComObject(comObject))
            Marshal.ReleaseComObject(comObject);
    }
}
