using System.Globalization;

namespace Calretec.Imaging.Crop;

/// <summary>
/// An aspect-ratio rule for the crop rectangle. The base rule is unconstrained: any size is kept.
/// </summary>
public class CropRatio {
	public virtual string Name => null;
	public virtual bool IsUnconstrained => true;
	public virtual Size Constrain(Size size, bool canChangeSide) => size;
	/// <summary>
	/// Turns the ratio to portrait (true), landscape (false) or the other way round (null).
	/// </summary>
	public virtual void Swap(bool? isPortrait) {
	}
}

/// <summary>
/// A fixed aspect ratio, named after the ratio unless a name is given.
/// </summary>
public class UserCropRatio : ConstrainedCropRatio {
	private Rational _aspect;
	private readonly string _name;
	public UserCropRatio(Rational aspect) : this(aspect, true) { }
	public UserCropRatio(Rational aspect, bool canSwap) {
		_aspect = aspect;
		CanSwap = canSwap;
	}
	public UserCropRatio(string name, Rational aspect) : this(aspect, true) {
		_name = name;
	}
	public bool CanSwap { get; }
	public override Rational Aspect => _aspect;
	public override string Name => _name ?? string.Format(CultureInfo.CurrentCulture, "{0}:{1}", _aspect.Numerator, _aspect.Denominator);
	public override void Swap(bool? isPortrait) {
		if (!CanSwap)
			return;
		bool portrait = _aspect.Numerator < _aspect.Denominator;
		if (isPortrait == null || isPortrait.Value != portrait)
			_aspect = new Rational(_aspect.Denominator, _aspect.Numerator);
	}
}
