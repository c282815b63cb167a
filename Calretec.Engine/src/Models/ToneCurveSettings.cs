/*
 * Holds a master tone curve and red, green and blue curves as control points in a 0–255 range, and
 * turns them into lookup data for image processing. Two kinds of output are built lazily and
 * cached: float lookup tables, made by resampling a curve through ToneCurve into 256 normalized
 * points and sampling those with a 2.2 gamma, and dng_1d_table objects built from the points
 * scaled to 0–1. Setting a point list drops the caches that depend on it, and asking for a
 * different sample count also forces a rebuild.
 */
using Calretec.Controls;
using Calretec.Imaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Calretec.Engine.Models
{
    public class ToneCurveSettings : SettingsBase
    {
        //CurveSettings
        private List<Point> _masterPoints = new();
        private List<Point> _redPoints = new();
        private List<Point> _greenPoints = new();
        private List<Point> _bluePoints = new();

        //LutCache
        private float[]? _masterCache, _redCache, _greenCache, _blueCache;

        //Dng1dTableCache
        private dng_4d_table? _dngMixCache;
        private dng_1d_table? _dngMasterCache, _dngRedCache, _dngGreenCache, _dngBlueCache, _dngAlphaCache;

        public ToneCurveSettings() { }

        /// <summary>
        /// Resets every curve to an empty list, which counts as no adjustment, then drops the float
        /// lookup tables and the DNG tables.
        /// </summary>
        protected override void OnResetCore()
        {
            MasterPoints = new List<Point>();
            RedPoints = new List<Point>();
            GreenPoints = new List<Point>();
            BluePoints = new List<Point>();

            _greenCache = null;
            _blueCache = null;
            _redCache = null;
            _masterCache = null;

            _dngMasterCache?.Dispose();
            _dngMasterCache = null;

            _dngRedCache?.Dispose();
            _dngRedCache = null;

            _dngGreenCache?.Dispose();
            _dngGreenCache = null;

            _dngBlueCache?.Dispose();
            _dngBlueCache = null;

            _dngMixCache?.Dispose();
            _dngMixCache = null;
        }

        public override bool IsDefault
        {
            get
            {
                // With no channel affecting, the curve leaves pixels unchanged, which is why
                // IsIdentity below reuses this value.
                return !IsMasterAffecting
                    && !IsRedAffecting
                    && !IsGreenAffecting
                    && !IsBlueAffecting;
            }
        }
        public override bool IsIdentity => IsDefault;
        [JsonIgnore]
        public bool IsMasterAffecting
        {
            get
            {
                // An empty list and the two-point line (0,0)–(255,255) both mean no change. Any
                // other shape, such as three points (0,0), (128,140), (255,255), counts as
                // affecting.
                if (MasterPoints.Count == 0) return false;
                return MasterPoints.Count != 2
                    || MasterPoints[0] != new Point(0, 0)
                    || MasterPoints[1] != new Point(255, 255);
            }
        }
        [JsonIgnore]
        public bool IsRedAffecting
        {
            get
            {
                if (RedPoints.Count == 0) return false;
                return RedPoints.Count != 2
                    || RedPoints[0] != new Point(0, 0)
                    || RedPoints[1] != new Point(255, 255);
            }
        }
        [JsonIgnore]
        public bool IsGreenAffecting
        {
            get
            {
                if (GreenPoints.Count == 0) return false;
                return GreenPoints.Count != 2
                    || GreenPoints[0] != new Point(0, 0)
                    || GreenPoints[1] != new Point(255, 255);
            }
        }
        [JsonIgnore]
        public bool IsBlueAffecting
        {
            get
            {
                if (BluePoints.Count == 0) return false;
                return BluePoints.Count != 2
                    || BluePoints[0] != new Point(0, 0)
                    || BluePoints[1] != new Point(255, 255);
            }
        }
        /// <summary>
        /// Alpha is derived only from the red, green and blue curves, matching GetAlphaTable, which
        /// mixes those three tables.
        /// </summary>
        [JsonIgnore]
        public bool IsAlphaAffecting => IsRedAffecting || IsGreenAffecting || IsBlueAffecting;

        //CurveSettings
        public List<Point> MasterPoints
        {
            get { return _masterPoints; }
            set
            {
                // Caches are kept when the setter reports no change. Otherwise every float lookup
                // table is dropped, since the master curve feeds into all of them, along with the
                // master and mix DNG tables.
                if (!SetAndRaisePropertyChanged(ref _masterPoints, value)) return;

                _redCache = null;
                _masterCache = null;
                _greenCache = null;
                _blueCache = null;
                _dngMasterCache = null;
                _dngMixCache = null;
            }
        }
        public List<Point> RedPoints
        {
            get { return _redPoints; }
            set
            {
                // A red change drops the red lookup table, the red and mix DNG tables, and the
                // alpha table that is built from red.
                if (!SetAndRaisePropertyChanged(ref _redPoints, value)) return;

                _redCache = null;
                _dngMixCache = null;
                _dngRedCache = null;
                _dngAlphaCache = null;
            }
        }
        public List<Point> GreenPoints
        {
            get { return _greenPoints; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _greenPoints, value)) return;

                _greenCache = null;
                _dngMixCache = null;
                _dngGreenCache = null;
                _dngAlphaCache = null;
            }
        }
        public List<Point> BluePoints
        {
            get { return _bluePoints; }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _bluePoints, value)) return;

                _blueCache = null;
                _dngMixCache = null;
                _dngBlueCache = null;
                _dngAlphaCache = null;
            }
        }

        /// <summary>
        /// Samples evenly spaced linear inputs, raises each to 1/gamma to reach the curve's own
        /// domain, interpolates linearly between the neighbouring points, and raises the result
        /// back to gamma. Points must be sorted by X.
        /// </summary>
        private float[] GetLut(List<Point> points, int samples, bool extraEntry, double gamma)
        {
            // An empty list falls back to a straight line from (0,0) to (1,1).
            if (points.Count == 0)
                return GetLut(new List<Point>
                {
                    new (0, 0),
                    new (1, 1),
                }, samples, extraEntry, 2.2);

            var lut = new float[samples + (extraEntry ? 1 : 0)];

            // This is the input step per sample. For example, with 256 samples and the last X at
            // 1, the step is 1/255, so sample 255 lands exactly on the last point.
            var x = (float)points[^1].X / (samples - 1);
            var curIndex = 0;

            for (var i = 0; i < samples; i++)
            {
                var curX = (float)Math.Pow(i * x, 1 / gamma);

                // Inputs at or outside either end take that end point's Y, so the loop below only
                // sees values strictly inside the curve.
                if (curX <= points[0].X)
                {
                    lut[i] = (float)Math.Pow(points[0].Y, gamma);
                    continue;
                }
                if (curX >= points[^1].X)
                {
                    lut[i] = (float)Math.Pow(points[^1].Y, gamma);
                    continue;
                }

                // curIndex is kept across samples because curX grows with i. The segment search
                // therefore resumes where it last stopped instead of starting again from the first
                // point.
                while (curIndex < points.Count)
                {
                    if (curX <= points[curIndex + 1].X) break;

                    curIndex++;
                }

                var currentCoordinate = curX - points[curIndex].X;
                var totalCoordinates = points[curIndex + 1].X - points[curIndex].X;
                var coordinateRatio = currentCoordinate / totalCoordinates;

                var y = points[curIndex].Y;
                var yNext = points[curIndex + 1].Y;
                var yRange = coordinateRatio;

                lut[i] = (float)Math.Pow(MathHelper.Lerp(y, yNext, yRange), gamma);
            }

            // The extra entry gives the array samples+1 slots, with the last one repeating the
            // value before it.
            if (extraEntry)
                lut[samples] = lut[samples - 1];


            return lut;
        }
        /// <summary>
        /// Null or empty points give the identity function. Otherwise points are scaled from 0–255
        /// to 0–1 for dng_tone_curve_points.
        /// </summary>
        private dng_1d_function GetCurve(List<Point>? points)
        {
            if (points is null || points.Count == 0)
                return new dng_1d_identity();
            return new dng_tone_curve_points(points.Select(p=> new Point(p.X/255, p.Y/255)).ToArray());
        }

        public dng_1d_table GetMasterTable(int samples = 512)
        {
            // The table is rebuilt when it is missing or was built for a different sample count.
            // The old one is disposed first.
            if (_dngMasterCache == null || _dngMasterCache.Count != samples)
            {
                _dngMasterCache?.Dispose();
                _dngMasterCache = new dng_1d_table(samples);
                _dngMasterCache.Initialize(GetCurve(MasterPoints), false);
            }
            return _dngMasterCache;
        }
        public dng_1d_table GetRedTable(int samples = 512)
        {
            if (_dngRedCache == null || _dngRedCache.Count != samples)
            {
                _dngRedCache?.Dispose();
                _dngRedCache = new dng_1d_table(samples);
                _dngRedCache.Initialize(GetCurve(RedPoints), false);
            }
            return _dngRedCache;
        }
        public dng_1d_table GetGreenTable(int samples = 512)
        {
            if (_dngGreenCache == null || _dngGreenCache.Count != samples)
            {
                _dngGreenCache?.Dispose();
                _dngGreenCache = new dng_1d_table(samples);
                _dngGreenCache.Initialize(GetCurve(GreenPoints), false);
            }
            return _dngGreenCache;
        }
        public dng_1d_table GetBlueTable(int samples = 512)
        {
            if (_dngBlueCache == null || _dngBlueCache.Count != samples)
            {
                _dngBlueCache?.Dispose();
                _dngBlueCache = new dng_1d_table(samples);
                _dngBlueCache.Initialize(GetCurve(BluePoints), false);
            }
            return _dngBlueCache;
        }
        /// <summary>
        /// Mixes the red, green and blue tables entry by entry with weights 0.3, 0.59 and 0.11. For
        /// example, entries of 1, 0.5 and 0 give 0.595.
        /// </summary>
        public unsafe dng_1d_table GetAlphaTable(int samples = 512)
        {
            if (_dngAlphaCache == null || _dngAlphaCache.Count != samples)
            {
                _dngAlphaCache?.Dispose();
                _dngAlphaCache = new dng_1d_table(samples);
                // These calls ensure the three channel tables exist at the same sample count as
                // the alpha table. They may rebuild those caches.
                var r = GetRedTable(samples);
                var g = GetGreenTable(samples);
                var b = GetBlueTable(samples);

                for (int i = 0; i <= _dngAlphaCache.Count; i++)
                {
                    var rf = *((float*)r.Table + i);
                    var gf = *((float*)g.Table + i);
                    var bf = *((float*)b.Table + i);
                    var at = (float*)_dngAlphaCache.Table + i;
                    *at = rf * .3f + gf * .59f + bf * .11f;
                }
            }

            return _dngAlphaCache;
        }
        public float[] GetMasterLut(int samples, bool addExtraEntry = false)
        {
            // The cache length includes the optional extra entry, so switching addExtraEntry also
            // forces a rebuild.
            if (_masterCache == null || _masterCache.Length != samples + (addExtraEntry ? 1 : 0))
            {
                var points = GetPoints(MasterPoints);
                _masterCache = GetLut(points, samples, addExtraEntry, 2.2);
            }
            return _masterCache;
        }
        public float[] GetRedLut(int samples, bool addExtraEntry = false)
        {
            if (_redCache == null || _redCache.Length != samples + (addExtraEntry ? 1 : 0))
            {
                var points = GetPoints(RedPoints);
                _redCache = GetLut(points, samples, addExtraEntry, 2.2);
            }
            return _redCache;
        }
        public float[] GetGreenLut(int samples, bool addExtraEntry = false)
        {
            if (_greenCache == null || _greenCache.Length != samples + (addExtraEntry ? 1 : 0))
            {
                var points = GetPoints(GreenPoints);
                _greenCache = GetLut(points, samples, addExtraEntry, 2.2);
            }
            return _greenCache;
        }
        public float[] GetBlueLut(int samples, bool addExtraEntry = false)
        {
            if (_blueCache == null || _blueCache.Length != samples + (addExtraEntry ? 1 : 0))
            {
                var points = GetPoints(BluePoints);
                _blueCache = GetLut(points, samples, addExtraEntry, 2.2);
            }
            return _blueCache;
        }

        /// <summary>
        /// Gives the lookup table builder 256 points with X running i/255 from 0 to 1. Each Y is
        /// the ToneCurve value at input i, clamped to 0–255 and divided by 255. An empty list gives
        /// just the two ends of a straight line.
        /// </summary>
        public List<Point> GetPoints(List<Point> Points)
        {
            var pointsList = new List<Point>(256);

            if (Points.Count == 0)
            {
                pointsList.Add(new Point(0, 0));
                pointsList.Add(new Point(1, 1));
            }
            else
            {
                var curve = new ToneCurve(Points);

                for (var i = 0; i < 256; i++)
                {
                    var y = curve.Eval(i).Clamp(0, 255);
                    pointsList.Add(new Point(i / 255d, y / 255d));
                }
            }

            return pointsList;
        }
    }
}
