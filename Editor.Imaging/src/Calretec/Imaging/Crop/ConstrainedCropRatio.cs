/*
 * Fits a size to a fixed aspect, returning the largest box of that aspect inside it; for example,
 * 3/2 in 400x200 gives 300x200.
 */
using System;
using System.Windows;

namespace Calretec.Imaging.Crop;

public abstract class ConstrainedCropRatio : CropRatio {
	public abstract Rational Aspect { get; }
	public override bool IsUnconstrained => false;
	public override Size Constrain(Size size, bool canChangeSide) {
		var x = Aspect.ToDouble();
		if (canChangeSide) {
			// With side changes allowed, the ratio is made at least 1 and laid along whichever
			// side of the size is longer.
			if (x < 1)
				x = 1 / x;
			if (size.Width >= size.Height) {
				var f = Math.Min(size.Width / x, size.Height);
				return new(f * x, f);
			} else {
				var f = Math.Min(size.Width, size.Height / x);
				return new(f, f * x);
			}
		} else {
			var f = Math.Min(size.Width / x, size.Height);
			return new(x * f, f);
		}
	}
}
