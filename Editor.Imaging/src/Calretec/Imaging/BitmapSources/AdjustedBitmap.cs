/*
 * Applies tone and colour adjustments in place to float pixels that the base class has already
 * copied into the caller's buffer. Basic mode only multiplies the colour channels by two to the
 * power of brightness. IsLab converts to Lab, adjusts, and converts back to ProPhoto RGB.
 * Otherwise one SSE routine receives every setting plus per-adjustment mask regions taken from
 * MaskHelper. GetLocalAdjustments reports which mask semantics are not identity for a region, and
 * CopyCore carries every setting over to copies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources
{
    public class AdjustedBitmap : MaskedBitmapEx
    {
        private float _exposure;
        private float _brightness;
        private float _shadows;
        private float _highlights;
        private float _contrast;
        private float _clarity;
        private float _saturation;
        private float _vibrancy;
        private float _temperature;
        private float _tint;
        private float _blacks;
        private float _whites;
        private float _blackPoint;
        /// <summary>
        /// Passed unchanged to the SSE adjust routine along with _power and _local.
        /// </summary>
        private int _showMask;
        private int _power;
        private bool _local;
        private bool _isLab;
        private bool _basic;

        protected AdjustedBitmap()
        {
        }

        /// <summary>
        /// Doubles are narrowed to float when stored; temperature and tint default to 0.0. Note
        /// that blacks, whites and blackPoint follow vibrancy in the parameter order.
        /// </summary>
        public AdjustedBitmap(BitmapSource source, 
            double exposure,
            double brightness,
            double shadows,
            double highlights,
            double contrast,
            double clarity,
            double saturation,
            double vibrancy,
            double blacks,
            double whites,
            double blackPoint,
            double temperature = 0.0,
            double tint = 0.0)
            : base(source)
        {
            _exposure = (float)exposure;
            _brightness = (float)brightness;
            _shadows = (float)shadows;
            _highlights = (float)highlights;
            _contrast = (float)contrast;
            _clarity = (float)clarity;
            _saturation = (float)saturation;
            _vibrancy = (float)vibrancy;
            _blackPoint = (float)blackPoint;
            _temperature = (float)temperature;
            _tint = (float)tint;
            _blacks = (float)blacks;
            _whites = (float)whites;
        }

        /// <summary>
        /// Selects the Lab path in CopyPixelsCore unless Basic is also set, because Basic is tested
        /// first.
        /// </summary>
        public bool IsLab
        {
            get { return _isLab; }
            set { _isLab = value; } 
        }
        public int ShowMask
        {
            get { return _showMask; }
            set { _showMask = value; }
        }
        public int Power
        {
            get { return _power; }
            set 
            {
                _power = value; 
            }
        }
        public bool Local
        {
            get { return _local; }
            set { _local = value; }
        }

        /// <summary>
        /// Checked before IsLab, so Basic takes precedence when both are true.
        /// </summary>
        public bool Basic
        {
            get { return _basic; }
            set { _basic = value; }
        }
        
        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Fills buffer with the source pixels first; every mode then edits buffer in place.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            // The ROI starts at 0,0 because buffer begins at the top-left pixel of sourceRect.
            var roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            Int32Size size = new Int32Size(sourceRect.Width, sourceRect.Height);
            if (Basic)
            {
                // Brightness works in powers of two: 1 doubles the channels, -1 halves them, and 0
                // leaves pixels unchanged.
                float magnitute = (float)Math.Pow(2, _brightness);
                // IPP's AC4 in-place form scales the first three channels of each 4-float pixel
                // and leaves alpha alone.
                IPP.MulC_32f_AC4IR(
                        new float[] { magnitute, magnitute, magnitute },
                        buffer, stride, roi);
                // Returns before any mask lookup, so Basic ignores masks and every setting except
                // brightness.
                return;
            }
            // Seven parameter blocks; only five receive mask regions below, while bas and hlt keep
            // their default mask fields.
            AdjustParameter exp = new AdjustParameter();
            AdjustParameter bln = new AdjustParameter();
            AdjustParameter bas = new AdjustParameter();
            AdjustParameter hlt = new AdjustParameter();
            AdjustParameter crs = new AdjustParameter();
            AdjustParameter clr = new AdjustParameter();
            AdjustParameter stu = new AdjustParameter();
            // Without a MaskHelper, every block keeps default mask fields and only the base values
            // below are filled in.
            if (MaskHelper != null)
            {
                // Each call returns the mask buffer and stride covering sourceRect for one
                // semantic.
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Exposure, out exp.MaskBuffer, out exp.MaskStride);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Clarity, out clr.MaskBuffer, out clr.MaskStride);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Brightness, out bln.MaskBuffer, out bln.MaskStride);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Contrast, out crs.MaskBuffer, out crs.MaskStride);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Saturation, out stu.MaskBuffer, out stu.MaskStride);
            }
            exp.BaseValue = _exposure;
            bln.BaseValue = _brightness;
            bas.BaseValue = _shadows;
            hlt.BaseValue = _highlights;
            crs.BaseValue = _contrast;
            clr.BaseValue = _clarity;
            stu.BaseValue = _saturation;
            // The Lab path receives the six amounts as plain floats; the parameter blocks and
            // masks built above are not passed to it.
            if (IsLab)
            {
                // The three calls must run in this order: the final conversion returns the buffer
                // to ProPhoto RGB, and dropping it would hand Lab values to the caller.
                SSE.XMImageConvertToLab_ProPhotoRgb128F_SSE2(buffer, stride, ref size);
                SSE.XMImageAdjust_Lab128F_SSE2(buffer, stride, ref size, _brightness, _contrast, _saturation, _shadows, _highlights, _clarity);
                SSE.XMImageConvertToProPhotoRGB_Lab128F_SSE2(buffer, stride, ref size);
            }
            else
            {
                SSE.ImageAdjust_RgbL128F_ProPhotoRGB_SSE2(
                    buffer, stride, ref size,
                    ref exp, ref bln, ref bas,
                    ref hlt, ref crs, ref clr, ref stu,
                    _vibrancy, _blacks, _whites, _blackPoint,
                    _power, _showMask, _local);
            }
        }

        /// <summary>
        /// Hides the base Clone to return this type; the cast throws if the base result is not an
        /// AdjustedBitmap.
        /// </summary>
        public new AdjustedBitmap Clone()
        {
            return (AdjustedBitmap)(object)base.Clone();
        }

        public new AdjustedBitmap CloneCurrentValue()
        {
            return (AdjustedBitmap)(object)base.CloneCurrentValue();
        }

        /// <summary>
        /// The direct cast requires sourceBitmap to be an AdjustedBitmap. Every field is copied, so
        /// a new setting must be added here or copies will lose it.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var src = (AdjustedBitmap)sourceBitmap;
            _exposure = src._exposure;
            _brightness = src._brightness;
            _shadows = src._shadows;
            _highlights = src._highlights;
            _contrast = src._contrast;
            _clarity = src._clarity;
            _saturation = src._saturation;
            _vibrancy = src._vibrancy;
            _temperature = src._temperature;
            _tint = src._tint;
            _blacks = src._blacks;
            _whites = src._whites;
            _blackPoint = src._blackPoint;
            _showMask = src._showMask;
            _power = src._power;
            _local = src._local;
            _isLab = src._isLab;
            _basic = src._basic;
        }

        /// <summary>
        /// Returns an empty list when MaskHelper is null. Otherwise it checks eight semantics in a
        /// fixed order and adds one entry spanning all of sourceRect for each mask that is not
        /// identity.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var adjustments = new List<LocalAdjustment>();
            if (MaskHelper != null)
            {
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Exposure))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Exposure,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Brightness))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Brightness,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Contrast))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Contrast,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Clarity))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Clarity,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Shadows))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Shadows,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Highlights))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Highlights,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Saturation))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Saturation,
                    });
                }
                if (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Temperature))
                {
                    adjustments.Add(new LocalAdjustment()
                    {
                        Region = sourceRect,
                        Semantics = MaskSemantic.Temperature,
                    });
                }
            }
            return adjustments;
        }
    }
}
