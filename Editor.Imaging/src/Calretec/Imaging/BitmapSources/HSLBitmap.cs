/*
 * Adjusts hue, saturation and lightness of float RGBA pixels according to each pixel's hue, after
 * the base class has filled the buffer. If a hue/saturation map was given, it is applied and
 * nothing else runs. Otherwise each pixel's hue indexes three interpolated tables, giving a hue
 * rotation, a saturation factor and a lightness value. Optional saturation and brightness masks
 * from MaskHelper add to those values per pixel, and the masks present select one of four loops.
 * The loops differ in how the lightness value becomes an exponent. Chroma around a weighted grey
 * is scaled, rotated through a colour matrix, raised to a power and clamped.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Extensions;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources
{
    public class HSLBitmap : MaskedBitmapEx
    {
        /// <summary>
        /// Hue mapping table count
        /// </summary>
        private int _count;
        /// <summary>
        /// Hue mapping table
        /// </summary>
        private readonly dng_1d_table _hueTable;
        /// <summary>
        /// Saturation mapping table
        /// </summary>
        private readonly dng_1d_table _satTable;
        /// <summary>
        /// Luminance mapping table
        /// </summary>
        private readonly dng_1d_table _lumTable;
        /// <summary>
        /// Hue
        /// </summary>
        private float _h;
        /// <summary>
        /// Saturation
        /// </summary>
        private float _s;
        /// <summary>
        /// Luminance
        /// </summary>
        private float _l;

        /// <summary>
        /// Color transform matrices per hue index in XYZ
        /// </summary>
        private readonly dng_hue_sat_map _xyzTransforms;

        // This constructor is not actually used, but it satisfies XAML serialization.
        protected HSLBitmap() { }
        /// <summary>
        /// When map is given, CopyPixelsCore uses only it and never reads the tables. All three
        /// tables are indexed with hueTable's count, and each lookup reads entries ci and ci + 1.
        /// </summary>
        public HSLBitmap(
            BitmapSource source, 
            dng_1d_table hueTable, 
            dng_1d_table satTable, 
            dng_1d_table lumTable,
            dng_hue_sat_map map = null) : base(source)
        {
            _xyzTransforms = map;
            _hueTable = hueTable;
            _satTable = satTable;
            _lumTable = lumTable;
        }

        /// <summary>
        /// The base class fills the buffer first; the rest edits its float RGBA pixels in place.
        /// end is at the origin because the buffer holds only sourceRect.
        /// </summary>
        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            var end = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            if (_xyzTransforms != null)
            {
                // With a hue/saturation map, the whole conversion is done by it and no masks or
                // tables are used.
                _xyzTransforms.Apply_32f_C4R(buffer, stride, end);
                return;
            }

            // การแปลงค่าสีผ่าน LUT
            //
            var hslMap = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);
            // One hue value per pixel is written to hslMap; the loops below read it back in step
            // with the pixel pointer.
            IPP.RGBToHue_32f_AC4C1R(buffer, stride, hslMap, hslMap.Stride, end);
            var h = (float*)_hueTable.Table;
            var s = (float*)_satTable.Table;
            var l = (float*)_lumTable.Table;

            // Scaling by Count - 0.0001 rather than Count keeps a hue of 1 from truncating to
            // Count. With Count 256, hue 1 gives 255.9999, so ci is 255 and f is about 0.9999.
            var cnt = _hueTable.Count - 0.0001f;
            var maskHelpr = MaskHelper;
            // Both strides stay 0 when there is no MaskHelper. Below, a zero stride means that
            // semantic has no mask, which selects one of the four loops.
            IntPtr aMaskPtr = nint.Zero, sMaskPtr = nint.Zero;
            int aaMaskStride = 0, ssMaskStride = 0;
            if (maskHelpr != null)
            {
                // The saturation mask goes to aMaskPtr and the brightness mask to sMaskPtr; each
                // is read as one float per pixel.
                maskHelpr.GetMaskRoi(sourceRect, MaskSemantic.Saturation, out aMaskPtr, out aaMaskStride);
                maskHelpr.GetMaskRoi(sourceRect, MaskSemantic.Brightness, out sMaskPtr, out ssMaskStride);
            }
            if (aaMaskStride != 0)
            {
                // With all masks;
                // 1. Chroma (saturation mask) value [-1, 1] 
                // 2. Lightness value [-1, 1]
                if (ssMaskStride != 0)
                {
                    for (var j = 0; j < sourceRect.Height; j++)
                    {
                        unsafe
                        {
                            var r = (float*)(buffer + j * stride);
                            var hV = (float*)hslMap.GetBuffer(0, j);

                            var aM = (float*)(aMaskPtr + j * aaMaskStride);
                            var sM = (float*)(sMaskPtr + j * ssMaskStride);

                            for (var i = 0; i < sourceRect.Width; i++)
                            {
                                // gr is a weighted grey (0.299, 0.587, 0.114) and dr, dg, db the
                                // chroma offsets around it, which saturation scales. For (0.8,
                                // 0.4, 0.2), gr is about 0.497 and dr about 0.303.
                                var gr = (float)(*r * 0.299 + r[1] * 0.587 + r[2] * 0.114);
                                var dr = *r - gr;
                                var dg = r[1] - gr;
                                var db = r[2] - gr;
                                // Neutral grey pixels have no hue. They skip the lookup and use no
                                // rotation, saturation 1 and lightness offset 0, because with a
                                // lightness mask the table holds offsets, not exponents.
                                var eq = !dr.IsZero() || !dg.IsZero() || !db.IsZero();

                                // The hue picks table entries ci and ci + 1, which are linearly
                                // blended by the fraction f; the same index serves all three
                                // tables.
                                var hue = *hV++ * cnt;
                                var ci = (int)hue;
                                var li = ci;
                                var f = hue - li;

                                var dHue = eq ? MathHelper.Lerp(h[ci], h[ci + 1], f) : 0f;
                                var dSat = eq ? MathHelper.Lerp(s[li], s[li + 1], f) : 1f;
                                var dLum = eq ? MathHelper.Lerp(l[li], l[li + 1], f) : 0d;

                                // The saturation mask adds to the table factor, clamped to [0, 2].
                                // With dSat 1 and mask -0.4, chrm is 0.6, so red 0.8 becomes about
                                // 0.497 + 0.303 × 0.6 ≈ 0.679. The lightness sum is clamped to
                                // [-1, 1] and turned into the exponent 2^-x. A sum of 0.5 gives
                                // about 0.707, which raises values below 1.
                                var chrm = (dSat + *aM++).Clamp(0f, 2f);
                                var lght = Math.Pow(2, -(dLum + *sM++).Clamp(-1, 1));
                                var R = gr + dr * chrm;
                                var G = gr + dg * chrm;
                                var B = gr + db * chrm;
                                var A = r[3];
                                // Rotation is skipped when the interpolated shift is zero, which
                                // covers every grey pixel.
                                if (!dHue.IsZero())
                                {
                                    // https://en.wikipedia.org/wiki/Hue#/media/File:HueChangeRGB.svg
                                    var color = ColorMatrix.Identity;
                                    color.HueRotation(dHue);
                                    color.TransformVector(ref dr, ref dg, ref db);
                                    color.TransformPoint(ref R, ref G, ref B);
                                }
                                // Colour channels and alpha are raised to the exponent only when
                                // it is not 1. For values in (0, 1), exponents below 1 lighten and
                                // exponents above 1 darken; alpha is clamped to [0, 1] here.
                                if (!lght.IsOne())
                                {
                                    R = (float)Math.Pow(R, lght);
                                    G = (float)Math.Pow(G, lght);
                                    B = (float)Math.Pow(B, lght);
                                    A = (float)Math.Pow(A, lght).Clamp(0, 1);
                                }
                                *r = R.Clamp(0, 1);
                                r[1] = G.Clamp(0, 1);
                                r[2] = B.Clamp(0, 1);
                                r[3] = A;
                                r += 4;
                            }
                        }
                    }
                }
                else
                {
                    // Saturation mask only: the lum table value is used directly as the exponent,
                    // so grey pixels default to 1, no change, instead of the offset 0 used with a
                    // brightness mask.
                    for (var j = 0; j < sourceRect.Height; j++)
                    {
                        unsafe
                        {
                            var r = (float*)(buffer + j * stride);
                            var hV = (float*)hslMap.GetBuffer(0, j);
                            var sM = (float*)(aMaskPtr + j * aaMaskStride);
                            for (var i = 0; i < sourceRect.Width; i++)
                            {
                                var gr = (float) (*r * 0.299 + r[1] * 0.587 + r[2] * 0.114);
                                var dr = *r - gr;
                                var dg = r[1] - gr;
                                var db = r[2] - gr;
                                var eq = !dr.IsZero() || !dg.IsZero() || !db.IsZero();

                                var hue = *hV++ * cnt;
                                var ci = (int)hue;
                                var li = ci;
                                var f = hue - li;

                                var dHue = eq ? MathHelper.Lerp(h[ci], h[ci + 1], f) : 0f;
                                var dSat = eq ? MathHelper.Lerp(s[li], s[li + 1], f) : 1f;
                                var dLum = eq ? MathHelper.Lerp(l[li], l[li + 1], f) : 1d;

                                var chrm = (dSat + *sM++).Clamp(0f, 2f);
                                var lght = dLum;
                                var R = gr + dr * chrm;
                                var G = gr + dg * chrm;
                                var B = gr + db * chrm;
                                var A = r[3];
                                if (!dHue.IsZero())
                                {
                                    // https://en.wikipedia.org/wiki/Hue#/media/File:HueChangeRGB.svg
                                    var color = ColorMatrix.Identity;
                                    color.HueRotation(dHue);
                                    color.TransformVector(ref dr, ref dg, ref db);
                                    color.TransformPoint(ref R, ref G, ref B);
                                }
                                if (!lght.IsOne())
                                {
                                    R = (float) Math.Pow(R, lght);
                                    G = (float) Math.Pow(G, lght);
                                    B = (float) Math.Pow(B, lght);
                                    A = (float) Math.Pow(A, lght).Clamp(0, 1);
                                }
                                *r = R.Clamp(0, 1);
                                r[1] = G.Clamp(0, 1);
                                r[2] = B.Clamp(0, 1);
                                r[3] = A;
                                r += 4;
                            }
                        }
                    }
                }
            }
            else if (ssMaskStride != 0)
            {
                // With lightness mask only
                for (var j = 0; j < sourceRect.Height; j++)
                {
                    unsafe
                    {
                        var r = (float*)(buffer + j * stride);
                        var hV = (float*)hslMap.GetBuffer(0, j);
                        var sM = (float*)(sMaskPtr + j * ssMaskStride);

                        for (var i = 0; i < sourceRect.Width; i++)
                        {
                            var gr = (float)(*r * 0.299 + r[1] * 0.587 + r[2] * 0.114);
                            var dr = *r - gr;
                            var dg = r[1] - gr;
                            var db = r[2] - gr;
                            var eq = !dr.IsZero() || !dg.IsZero() || !db.IsZero();
                            var hue = *hV++ * cnt;
                            var ci = (int)hue;
                            var li = ci;
                            var f = hue - li;

                            var dHue = eq ? MathHelper.Lerp(h[ci], h[ci + 1], f) : 0f;
                            var dSat = eq ? MathHelper.Lerp(s[li], s[li + 1], f) : 1f;
                            var dLum = eq ? MathHelper.Lerp(l[li], l[li + 1], f) : 0d;

                            var chrm = dSat;
                            // Brightness mask only: saturation comes straight from the table with
                            // no clamp, and lightness uses the same 2^-x exponent as the two-mask
                            // loop.
                            var lght = Math.Pow(2, -(dLum + *sM++).Clamp(-1, 1));
                            var R = gr + dr * chrm;
                            var G = gr + dg * chrm;
                            var B = gr + db * chrm;
                            var A = r[3];
                            if (!dHue.IsZero())
                            {
                                // https://en.wikipedia.org/wiki/Hue#/media/File:HueChangeRGB.svg
                                var color = ColorMatrix.Identity;
                                color.HueRotation(dHue);
                                color.TransformVector(ref dr, ref dg, ref db);
                                color.TransformPoint(ref R, ref G, ref B);
                            }
                            if (!lght.IsOne())
                            {
                                R = (float)Math.Pow(R, lght);
                                G = (float)Math.Pow(G, lght);
                                B = (float)Math.Pow(B, lght);
                                A = (float)Math.Pow(A, lght).Clamp(0, 1);
                            }
                            *r = R.Clamp(0, 1);
                            r[1] = G.Clamp(0, 1);
                            r[2] = B.Clamp(0, 1);
                            r[3] = A;
                            r += 4;
                        }
                    }
                }
            }
            else
            {
                // Without all masks;
                for (var j = 0; j < sourceRect.Height; j++)
                {
                    unsafe
                    {
                        var r = (float*) (buffer + j*stride);
                        var hV = (float*) hslMap.GetBuffer(0, j);
                        for (var i = 0; i < sourceRect.Width; i++)
                        {
                            var gr = (float) (*r*0.299 + r[1]*0.587 + r[2]*0.114);
                            var dr = *r - gr;
                            var dg = r[1] - gr;
                            var db = r[2] - gr;       
                            var eq = !dr.IsZero() || !dg.IsZero() || !db.IsZero();
                            var hue = *hV++ * cnt;
                            var ci = (int)hue;
                            var li = ci;
                            var f = hue - li;

                            var dHue = eq ? MathHelper.Lerp(h[ci], h[ci + 1], f) : 0f;
                            var dSat = eq ? MathHelper.Lerp(s[li], s[li + 1], f) : 1f;
                            var dLum = eq ? MathHelper.Lerp(l[li], l[li + 1], f) : 1d;

                            // No masks: the saturation factor is used unclamped and the lum value
                            // is the exponent as it stands, with grey pixels getting 1 for both.
                            var chrm = dSat;
                            var lght = dLum;
                            var R = gr + dr * chrm;
                            var G = gr + dg * chrm;
                            var B = gr + db * chrm;
                            var A = r[3];
                            if (!dHue.IsZero())
                            {
                                // https://en.wikipedia.org/wiki/Hue#/media/File:HueChangeRGB.svg
                                var color = ColorMatrix.Identity;
                                color.HueRotation(dHue);
                                color.TransformVector(ref dr, ref dg, ref db);
                                color.TransformPoint(ref R, ref G, ref B);
                            }
                            if (!lght.IsOne())
                            {
                                R = (float) Math.Pow(R, lght);
                                G = (float) Math.Pow(G, lght);
                                B = (float) Math.Pow(B, lght);
                                A = (float) Math.Pow(A, lght).Clamp(0, 1);
                            }
                            *r = R.Clamp(0, 1);
                            r[1] = G.Clamp(0, 1);
                            r[2] = B.Clamp(0, 1);
                            r[3] = A;
                            r += 4;
                        }
                    }
                }
            }

            // Released only after every loop has finished, since each of them reads hue values
            // from it.
            hslMap.Dispose();
        }

        /// <summary>
        /// Reports one LocalAdjustment per mask semantic, saturation or brightness, whose mask is
        /// not identity over sourceRect; the list is empty without a MaskHelper.
        /// </summary>
        public override System.Collections.Generic.List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var result = new System.Collections.Generic.List<LocalAdjustment>();
            if (MaskHelper != null)
            {
                foreach (var key in new[] { MaskSemantic.Saturation, MaskSemantic.Brightness })
                {
                    if (!MaskHelper.IsIdentity(sourceRect, key))
                    {
                        result.Add(new LocalAdjustment
                        {
                            Region = sourceRect,
                            Semantics = key
                        });
                    }
                }
            }
            return result;
        }
    }
}
