/*
 * Wraps Little CMS profile and transform handles in disposable classes and exposes lcms-style
 * static calls over them. cmsOpenProfileFromMem pins the profile bytes only while the library
 * opens them. cmsCreateTransform combines two open profiles and their pixel format words, such as
 * Bgr32 or Rgb48, into a transform, and cmsDoTransform runs that transform over a run of pixels.
 * Failures come out as exceptions, not as invalid handles, and disposing a wrapper releases its
 * native handle.
 */
using System.Runtime.InteropServices;
using Calretec.Imaging.Codecs.Helpers.Native;

namespace Calretec.Imaging
{
    /// <summary>
    /// A colour transform between two ICC profiles (Little CMS).
    /// </summary>
    public sealed class ColorConvertTransform : IDisposable
    {
        internal ColorConvertTransform(TransformHandle handle)
        {
            Handle = handle;
        }

        internal TransformHandle Handle { get; }

        public void Dispose() => Handle.Dispose();
    }

    /// <summary>
    /// An open ICC profile (Little CMS).
    /// </summary>
    public sealed class ColorProfileHandle : IDisposable
    {
        internal ColorProfileHandle(ProfileHandle handle)
        {
            Handle = handle;
        }

        internal ProfileHandle Handle { get; }

        public void Dispose() => Handle.Dispose();
    }

    /// <summary>
    /// The colour-management calls ColorTranslatedBitmap makes, over the Little CMS binding Lcms2.
    /// </summary>
    public static class CCMS
    {
        public static readonly uint Gray8 = Lcms2.TYPE_GRAY_8;
        public static readonly uint Gray16 = Lcms2.TYPE_GRAY_16;
        public static readonly uint Gray32Float = Lcms2.TYPE_GRAY_FLT;
        public static readonly uint Bgr24 = Lcms2.TYPE_BGR_8;
        public static readonly uint Rgb24 = Lcms2.TYPE_RGB_8;
        public static readonly uint Bgr32 = Lcms2.TYPE_BGRA_8;
        public static readonly uint Rgb48 = Lcms2.TYPE_RGB_16;
        public static readonly uint Rgba64 = Lcms2.TYPE_RGBA_16;
        /// <summary>
        /// Rgb128 maps to the four-channel float type, so its buffers are read as RGBA at 16 bytes
        /// per pixel.
        /// </summary>
        public static readonly uint Rgb128 = Lcms2.TYPE_RGBA_FLT;
        public static readonly uint Cmyk32 = Lcms2.TYPE_CMYK_8;

        public static ColorProfileHandle cmsOpenProfileFromMem(byte[] data)
        {
            // Null or empty data is refused before any native call is made.
            if (data == null || data.Length == 0)
                throw new ArgumentException(nameof(data));
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                ProfileHandle handle = Lcms2.OpenProfileFromMemory(pin.AddrOfPinnedObject(), (uint)data.Length);
                // An invalid handle means the library could not open the bytes as a profile; it is
                // reported as an ArgumentException on data.
                if (handle.IsInvalid)
                    throw new ArgumentException(nameof(data));
                return new ColorProfileHandle(handle);
            }
            finally
            {
                pin.Free();
            }
        }

        public static ColorConvertTransform cmsCreateTransform(ColorProfileHandle input, uint inputFormat, ColorProfileHandle output, uint outputFormat, uint intent, uint flags)
        {
            // Both profiles must still be open. The library returns an invalid handle when it
            // cannot build the transform, for example when a format word does not match its
            // profile's colour space.
            TransformHandle handle = Lcms2.CreateTransform(input.Handle, inputFormat, output.Handle, outputFormat, intent, flags);
            if (handle.IsInvalid)
                throw new InvalidOperationException();
            return new ColorConvertTransform(handle);
        }

        /// <summary>
        /// Converts count pixels from input to output.
        /// </summary>
        public static void cmsDoTransform(ColorConvertTransform transform, IntPtr input, IntPtr output, uint count)
        {
            // count is a number of pixels, not bytes; input and output must each hold count pixels
            // in the formats the transform was created with.
            Lcms2.DoTransform(transform.Handle, input, output, count);
        }
    }
}
