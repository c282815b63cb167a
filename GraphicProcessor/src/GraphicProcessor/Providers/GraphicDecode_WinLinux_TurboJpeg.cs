namespace GraphicProcessor.Providers;

/// <summary>
/// The JPEG decode provider named by the viewer (imported there with a static using); the
/// decode itself runs through GraphicCmd_PyramidDecode.
/// </summary>
public static class GraphicDecode_WinLinux_TurboJpeg
{
}
