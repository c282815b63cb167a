namespace Calretec.Imaging;
public abstract class dng_color_space {
	protected dng_matrix fMatrixToPCS;
	protected dng_matrix fMatrixFromPCS;
	protected dng_color_space() {
	}
	public bool IsMonochrome => this.fMatrixToPCS.Cols == 1;
	public dng_matrix MatrixToPCS => fMatrixToPCS;
	public dng_matrix MatrixFromPCS => fMatrixFromPCS;
	/// <summary>
	/// Monochrome is one column into PCS. The way back keeps only the second PCS component.
	/// </summary>
	protected void SetMonochrome() {
		fMatrixToPCS = dng_xy_coord.PCStoXYZ.AsColumn();
		var row = new dng_matrix(1, 3);
		row [0][0] = 0d;
		row [0][1] = 1d;
		row [0][2] = 0d;
		fMatrixFromPCS = row;
	}
	/// <summary>
	/// Scales the rows of M so that white (1, 1, 1) maps exactly onto the PCS white, then stores
	/// the inverse for the reverse direction.
	/// </summary>
	protected void SetMatrixToPCS(dng_matrix_3by3 M) {
		var t1 = new dng_vector_3((dng_matrix)M * (dng_vector)new dng_vector_3(1d, 1d, 1d));
		dng_vector_3 t2 = dng_xy_coord.PCStoXYZ;
		fMatrixToPCS = (dng_matrix)new dng_matrix_3by3(t2 [0] / t1 [0], 0d, 0d, 0d, t2 [1] / t1 [1], 0d, 0d, 0d, t2 [2] / t1 [2]) * (dng_matrix)M;
		fMatrixFromPCS = dng_matrix.Invert(fMatrixToPCS);
	}
	public virtual dng_1d_function GammaFunction => dng_1d_identity.Instance;
	public bool IsLinear => GammaFunction.IsIdentity();
	public double GammaEncode(double x) => GammaFunction.Evaluate(x);
	public double GammaDecode(double y) => GammaFunction.EvaluateInverse(y);
	public virtual byte[] ICCProfileBytes => null;
}
