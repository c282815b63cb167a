using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Turns the editor's layer settings into the imaging models the render pipeline draws.
    /// </summary>
    public static class LayerModelExtensions
    {
        public static GraduatedFilterModel ToModel(this GraduatedFilterInfo info)
        {
            var model = new GraduatedFilterModel(info.StartPoint, info.EndPoint) { MidPoint = info.MidPoint, FilterType = info.FilterType };
            return CopyAdjustments(info, model);
        }

        public static RadialFilterModel ToModel(this RadialFilterInfo info)
        {
            var model = new RadialFilterModel(info.Center, info.RadiusX, info.RadiusY) { Angle = info.Angle, Feather = info.Feather };
            return CopyAdjustments(info, model);
        }

        public static DustModel ToModel(this DustInfo info) => new DustModel(info.Center, info.Radius, info.Source, info.Opacity, info.Feather);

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
