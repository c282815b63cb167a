using Calretec.Imaging.WICInterop;

namespace Calretec.Imaging.WIC
{
    /// <summary>
    /// What a WIC codec tells about itself: container format, file extensions and MIME types.
    /// </summary>
    public class WICBitmapCodecInfo : WICComponentInfo
    {
        private IWICBitmapCodecInfo _wicBitmapCodecInfo;

        public WICBitmapCodecInfo(IWICBitmapCodecInfo wicBitmapCodecInfo)
            : base(wicBitmapCodecInfo)
        {
            _wicBitmapCodecInfo = wicBitmapCodecInfo;
        }

        public Guid ContainerFormat
        {
            get
            {
                _wicBitmapCodecInfo.GetContainerFormat(out Guid containerFormat);
                return containerFormat;
            }
        }

        public string FileExtensions => WicHelper.GetString(_wicBitmapCodecInfo.GetFileExtensions);

        public string MimeTypes => WicHelper.GetString(_wicBitmapCodecInfo.GetMimeTypes);
    }

    /// <summary>
    /// The WIC pixel format GUIDs (wincodec.h), looked up by name.
    /// </summary>
    public static class Consts
    {
        public static readonly Guid GUID_WICPixelFormatDontCare = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc900");
        public static readonly Guid GUID_WICPixelFormat1bppIndexed = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc901");
        public static readonly Guid GUID_WICPixelFormat2bppIndexed = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc902");
        public static readonly Guid GUID_WICPixelFormat4bppIndexed = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc903");
        public static readonly Guid GUID_WICPixelFormat8bppIndexed = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc904");
        public static readonly Guid GUID_WICPixelFormatBlackWhite = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc905");
        public static readonly Guid GUID_WICPixelFormat2bppGray = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc906");
        public static readonly Guid GUID_WICPixelFormat4bppGray = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc907");
        public static readonly Guid GUID_WICPixelFormat8bppGray = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc908");
        public static readonly Guid GUID_WICPixelFormat16bppBGR555 = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc909");
        public static readonly Guid GUID_WICPixelFormat16bppBGR565 = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90a");
        public static readonly Guid GUID_WICPixelFormat16bppGray = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90b");
        public static readonly Guid GUID_WICPixelFormat24bppBGR = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90c");
        public static readonly Guid GUID_WICPixelFormat24bppRGB = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90d");
        public static readonly Guid GUID_WICPixelFormat32bppBGR = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90e");
        public static readonly Guid GUID_WICPixelFormat32bppBGRA = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc90f");
        public static readonly Guid GUID_WICPixelFormat32bppPBGRA = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc910");
        public static readonly Guid GUID_WICPixelFormat32bppGrayFloat = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc911");
        public static readonly Guid GUID_WICPixelFormat48bppRGBFixedPoint = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc912");
        public static readonly Guid GUID_WICPixelFormat16bppGrayFixedPoint = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc913");
        public static readonly Guid GUID_WICPixelFormat32bppBGR101010 = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc914");
        public static readonly Guid GUID_WICPixelFormat48bppRGB = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc915");
        public static readonly Guid GUID_WICPixelFormat64bppRGBA = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc916");
        public static readonly Guid GUID_WICPixelFormat64bppPRGBA = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc917");
        public static readonly Guid GUID_WICPixelFormat96bppRGBFixedPoint = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc918");
        public static readonly Guid GUID_WICPixelFormat128bppRGBAFloat = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc919");
        public static readonly Guid GUID_WICPixelFormat128bppPRGBAFloat = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91a");
        public static readonly Guid GUID_WICPixelFormat128bppRGBFloat = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91b");
        public static readonly Guid GUID_WICPixelFormat32bppCMYK = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91c");
        public static readonly Guid GUID_WICPixelFormat64bppRGBAFixedPoint = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91d");
        public static readonly Guid GUID_WICPixelFormat128bppRGBAFixedPoint = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91e");
        public static readonly Guid GUID_WICPixelFormat64bppCMYK = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc91f");
    }
}
