namespace Calretec.Imaging.BitmapSources
{
	public partial class AdjustmentsLayerModel
	{
		/// <summary>
		/// Whether the layer's mask can reach into the region; the base layer covers the whole
		/// image.
		/// </summary>
		public virtual bool IsIntersecting(Rect region) => true;

		/// <summary>
		/// Whether the layer changes the given adjustment inside the region.
		/// </summary>
		public bool IsIntersecting(Rect region, MaskSemantic semantic) => (Semantics & semantic) != 0 && IsIntersecting(region);
	}

	public partial class RadialFilterModel
	{
		/// <summary>
		/// An inverted radial mask reaches everywhere outside its ellipse.
		/// </summary>
		public override bool IsIntersecting(Rect region) => _invertMask || BoundingBox.IntersectsWith(region);
	}

	public partial class GeometryFilterModel
	{
		public override bool IsIntersecting(Rect region) => _invertMask || BoundingBox.IntersectsWith(region);
	}
}
