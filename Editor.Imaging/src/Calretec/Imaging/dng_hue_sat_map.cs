/*
 * Keeps a table of hue-shift, saturation-scale and value-scale deltas in 64-byte-aligned native
 * memory owned through the SafeHandle base, and applies it to float RGBA pixels. The constructors
 * allocate and zero or copy the table. GetDelta and SetDelta address it as [val][hue][sat] through
 * fValStep and fHueStep, and Interpolate blends two tables of equal size into a new one.
 * Apply_32f_C4R turns each pixel of a rectangle into HSV, looks up deltas by bilinear or trilinear
 * interpolation, adjusts the pixel and converts it back. Releasing the handle frees the table and
 * zeros every dimension.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32.SafeHandles;

namespace Calretec.Imaging
{
    /// <summary>
    /// HsbModify = hue shift, saturation scale, value scale.
    /// </summary>
    public partial class dng_hue_sat_map : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Lays out the table with saturation varying fastest, then hue, then value.
        /// </summary>
        public dng_hue_sat_map(uint hueDivisions, uint satDivisions, uint valDivisions = 1) : base(true)
        {
            // A zero value count is raised to 1, so a map without value divisions still holds one
            // page of hue by saturation entries.
            if (valDivisions == 0)
                valDivisions = 1;

            fHueDivisions = hueDivisions;
            fSatDivisions = satDivisions;
            fValDivisions = valDivisions;

            // Element index is valDiv * fValStep + hueDiv * fHueStep + satDiv. With 6 hue and 4
            // sat divisions, fHueStep is 4 and fValStep is 24, so (hue 2, sat 3, val 0) is element
            // 11.
            fHueStep = satDivisions;
            fValStep = hueDivisions * fHueStep;

            // Three floats per delta, matching HSBModify, so 24 deltas need 24 * 3 * 4 = 288
            // bytes; the product is computed in uint.
            uint byteCount = DeltasCount * 3 * sizeof(float);
            // Memory from _aligned_malloc has to be released with _aligned_free, which is what
            // ReleaseHandle calls.
            var handle = AlignedMalloc(new IntPtr(byteCount), alignment: new IntPtr(64));
            if (handle == IntPtr.Zero)
                throw new OutOfMemoryException($"Allocation of aligned memory failed, byteCount = {byteCount}.");
            // Ownership passes to the SafeHandle base only after the zero check, so a failed
            // allocation throws without leaving a handle to release.
            SetHandle(handle);

            // Every delta starts as (0, 0, 0): no hue shift, but also zero saturation and value
            // scales until SetDelta writes the entry.
            RtlZeroMemory(handle, new UIntPtr(byteCount));
        }
        /// <summary>
        /// Copies the dimensions and duplicates the source table into a fresh allocation, so the
        /// two maps own separate memory and are released independently.
        /// </summary>
        public dng_hue_sat_map(dng_hue_sat_map src) : base(true)
        {

            fHueDivisions = src.fHueDivisions;
            fSatDivisions = src.fSatDivisions;
            fValDivisions = src.fValDivisions;

            fHueStep = src.fHueStep;
            fValStep = src.fValStep;

            uint byteCount = DeltasCount * 3 * sizeof(float);
            var handle = AlignedMalloc(new IntPtr(byteCount), alignment: new IntPtr(64));
            if (handle == IntPtr.Zero)
                throw new OutOfMemoryException($"Allocation of aligned memory failed, byteCount = {byteCount}.");
            SetHandle(handle);

            // Copies the whole byte count from src.fDeltas, so src must still hold its table;
            // Interpolate checks IsInvalid before calling this constructor.
            RtlMoveMemory(handle, src.fDeltas, new UIntPtr(byteCount));
        }

        public uint fHueDivisions
        {
            get; private set;
        }
        public uint fSatDivisions
        {
            get; private set;
        }
        public uint fValDivisions
        {
            get; private set;
        }
        /// <summary>
        /// Elements between consecutive hue rows; equal to fSatDivisions.
        /// </summary>
        public uint fHueStep
        {
            get; private set;
        }
        /// <summary>
        /// Elements per value page; equal to fHueDivisions * fSatDivisions.
        /// </summary>
        public uint fValStep
        {
            get; private set;
        }
        /// <summary>
        /// Lets the map be passed where a raw pointer to the delta table is expected; the pointer
        /// is usable only while the handle has not been released.
        /// </summary>
        public static implicit operator IntPtr(dng_hue_sat_map map) { return map.fDeltas; }
        public IntPtr fDeltas { get => DangerousGetHandle(); }
        /// <summary>
        /// Called through the SafeHandle base when the handle is released; clearing the dimensions
        /// makes DeltasCount 0 afterwards.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            AlignedFree(handle);
            fHueDivisions = 0;
            fSatDivisions = 0;
            fValDivisions = 0;
            fHueStep = 0;
            fValStep = 0;
            return true;
        }
        /// <summary>
        /// Allocation pair for the delta table; every block taken from AlignedMalloc in the
        /// constructors is returned through AlignedFree in ReleaseHandle.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_aligned_malloc")]
        public static extern IntPtr AlignedMalloc(IntPtr size, IntPtr alignment);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_aligned_free")]
        public static extern void AlignedFree(IntPtr memblock);

        /// <summary>
        ///  Returns a delta for a given hue, saturation, and value division.
        ///  Used when building or modifying a hue/sat/val map.
        /// </summary>
        public unsafe HSBModify GetDelta(uint hueDiv, uint satDiv, uint valDiv)
        {
            if (IsInvalid)
                throw new InvalidOperationException("get_member_of_invalide_obj");
            // b = valDiv * fHueDivisions * fSatDivisions + hueDiv * fSatDivisions + satDiv
            // fDelta[valDiv][hueDiv][satDiv]; 
            // When valDiv = 0 & hueDiv = 0 & satDiv = 0, that is fDelta[0][0][0].
            // When valDiv = 0 & hueDiv = 0 & satDiv = 255, that is fDelta[0][0][255].
            if (hueDiv >= fHueDivisions || satDiv >= fSatDivisions || valDiv >= fValDivisions)
            {
                throw new ArgumentOutOfRangeException("get_member_of_invalide_obj");
            }
            // Reads one 12-byte delta at byte offset index * sizeof(HSBModify), computed in uint
            // and then converted to int. Example: with 6 hue and 4 sat divisions, (hue 2, sat 3,
            // val 0) is index 11 at offset 132.
            return *(HSBModify*)(IntPtr.Add(fDeltas, Convert.ToInt32((valDiv * fValStep + hueDiv * fHueStep + satDiv) * sizeof(HSBModify))));
        }

        /// <summary>
        /// Specifies the modification applied to a given hue, saturation, and value division.
        /// Used when building or modifying a hue/sat/val map.
        /// </summary>
        public unsafe void SetDelta(uint hueDiv, uint satDiv, uint valDiv, HSBModify modify)
        {
            if (IsInvalid)
                throw new InvalidOperationException("get_member_of_invalide_obj");
            // b = valDiv * fHueDivisions * fSatDivisions + hueDiv * fSatDivisions + satDiv
            // fDelta[valDiv][hueDiv][satDiv]; 
            if (hueDiv >= fHueDivisions || satDiv >= fSatDivisions || valDiv >= fValDivisions)
            {
                throw new ArgumentOutOfRangeException("get_member_of_invalide_obj");
            }
            uint b = valDiv * fValStep + hueDiv * fHueStep + satDiv;
            // Entries in saturation column 0 are always stored with value scale 1, whatever the
            // caller passes. A pixel with saturation 0 reads only this column, so it gets value
            // scale 1 from entries written here.
            if (satDiv == 0 && modify.fValScale != 1)
            {
                modify.fValScale = 1;
            }
            *((HSBModify*)(fDeltas + Convert.ToInt32(b * sizeof(HSBModify)))) = modify;

            // Only a write to saturation column 1 goes on to touch column 0.
            if (satDiv != 1) return;

            // A column 0 entry not yet written still holds the zeroed value scale 0, so a write to
            // column 1 fills it with this hue shift and saturation scale and a value scale of 1.
            // Entries already set through SetDelta have value scale 1 and are left alone.
            HSBModify temp = GetDelta(hueDiv, 0, valDiv);
            if (temp.fValScale != 1)
            {
                temp.fHueShift = modify.fHueShift;
                temp.fSatScale = modify.fSatScale;
                temp.fValScale = 1;
                // The recursive call writes column 0 and stops at the satDiv != 1 check, so the
                // recursion goes only one level deep.
                SetDelta(hueDiv, 0, valDiv, temp);
            }
        }


        /// <summary>
        /// Total number of deltas in this map.
        /// </summary>
        public uint DeltasCount
        {
            // Becomes zero once the handle has been released, because ReleaseHandle clears the
            // dimensions.
            get => fValDivisions * fHueDivisions * fSatDivisions;
        }


        /// <summary>
        /// Returns a new map that the caller owns. A weight1 of 1 or more copies map1, and 0 or
        /// less copies map2, without checking sizes or the other map. Between those values, both
        /// maps must be valid and have identical dimensions, and each delta becomes weight1 * map1
        /// + (1 - weight1) * map2.
        /// </summary>
        public static unsafe dng_hue_sat_map Interpolate(dng_hue_sat_map map1, dng_hue_sat_map map2, double weight1)
        {
            if (weight1 >= 1.0)
            {
                if (map1.IsInvalid) throw new NullReferenceException("map1_is_invalid");
                return new dng_hue_sat_map(map1);
            }
            if (weight1 <= 0.0)
            {
                if (map2.IsInvalid) throw new NullReferenceException("map2_is_invalid");
                return new dng_hue_sat_map(map2);
            }
            if (map1.IsInvalid || map2.IsInvalid) throw new NullReferenceException("one_of_maps_is_invalid");
            if (map1.fHueDivisions != map2.fHueDivisions ||
                map1.fSatDivisions != map2.fSatDivisions ||
                map1.fValDivisions != map2.fValDivisions)
                throw new ArgumentOutOfRangeException("both_maps_must_be_of_the_same_size");
            // The result starts zeroed, and the loop below overwrites every element.
            dng_hue_sat_map result = new dng_hue_sat_map(map1.fHueDivisions, map1.fSatDivisions, map1.fValDivisions);

            // This alias lets us access the delta table as a 3-D array when it is actually a 1-D array.
            HSBModify* maps1 = (HSBModify*)map1.fDeltas;
            HSBModify* maps2 = (HSBModify*)map2.fDeltas;
            HSBModify* results = (HSBModify*)result.fDeltas;
            float w_1 = (float)weight1;
            float weight2 = 1 - w_1;

            uint count = map1.DeltasCount;
            for (uint i = 0; i < count; ++i)
            {
                // Same linear blend as the two lines below, written as an offset from map2.
                // Example: weight1 0.25 with hue shifts 40 and 0 gives 0 + 40 * 0.25 = 10.
                results[i].fHueShift = maps2[i].fHueShift + (maps1[i].fHueShift - maps2[i].fHueShift) * w_1;
                results[i].fSatScale = w_1 * maps1[i].fSatScale + weight2 * maps2[i].fSatScale;
                results[i].fValScale = w_1 * maps1[i].fValScale + weight2 * maps2[i].fValScale;
            }
            return result;
        }
        /// <summary>
        /// Rewrites in place the pixels of rect in a buffer of four floats per pixel, with srcStep
        /// bytes between rows; RGB is expected in [0, 1] and the fourth channel is kept. The tables
        /// take effect only when both are given: the 3-D path encodes value before the lookup, and
        /// both paths decode value after scaling.
        /// </summary>
        public unsafe void Apply_32f_C4R(IntPtr src, int srcStep, Int32Rect rect, dng_1d_table encodeTable = null, dng_1d_table decodeTable = null)
        {
            // Byte offset of the rectangle's top-left pixel: rect.Y rows of srcStep bytes plus
            // rect.X pixels of 16 bytes.
            int rPosStep = rect.Y * srcStep + rect.X * 4 * sizeof(float);
            src += rPosStep;
            uint numHueDivs = fHueDivisions;
            uint numSatDivs = fSatDivisions;
            uint numValDivs = fValDivisions;
            // Maps hue from [0, 6) onto [0, fHueDivisions); with 6 divisions, one hue unit is one
            // division. With fewer than 2 divisions, every pixel uses hue entry 0.
            float hScale = (numHueDivs < 2) ? 0.0f : numHueDivs * (1.0f / 6.0f);
            // Saturation and value in [0, 1] span the grid from the first division to the last, so
            // with 4 saturation divisions s = 0.5 lands at 1.5.
            float sScale = (int)(numSatDivs - 1);
            float vScale = (int)(numValDivs - 1);
            int lastHueDiv = (int)numHueDivs - 1;
            // The lower index of each saturation and value pair is capped one below the last
            // division, so index + 1 stays inside the table. With 4 divisions and s = 1, sIndex0
            // is 2 and sd is 1.
            int lastSatDiv = (int)numSatDivs - 2;
            int lastValDiv = (int)numValDivs - 2;
            bool preserveBlack = !((encodeTable == null) || (decodeTable == null));
            var rgbRow_ptr_f32 = (float4*)src;
            uint stepCol = numSatDivs;
            uint stepPage = numHueDivs * stepCol;
            // After each row, row is incremented first and the pointer is then rebuilt from src
            // plus row * srcStep, so any bytes between rows are skipped.
            for (int row = 0; row < rect.Height; row++, rgbRow_ptr_f32 = (float4*)(src + row * srcStep))
            {
                for (uint rgbCol = 0; rgbCol < rect.Width; rgbCol++)
                {
                    float r = (*rgbRow_ptr_f32).X;
                    float g = (*rgbRow_ptr_f32).Y;
                    float b = (*rgbRow_ptr_f32).Z;
                    float h, s, v;
                    RGBtoHSV(r, g, b, out h, out s, out v);
                    float origV = v;
                    float hd, sd, vd;
                    float hueShift, satScale, valScale;
                    if (numValDivs < 2)
                    {
                        // Single value page: bilinear lookup over hue and saturation only.
                        float hueDiv = h * hScale;
                        double satDiv = (double)s * sScale;
                        int hIndex0 = (int)hueDiv;
                        int sIndex0 = Math.Min((int)satDiv, lastSatDiv);
                        int hIndex1 = hIndex0 + 1;
                        // The last hue division pairs with division 0 because hue is circular.
                        // Example: 6 divisions and h = 5.5 give hIndex0 5, hIndex1 0 and hd 0.5,
                        // blending entries 5 and 0 equally.
                        if (hIndex0 >= lastHueDiv)
                        {
                            hIndex0 = lastHueDiv;
                            hIndex1 = 0;      // Wrap hue.
                        }
                        hd = hueDiv - hIndex0;  // Hue distance
                        sd = (float)satDiv - sIndex0;  // Sat distance
                        double oneMinusHd = 1.0 - hd; // One minus Hue Distance
                        float oneMinusSd = 1.0f - sd; // One minus Sat Distance

                        HSBModify* dm = (HSBModify*)(fDeltas + Convert.ToInt32(hIndex0 * stepCol * sizeof(HSBModify))) + sIndex0;
                        // dn is dm moved by (hIndex1 - hIndex0) hue rows. After the wrap this
                        // difference is negative and steps back to hue row 0 in the same
                        // saturation column.
                        HSBModify* dn = (HSBModify*)((IntPtr)dm + Convert.ToInt32((hIndex1 - hIndex0) * stepCol * sizeof(HSBModify)));

                        // First blend across hue at saturation sIndex0; the next three lines do
                        // the same at sIndex0 + 1, reached through dm + 1 and dn + 1.
                        float hueShift0 = (float)(oneMinusHd * ((*dm).fHueShift) + hd * ((*dn).fHueShift));
                        float satScale0 = (float)(oneMinusHd * ((*dm).fSatScale) + hd * ((*dn).fSatScale));
                        float valScale0 = (float)(oneMinusHd * ((*dm).fValScale) + hd * ((*dn).fValScale));

                        HSBModify* dm_plus1 = dm + 1;
                        HSBModify* dn_plus1 = dn + 1;

                        float hueShift1 = (float)(oneMinusHd * ((*dm_plus1).fHueShift) + hd * ((*dn_plus1).fHueShift));
                        float satScale1 = (float)(oneMinusHd * ((*dm_plus1).fSatScale) + hd * ((*dn_plus1).fSatScale));
                        float valScale1 = (float)(oneMinusHd * ((*dm_plus1).fValScale) + hd * ((*dn_plus1).fValScale));

                        // The two hue blends are then combined across saturation by sd.
                        hueShift = (float)(oneMinusSd * hueShift0 + sd * hueShift1);
                        satScale = (float)(oneMinusSd * satScale0 + sd * satScale1);
                        valScale = (float)(oneMinusSd * valScale0 + sd * valScale1);
                    }
                    else  // if(fValDivisions >= 2)
                    {
                        // Value passes through Saturate and the encode table before it selects the
                        // value page, and this encoded value is also what valScale multiplies
                        // later.
                        if (preserveBlack)
                            origV = encodeTable.Interpolate(v.Saturate());
                        float hueDiv = h * hScale;
                        float satDiv = (float)(s * sScale);
                        double valDiv = (double)origV * vScale;
                        int hIndex0 = (int)hueDiv;
                        int sIndex0 = (int)satDiv;
                        int vIndex0 = (int)valDiv;
                        hIndex0 = Math.Min(hIndex0, lastHueDiv);
                        sIndex0 = Math.Min(sIndex0, lastSatDiv);
                        vIndex0 = Math.Min(vIndex0, lastValDiv);
                        int hIndex1 = hIndex0 + 1;
                        if (hIndex0 >= lastHueDiv)
                        {
                            hIndex0 = lastHueDiv;
                            hIndex1 = 0;      // Wrap hue.
                        }
                        hd = hueDiv - hIndex0;  // Hue distance
                        sd = (float)satDiv - sIndex0;  // Sat distance 
                        vd = (float)valDiv - vIndex0;  // Val distance

                        HSBModify* dm = (HSBModify*)(fDeltas + Convert.ToInt32((vIndex0 * stepPage + hIndex0 * stepCol + sIndex0) * sizeof(HSBModify)));
                        HSBModify* dn = (HSBModify*)((IntPtr)dm + Convert.ToInt32((hIndex1 - hIndex0) * stepCol * sizeof(HSBModify)));
                        // dp and dq are dm and dn one value page higher, at vIndex0 + 1.
                        HSBModify* dp = (HSBModify*)((IntPtr)dm + Convert.ToInt32(stepPage * sizeof(HSBModify)));
                        HSBModify* dq = (HSBModify*)((IntPtr)dn + Convert.ToInt32(stepPage * sizeof(HSBModify)));

                        float oneMinusHd = 1.0f - hd;
                        double oneMinusSd = 1.0 - sd;
                        double oneMinusVd = 1.0 - vd;

                        // Blends over hue and value at saturation sIndex0 through dm, dn, dp and
                        // dq, then again at sIndex0 + 1 after all four pointers advance, then
                        // across saturation below.
                        float hueShift0 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fHueShift) + hd * ((*dn).fHueShift)) + vd * (oneMinusHd * ((*dp).fHueShift) + hd * ((*dq).fHueShift)));
                        float satScale0 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fSatScale) + hd * ((*dn).fSatScale)) + vd * (oneMinusHd * ((*dp).fSatScale) + hd * ((*dq).fSatScale)));
                        float valScale0 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fValScale) + hd * ((*dn).fValScale)) + vd * (oneMinusHd * ((*dp).fValScale) + hd * ((*dq).fValScale)));
                        dm += 1;
                        dn += 1;
                        dp += 1;
                        dq += 1;
                        float hueShift1 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fHueShift) + hd * ((*dn).fHueShift)) + vd * (oneMinusHd * ((*dp).fHueShift) + hd * ((*dq).fHueShift)));
                        float satScale1 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fSatScale) + hd * ((*dn).fSatScale)) + vd * (oneMinusHd * ((*dp).fSatScale) + hd * ((*dq).fSatScale)));
                        float valScale1 = (float)(oneMinusVd * (oneMinusHd * ((*dm).fValScale) + hd * ((*dn).fValScale)) + vd * (oneMinusHd * ((*dp).fValScale) + hd * ((*dq).fValScale)));
                        hueShift = (float)(oneMinusSd * hueShift0 + sd * hueShift1);
                        satScale = (float)(oneMinusSd * satScale0 + sd * satScale1);
                        valScale = (float)(oneMinusSd * valScale0 + sd * valScale1);
                    }
                    // Hue shift is in degrees and one hue unit is 60 degrees, so a 30-degree shift
                    // adds 0.5; HSVtoRGB wraps the result back into [0, 6).
                    float deltaH_by_3 = hueShift * (1.0f / 60.0f);

                    h += deltaH_by_3;
                    // Saturation is scaled and then capped at 1.
                    s *= satScale;
                    s = @Math.Min(s, 1.0f);
                    // valScale multiplies origV, which is the encoded value in the 3-D path with
                    // both tables and v itself otherwise. The product goes through Saturate and,
                    // when both tables are given, through the decode table.
                    float x = origV * valScale;
                    float w = x.Saturate();
                    v = preserveBlack ? decodeTable.Interpolate(w) : w;

                    HSVtoRGB(h, s, v, out r, out g, out b);
                    // The fourth channel is written back unchanged, and the pointer advances one
                    // pixel.
                    float alpha = (*rgbRow_ptr_f32).W;
                    *rgbRow_ptr_f32++ = new float4(r, g, b, alpha);
                }
            }
        }
        /// <summary>
        /// Hexcone RGB to HSV conversion with hue in units of 60 degrees. Example: (1, 0.5, 0)
        /// gives v 1, m 1, h 0.5 and s 1.
        /// </summary>
        private void RGBtoHSV(float r, float g, float b, out float h, out float s, out float v)
        {
            /*Convert rgb to HSV
             * Assume r, g, and b are contained in the set [0, 1] and
             * return h in the set [0, 6), s and v in the set [0, 1].*/
            v = (float)@Math.Max(r, Math.Max(g, b)); //Maximum
            // m holds the maximum minus the minimum channel.
            float m = (float)(v - @Math.Min(r, Math.Min(g, b))); //Minimum

            // Equal r, g and b give m 0, so every grey, not only black, gets h and s of 0.
            if (m > 0.0f)//not black
            {
                if (r == v)
                {
                    h = (g - b) / m;//normalize the value. //[-1,1]
                    if (h < 0.0f)
                        h += 6.0f;
                }
                else if (g == v)
                    h = 2.0f + (b - r) / m; //[1,3]
                else
                    h = 4.0f + (r - g) / m;//[3,5]
                // m > 0 implies v > 0, so this division has a nonzero divisor.
                s = m / v; //[0, 1]
            }
            else
            {
                /*if r = g = b = 0 then s = 0,  h is undefined */
                h = s = 0.0f;
            }
        }
        /// <summary>
        /// Inverse of RGBtoHSV: h is wrapped once by 6, its integer part picks the sector, and the
        /// fraction f interpolates within it. Example: h 0.5, s 1, v 1 gives i 0, f 0.5, p 0, t 0.5
        /// and rgb (1, 0.5, 0).
        /// </summary>
        private void HSVtoRGB(float h, float s, float v, out float r, out float g, out float b)
        {
            /* Convert HSV to RGB.
             * Assume h is contained in the set [0, 6), s and v in the set [0, 1] and
             * return red, g, and b in the set [0, 1].

             * Returns r, g, and b in the set [0, 1].*/
            if (s > 0.0f)//not black
            {
                if (h < 0)
                    h += 6.0f;
                if (h >= 6)
                    h -= 6.0f;
                int i = (int)h;
                float f = h - i;
                float p = (float)(v * (1.0f - s));
                float q = (float)(v * (1.0f - s * f));
                float t = (float)(v * (1.0f - s * (1.0f - f)));

                switch (i)
                {
                    // default handles sector 0, and also any i outside 1 to 5, such as an h still
                    // outside [0, 6) after one wrap.
                    default:
                        r = v;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }
            else
            {
                /*achromatic (grey)*/
                r = v;
                g = v;
                b = v;
            }
        }

        /// <summary>
        /// One table element of three floats, 12 bytes, which the byte counts and offsets above
        /// assume.
        /// </summary>
        public struct HSBModify
        {
            public float fHueShift;     // Degrees
            /// <summary>
            /// Multiplies saturation; Apply_32f_C4R caps the product at 1.
            /// </summary>
            public float fSatScale;
            /// <summary>
            /// Multiplies value; entries in saturation column 0 are stored with 1.
            /// </summary>
            public float fValScale;

            public HSBModify(float h, float s, float v)
            {
                fHueShift = h;
                fSatScale = s;
                fValScale = v;
            }
        }

    }
}
