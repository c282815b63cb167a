using System;
using System.Windows;

namespace System.Windows.Media
{
	/// <summary>
	/// Geometry Extension methods
	/// </summary>
	public static class GeometryExtensions
    {
		/// <summary>
		/// Applies the transform and result into new PathGeometry.
		/// </summary>
		/// <param name="geometry">The geometry.</param>
		/// <param name="transform">The transform.</param>
		/// <returns>The transformed geometry.</returns>
		public static PathGeometry TransformGeometry(this Geometry geometry, Transform transform)
		{
			// The source geometry's Transform is changed only temporarily and restored after it
			// has been copied.
			PathGeometry retval = new PathGeometry();
			Transform savedTransform = geometry.Transform;
			var xform = transform.Value;

			if (savedTransform == null || TransformHelper.IsIdentity(savedTransform))
			{
				geometry.Transform = new MatrixTransform { Matrix = xform };
			}
			else
			{
				// The existing transform is applied first, then the new one, matching WPF's
				// row-vector matrix order.
				geometry.Transform = new MatrixTransform { Matrix = savedTransform.Value * xform };
			}

			retval.AddGeometry(geometry);
			// Restores the caller's geometry after AddGeometry has copied it with the combined
			// transform.
			geometry.Transform = savedTransform;

			return retval;
		}

		/// <summary>
		/// Convert path geometry to string
		/// </summary>
		/// <param name="geometry">The geometry.</param>
		/// <returns>The abbreviated geometry string.</returns>
		public static string ToAbbreviatedGeometry(this PathGeometry geometry)
		{
			// The invariant culture keeps '.' as the decimal separator, so strings round-trip
			// across locales.
			return new PathFigureCollectionConverter().ConvertToInvariantString(geometry.Figures);
		}

		/// <summary>
		/// Convert string to PathGeometry
		/// </summary>
		/// <param name="abbreviatedGeometry">The abbreviated geometry string.</param>
		/// <returns>The path geometry.</returns>
		public static PathGeometry ConvertToPathGeometry(this string abbreviatedGeometry)
		{
			PathGeometry retval = new PathGeometry();
			// If the conversion does not produce a figure collection, an empty geometry is
			// returned.
			if (new PathFigureCollectionConverter().ConvertFromInvariantString(abbreviatedGeometry) is PathFigureCollection col)
			{
				foreach (var fig in col) { retval.Figures.Add(fig); }
			}
			return retval;
		}
	}
}
