/*
 * Builds one float mask per adjustment semantic over an image region and caches it so that code
 * later in the bitmap chain can read it by pointer. When pixels are read from MaskGeneratorBitmap,
 * it collects local adjustments from the MaskedBitmapEx instances returned by GetAncestors(false).
 * It widens the requested rect by the cumulated border, unions the adjustment regions, and asks
 * its MaskHelper to cache masks over that union. Only then does it forward the read to the base
 * class. MaskHelper renders each filter model into a scratch mask and adds it into a per-semantic
 * accumulator, then stores the accumulators under the region in a map guarded by a lock.
 * GetMaskRoi searches that map, so CacheMasks has to run for a region before GetMaskRoi can return
 * true for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Chain node that fills the mask cache as a side effect of each pixel read. Its MaskHelper
    /// must be assigned before any read that finds local adjustments, because CopyPixelsCore
    /// dereferences it in that case.
    /// </summary>
    public class MaskGeneratorBitmap : ChainedBitmap
    {
        /// <summary>
        /// Leaves the luminosity source and MaskHelper null; CopyCore fills both when copying from
        /// another instance.
        /// </summary>
        protected MaskGeneratorBitmap()
            : base() { }

        /// <summary>
        /// source goes to the base chain. luminositySource is read only to build the luminosity map
        /// for curve and cluster masks. MaskHelper is not set here.
        /// </summary>
        public MaskGeneratorBitmap(
            BitmapSource source,
            BitmapSource luminositySource
            )
            : base(source)
        {
            this._luminositySource = luminositySource;
        }

        protected override void
        CopyPixelsCore(
            Int32Rect sourceRect,
            IntPtr buffer,
            Int32 bufferSize,
            Int32 stride
            )
        {
            // Each MaskedBitmapEx ancestor contributes its own adjustments. With none found,
            // localAdjustments stays empty and only the base copy runs.
            List<MaskedBitmapEx> maskedBitmaps = this.GetAncestors(false).OfType<MaskedBitmapEx>().ToList();

            // Retrieve all parameters
            List<LocalAdjustment> localAdjustments = new List<LocalAdjustment>();
            // The request is widened by CumulatedDesiredBorder on every side and clipped to the
            // bitmap's bounds. For example, a 50×50 request at (100,100) with a border of 8
            // becomes (92,92,66,66) before clipping at the image edge.
            Int32 border = this.CumulatedDesiredBorder;
            Int32Rect adjustmentRect = sourceRect.Inflate(border).Intersect(this.Bounds());
            foreach (MaskedBitmapEx maskedBitmap in maskedBitmaps)
            {
                // Adjustments are asked for the widened rect, not the raw request, so adjustments
                // that only touch the border band are still included.
                List<LocalAdjustment> bitmapLocalAdjustments = maskedBitmap.GetLocalAdjustments(adjustmentRect);
                localAdjustments.AddRange(bitmapLocalAdjustments);
            }

            // With no adjustment touching the area, nothing is cached, and GetMaskRoi finds only
            // regions cached earlier.
            if (localAdjustments.Count > 0)
            {
                // Local adjustment objects may have different regions,
                // cache the masks over the union of all of them.
                Int32Rect maskedBitmapRegion = Int32Rect.Empty;
                // Starting from Int32Rect.Empty, each Region grows the union. For example,
                // (0,0,10,10) and (20,0,10,10) give (0,0,30,10), and every mask is then built over
                // that single rect.
                foreach (LocalAdjustment localAdjustment in localAdjustments)
                {
                    maskedBitmapRegion = maskedBitmapRegion.Union(localAdjustment.Region);
                }

                // Curve and cluster masks are built from the pixels before the adjustments.
                if (this.MaskHelper.LuminosityMasks.Count > 0 || this.MaskHelper.ClusterMasks.Count > 0)
                {
                    // The map is read over the same union rect the masks use, so its first pixel
                    // lines up with the mask's first pixel inside CacheMasks.
                    IppImage luminosityMap = new IppImage(
                        this._luminositySource,
                        maskedBitmapRegion,
                        0);
                    // CacheMasks reads the map's buffer only during this call and keeps no pointer
                    // to it, which is why the map can be disposed right after.
                    this.MaskHelper.CacheMasks(
                        maskedBitmapRegion,
                        localAdjustments,
                        luminosityMap.Buffer,
                        luminosityMap.Stride
                        );

                    luminosityMap.Dispose();
                }
                else
                {
                    // Without curve or cluster masks, no branch in CacheMasks reads the pixel
                    // buffer, so a zero pointer and stride are passed instead of building a map.
                    this.MaskHelper.CacheMasks(
                        maskedBitmapRegion,
                        localAdjustments,
                        IntPtr.Zero,
                        0
                        );
                }
            }

            // The base copy runs only after the cache has been filled for this area.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Narrows base Clone's result to this type; the cast throws if base returns another type.
        /// </summary>
        public new MaskGeneratorBitmap Clone()
        {
            return (MaskGeneratorBitmap)base.Clone();
        }

        public new MaskGeneratorBitmap CloneCurrentValue()
        {
            return (MaskGeneratorBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies references, not contents: the copy shares the same luminosity source and the same
        /// MaskHelper, including its mask cache, with the original.
        /// </summary>
        protected override void
        CopyCore(
            CustomBitmap sourceBitmap,
            bool useCurrentValue,
            bool willBeFrozen
            )
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast throws InvalidCastException when the source is not a MaskGeneratorBitmap.
            MaskGeneratorBitmap source = (MaskGeneratorBitmap)sourceBitmap;
            this._luminositySource = source._luminositySource;
            this._maskHelper = source._maskHelper;
        }


        /// <summary>
        /// Must be set before pixels are read whenever ancestors report local adjustments.
        /// </summary>
        public MaskHelper MaskHelper
        {
            get { return this._maskHelper; }
            set { this._maskHelper = value; }
        }

        private BitmapSource _luminositySource;
        private MaskHelper _maskHelper;
    }

    /// <summary>
    /// Holds the filter models in six lists and a cache of rendered masks keyed by region, then by
    /// semantic. Filter lists are read by CacheMasks; the cache is written by CacheMasks and read
    /// by GetMaskRoi under _maskMapSyncRoot.
    /// </summary>
    public class MaskHelper
    {
        public MaskHelper()
        {
            this._graduatedFilters = new List<GraduatedFilterModel>();
            this._luminosityMasks = new List<CurveMaskModel>();
            this._radialFilters = new List<RadialFilterModel>();
            this._paintFilters = new List<PaintFilterModel>();
        }

        /// <summary>
        /// Each list property returns the live list, so callers add or remove models directly. A
        /// region that is already cached is not rebuilt when these lists change, because CacheMasks
        /// keeps the first masks stored for a rect.
        /// </summary>
        public List<GraduatedFilterModel> GraduatedFilters
        {
            get { return this._graduatedFilters; }
        }

        public List<CurveMaskModel> LuminosityMasks
        {
            get { return this._luminosityMasks; }
        }

        public List<RadialFilterModel> RadialFilters
        {
            get { return this._radialFilters; }
        }

        public List<PaintFilterModel> PaintFilters
        {
            get { return this._paintFilters; }
        }

        public List<GeometryFilterModel> GeometryFilters
        {
            get { return this._geometryFilters; }
        }

        public List<ClusterMaskModel> ClusterMasks
        {
            get { return this._clusterMasks; }
        }

        /// <summary>
        /// True when at least one of the six lists holds a model, whatever its region.
        /// </summary>
        public Boolean
        HasFilters
        {
            get
            {
                return this._graduatedFilters.Count > 0
                    || this._radialFilters.Count > 0
                    || this.LuminosityMasks.Count > 0
                    || this._paintFilters.Count > 0
                    || this.GeometryFilters.Count > 0
                    || this.ClusterMasks.Count > 0;
            }
        }

        /// <summary>
        /// True only when no model in any list intersects sourceRect for the given semantic; empty
        /// lists count as not intersecting. The checks short-circuit at the first list with a hit.
        /// Unlike CacheMasks, this method also tests curve and cluster masks for intersection.
        /// </summary>
        public Boolean
        IsIdentity(
            Int32Rect sourceRect,
            MaskSemantic semantic
            )
        {
            return !this.GraduatedFilters.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic))
                && !this.RadialFilters.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic))
                && !this.PaintFilters.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic))
                && !this.GeometryFilters.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic))
                && !this.LuminosityMasks.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic))
                && !this.ClusterMasks.Any(x => x.IsIntersecting(sourceRect.AsRect(), semantic));
        }

        /// <summary>
        /// Guards _maskMap, because CacheMasks adds entries while GetMaskRoi enumerates them.
        /// </summary>
        private object _maskMapSyncRoot = new object();

        /// <summary>
        /// Returns a pointer to sourceRect's top-left pixel inside a cached mask for the semantic,
        /// together with that mask's stride. The pointer stays usable only while the cached
        /// MaskedBitmap is alive.
        /// </summary>
        public Boolean
        GetMaskRoi(
            Int32Rect sourceRect,
            MaskSemantic semantic,
            out IntPtr maskRoi,
            out Int32 maskStride
            )
        {
            lock (this._maskMapSyncRoot)
            {
                // Dictionary order is not defined. When several cached regions contain sourceRect
                // and hold the semantic, any one of them may be the one returned. A containing
                // region without the semantic does not stop the search.
                foreach (KeyValuePair<Int32Rect, Dictionary<MaskSemantic, MaskedBitmap>> maskMap in _maskMap)
                {
                    Int32Rect bounds = maskMap.Key;
                    if (bounds.Contains(sourceRect))
                    {
                        Dictionary<MaskSemantic, MaskedBitmap> maskDictionary = maskMap.Value;
                        if (maskDictionary.ContainsKey(semantic))
                        {
                            var mask = maskDictionary[semantic];
                            // Map requested offset within the map provided
                            Int32 copyOffset =(sourceRect.X - bounds.X) * 4 + (sourceRect.Y - bounds.Y) * mask.Stride;
                            // A negative offset would point before the mask buffer, so it raises
                            // instead of returning a pointer.
                            if (copyOffset < 0)
                            {
                                throw new ArgumentOutOfRangeException(Errors.SourceRectOutOfBounds);
                            }

                            maskRoi = mask.Buffer + copyOffset;
                            maskStride = mask.Stride;

                            return true;
                        }
                        else
                        {
                            // The outputs are zeroed here but the loop keeps searching; the
                            // fall-through below sets them again if nothing matches.
                            maskRoi = IntPtr.Zero;
                            maskStride = 0;
                        }
                    }
                }
            }

            // Callers must check the false result before using maskRoi, which is zero in that
            // case.
            maskRoi = 0;
            maskStride = 0;
            return false;
        }

        private Dictionary<MaskSemantic, List<AdjustmentsLayerModel>> _adjustmentsLayerModels = new Dictionary<MaskSemantic, List<AdjustmentsLayerModel>>();

        /// <summary>
        /// Renders every applicable model over sourceRect and accumulates the result into one
        /// Gray32Float bitmap per semantic used by localAdjustments. buffer and stride describe a
        /// pixel map whose origin is sourceRect's top-left; only the curve and cluster branches
        /// read it. The accumulators end up owned by _maskMap, or are disposed when the rect is
        /// already cached.
        /// </summary>
        public unsafe void
        CacheMasks(
            Int32Rect sourceRect,
            List<LocalAdjustment> localAdjustments,
            IntPtr buffer,
            Int32 stride
            )
        {
            // A Rect copy of the region, used for the intersection tests of spatial filters and
            // paint strokes.
            Rect sourceRegion = sourceRect.AsRect();

            Dictionary<AdjustmentsLayerModel, List<MaskSemantic>> localOrder = new Dictionary<AdjustmentsLayerModel, List<MaskSemantic>>();

            // Models render in a fixed order: graduated, radial, paint and geometry filters, then
            // curve and cluster masks. Spatial filters are included only if they intersect the
            // region; curve and cluster masks are added with no such test.
            List<AdjustmentsLayerModel> orderedModels = new List<AdjustmentsLayerModel>();
            orderedModels.AddRange(this._graduatedFilters.Where(x => x.IsIntersecting(sourceRegion)));
            orderedModels.AddRange(this._radialFilters.Where(x => x.IsIntersecting(sourceRegion)));
            orderedModels.AddRange(this._paintFilters.Where(x => x.IsIntersecting(sourceRegion)));
            orderedModels.AddRange(this._geometryFilters.Where(x => x.IsIntersecting(sourceRegion)));

            orderedModels.AddRange(this._luminosityMasks);
            orderedModels.AddRange(this._clusterMasks);

            #region Semantics Cache

            // One accumulator per semantic; several adjustments sharing a semantic share one
            // bitmap.
            Dictionary<MaskSemantic, MaskedBitmap> maskedBitmaps = new Dictionary<MaskSemantic, MaskedBitmap>();

            foreach (LocalAdjustment localAdjustment in localAdjustments)
            {
                // Each declared MaskSemantic value is tested as a bit against the adjustment's
                // Semantics. Semantics with two bits set yields two accumulators; a member equal
                // to zero can never match.
                foreach (MaskSemantic maskSemantic in Enum.GetValues(typeof(MaskSemantic)))
                {
                    if ((localAdjustment.Semantics & maskSemantic) != 0)
                    {
                        if (!maskedBitmaps.ContainsKey(maskSemantic))
                        {
                            // The accumulator has the region's size, so its pixel (0,0) is
                            // sourceRect's top-left.
                            MaskedBitmap maskedBitmap = new MaskedBitmap(
                                sourceRect.Width,
                                sourceRect.Height,
                                PixelFormats.Gray32Float,
                                16,
                                new Int32Size(32, 32)
                                );

                            maskedBitmaps.Add(maskSemantic, maskedBitmap);
                        }
                    }
                }
            }

            #endregion

            // A single scratch mask is reused for every model and semantic. Each branch writes the
            // model's mask into it before the blend step adds it to an accumulator.
            MaskedBitmap srcMask = new MaskedBitmap(
                sourceRect.Width,
                sourceRect.Height,
                PixelFormats.Gray32Float,
                16,
                new Int32Size(32, 32)
                );

            // A model is rendered once for every accumulator whose semantic it shares. The scratch
            // content is the same each time; only maskBlend changes. A radial filter flagged for
            // two semantics is therefore drawn twice.
            foreach (AdjustmentsLayerModel maskParameter in orderedModels)
            {
                foreach (KeyValuePair<MaskSemantic, MaskedBitmap> semanticMap in maskedBitmaps)
                {
                    if ((maskParameter.Semantics & semanticMap.Key) != 0)
                    {
                        // The model's strength for this semantic, used as the factor when adding
                        // the scratch mask into the accumulator.
                        var maskBlend = (float)maskParameter.GetValue(semanticMap.Key);
                        Boolean hasToBeBlended = true;

                        #region Mask
                        // Generate Mask
                        if (maskParameter is GraduatedFilterModel)
                        {
                            GraduatedFilterModel filter = (GraduatedFilterModel)maskParameter;

                            // The gradient endpoints stay in image coordinates; sourceRect is
                            // handed to the kernel along with them.
                            XMPointF startPoint = new XMPointF(filter.StartPoint);
                            XMPointF endPoint = new XMPointF(filter.EndPoint);

                            // Classic and Reversed pick the linear and reflected gradients; any
                            // other FilterType falls through to the dual gradient.
                            if (filter.FilterType == GraduatedFilterType.Classic)
                            {
                                SSE.ImageLinearGradient_Gray32F_SSE2_X4Y1(
                                    srcMask.Buffer,
                                    srcMask.Stride,
                                    ref sourceRect,
                                    ref startPoint,
                                    ref endPoint,
                                    (Single)filter.MidPoint,
                                    filter.InvertMask);
                            }
                            else if (filter.FilterType == GraduatedFilterType.Reversed)
                            {
                                SSE.ImageReflectedGradient_Gray32F_SSE2_X4Y1(
                                    srcMask.Buffer,
                                    srcMask.Stride,
                                    ref sourceRect,
                                    ref startPoint,
                                    ref endPoint,
                                    (Single)filter.MidPoint,
                                    filter.InvertMask);
                            }
                            else
                            {
                                SSE.ImageDualGradient_Gray32F_SSE2_X4Y1(
                                    srcMask.Buffer,
                                    srcMask.Stride,
                                    ref sourceRect,
                                    ref startPoint,
                                    ref endPoint,
                                    (Single)filter.MidPoint,
                                    filter.InvertMask);
                            }
                        }
                        else if (maskParameter is RadialFilterModel)
                        {
                            RadialFilterModel filter = (RadialFilterModel)maskParameter;

                            XMPointF center = new XMPointF(filter.Center);
                            // Maps Feather into a narrower range: Feather 0 gives 0.01, 0.5 gives
                            // 0.505, and 1 gives 1. For Feather in 0..1, the value passed on never
                            // drops below 0.01.
                            Double modifiedFeather = 1 - (1 - filter.Feather) * 0.99f;

                            // Radii, the angle (converted to radians) and the adjusted feather are
                            // narrowed to Single for the kernel.
                            SSE.ImageRadialGradient_Gray32F_SSE2_X4Y1(
                                srcMask.Buffer,
                                srcMask.Stride,
                                ref sourceRect,
                                ref center,
                                (Single)filter.RadiusX,
                                (Single)filter.RadiusY,
                                (Single)DoubleExtensions.ToRadians(filter.Angle),
                                (Single)modifiedFeather,
                                filter.InvertMask,
                                5);
                        }
                        else if (maskParameter is GeometryFilterModel)
                        {
                            GeometryFilterModel geometry = (GeometryFilterModel)maskParameter;

                            // The background is 0, or 1 when inverted; the polygon fill below uses
                            // the opposite value.
                            IPP.Set_32f_C1R(
                                value: geometry.InvertMask ? 1f : 0f,
                                srcMask.Buffer,
                                srcMask.Stride,
                                srcMask.Bounds());

                            Single radius = (Single)geometry.Radius;

                            // Only closed geometries draw anything; an open one leaves the scratch
                            // mask at its flat background value.
                            if (geometry.IsClosed)
                            {
                                // The offset moves the points from image coordinates into mask
                                // coordinates by subtracting the region's origin.
                                CV.FillPoly_32f_C1R(
                                    srcMask.Buffer,
                                    srcMask.Stride,
                                    new Int32Size(srcMask.PixelWidth, srcMask.PixelHeight),
                                    geometry.Points,
                                    geometry.InvertMask ? 0f : 1f, false,
                                    shift: 4,
                                    offset: new Int32Point(-sourceRect.X, -sourceRect.Y));

                                var points = geometry.Points;
                                // The feather pass is limited to the geometry's bounding box,
                                // rounded outward, clipped to the region and then made relative to
                                // it. For example, a box starting at x 105.3 in a region starting
                                // at 100 begins at local column 5.
                                var regionOfInterest = geometry.BoundingBox.AsInt32RectRoundOut().Intersect(sourceRect);
                                regionOfInterest.X -= sourceRect.X;
                                regionOfInterest.Y -= sourceRect.Y;

                                // Distances are measured from pixel centers (+0.5) in image
                                // coordinates, the same space the points use.
                                Point actualPoint = new Point(0, sourceRect.Y + regionOfInterest.Y + 0.5);
                                for (Int32 height = 0; height < regionOfInterest.Height; height++, actualPoint.Y += 1)
                                {
                                    // Start of the current ROI row in the scratch mask, at 4 bytes
                                    // per float pixel.
                                    Single* pDst = (Single*)((Byte*)srcMask.Buffer + (regionOfInterest.Y + height) * srcMask.Stride + regionOfInterest.X * 4);
                                    actualPoint.X = sourceRect.X + regionOfInterest.X + 0.5;

                                    for (Int32 width = 0; width < regionOfInterest.Width; width++, actualPoint.X += 1)
                                    {
                                        // The first segment joins the last point back to the
                                        // first, so the minimum covers the whole closed outline.
                                        // Squared distances are compared, and the square root is
                                        // taken once afterwards.
                                        Single distance = (Single)CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(actualPoint, points[0], points[points.Length - 1]);
                                        for (Int32 idx = 1; idx < points.Length; idx++)
                                        {
                                            distance = (Single)Math.Min(
                                                distance,
                                                CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(actualPoint, points[idx - 1], points[idx]));
                                        }

                                        // The distance is scaled by the radius and clamped, then
                                        // turned into a ramp. A pixel 3 units from the edge with
                                        // radius 6 gets 0.5. Max keeps higher values already
                                        // present, such as the polygon fill.
                                        distance = (Single)Math.Sqrt(distance) / radius;
                                        *pDst = Math.Max(*pDst, 1 - FloatExtensions.Clamp(distance, 0, 1));
                                        pDst++;
                                    }
                                }
                            }
                        }
                        else if (maskParameter is PaintFilterModel)
                        {
                            PaintFilterModel paint = (PaintFilterModel)maskParameter;

                            // Each paint model starts from a flat background: 0, or 1 when
                            // inverted.
                            IPP.Set_32f_C1R(paint.InvertMask ? 1f : 0f, srcMask.Buffer, srcMask.Stride, srcMask.Bounds());

                            // The -1 sentinels make the first stroke always build a brush. Later
                            // strokes reuse it while their radius and hardness stay close to the
                            // previous stroke's.
                            Double prevRadius = -1;
                            Double prevFeather = -1;

                            IppImage brush = null;

                            // Only strokes that touch the region are painted.
                            foreach (PaintFilterModel.StrokeModel stroke in paint.IntersectsStroke(sourceRegion))
                            {
                                Int32 strokes = stroke.Points.Count;
                                // Hardness is turned into feather; for example, hardness 0.8 gives
                                // 0.2.
                                Double modifiedFeather = 1 - stroke.Hardness;

                                // Create brush
                                Int32 brushSize = (Int32)Math.Ceiling(stroke.ActualBrushSize);
                                if (
                                    !prevRadius.IsClose(stroke.Radius) ||
                                    !prevFeather.IsClose(stroke.Hardness)
                                    )
                                {
                                    // The previous brush is released before a new one replaces it,
                                    // so only one brush image is alive per model.
                                    if (brush != null) { brush.Dispose(); }

                                    brush = new IppImage(
                                        brushSize, brushSize, IppFormat.ippFormat_32f_C1);

                                    // The brush shape has a diameter of twice the stroke radius,
                                    // drawn inside a brushSize square with the computed feather.
                                    SSE.CreateBrush_32f_C1R(
                                        brush,
                                        brush.Stride,
                                        brush.Size,
                                        (Single)stroke.Radius * 2, (Single)modifiedFeather
                                        );

                                    prevRadius = stroke.Radius;
                                    prevFeather = stroke.Hardness;
                                }

                                // Paint stroke
                                if (!stroke.Opacity.IsOne())
                                {
                                    // Paint to a copy of the mask
                                    IppImage maskCopy = new IppImage(srcMask, srcMask.Bounds(), 0);

                                    // maskCopy is the mask as it stood before this stroke, and
                                    // both opacity kernels read it alongside srcMask. The snapshot
                                    // is only taken when opacity is below one.
                                    if (!stroke.Flow.IsOne())
                                    {
                                        // Paint using flow
                                        IppImage flowMap = new IppImage(maskCopy.Width, maskCopy.Height, IppFormat.ippFormat_32f_C1);
                                        // flowMap is created once per stroke and passed at each
                                        // dab's position, so all dabs of one stroke share it.
                                        for (Int32 idx = 0; idx < strokes; idx++)
                                        {
                                            // Dabs are centered on the rounded point. For example,
                                            // point (205,310) with brushSize 21 gives top-left
                                            // (195,300); with the region at (200,300), destRoi
                                            // starts at (-5,0).
                                            Int32Point actualPoint = stroke.Points[idx].AsInt32Point();
                                            actualPoint = new Int32Point(actualPoint.X - brushSize / 2, actualPoint.Y - brushSize / 2);
                                            Int32Rect destRoi = new Int32Rect(actualPoint.X - sourceRect.X, actualPoint.Y - sourceRect.Y, brushSize, brushSize);
                                            Int32Rect partialRoi = new Int32Rect(0, 0, brushSize, brushSize);

                                            // Measures how far the dab sticks out of each side of
                                            // the region. Continuing the example with a region 100
                                            // wide: left is 5 and right is max(-5+21-100, 0) = 0.
                                            Int32 left = Math.Max(-destRoi.X, 0);
                                            Int32 top = Math.Max(-destRoi.Y, 0);
                                            Int32 right = Math.Max(destRoi.X + brushSize - sourceRect.Width, 0);
                                            Int32 bottom = Math.Max(destRoi.Y + brushSize - sourceRect.Height, 0);

                                            // A dab whose overhang eats its full width or height
                                            // lies outside the region and is skipped. Otherwise
                                            // destRoi shrinks to (0,0,16,21) and partialRoi to
                                            // (5,0,16,21), so the brush is read from its sixth
                                            // column.
                                            if (left + right < brushSize && top + bottom < brushSize)
                                            {
                                                destRoi = destRoi.Inflate(-left, -top, -right, -bottom);
                                                partialRoi = partialRoi.Inflate(-left, -top, -right, -bottom);

                                                // Byte offset of destRoi's top-left inside srcMask.
                                                Int32 offset = destRoi.X * srcMask.BytesPerPixel + destRoi.Y * srcMask.Stride;
                                                Int32Size size = new Int32Size(partialRoi.Width, partialRoi.Height);
                                                SSE.PaintBrushOpacFlow_32f_C1R(
                                                    brush.GetBuffer(partialRoi.X, partialRoi.Y), brush.Stride,
                                                    flowMap.GetBuffer(destRoi.X, destRoi.Y), flowMap.Stride,
                                                    maskCopy.GetBuffer(destRoi.X, destRoi.Y), maskCopy.Stride,
                                                    srcMask.Buffer + offset,
                                                    srcMask.Stride,
                                                    size,
                                                    (Single)stroke.Value, (Single)stroke.Opacity, (Single)stroke.Flow);
                                            }
                                        }

                                        flowMap.Dispose();
                                    }
                                    else
                                    {
                                        // Plain paint
                                        for (Int32 idx = 0; idx < strokes; idx++)
                                        {
                                            // Same dab placement and clipping as the flow path,
                                            // but with no flow map: the kernel gets the brush, the
                                            // snapshot, the destination, the value and the
                                            // opacity.
                                            Int32Point actualPoint = stroke.Points[idx].AsInt32Point();
                                            actualPoint = new Int32Point(actualPoint.X - brushSize / 2, actualPoint.Y - brushSize / 2);
                                            Int32Rect destRoi = new Int32Rect(actualPoint.X - sourceRect.X, actualPoint.Y - sourceRect.Y, brushSize, brushSize);
                                            Int32Rect partialRoi = new Int32Rect(0, 0, brushSize, brushSize);

                                            Int32 left = Math.Max(-destRoi.X, 0);
                                            Int32 top = Math.Max(-destRoi.Y, 0);
                                            Int32 right = Math.Max(destRoi.X + brushSize - sourceRect.Width, 0);
                                            Int32 bottom = Math.Max(destRoi.Y + brushSize - sourceRect.Height, 0);

                                            if (left + right < brushSize && top + bottom < brushSize)
                                            {
                                                destRoi = destRoi.Inflate(-left, -top, -right, -bottom);
                                                partialRoi = partialRoi.Inflate(-left, -top, -right, -bottom);

                                                Int32 offset = destRoi.X * srcMask.BytesPerPixel + destRoi.Y * srcMask.Stride;
                                                Int32Size size = new Int32Size(partialRoi.Width, partialRoi.Height);
                                                SSE.PaintBrush_32f_C1R(
                                                    brush.GetBuffer(partialRoi.X, partialRoi.Y),
                                                    brush.Stride,
                                                    maskCopy.GetBuffer(destRoi.X, destRoi.Y),
                                                    maskCopy.Stride,
                                                    srcMask.Buffer + offset,
                                                    srcMask.Stride,
                                                    size,
                                                    (Single)stroke.Value, (Single)stroke.Opacity);
                                            }
                                        }
                                    }

                                    maskCopy.Dispose();
                                }
                                else
                                {
                                    // Paint stroke
                                    for (Int32 idx = 0; idx < strokes; idx++)
                                    {
                                        // At full opacity, dabs are painted straight into srcMask
                                        // with value and flow; no snapshot is taken, and opacity
                                        // is not passed.
                                        Int32Point actualPoint = stroke.Points[idx].AsInt32Point();
                                        actualPoint = new Int32Point(actualPoint.X - brushSize / 2, actualPoint.Y - brushSize / 2);
                                        Int32Rect destRoi = new Int32Rect(actualPoint.X - sourceRect.X, actualPoint.Y - sourceRect.Y, brushSize, brushSize);
                                        Int32Rect partialRoi = new Int32Rect(0, 0, brushSize, brushSize);

                                        Int32 left = Math.Max(-destRoi.X, 0);
                                        Int32 top = Math.Max(-destRoi.Y, 0);
                                        Int32 right = Math.Max(destRoi.X + brushSize - sourceRect.Width, 0);
                                        Int32 bottom = Math.Max(destRoi.Y + brushSize - sourceRect.Height, 0);

                                        if (left + right < brushSize && top + bottom < brushSize)
                                        {
                                            destRoi = destRoi.Inflate(-left, -top, -right, -bottom);
                                            partialRoi = partialRoi.Inflate(-left, -top, -right, -bottom);

                                            Int32 offset = destRoi.X * srcMask.BytesPerPixel + destRoi.Y * srcMask.Stride;
                                            Int32Size size = new Int32Size(partialRoi.Width, partialRoi.Height);
                                            SSE.PaintBrush_32f_C1IR(
                                                brush.GetBuffer(partialRoi.X, partialRoi.Y),
                                                brush.Stride,
                                                srcMask.Buffer + offset, srcMask.Stride,
                                                size,
                                                (Single)stroke.Value, (Single)stroke.Flow);
                                        }
                                    }
                                }
                            }

                            // The brush lives across all strokes of this model and is freed once
                            // they are done.
                            if (brush != null) { brush.Dispose(); brush = null; }
                        }
                        else if (maskParameter is CurveMaskModel)
                        {
                            // Curve masks read the pixel map handed to CacheMasks, so they require
                            // a non-zero buffer.
                            CurveMaskModel mask = (CurveMaskModel)maskParameter;

                            Int32Rect maskRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

                            // The mask takes the input's channel as the mask preview does; the
                            // CMYK inputs convert their pixels in place, so they get a copy of the
                            // luminosity map, which the next masks read as it is.
                            IppImage pixels = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4);
                            // The map region starts at (0,0) because its origin is already
                            // sourceRect's top-left.
                            IPP.Copy_32f_C4R(buffer, stride, pixels, pixels.Stride, maskRect);
                            // Writes the channel picked by mask.Input into the scratch mask.
                            LuminosityMaskBitmap.CopyChannel(mask.Input, pixels, pixels.Stride, srcMask.Buffer, srcMask.Stride, maskRect);
                            pixels.Dispose();

                            // Reshapes the channel in place through the lookup table, using its
                            // Count entries.
                            SSE.Curve_32f_C1IR(
                                srcMask.Buffer, srcMask.Stride,
                                maskRect,
                                mask.Table.Table, mask.Table.Count);
                        }
                        else if (maskParameter is ClusterMaskModel cluster)
                        {
                            // The seed's mask is built as the cluster mask tool builds its
                            // overlay (8-bit, 255 where it reaches), then taken to 0..1.
                            Int32Rect maskRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
                            // Single-channel 8-bit scratch mask the size of the region.
                            IppImage clusterMask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1);
                            // The seed center is moved into region-relative coordinates, and the
                            // arrays hold exactly one seed, matching the count of 1.
                            SSE.CreateMask_32f8u_C3C1R(
                                buffer, stride,
                                clusterMask, clusterMask.Stride,
                                maskRect,
                                new[] { new float2(cluster.Center.X - sourceRect.X, cluster.Center.Y - sourceRect.Y) },
                                new[] { cluster.Color },
                                new[] { cluster.Lambda },
                                1);
                            IPP.Scale_8u32f_C1R(clusterMask, clusterMask.Stride, srcMask.Buffer, srcMask.Stride, maskRect);
                            clusterMask.Dispose();
                        }
                        #endregion

                        // The scratch mask is added into this semantic's accumulator, with
                        // maskBlend as the factor, over the full region size.
                        if (hasToBeBlended)
                        {

                            var size = new Int32Size(sourceRect.Width, sourceRect.Height);
                            SSE.ImageAddMasked_Gray32F_SSE2_X4Y1(
                                semanticMap.Value.Buffer,
                                semanticMap.Value.Stride,
                                srcMask.Buffer,
                                srcMask.Stride,
                                ref size,
                                maskBlend);
                        }
                    }
                }
            }

            // Keys compare by value (X, Y, Width, Height). The first masks cached for a rect are
            // kept; when the rect is already present, the freshly built accumulators are disposed
            // instead.
            lock (_maskMapSyncRoot)
            {
                if (!_maskMap.ContainsKey(sourceRect))
                {
                    _maskMap.Add(sourceRect, maskedBitmaps);
                }
                else
                {
                    foreach (MaskedBitmap unusedMask in maskedBitmaps.Values) { unusedMask.Dispose(); }
                }
            }

            // Only the scratch mask is freed here; the accumulators now belong to _maskMap or were
            // disposed above.
            srcMask.Dispose();
        }

        // ROI <==> <semantic <==> maskedBitmap>>
        private Dictionary<Int32Rect, Dictionary<MaskSemantic, MaskedBitmap>> _maskMap =
            new Dictionary<Int32Rect, Dictionary<MaskSemantic, MaskedBitmap>>();

        /// <summary>
        /// The references are readonly, but the list contents change through the public properties.
        /// </summary>
        private readonly List<GraduatedFilterModel> _graduatedFilters;
        private readonly List<CurveMaskModel> _luminosityMasks;
        private readonly List<RadialFilterModel> _radialFilters;
        private readonly List<PaintFilterModel> _paintFilters;
        private readonly List<GeometryFilterModel> _geometryFilters = new List<GeometryFilterModel>();
        private readonly List<ClusterMaskModel> _clusterMasks = new List<ClusterMaskModel>();
    }

    // Buffer contains the result of a mask being applied to an entire image (including black surrounding areas)
    // Useful for caching masks and reapplying over new images
    public class MaskedBitmap : MemoryBitmap
    {
        /// <summary>
        /// Runs the same defaults as the public constructor, so Minimum and Maximum always start at
        /// 0 and 1.
        /// </summary>
        protected MaskedBitmap()
        {
            this.ConfigureDefaults();
        }

        /// <summary>
        /// Pixel size, format, alignment and tile size go to MemoryBitmap, with a default Int32Size
        /// for its last parameter.
        /// </summary>
        public MaskedBitmap(
            Int32 pixelWidth,
            Int32 pixelHeight,
            PixelFormat pixelFormat,
            Int32 alignment,
            Int32Size tile
            )
            : base(
            pixelWidth, pixelHeight, pixelFormat, alignment,
            tile, default(Int32Size))
        {
            this.ConfigureDefaults();
        }

        /// <summary>
        /// Minimum and Maximum start at 0 and 1; the setters do not check that Minimum stays below
        /// Maximum.
        /// </summary>
        public Double Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }

        public Double Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }

        private void
        ConfigureDefaults()
        {
            this.Minimum = 0;
            this.Maximum = 1;
        }

        /// <summary>
        /// Plain auto properties that start at 0.
        /// </summary>
        public Int32 X { get; set; }
        public Int32 Y { get; set; }

        public new MaskedBitmap Clone()
        {
            return (MaskedBitmap)base.Clone();
        }

        public new MaskedBitmap CloneCurrentValue()
        {
            return (MaskedBitmap)base.CloneCurrentValue();
        }

        private Double _minimum;
        private Double _maximum;
    }

    /// <summary>
    /// Abstract chain node whose subclasses report the local adjustments overlapping a rect;
    /// MaskGeneratorBitmap gathers these from its ancestors before building masks.
    /// </summary>
    public abstract class MaskedBitmapEx : ChainedBitmap
    {
        /// <summary>
        /// Receives the widened, clipped rect. The Region and Semantics of each returned adjustment
        /// decide the union rect and which accumulators get built.
        /// </summary>
        public abstract List<LocalAdjustment>
        GetLocalAdjustments(
            Int32Rect sourceRect);

        protected MaskedBitmapEx()
            : base() { }

        public MaskedBitmapEx(BitmapSource source)
            : base(source) { }

        /// <summary>
        /// Adds nothing to the base read; mask building happens in MaskGeneratorBitmap.
        /// </summary>
        protected override void
        CopyPixelsCore(
            Int32Rect sourceRect,
            IntPtr buffer,
            Int32 bufferSize,
            Int32 stride
            )
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        public new MaskedBitmapEx Clone()
        {
            return (MaskedBitmapEx)base.Clone();
        }

        public new MaskedBitmapEx CloneCurrentValue()
        {
            return (MaskedBitmapEx)base.CloneCurrentValue();
        }

        /// <summary>
        /// Only base state is copied here. Since _maskHelper is private to this class, a copy
        /// starts with no MaskHelper until one is assigned.
        /// </summary>
        protected override void
        CopyCore(
            CustomBitmap sourceBitmap,
            bool useCurrentValue,
            bool willBeFrozen
            )
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }

        /// <summary>
        /// A plain settable reference; which MaskHelper it points to is up to the code that builds
        /// the chain.
        /// </summary>
        public MaskHelper MaskHelper
        {
            get { return this._maskHelper; }
            set { this._maskHelper = value; }
        }

        private MaskHelper _maskHelper;
    }
}
