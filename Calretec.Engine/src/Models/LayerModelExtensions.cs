using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Turns the editor's layer settings into the imaging models the render pipeline draws.
    /// </summary>
    public static class LayerModelExtensions
    {
        // Graduated and radial filters hold points relative to the picture (0..1), a radial
        // filter's RadiusX relative to its width and RadiusY to its height, and its angle less the
        // crop's (RadialFilterInfoViewModel); the render chain's transform puts them in its pixels.
        public static GraduatedFilterModel ToModel(this GraduatedFilterInfo info, float3x3 transform)
        {
            var model = new GraduatedFilterModel(transform.Transform(info.StartPoint), transform.Transform(info.EndPoint)) { MidPoint = info.MidPoint, FilterType = info.FilterType };
            return CopyAdjustments(info, model);
        }

        public static RadialFilterModel ToModel(this RadialFilterInfo info, float3x3 transform)
        {
            var axisX = transform.Transform(new Vector(info.RadiusX, 0));
            var model = new RadialFilterModel(transform.Transform(info.Center), axisX.Length, transform.Transform(new Vector(0, info.RadiusY)).Length) { Angle = info.Angle + Vector.AngleBetween(new Vector(1, 0), axisX), Feather = info.Feather };
            return CopyAdjustments(info, model);
        }

        // A dust spot's centre and source are relative to the picture (0..1) and its radius r is
        // 0.1 r² of its diagonal (DustInfoViewModel); the transform and diagonal are the render's.
        public static DustModel ToModel(this DustInfo info, float3x3 transform, double diagonal) =>
            new DustModel(transform.Transform(info.Center), 0.1 * info.Radius * info.Radius * diagonal, transform.Transform(info.Source), info.Opacity, info.Feather) { Mode = info.Mode };

        // The layers below hold points relative to the picture (0..1) and radii relative to its
        // long edge; the render chain's transform and long edge (destMax) put them in its pixels.
        public static GeometryFilterModel ToModel(this GeometryFilterInfo info, float3x3 transform, double destMax)
        {
            var model = new GeometryFilterModel((from p in info.Points select transform.Transform(p)).ToArray(), info.Radius * destMax, info.Feather) { IsClosed = info.IsClosed, IsFilled = info.IsFilled };
            return CopyAdjustments(info, model);
        }

        public static PaintFilterModel ToModel(this PaintFilterInfo info, float3x3 transform, double destMax)
        {
            var model = new PaintFilterModel(from p in info.Strokes select p.ToModel(transform, destMax));
            return CopyAdjustments(info, model);
        }

        public static PaintFilterModel.StrokeModel ToModel(this StrokeInfo stroke, float3x3 transform, double destMax) => new PaintFilterModel.StrokeModel
        {
            Hardness = stroke.Hardness,
            Opacity = stroke.Opacity,
            Mask = stroke.Mask,
            Value = stroke.Value,
            Flow = stroke.Flow,
            Radius = stroke.Radius * destMax,
            Points = (from p in stroke.Points select transform.Transform(p)).ToList(),
        };

        public static RedEyeCorrectionModel ToModel(this RedEyeCorrectionInfo info, float3x3 transform, double destMax) =>
            new RedEyeCorrectionModel(transform.Transform(info.Center), info.Radius * destMax) { Feather = info.Feather, Darken = info.Darken };

        // A luminosity mask weighs its layer by its input channel through its curve; a colour
        // range by the hue through its hue table.
        public static CurveMaskModel ToModel(this LuminosityMaskInfo info) => CopyAdjustments(info, new CurveMaskModel(info.Input, info.Table));

        public static CurveMaskModel ToModel(this ColorRangeFilterInfo info) => CopyAdjustments(info, new CurveMaskModel(ParametricMaskInput.Hue, info.HueTable));

        // A cluster mask seed's reach is relative to the picture's diagonal; it takes the colour
        // under its centre from the pixels its mask is built over, as the tool's overlay does
        // (ClusterMaskBehavior.ApplyMasks).
        public static ClusterMaskModel ToModel(this ClusterMaskInfo info, float3x3 transform, double destDiagonal, System.Windows.Media.Imaging.BitmapSource source)
        {
            var center = transform.Transform(info.Center);
            using var pixel = new IppImage(source, new Int32Rect(Math.Clamp((int)center.X, 0, source.PixelWidth - 1), Math.Clamp((int)center.Y, 0, source.PixelHeight - 1), 1, 1));
            var color = pixel.GetPixel(0, 0);
            return CopyAdjustments(info, new ClusterMaskModel(new float2((float)center.X, (float)center.Y), new float3(color[0], color[1], color[2]), (float)(info.Lambda * destDiagonal)));
        }

        // Path markup relative to the picture (the mask tool's path filters, the desaturate tool's
        // Geometry style) flattens, to a quarter of the render's pixel, to one polygon a figure
        // (GeometryHelper.GetPoints), put in the render's pixels and filled by the geometry mask,
        // with a one-pixel edge.
        public static IEnumerable<GeometryFilterModel> ToModels(string pathGeometry, float3x3 transform, double destMax) =>
            from figure in GeometryHelper.GetPoints(Geometry.Parse(pathGeometry).GetFlattenedPathGeometry(0.25 / destMax, ToleranceType.Absolute))
            where figure.Count > 2
            select new GeometryFilterModel((from p in figure select transform.Transform(p)).ToArray(), 1, 0) { IsClosed = true, IsFilled = true };

        public static IEnumerable<GeometryFilterModel> ToModels(this PathFilterInfo info, float3x3 transform, double destMax) =>
            from model in ToModels(info.PathGeometry, transform, destMax) select CopyAdjustments(info, model);

        static T CopyAdjustments<T>(AdjustmentsLayerInfo info, T model) where T : AdjustmentsLayerModel
        {
            model.Exposure = info.Exposure;
            model.Saturation = info.Saturation;
            model.Contrast = info.Contrast;
            model.Temperature = info.Temperature;
            model.Brightness = info.Brightness;
            model.Vibrance = info.Vibrance;
            model.Highlights = info.Highlights;
            model.Shadows = info.Shadows;
            model.Clarity = info.Clarity;
            model.Blur = info.Blur;
            model.Sharpness = info.Sharpness;
            model.InvertMask = info.InvertMask;
            return model;
        }
    }
}
