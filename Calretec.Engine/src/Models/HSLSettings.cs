/*
 * Holds the per-colour hue, saturation and luminance adjustments and the black-and-white lightness
 * values as observable settings that can be saved as JSON, and turns them into lookup tables for
 * rendering. Six editable hue stops mark where each colour band begins. EvalIndex and Eval place a
 * hue between two stops, ramping across Smoothness degrees after each stop. GetHueSatMap builds a
 * hue/saturation map by interpolating key values around the hue circle with RadialLerp. The
 * Get*Table methods pass the unwrapped stops, an adjusted smoothness and the per-colour values to
 * BlackAndWhiteSettings helpers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Calretec.Core.MVVM;
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class HSLSettings : SettingsBase
    {
        /// <summary>
        /// Start hue in degrees of each band, in the red, yellow, green, cyan, blue, magenta order
        /// that the per-colour arrays below follow; EvalIndex's band search expects them ascending
        /// within one turn.
        /// </summary>
        private double[] hueStops = { -13.0, 36.0, 76.0, 166.0, 222.0, 278.0 };
        /// <summary>
        /// Width in degrees of the blend zone next to each stop in EvalIndex; the table builders
        /// first pass it through BlackAndWhiteSettings.GoodSmoothness.
        /// </summary>
        private double smoothness = 5.0;
        private dng_1d_table hueTable;
        private dng_1d_table satTable;
        private dng_1d_table lumTable;
        private dng_hue_sat_map currentHsm;
        private HSLMode mode;
        private double hue;
        private double hueRed;
        private double hueYellow;
        private double hueGreen;
        private double hueCyan;
        private double hueBlue;
        private double hueMagenta;
        private double saturationRed;
        private double saturationYellow;
        private double saturationGreen;
        private double saturationCyan;
        private double saturationBlue;
        private double saturationMagenta;
        private double luminanceRed;
        private double luminanceYellow;
        private double luminanceGreen;
        private double luminanceCyan;
        private double luminanceBlue;
        private double luminanceMagenta;
        private double red;
        private double yellow;
        private double green;
        private double cyan;
        private double blue;
        private double magenta;
        /// <summary>
        /// -1 means no band mask is shown; any other value makes IsIdentity false and is handed to
        /// ShowMask by GetMaskTable.
        /// </summary>
        private int showMaskIndex = -1;

        public HSLSettings()
        {
        }

        /// <summary>
        /// Black-and-white mode and an active mask preview always count as a change; otherwise the
        /// result is identity only when Hue and all eighteen per-colour hue, saturation and
        /// luminance values are zero. Red through Magenta are not checked, because they only feed
        /// the black-and-white table and that mode has already returned false.
        /// </summary>
        public override bool IsIdentity { 
            get {
                if (Mode == HSLMode.BlackAndWhite)
                    return false;
                
                if (ShowMaskIndex != -1)
                    return false;

                return (Hue.IsZero() && HueRed.IsZero() && HueYellow.IsZero() && HueGreen.IsZero() && HueCyan.IsZero() && HueBlue.IsZero() && HueMagenta.IsZero()
                    && SaturationRed.IsZero() && SaturationYellow.IsZero() && SaturationGreen.IsZero() && SaturationCyan.IsZero() && SaturationBlue.IsZero() && SaturationMagenta.IsZero()
                    && LuminanceRed.IsZero() && LuminanceYellow.IsZero() && LuminanceGreen.IsZero() && LuminanceCyan.IsZero() && LuminanceBlue.IsZero() && LuminanceMagenta.IsZero()
                );
            } 
        }

        /// <summary>
        /// StringEnumConverter writes the mode as its name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public HSLMode Mode
        {
            get { return mode; }
            set { SetAndRaisePropertyChanged(ref mode, value); }
        }

        /// <summary>
        /// Splits the fractional band index into the two neighbouring stops and their weights, with
        /// s + t = 1. For example, an index of 5.6 gives key0 5, t 0.6, s 0.4 and key1 wrapping to
        /// 0.
        /// </summary>
        public void Eval(double hue, out int key0, out double s, out int key1, out double t)
        {
            var index = EvalIndex(hue);
            key0 = (int)index;
            t = index - key0;
            s = 1.0 - t;
            key1 = (key0 + 1) % HueStops.Length;
        }

        /// <summary>
        /// Maps a hue to a fractional band index: a whole number on each band's plateau, and a
        /// value rising from the previous band toward this one over the first smoothness degrees
        /// after each stop.
        /// </summary>
        public double EvalIndex(double hue)
        {
            // The band search below relies on hue lying in the window from the first stop to one
            // turn past it.
            hue = MathHelper.Range(hue, hueStops[0], hueStops[0] + 360);

            for (int i = 0; i < hueStops.Length; i++)
            {
                // For the last stop, next wraps to 0 and the end moves up one turn, so the magenta
                // band runs up to red's stop plus 360.
                int next = ((i + 1) % hueStops.Length);
                double end = hueStops[next] + (next == 0 ? 360.0 : 0.0);
                if (hue >= hueStops[i] && hue < end)
                {
                    // Entry ramp. With the default stops and smoothness 5, hue 40 lies in band 1
                    // and returns 0 + 4/5 = 0.8. Hue -10 lies in band 0 and wraps back to 5 + 3/5
                    // = 5.6.
                    if (hue < (hueStops[i] + smoothness))
                    {
                        return ((i - 1 + hueStops.Length) % hueStops.Length) + (hue - hueStops[i]) / smoothness;
                    }
                    else if (hue < (end - smoothness))
                    {
                        // Plateau: the hue is at least smoothness away from both ends of its band,
                        // so, for example, hue 100 returns exactly 2.
                        return i;
                    }
                    else
                    {
                        // Last smoothness degrees before the next stop. The result holds at i
                        // so it meets the next band's entry ramp, which carries it on to i + 1.
                        double t = (hue - (end - smoothness)) / smoothness;
                        return i;
                    }
                }
            }
            // Reached only when no band contains the hue, for example when the stops are not in
            // ascending order.
            return 0.0;
        }

        public double[] HueStops
        {
            // Returns the live array, so writing its elements directly raises no change
            // notification.
            get { return hueStops; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref hueStops, value))
                    return;

                for (int i = 1; i < hueStops.Length; i++)
                {
                    
                }
            }
        }

        public double Hue
        {
            get { return hue; }
            set { SetAndRaisePropertyChanged(ref hue, value); }
        }

        public double Smoothness
        {
            get { return smoothness; }
            set { SetAndRaisePropertyChanged(ref smoothness, value); }
        }

        /// <summary>
        /// Per-colour hue shift; GetHueSatMap multiplies it by 30, so 1.0 becomes a shift of 30 in
        /// the map.
        /// </summary>
        public double HueRed
        {
            get { return hueRed; }
            set { SetAndRaisePropertyChanged(ref hueRed, value); }
        }

        public double HueYellow
        {
            get { return hueYellow; }
            set { SetAndRaisePropertyChanged(ref hueYellow, value); }
        }

        public double HueGreen
        {
            get { return hueGreen; }
            set { SetAndRaisePropertyChanged(ref hueGreen, value); }
        }

        public double HueCyan
        {
            get { return hueCyan; }
            set { SetAndRaisePropertyChanged(ref hueCyan, value); }
        }

        public double HueBlue
        {
            get { return hueBlue; }
            set { SetAndRaisePropertyChanged(ref hueBlue, value); }
        }

        public double HueMagenta
        {
            get { return hueMagenta; }
            set { SetAndRaisePropertyChanged(ref hueMagenta, value); }
        }

        /// <summary>
        /// Per-colour saturation offset. GetHueSatMap and GetSaturationTable add 1 to it, so 0
        /// keeps a scale of 1 and -1 gives 0.
        /// </summary>
        public double SaturationRed
        {
            get { return saturationRed; }
            set { SetAndRaisePropertyChanged(ref saturationRed, value); }
        }

        public double SaturationYellow
        {
            get { return saturationYellow; }
            set { SetAndRaisePropertyChanged(ref saturationYellow, value); }
        }

        public double SaturationGreen
        {
            get { return saturationGreen; }
            set { SetAndRaisePropertyChanged(ref saturationGreen, value); }
        }

        public double SaturationCyan
        {
            get { return saturationCyan; }
            set { SetAndRaisePropertyChanged(ref saturationCyan, value); }
        }

        public double SaturationBlue
        {
            get { return saturationBlue; }
            set { SetAndRaisePropertyChanged(ref saturationBlue, value); }
        }

        public double SaturationMagenta
        {
            get { return saturationMagenta; }
            set { SetAndRaisePropertyChanged(ref saturationMagenta, value); }
        }

        /// <summary>
        /// Per-colour luminance in powers of two: GetHueSatMap uses 2^value, so 1 doubles and -1
        /// halves.
        /// </summary>
        public double LuminanceRed
        {
            get { return luminanceRed; }
            set { SetAndRaisePropertyChanged(ref luminanceRed, value); }
        }

        public double LuminanceYellow
        {
            get { return luminanceYellow; }
            set { SetAndRaisePropertyChanged(ref luminanceYellow, value); }
        }

        public double LuminanceGreen
        {
            get { return luminanceGreen; }
            set { SetAndRaisePropertyChanged(ref luminanceGreen, value); }
        }

        public double LuminanceCyan
        {
            get { return luminanceCyan; }
            set { SetAndRaisePropertyChanged(ref luminanceCyan, value); }
        }

        public double LuminanceBlue
        {
            get { return luminanceBlue; }
            set { SetAndRaisePropertyChanged(ref luminanceBlue, value); }
        }

        public double LuminanceMagenta
        {
            get { return luminanceMagenta; }
            set { SetAndRaisePropertyChanged(ref luminanceMagenta, value); }
        }
        /// <summary>
        /// Black-and-white lightness per colour, read in this class only by GetBlackAndWhiteTable.
        /// </summary>
        public double Red
        {
            get { return red; }
            set { SetAndRaisePropertyChanged(ref red, value); }
        }

        public double Yellow
        {
            get { return yellow; }
            set { SetAndRaisePropertyChanged(ref yellow, value); }
        }

        public double Green
        {
            get { return green; }
            set { SetAndRaisePropertyChanged(ref green, value); }
        }

        public double Cyan
        {
            get { return cyan; }
            set { SetAndRaisePropertyChanged(ref cyan, value); }
        }

        public double Blue
        {
            get { return blue; }
            set { SetAndRaisePropertyChanged(ref blue, value); }
        }

        public double Magenta
        {
            get { return magenta; }
            set { SetAndRaisePropertyChanged(ref magenta, value); }
        }

        /// <summary>
        /// The mask preview is a transient view state, so it is left out of the saved JSON.
        /// </summary>
        [JsonIgnore]
        public int ShowMaskIndex
        {
            get { return showMaskIndex; }
            set { SetAndRaisePropertyChanged(ref showMaskIndex, value); }
        }

        /// <summary>
        /// Piecewise-linear lookup on a circle. It needs ascending keys whose last key lies a full
        /// turn past the first.
        /// </summary>
        private float3 RadialLerp(IList<double> keys, IList<float3> values, double hue)
        {
            // Shifts hue by whole turns into the range starting at keys[0]; with keys[0] = -18,
            // hue 350 becomes 350 - 360 = -10.
            hue -= 360.0 * Math.Floor((hue - keys[0]) / 360.0);

            // Linear search for the bracketing pair; the closing key appended by the caller keeps
            // first + 1 within the list.
            int first = 0;
            while (hue > keys[first + 1]) first++;
            int second = first + 1;
        
            // Values that are close to a key return that key's value directly.
            if (hue.IsClose(keys[first]))
                return values[first];
            if (hue.IsClose(keys[second]))
                return values[second];
        
            var t = (hue - keys[first]) / (keys[second] - keys[first]);
            return values[first].Lerp(values[second], (float)t);
        }

        /// <summary>
        /// Samples one key value per hue division and stores it as a hue shift, a saturation scale
        /// and a luminance scale.
        /// </summary>
        public dng_hue_sat_map GetHueSatMap()
        {
            var baseHueSat = new float[] {
                    30 * (float)HueRed,
                    30 * (float)HueYellow,
                    30 * (float)HueGreen,
                    30 * (float)HueCyan,
                    30 * (float)HueBlue,
                    30 * (float)HueMagenta
            };

            var baseSaturation = new float[] {
                    (float)SaturationRed,
                    (float)SaturationYellow,
                    (float)SaturationGreen,
                    (float)SaturationCyan,
                    (float)SaturationBlue,
                    (float)SaturationMagenta
            };

            var baseLuminance = new float[] {
                    (float)LuminanceRed,
                    (float)LuminanceYellow,
                    (float)LuminanceGreen,
                    (float)LuminanceCyan,
                    (float)LuminanceBlue,
                    (float)LuminanceMagenta
            };

            var keys = new List<double>();
            var values = new List<float3>();

            var hueStops = BlackAndWhiteSettings.Unwrap(HueStops);
            var smoothness = BlackAndWhiteSettings.GoodSmoothness(Smoothness, hueStops);

            var count = hueStops.Length;
            // Each stop adds two keys smoothness degrees either side of it. Below the stop the key
            // holds the previous colour's value, above it this colour's value. A colour therefore
            // stays flat from its stop plus smoothness to the next stop minus smoothness, and
            // ramps linearly across each stop. Stop 0 blends from magenta (last = 5) into red.
            for (var i = 0; i < count; i++)
            {
                var first = i % count;
                var last = ((i - 1 + count) % count);
                
                keys.Add(hueStops[first] - smoothness);
                keys.Add(hueStops[first] + smoothness);
                values.Add(new float3(baseHueSat[last], (float)(1.0 + baseSaturation[last]), (float)Math.Pow(2, baseLuminance[last])));
                values.Add(new float3(baseHueSat[first], (float)(1.0 + baseSaturation[first]), (float)Math.Pow(2, baseLuminance[first])));
            }

            // Closes the ring with a key just over one turn past the first, carrying the first
            // value, so RadialLerp can always find a bracketing pair.
            keys.Add(keys[0] + 360.000091552734);
            values.Add(values[0]);

            var hsm = new dng_hue_sat_map(360, 2, 1);

            // x0 spans 0 to 360 inclusive, because the divisor is one less than the division
            // count; with 360 divisions, b = 180 samples 180 * 360 / 359 ≈ 180.5.
            for (uint b = 0; b < hsm.fHueDivisions; b++)
            {
                float x0 = (float)b * 360 / (float)(hsm.fHueDivisions - 1);
                
                var value = RadialLerp(keys, values, x0);

                hsm.SetDelta (b, 
                    1, 
                    0,
                    new dng_hue_sat_map.HSBModify (
				        value.X, value.Y, value.Z));
            }

            return hsm;
        }


        /// <summary>
        /// Uses six fixed stops 60 degrees apart with a blend width of 30, ignoring HueStops and
        /// Smoothness.
        /// </summary>
        public dng_1d_table GetBlackAndWhiteTable(double baseLuminosity, bool hasMask)
        {
            var hueStops = new double[] { -30, 30, 90, 150, 210, 270 };
            var baseLightness = new double[] {
				Red,
				Yellow,
				Green,
				Cyan,
				Blue,
				Magenta };

            // Without a mask the result is bounded to [-1, 1]; with a mask the bounds widen to the
            // float range and the final flag is cleared.
            return BlackAndWhiteSettings.GetTable(hueStops, baseLightness, 30,
                baseLuminosity, hasMask ? float.MinValue : -1.0, hasMask ? float.MaxValue : 1.0, !hasMask);
        }

        /// <summary>
        /// Hue values are passed with float-range bounds in both cases.
        /// </summary>
        public dng_1d_table GetHueTable(double baseHue)
        {
            var hueStops = BlackAndWhiteSettings.Unwrap(HueStops);
            var smoothness = BlackAndWhiteSettings.GoodSmoothness(Smoothness, hueStops);

            var baseValues = new double[] {
			    HueRed,
				HueYellow,
				HueGreen,
				HueCyan,
				HueBlue,
				HueMagenta};

            return BlackAndWhiteSettings.GetTable(hueStops, baseValues,
                smoothness, baseHue, float.MinValue, float.MaxValue, false);
        }

        public dng_1d_table GetSaturationTable(double baseSaturation, bool hasMask)
        {
            var hueStops = BlackAndWhiteSettings.Unwrap(HueStops);
            var smoothness = BlackAndWhiteSettings.GoodSmoothness(Smoothness, hueStops);

            var baseValues = new double[] {
			    SaturationRed,
				SaturationYellow,
				SaturationGreen,
				SaturationCyan,
				SaturationBlue,
				SaturationMagenta};

            // The base is offset by 1 to match the saturation scale. Without a mask it is bounded
            // to [0, 2].
            return BlackAndWhiteSettings.GetTable(hueStops, baseValues,
                smoothness, 1.0 + baseSaturation, hasMask ? float.MinValue : 0.0, hasMask ? float.MaxValue : 2.0, false);
        }

        public dng_1d_table GetLuminosityTable(double baseLuminosity, bool hasMask)
        {
            var hueStops = BlackAndWhiteSettings.Unwrap(HueStops);
            var smoothness = BlackAndWhiteSettings.GoodSmoothness(Smoothness, hueStops);

            var baseValues = new double[] {
			    LuminanceRed,
				LuminanceYellow,
				LuminanceGreen,
				LuminanceCyan,
				LuminanceBlue,
				LuminanceMagenta};

            // Same bounds and flag handling as GetBlackAndWhiteTable, but over the editable stops
            // and smoothness.
            return BlackAndWhiteSettings.GetTable(hueStops, baseValues,
                smoothness, baseLuminosity, hasMask ? float.MinValue : -1.0, hasMask ? float.MaxValue : 1.0, !hasMask);
        }

        /// <summary>
        /// Builds a table that highlights the band selected by ShowMaskIndex.
        /// </summary>
        public dng_1d_table GetMaskTable()
        {
            var hueStops = BlackAndWhiteSettings.Unwrap(HueStops);
            var smoothness = BlackAndWhiteSettings.GoodSmoothness(Smoothness, hueStops);
            
            return BlackAndWhiteSettings.ShowMask(hueStops, ShowMaskIndex, smoothness);
        }
    }
}
