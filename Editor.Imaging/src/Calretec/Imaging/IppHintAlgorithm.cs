namespace Calretec.Imaging;

/// <summary>
/// Enum describes algorithm selection mode. Affects the actual performance
/// as well as quality of the result
/// </summary>
public enum IppHintAlgorithm
{
	/// <summary>Hint algo is not specified. Built-in algorithm implementation is used.</summary>
	ippAlgHintNone = 0,
	/// <summary>Fast inaccurate algorithm should be used.</summary>
	ippAlgHintFast = 1,
	/// <summary>Accurate (perhaps, slow) algorithm should be used.</summary>
	ippAlgHintAccurate = 2
}
