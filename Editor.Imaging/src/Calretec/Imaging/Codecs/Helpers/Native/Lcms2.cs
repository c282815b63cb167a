/*
 * Binds the lcms2 color-management library. A caller opens input and output ICC profiles from
 * memory, builds a transform between them from two pixel-format words, runs it over buffers, then
 * deletes the transform and closes the profiles. Each format word is an OR of shifted fields:
 * color space, channel count, bytes per channel, extra channels, and flags for ordering, byte
 * order and planar storage. These mirror lcms2's own TYPE_ constants. lcms2 reads the format words
 * only when the transform is created, so the buffers later given to DoTransform must already be
 * laid out as those words describe.
 */
using System;
using System.Runtime.InteropServices;

namespace Calretec.Imaging.Codecs.Helpers.Native;

internal static partial class Lcms2
{
	/// <summary>
	/// Parses size bytes at data as an ICC profile. lcms2 returns a null profile when the bytes
	/// cannot be parsed, so check the returned handle before passing it to CreateTransform.
	/// </summary>
	[DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromMem")]
	internal static extern ProfileHandle OpenProfileFromMemory(IntPtr data, uint size);

	/// <summary>
	/// Takes a raw pointer rather than a ProfileHandle. By default bool marshals as a 4-byte Win32
	/// BOOL, which matches lcms2's int-based result, and that result is false when lcms2 reports an
	/// error while closing.
	/// </summary>
	[DllImport("lcms2.dll", EntryPoint = "cmsCloseProfile")]
	internal static extern bool CloseProfile(IntPtr profile);

	/// <summary>
	/// The color space in inputFormat must agree with the input profile, and the one in
	/// outputFormat with the output profile; otherwise lcms2 returns a null transform. intent is an
	/// ICC rendering intent: 0 perceptual, 1 relative colorimetric, 2 saturation, 3 absolute
	/// colorimetric. Once the transform exists, lcms2 no longer needs the profiles to run it.
	/// </summary>
	[DllImport("lcms2.dll", EntryPoint = "cmsCreateTransform")]
	internal static extern TransformHandle CreateTransform(ProfileHandle input, uint inputFormat, ProfileHandle output, uint outputFormat, uint intent, uint flags);

	/// <summary>
	/// size counts pixels, not bytes, and each buffer must hold that many pixels in the layout of
	/// its format word. For example, 100 pixels from TYPE_RGBA_8 to TYPE_CMYK_16 read 400 bytes and
	/// write 800 bytes.
	/// </summary>
	[DllImport("lcms2.dll", EntryPoint = "cmsDoTransform")]
	internal static extern void DoTransform(TransformHandle transform, [In] IntPtr input, [Out] IntPtr output, uint size);

	/// <summary>
	/// Frees a transform made by CreateTransform; do not pass the same transform to DoTransform
	/// after this call.
	/// </summary>
	[DllImport("lcms2.dll", EntryPoint = "cmsDeleteTransform")]
	internal static extern bool DeleteTransform(IntPtr transform);

	/// <summary>
	/// The color space codes are lcms2's pixel types: 3 gray, 4 RGB, 5 CMY, 6 CMYK. A TYPE_GRAY_8
	/// pixel is one 8-bit channel, so one byte.
	/// </summary>
	internal static readonly uint TYPE_GRAY_8 = COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(1u);

	/// <summary>
	/// FLAVOR_SH(1) stores channel values inverted compared with the plain format; for gray, 0 then
	/// means white instead of black. The _REV formats differ from their plain forms only in this
	/// bit.
	/// </summary>
	internal static readonly uint TYPE_GRAY_8_REV = COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(1u) | FLAVOR_SH(1u);

	/// <summary>
	/// BYTES_SH(2u) makes each channel a 16-bit value in host byte order, so a TYPE_GRAY_16 pixel
	/// takes two bytes.
	/// </summary>
	internal static readonly uint TYPE_GRAY_16 = COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(2u);

	internal static readonly uint TYPE_GRAY_16_REV = COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(2u) | FLAVOR_SH(1u);

	/// <summary>
	/// ENDIAN16_SH(1) makes lcms2 swap the two bytes of every 16-bit value. On a little-endian host
	/// the _SE formats therefore read and write big-endian samples without a separate swapping
	/// pass.
	/// </summary>
	internal static readonly uint TYPE_GRAY_16_SE = COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// EXTRA_SH(1) adds one channel that lcms2 does not color-convert, the A in the name. A
	/// TYPE_GRAYA_8 pixel is 2 bytes: gray, then the extra channel.
	/// </summary>
	internal static readonly uint TYPE_GRAYA_8 = COLORSPACE_SH(3u) | EXTRA_SH(1u) | CHANNELS_SH(1u) | BYTES_SH(1u);

	internal static readonly uint TYPE_GRAYA_16 = COLORSPACE_SH(3u) | EXTRA_SH(1u) | CHANNELS_SH(1u) | BYTES_SH(2u);

	internal static readonly uint TYPE_GRAYA_16_SE = COLORSPACE_SH(3u) | EXTRA_SH(1u) | CHANNELS_SH(1u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// PLANAR_SH(1) stores each channel in its own contiguous plane instead of interleaving
	/// channels per pixel. For example, 100 pixels of TYPE_GRAYA_8_PLANAR are 100 gray bytes
	/// followed by 100 extra bytes.
	/// </summary>
	internal static readonly uint TYPE_GRAYA_8_PLANAR = COLORSPACE_SH(3u) | EXTRA_SH(1u) | CHANNELS_SH(1u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_GRAYA_16_PLANAR = COLORSPACE_SH(3u) | EXTRA_SH(1u) | CHANNELS_SH(1u) | BYTES_SH(2u) | PLANAR_SH(1u);

	/// <summary>
	/// Three interleaved channels in R, G, B order; a TYPE_RGB_8 pixel is 3 bytes.
	/// </summary>
	internal static readonly uint TYPE_RGB_8 = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_RGB_8_PLANAR = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	/// <summary>
	/// DOSWAP_SH(1) reverses the channel order, so R, G, B becomes B, G, R. The same bit on CMYK
	/// gives the KYMC formats further down.
	/// </summary>
	internal static readonly uint TYPE_BGR_8 = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_BGR_8_PLANAR = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u) | PLANAR_SH(1u);

	/// <summary>
	/// A TYPE_RGB_16 pixel is 3 channels of 2 bytes, so 6 bytes.
	/// </summary>
	internal static readonly uint TYPE_RGB_16 = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_RGB_16_PLANAR = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_RGB_16_SE = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_BGR_16 = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_BGR_16_PLANAR = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_BGR_16_SE = COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	/// <summary>
	/// One extra channel after the three colors, so a TYPE_RGBA_8 pixel is 4 bytes and a
	/// TYPE_RGBA_16 pixel is 8 bytes.
	/// </summary>
	internal static readonly uint TYPE_RGBA_8 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_RGBA_8_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_RGBA_16 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_RGBA_16_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_RGBA_16_SE = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// SWAPFIRST_SH(1) moves the extra channel from last to first, so ARGB is RGBA plus this bit.
	/// </summary>
	internal static readonly uint TYPE_ARGB_8 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_ARGB_8_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | SWAPFIRST_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_ARGB_16 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | SWAPFIRST_SH(1u);

	/// <summary>
	/// ABGR needs only DOSWAP: reversing R, G, B, A already yields A, B, G, R, so no SWAPFIRST bit
	/// is set.
	/// </summary>
	internal static readonly uint TYPE_ABGR_8 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_ABGR_8_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_ABGR_16 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_ABGR_16_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_ABGR_16_SE = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	/// <summary>
	/// BGRA sets both flags. DOSWAP reverses the order to A, B, G, R, and SWAPFIRST then moves A
	/// from the front to the end, giving B, G, R, A.
	/// </summary>
	internal static readonly uint TYPE_BGRA_8 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_BGRA_8_PLANAR = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(1u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_BGRA_16 = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_BGRA_16_SE = COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u);

	/// <summary>
	/// Color space 5 is CMY without black, three channels; its variants follow the same 16-bit,
	/// planar and byte-swapped pattern as RGB.
	/// </summary>
	internal static readonly uint TYPE_CMY_8 = COLORSPACE_SH(5u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMY_8_PLANAR = COLORSPACE_SH(5u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMY_16 = COLORSPACE_SH(5u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMY_16_PLANAR = COLORSPACE_SH(5u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMY_16_SE = COLORSPACE_SH(5u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// Color space 6 is CMYK with four channels. A TYPE_CMYK_8 pixel is 4 bytes, and TYPE_CMYKA_8
	/// adds a fifth, extra byte.
	/// </summary>
	internal static readonly uint TYPE_CMYK_8 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYKA_8 = COLORSPACE_SH(6u) | EXTRA_SH(1u) | CHANNELS_SH(4u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK_8_REV = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u) | FLAVOR_SH(1u);

	/// <summary>
	/// Static readonly fields initialize in textual order, so this alias must stay below
	/// TYPE_CMYK_8_REV. Moved above it, the alias would capture 0.
	/// </summary>
	internal static readonly uint TYPE_YUVK_8 = TYPE_CMYK_8_REV;

	internal static readonly uint TYPE_CMYK_8_PLANAR = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMYK_16 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK_16_REV = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | FLAVOR_SH(1u);

	/// <summary>
	/// Same ordering rule: keep this below TYPE_CMYK_16_REV.
	/// </summary>
	internal static readonly uint TYPE_YUVK_16 = TYPE_CMYK_16_REV;

	internal static readonly uint TYPE_CMYK_16_PLANAR = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMYK_16_SE = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// KYMC is CMYK with DOSWAP, so black is stored first and cyan last.
	/// </summary>
	internal static readonly uint TYPE_KYMC_8 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC_16 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC_16_SE = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	/// <summary>
	/// KCMY uses SWAPFIRST instead of DOSWAP, so only black moves to the front while C, M and Y
	/// keep their order.
	/// </summary>
	internal static readonly uint TYPE_KCMY_8 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_KCMY_8_REV = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(1u) | FLAVOR_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_KCMY_16 = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_KCMY_16_REV = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | FLAVOR_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_KCMY_16_SE = COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u) | ENDIAN16_SH(1u) | SWAPFIRST_SH(1u);

	/// <summary>
	/// Codes 19 through 26 are lcms2's multichannel spaces for 5 to 12 inks, and each channel count
	/// matches the number in the name. A TYPE_CMYK12_16 pixel is therefore 12 channels of 2 bytes,
	/// or 24 bytes.
	/// </summary>
	internal static readonly uint TYPE_CMYK5_8 = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK5_16 = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK5_16_SE = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC5_8 = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC5_16 = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC5_16_SE = COLORSPACE_SH(19u) | CHANNELS_SH(5u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK6_8 = COLORSPACE_SH(20u) | CHANNELS_SH(6u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK6_8_PLANAR = COLORSPACE_SH(20u) | CHANNELS_SH(6u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMYK6_16 = COLORSPACE_SH(20u) | CHANNELS_SH(6u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK6_16_PLANAR = COLORSPACE_SH(20u) | CHANNELS_SH(6u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_CMYK6_16_SE = COLORSPACE_SH(20u) | CHANNELS_SH(6u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK7_8 = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK7_16 = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK7_16_SE = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC7_8 = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC7_16 = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC7_16_SE = COLORSPACE_SH(21u) | CHANNELS_SH(7u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK8_8 = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK8_16 = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK8_16_SE = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC8_8 = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC8_16 = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC8_16_SE = COLORSPACE_SH(22u) | CHANNELS_SH(8u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK9_8 = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK9_16 = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK9_16_SE = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC9_8 = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC9_16 = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC9_16_SE = COLORSPACE_SH(23u) | CHANNELS_SH(9u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK10_8 = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK10_16 = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK10_16_SE = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC10_8 = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC10_16 = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC10_16_SE = COLORSPACE_SH(24u) | CHANNELS_SH(10u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK11_8 = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK11_16 = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK11_16_SE = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC11_8 = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC11_16 = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC11_16_SE = COLORSPACE_SH(25u) | CHANNELS_SH(11u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_CMYK12_8 = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(1u);

	internal static readonly uint TYPE_CMYK12_16 = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK12_16_SE = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_KYMC12_8 = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(1u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC12_16 = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_KYMC12_16_SE = COLORSPACE_SH(26u) | CHANNELS_SH(12u) | BYTES_SH(2u) | DOSWAP_SH(1u) | ENDIAN16_SH(1u);

	/// <summary>
	/// Colorimetric spaces use their own codes: 9 for XYZ, 10 for CIE Lab and 14 for Yxy, each with
	/// three channels.
	/// </summary>
	internal static readonly uint TYPE_XYZ_16 = COLORSPACE_SH(9u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_Lab_8 = COLORSPACE_SH(10u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	/// <summary>
	/// Code 30 selects lcms2's ICC version 2 Lab encoding, which scales values differently from the
	/// version 4 encoding of code 10. Pick the V2 formats only for data in that encoding.
	/// </summary>
	internal static readonly uint TYPE_LabV2_8 = COLORSPACE_SH(30u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	/// <summary>
	/// ALab puts the extra channel first through SWAPFIRST, the same way ARGB is built from RGBA.
	/// </summary>
	internal static readonly uint TYPE_ALab_8 = COLORSPACE_SH(10u) | CHANNELS_SH(3u) | BYTES_SH(1u) | EXTRA_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_ALabV2_8 = COLORSPACE_SH(30u) | CHANNELS_SH(3u) | BYTES_SH(1u) | EXTRA_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_Lab_16 = COLORSPACE_SH(10u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_LabV2_16 = COLORSPACE_SH(30u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_Yxy_16 = COLORSPACE_SH(14u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	/// <summary>
	/// Codes 7 and 8 are YCbCr and YUV; their planar and byte-swapped variants follow the RGB
	/// pattern.
	/// </summary>
	internal static readonly uint TYPE_YCbCr_8 = COLORSPACE_SH(7u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_YCbCr_8_PLANAR = COLORSPACE_SH(7u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_YCbCr_16 = COLORSPACE_SH(7u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_YCbCr_16_PLANAR = COLORSPACE_SH(7u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_YCbCr_16_SE = COLORSPACE_SH(7u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_YUV_8 = COLORSPACE_SH(8u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_YUV_8_PLANAR = COLORSPACE_SH(8u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_YUV_16 = COLORSPACE_SH(8u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_YUV_16_PLANAR = COLORSPACE_SH(8u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_YUV_16_SE = COLORSPACE_SH(8u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// Code 13 is HLS and code 12 is HSV, each with three channels.
	/// </summary>
	internal static readonly uint TYPE_HLS_8 = COLORSPACE_SH(13u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_HLS_8_PLANAR = COLORSPACE_SH(13u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_HLS_16 = COLORSPACE_SH(13u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_HLS_16_PLANAR = COLORSPACE_SH(13u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_HLS_16_SE = COLORSPACE_SH(13u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	internal static readonly uint TYPE_HSV_8 = COLORSPACE_SH(12u) | CHANNELS_SH(3u) | BYTES_SH(1u);

	internal static readonly uint TYPE_HSV_8_PLANAR = COLORSPACE_SH(12u) | CHANNELS_SH(3u) | BYTES_SH(1u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_HSV_16 = COLORSPACE_SH(12u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_HSV_16_PLANAR = COLORSPACE_SH(12u) | CHANNELS_SH(3u) | BYTES_SH(2u) | PLANAR_SH(1u);

	internal static readonly uint TYPE_HSV_16_SE = COLORSPACE_SH(12u) | CHANNELS_SH(3u) | BYTES_SH(2u) | ENDIAN16_SH(1u);

	/// <summary>
	/// No color space bits: one 16-bit channel holding an index into a named-color list rather than
	/// a color value.
	/// </summary>
	internal static readonly uint TYPE_NAMED_COLOR_INDEX = CHANNELS_SH(1u) | BYTES_SH(2u);

	/// <summary>
	/// FLOAT_SH(1) makes channels floating point. With BYTES_SH(4u) each channel is a 32-bit float,
	/// so a TYPE_XYZ_FLT pixel is 12 bytes.
	/// </summary>
	internal static readonly uint TYPE_XYZ_FLT = FLOAT_SH(1u) | COLORSPACE_SH(9u) | CHANNELS_SH(3u) | BYTES_SH(4u);

	internal static readonly uint TYPE_Lab_FLT = FLOAT_SH(1u) | COLORSPACE_SH(10u) | CHANNELS_SH(3u) | BYTES_SH(4u);

	internal static readonly uint TYPE_LabA_FLT = FLOAT_SH(1u) | COLORSPACE_SH(10u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(4u);

	internal static readonly uint TYPE_GRAY_FLT = FLOAT_SH(1u) | COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(4u);

	internal static readonly uint TYPE_RGB_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(4u);

	internal static readonly uint TYPE_RGBA_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(4u);

	internal static readonly uint TYPE_ARGB_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(4u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_BGR_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(4u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_BGRA_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(4u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_ABGR_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(4u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_CMYK_FLT = FLOAT_SH(1u) | COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(4u);

	/// <summary>
	/// In lcms2, a byte count of 0 together with the float bit means 8-byte doubles, because the
	/// 3-bit bytes field cannot hold 8. A TYPE_XYZ_DBL pixel is therefore 24 bytes.
	/// </summary>
	internal static readonly uint TYPE_XYZ_DBL = FLOAT_SH(1u) | COLORSPACE_SH(9u) | CHANNELS_SH(3u) | BYTES_SH(0u);

	internal static readonly uint TYPE_Lab_DBL = FLOAT_SH(1u) | COLORSPACE_SH(10u) | CHANNELS_SH(3u) | BYTES_SH(0u);

	internal static readonly uint TYPE_GRAY_DBL = FLOAT_SH(1u) | COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(0u);

	internal static readonly uint TYPE_RGB_DBL = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(0u);

	internal static readonly uint TYPE_BGR_DBL = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(0u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_CMYK_DBL = FLOAT_SH(1u) | COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(0u);

	/// <summary>
	/// The float bit with 2 bytes per channel selects 16-bit half floats; a TYPE_RGBA_HALF_FLT
	/// pixel is 8 bytes.
	/// </summary>
	internal static readonly uint TYPE_GRAY_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(3u) | CHANNELS_SH(1u) | BYTES_SH(2u);

	internal static readonly uint TYPE_RGB_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_RGBA_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u);

	internal static readonly uint TYPE_CMYK_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(6u) | CHANNELS_SH(4u) | BYTES_SH(2u);

	internal static readonly uint TYPE_ARGB_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_BGR_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u);

	internal static readonly uint TYPE_BGRA_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u) | SWAPFIRST_SH(1u);

	internal static readonly uint TYPE_ABGR_HALF_FLT = FLOAT_SH(1u) | COLORSPACE_SH(4u) | EXTRA_SH(1u) | CHANNELS_SH(3u) | BYTES_SH(2u) | DOSWAP_SH(1u);
}
