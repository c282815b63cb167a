namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Holds one cluster mask seed: its centre and reach (lambda) in the render's pixels and the
    /// colour under its centre, from which SSE.CreateMask_32f8u_C3C1R builds its mask.
    /// </summary>
    public class ClusterMaskModel : AdjustmentsLayerModel
    {
        public ClusterMaskModel(float2 center, float3 color, float lambda)
        {
            Center = center;
            Color = color;
            Lambda = lambda;
        }

        public float2 Center { get; }

        public float3 Color { get; }

        public float Lambda { get; }
    }
}
