namespace Calretec.Imaging;

/// <summary>
/// Norm type selection enum.
/// </summary>
public enum IppNormType
{
	/// <summary>The infinity norm of the matrix is the maximum of row sums</summary>
	ippNormInf = 1,
	/// <summary>The l1 norm of the matrix is the maximum of column sums</summary>
	ippNormL1 = 2,
	/// <summary>The l2 norm (or the Euclidean norm)</summary>
	ippNormL2 = 4
}
