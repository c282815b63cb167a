/*
 * Managed wrappers over Windows Imaging Component COM interfaces. Each class keeps the interface
 * it was built with and forwards calls to it, turning out-parameters into return values or
 * properties. A decoder hands out frame, preview and thumbnail interfaces, which callers can wrap
 * in the frame and source classes. The frame and raw-development classes inherit pixel size,
 * format, resolution and pixel copying from the source class. Variable-length data (decoder
 * patterns, color contexts, profile bytes) is read by calling the native method twice: first with
 * an empty buffer to learn the size, then with a buffer of that size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using Calretec.Imaging.WIC;
using Calretec.Imaging.WICInterop;

namespace Calretec.Imaging.WIC
{
    /// <summary>
    /// Ties the decoder's lifetime to SafeHandle. The handle holds an IUnknown pointer for the
    /// wrapped decoder, so disposing or finalizing this wrapper releases both that pointer and the
    /// runtime wrapper.
    /// </summary>
    public class WICBitmapDecoder : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        private IWICBitmapDecoder _wicBitmapDecoder;

        public WICBitmapDecoder(IWICBitmapDecoder wicBitmapDecoder)
            : base(true)
        {
            _wicBitmapDecoder = wicBitmapDecoder;
            if (wicBitmapDecoder != null)
            {
                // GetIUnknownForObject adds a reference that ReleaseHandle gives back. With a null
                // decoder the handle stays zero and counts as invalid, so ReleaseHandle is not
                // run.
                SetHandle(Marshal.GetIUnknownForObject(wicBitmapDecoder));
            }
        }

        public Guid GetContainerFormat()
        {
            Guid guidContainerFormat;
            _wicBitmapDecoder.GetContainerFormat(out guidContainerFormat);
            return guidContainerFormat;
        }

        public IWICBitmapDecoderInfo GetDecoderInfo()
        {
            return _wicBitmapDecoder.GetDecoderInfo();
        }

        public IWICMetadataQueryReader GetMetadataQueryReader()
        {
            return _wicBitmapDecoder.GetMetadataQueryReader();
        }

        public IWICBitmapSource GetPreview()
        {
            return _wicBitmapDecoder.GetPreview();
        }

        public IWICBitmapSource GetThumbnail()
        {
            return _wicBitmapDecoder.GetThumbnail();
        }

        public int GetFrameCount()
        {
            // The native count is unsigned, and the cast turns a count above int.MaxValue into a
            // negative number.
            return (int)_wicBitmapDecoder.GetFrameCount();
        }

        public IWICBitmapFrameDecode GetFrame(int index)
        {
            return _wicBitmapDecoder.GetFrame((uint)index);
        }

        protected override bool ReleaseHandle()
        {
            // Releases in order: first the reference taken in the constructor, then the runtime
            // callable wrapper through WicHelper. Returning true tells SafeHandle that the release
            // succeeded.
            Marshal.Release(handle);
            WicHelper.ReleaseComObject(_wicBitmapDecoder);
            return true;
        }
    }

    /// <summary>
    /// Adds decoder-specific queries to the codec info base. The same interface is kept here under
    /// its decoder-info type so that GetPatterns and CreateInstance can call it.
    /// </summary>
    public class WICBitmapDecoderInfo : WICBitmapCodecInfo
    {
        private IWICBitmapDecoderInfo _wicBitmapDecoderInfo;

        public WICBitmapDecoderInfo(IWICBitmapDecoderInfo wicBitmapDecoderInfo)
            : base(wicBitmapDecoderInfo)
        {
            _wicBitmapDecoderInfo = wicBitmapDecoderInfo;
        }

        /// <summary>
        /// Uses two calls. The first passes no buffer, so the codec only reports how many patterns
        /// it has. The array is then pinned so the garbage collector cannot move it while native
        /// code writes into it, and it is unpinned in finally even if the call throws. The second
        /// HRESULT is checked only after the pin is freed. With zero patterns an empty array comes
        /// back.
        /// </summary>
        public WICBitmapPattern[] GetPatterns()
        {
            int hr = _wicBitmapDecoderInfo.GetPatterns(0, IntPtr.Zero, out uint byteCountActual, out uint countActual);
            Marshal.ThrowExceptionForHR(hr);
            WICBitmapPattern[] wicBitmapPatterns = new WICBitmapPattern[countActual];
            GCHandle pinnedArray = GCHandle.Alloc(wicBitmapPatterns, GCHandleType.Pinned);
            try
            {
                hr = _wicBitmapDecoderInfo.GetPatterns(countActual, pinnedArray.AddrOfPinnedObject(), out byteCountActual,
                    out countActual);
            }
            finally
            {
                pinnedArray.Free();
            }

            Marshal.ThrowExceptionForHR(hr);
            return wicBitmapPatterns;
        }

        public IWICBitmapDecoder CreateInstance()
        {
            return _wicBitmapDecoderInfo.CreateInstance();
        }
    }

    /// <summary>
    /// Represents one decoded frame. Pixel access comes from the source base class, while metadata,
    /// color contexts and the thumbnail come from the frame interface kept here.
    /// </summary>
    public class WICBitmapFrameDecode : WICBitmapSource
    {
        private IWICBitmapFrameDecode _wicBitmapFrameDecode;

        public WICBitmapFrameDecode(IWICBitmapFrameDecode wicBitmapFrameDecode)
            : base(wicBitmapFrameDecode)
        {
            _wicBitmapFrameDecode = wicBitmapFrameDecode;
        }

        public IWICMetadataQueryReader GetMetadataQueryReader()
        {
            return _wicBitmapFrameDecode.GetMetadataQueryReader();
        }

        /// <summary>
        /// Returns one WPF ColorContext for each embedded color context that could be converted. A
        /// context whose profile cannot be read or written is left out, so the array may be shorter
        /// than the native count, or empty.
        /// </summary>
        public ColorContext[] ColorContexts
        {
            get
            {
                List<ColorContext> list = new List<ColorContext>();
                // This first call, with a null array, only reports how many contexts the frame
                // holds.
                Marshal.ThrowExceptionForHR(_wicBitmapFrameDecode.GetColorContexts(0, null, out uint iActualCount));
                if (iActualCount > 0)
                {
                    IWICColorContext[] ppIColorContexts = new IWICColorContext[iActualCount];
                    Marshal.ThrowExceptionForHR(_wicBitmapFrameDecode.GetColorContexts(iActualCount, ppIColorContexts,
                        out iActualCount));
                    foreach (IWICColorContext pIColorContext in ppIColorContexts)
                    {
                        WICColorContext wicColorContext = new WICColorContext(pIColorContext);
                        try
                        {
                            byte[] profileBytes = wicColorContext.GetProfileBytes();
                            // The WPF ColorContext is built here from a Uri, so the profile bytes
                            // pass through a temporary file, which is deleted right after the
                            // ColorContext is constructed.
                            string tempFileName = Path.GetTempFileName();
                            File.WriteAllBytes(tempFileName, profileBytes);
                            list.Add(new ColorContext(new Uri(tempFileName)));
                            File.Delete(tempFileName);
                        }
                        catch
                        {
                        }

                        // Runs whether or not the conversion succeeded, so each native context is
                        // released once its profile has been read.
                        WicHelper.ReleaseComObject(pIColorContext);
                    }
                }

                return list.ToArray();
            }
        }

        public IWICBitmapSource GetThumbnail()
        {
            return _wicBitmapFrameDecode.GetThumbnail();
        }
    }

    /// <summary>
    /// Base wrapper for anything that yields pixels. The frame and raw classes pass their interface
    /// down to this class, so size, format, resolution and pixel copying work the same for all of
    /// them.
    /// </summary>
    public class WICBitmapSource
    {
        private IWICBitmapSource _wicBitmapSource;

        public WICBitmapSource(IWICBitmapSource wicBitmapSource)
        {
            _wicBitmapSource = wicBitmapSource;
        }

        public void GetSize(out uint puiWidth, out uint puiHeight)
        {
            _wicBitmapSource.GetSize(out puiWidth, out puiHeight);
        }

        public Guid PixelFormatGuid
        {
            get
            {
                _wicBitmapSource.GetPixelFormat(out Guid pPixelFormat);
                return pPixelFormat;
            }
        }

        public PixelFormat PixelFormat
        {
            get
            {
                Guid formatGuid = PixelFormatGuid;
                // Maps the WIC pixel-format GUID to a WPF PixelFormat by calling the non-public
                // static EnumToValue of PixelFormat through reflection. If that invocation throws,
                // PixelFormats.Default is returned instead.
                var method = typeof(PixelFormat).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).First(item => item.Name == "EnumToValue");
                try
                {
                    return (PixelFormat)method.Invoke(null, [formatGuid]);
                }
                catch(Exception ex)
                {
                    return PixelFormats.Default;
                }
            }
        }

        /// <summary>
        /// Does a reverse lookup by reflection. It scans the public fields of Consts whose names
        /// start with the WIC pixel-format prefix, compares each field's Guid with this source's
        /// format, and returns the field name with the prefix stripped. For example, a match on a
        /// field named GUID_WICPixelFormat32bppBGRA gives 32bppBGRA. The first match wins, and no
        /// match returns an empty string.
        /// </summary>
        public string NamedPixelFormat
        {
            get
            {
                string pixelFormat = "GUID_WICPixelFormat";
                Guid formatGuid = PixelFormatGuid;
                foreach (var @field in typeof(Consts).GetFields().Where(item => item.Name.StartsWith(pixelFormat)))
                {
                    var fieldGuid = (Guid)@field.GetValue(null);
                    if (formatGuid.Equals(fieldGuid))
                    {
                        return @field.Name.Substring(pixelFormat.Length);
                    }
                }

                return string.Empty;
            }
        }

        public void GetResolution(out double pDpiX, out double pDpiY)
        {
            _wicBitmapSource.GetResolution(out pDpiX, out pDpiY);
        }

        public void CopyPalette(IWICPalette pIPalette)
        {
            _wicBitmapSource.CopyPalette(pIPalette);
        }

        public void CopyPixels(WICRect prc, uint cbStride, uint cbBufferSize, System.IntPtr buffer)
        {
            _wicBitmapSource.CopyPixels(prc, cbStride, cbBufferSize, buffer);
        }
    }

    public class WICColorContext
    {
        private IWICColorContext _wicColorContext;

        public WICColorContext(IWICColorContext wicColorContext)
        {
            _wicColorContext = wicColorContext;
        }

        public void InitializeFromFilename(string wzFilename)
        {
            _wicColorContext.InitializeFromFilename(wzFilename);
        }

        public void InitializeFromMemory(byte[] pbBuffer, uint cbBufferSize)
        {
            _wicColorContext.InitializeFromMemory(pbBuffer, cbBufferSize);
        }

        public void InitializeFromExifColorSpace(ExifColorSpace value)
        {
            _wicColorContext.InitializeFromExifColorSpace(value);
        }

        public WICColorContextType ColorContextType
        {
            get
            {
                // This is the interface's own GetType, which returns the WIC color context type,
                // not object.GetType.
                return _wicColorContext.GetType();
            }
        }

        /// <summary>
        /// Uses the same two-call pattern: a zero-length request reports the profile size in bytes,
        /// then a buffer of exactly that size is filled. A failing HRESULT on either call throws.
        /// </summary>
        public byte[] GetProfileBytes()
        {
            Marshal.ThrowExceptionForHR(_wicColorContext.GetProfileBytes(0, null, out uint cbActual));
            byte[] pbBuffer = new byte[cbActual];
            Marshal.ThrowExceptionForHR(_wicColorContext.GetProfileBytes(cbActual, pbBuffer, out cbActual));
            return pbBuffer;
        }

        public ExifColorSpace ExifColorSpace
        {
            get
            {
                return _wicColorContext.GetExifColorSpace();
            }
        }
    }

    /// <summary>
    /// Gives a read-only view of a component's registration data. Each string property passes the
    /// matching native getter as a delegate to WicHelper.GetString.
    /// </summary>
    public class WICComponentInfo
    {
        private IWICComponentInfo _wicComponentInfo;

        public WICComponentInfo(IWICComponentInfo wicComponentInfo)
        {
            _wicComponentInfo = wicComponentInfo;
        }

        public WICComponentType ComponentType
        {
            get
            {
                return _wicComponentInfo.GetComponentType();
            }
        }

        public Guid CLSID
        {
            get
            {
                _wicComponentInfo.GetCLSID(out Guid pclsid);
                return pclsid;
            }
        }

        public WICComponentSigning SigningStatus
        {
            get
            {
                return _wicComponentInfo.GetSigningStatus();
            }
        }

        public string Author
        {
            get
            {
                return WicHelper.GetString(new WicHelper.GetStringMethod(_wicComponentInfo.GetAuthor));
            }
        }

        public Guid VendorGUID
        {
            get
            {
                _wicComponentInfo.GetVendorGUID(out Guid pguidVendor);
                return pguidVendor;
            }
        }

        public string Version
        {
            get
            {
                return WicHelper.GetString(new WicHelper.GetStringMethod(_wicComponentInfo.GetVersion));
            }
        }

        public string SpecVersion
        {
            get
            {
                return WicHelper.GetString(new WicHelper.GetStringMethod(_wicComponentInfo.GetSpecVersion));
            }
        }

        public string FriendlyName
        {
            get
            {
                return WicHelper.GetString(new WicHelper.GetStringMethod(_wicComponentInfo.GetFriendlyName));
            }
        }
    }

    /// <summary>
    /// Represents a raw-development frame. Each property reads or writes one development setting
    /// directly on the native interface, so a get returns whatever the codec currently holds.
    /// </summary>
    public class WICDevelopRaw : WICBitmapFrameDecode
    {
        private IWICDevelopRaw _wicDevelopRaw;
        private double _exposureCompensationStopsF = 0;

        public WICDevelopRaw(IWICDevelopRaw wicDevelopRaw)
            : base(wicDevelopRaw)
        {
            _wicDevelopRaw = wicDevelopRaw;
        }

        private void Notify()
        {
        }

        public double ExposureCompensation
        {
            get
            {
                return _wicDevelopRaw.GetExposureCompensation();
            }
            set
            {
                _wicDevelopRaw.SetExposureCompensation(value);
            }
        }

        public WICNamedWhitePoint NamedWhitePoint
        {
            get
            {
                return _wicDevelopRaw.GetNamedWhitePoint();
            }
            set
            {
                _wicDevelopRaw.SetNamedWhitePoint(value);
            }
        }

        /// <summary>
        /// Returns R, G and B in that order. The setter reads only the first three elements, so it
        /// needs an array of at least three.
        /// </summary>
        public uint[] NamedWhiteRGB
        {
            get
            {
                uint R, G, B;
                _wicDevelopRaw.GetWhitePointRGB(out R, out G, out B);
                return new uint[] { R, G, B };
            }
            set
            {
                _wicDevelopRaw.SetWhitePointRGB(value[0], value[1], value[2]);
            }
        }

        public uint WhitePointKelvin
        {
            get
            {
                return _wicDevelopRaw.GetWhitePointKelvin();
            }
            set
            {
                _wicDevelopRaw.SetWhitePointKelvin(value);
            }
        }

        public double Gamma
        {
            get
            {
                return _wicDevelopRaw.GetGamma();
            }
            set
            {
                _wicDevelopRaw.SetGamma(value);
            }
        }

        public double Contrast
        {
            get
            {
                return _wicDevelopRaw.GetContrast();
            }
            set
            {
                _wicDevelopRaw.SetContrast(value);
            }
        }

        public double Tint
        {
            get
            {
                return _wicDevelopRaw.GetTint();
            }
            set
            {
                _wicDevelopRaw.SetTint(value);
            }
        }

        public double Sharpness
        {
            get
            {
                return _wicDevelopRaw.GetSharpness();
            }
            set
            {
                _wicDevelopRaw.SetSharpness(value);
            }
        }

        public double Saturation
        {
            get
            {
                return _wicDevelopRaw.GetSaturation();
            }
            set
            {
                _wicDevelopRaw.SetSaturation(value);
            }
        }

        public double NoiseReduction
        {
            get
            {
                return _wicDevelopRaw.GetNoiseReduction();
            }
            set
            {
                _wicDevelopRaw.SetNoiseReduction(value);
            }
        }

        public double Rotation
        {
            get
            {
                return _wicDevelopRaw.GetRotation();
            }
            set
            {
                _wicDevelopRaw.SetRotation(value);
            }
        }

        public WICRawRenderMode RenderMode
        {
            get
            {
                return _wicDevelopRaw.GetRenderMode();
            }
            set
            {
                _wicDevelopRaw.SetRenderMode(value);
            }
        }

        public void LoadParameterSet(WICRawParameterSet ParameterSet)
        {
            _wicDevelopRaw.LoadParameterSet(ParameterSet);
        }

        public void SetDestinationColorContext(IWICColorContext pColorContext)
        {
            _wicDevelopRaw.SetDestinationColorContext(pColorContext);
        }

        public void GetKelvinRangeInfo(out uint pMinKelvinTemp, out uint pMaxKelvinTemp, out uint pKelvinTempStepValue)
        {
            _wicDevelopRaw.GetKelvinRangeInfo(out pMinKelvinTemp, out pMaxKelvinTemp, out pKelvinTempStepValue);
        }

        /// <summary>
        /// Packs GetKelvinRangeInfo into an array ordered minimum, maximum, step.
        /// </summary>
        public uint[] KelvinRangeInfo
        {
            get
            {
                GetKelvinRangeInfo(out uint minKelvinTemp, out uint maxKelvinTemp, out uint kelvinTempStepValue);
                return new uint[] { minKelvinTemp, maxKelvinTemp, kelvinTempStepValue };
            }
        }

        /// <summary>
        /// Makes a sizing request with a zero-length buffer and returns the byte count the codec
        /// reports for the tone curve.
        /// </summary>
        public uint GetToneCurve(uint cbToneCurveBufferSize, System.IntPtr pToneCurve)
        {
            _wicDevelopRaw.GetToneCurve(0, IntPtr.Zero, out uint pcbActualToneCurveBufferSizeInBytes);
            return pcbActualToneCurveBufferSizeInBytes;
        }
    }
}
