/*
 * Reshapes another function's output by clamping it to [0, 1] and passing it through a WPF easing
 * function, and never reports itself as identity.
 */
using System.Windows.Media.Animation;
namespace Calretec.Imaging;
public class dng_easing_function : dng_1d_function {
	protected dng_1d_function fFunction;
	protected IEasingFunction _easingFunction;
	public dng_easing_function(dng_1d_function function, IEasingFunction easingFunction) {
		fFunction = function;
		_easingFunction = easingFunction;
	}
	public override bool IsIdentity() => false;
	public override double Evaluate(double x) => _easingFunction.Ease(fFunction.Evaluate(x).Clamp(0, 1));
}
