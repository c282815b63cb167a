/*
 * A named or unnamed fixed-aspect crop ratio that constrains sizes exactly as its base does,
 * allowing side swaps unless told otherwise.
 */
using System.Windows;

namespace Calretec.Imaging.Crop;

public class AppCropRatio : UserCropRatio {
	public AppCropRatio(string name, Rational aspect) : base(name, aspect) { }
	public AppCropRatio(Rational aspect) : base(aspect) { }
	public override Size Constrain(Size size, bool canChangeSide = true) => base.Constrain(size, canChangeSide);
}
