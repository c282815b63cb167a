namespace Calretec.Imaging;

/// <summary>Rounding mode selection enum</summary>
public enum IppRoundMode
{
	/// <summary>Roundings to zero. Fractional part is discarded.</summary>
	ippRndZero = 0,
	/// <summary>Round to nearest integer. If floating-point remainder before rounding is exactly x.5, the result is an even integer. Example: -3.5 rounds to -4, not to -3, 6.5 rounds to 6, not to 7, etc.</summary>
	ippRndNear = 1,
	/// <summary>"Financial" rounding. Ordinary 4-5 rounding is applied. Example: 6.5 -> 7, -3.5 -> -4.</summary>
	ippRndFinancial = 2,
	/// <summary>Accurate and slow algorithm is used for rounding. Absolute difference between results of fast and accurate rounding algorithms does not exceed 1.</summary>
	ippRndHintAccurate = 16
}
