/*
 * Describes an RGB or monochrome color space by matrices to and from the profile connection space
 * plus an overridable gamma curve. It can serialize that description as a matrix-and-curves ICC
 * display profile. Derived classes call SetMatrixToPCS or SetMonochrome to set both matrices
 * before MatrixProfile, Colorant or IsMonochrome read them.
 */
using System.Buffers.Binary;
using System.Text;

namespace Calretec.Imaging;
public abstract class dng_color_space {
	protected dng_matrix fMatrixToPCS;
	protected dng_matrix fMatrixFromPCS;
	protected dng_color_space() {
	}
	public bool IsMonochrome => this.fMatrixToPCS.Cols == 1;
	public dng_matrix MatrixToPCS => fMatrixToPCS;
	public dng_matrix MatrixFromPCS => fMatrixFromPCS;
	protected void SetMonochrome() {
		// For monochrome, one gray value maps to the PCS white as a 3×1 column, and the 1×3 row
		// takes back only the middle (Y) component.
		fMatrixToPCS = dng_xy_coord.PCStoXYZ.AsColumn();
		var row = new dng_matrix(1, 3);
		row [0][0] = 0d;
		row [0][1] = 1d;
		row [0][2] = 0d;
		fMatrixFromPCS = row;
	}
	protected void SetMatrixToPCS(dng_matrix_3by3 M) {
		var t1 = new dng_vector_3(M * new dng_vector_3(1d, 1d, 1d));
		dng_vector_3 t2 = dng_xy_coord.PCStoXYZ;
		// Each row of M is scaled by the PCS white over that row's sum, so RGB (1, 1, 1) lands
		// exactly on the PCS white. A row summing to 2 against a white component of 1 is halved.
		fMatrixToPCS = new dng_matrix_3by3(t2 [0] / t1 [0], 0d, 0d, 0d, t2 [1] / t1 [1], 0d, 0d, 0d, t2 [2] / t1 [2]) * M;
		fMatrixFromPCS = dng_matrix.Invert(fMatrixToPCS);
	}
	public virtual dng_1d_function GammaFunction => dng_1d_identity.Instance;
	public bool IsLinear => GammaFunction.IsIdentity();
	public double GammaEncode(double x) => GammaFunction.Evaluate(x);
	public double GammaDecode(double y) => GammaFunction.EvaluateInverse(y);
	public virtual byte[] ICCProfileBytes => null;
	/// <summary>
	/// A display profile (ICC 2.1, matrix and curves) of this space: the columns of MatrixToPCS as
	/// the red, green and blue colorants, the PCS white, and GammaDecode sampled into one curve
	/// shared by the three channels.
	/// </summary>
	protected byte[] MatrixProfile(string description) {
		byte[] text = Encoding.ASCII.GetBytes(description + "\0");
		// The text-description tag holds the type, a reserved word, the ASCII length including the
		// terminator, then the text; the rest of the extra 90 bytes stays zero.
		byte[] desc = Tag("desc", text.Length + 90);
		BinaryPrimitives.WriteInt32BigEndian(desc.AsSpan(8), text.Length);
		text.CopyTo(desc, 12);
		byte[] curve = Tag("curv", 12 + 2 * 1024);
		BinaryPrimitives.WriteInt32BigEndian(curve.AsSpan(8), 1024);
		for (int i = 0; i < 1024; i++) {
			BinaryPrimitives.WriteUInt16BigEndian(curve.AsSpan(12 + 2 * i), (ushort)Math.Round(65535d * Math.Clamp(GammaDecode(i / 1023d), 0d, 1d)));
		}
		dng_vector_3 white = dng_xy_coord.PCStoXYZ;
		var tags = new List<(string Signature, byte[] Data)> {
			("desc", desc), ("wtpt", XYZ(white [0], white [1], white [2])),
			("rXYZ", Colorant(0)), ("gXYZ", Colorant(1)), ("bXYZ", Colorant(2)),
			("rTRC", curve), ("gTRC", curve), ("bTRC", curve)
		};
		// Tags holding the same data share it.
		int size = 132 + 12 * tags.Count;
		// byte[] keys compare by reference, so only the three TRC entries, which hold the same
		// array, share one offset. Each stored block is padded to a multiple of 4 bytes.
		var offsets = new Dictionary<byte[], int>();
		foreach (var tag in tags) {
			if (offsets.TryAdd(tag.Data, size)) {
				size += (tag.Data.Length + 3) & ~3;
			}
		}
		byte[] profile = new byte[size];
		BinaryPrimitives.WriteInt32BigEndian(profile, size);
		// The header has version 2.1 at offset 8, device class, color space and PCS signatures
		// from 12, the acsp signature at 36, and the illuminant at 68 as XYZ data without its
		// 8-byte type header.
		profile [8] = 2;
		profile [9] = 0x10;
		Encoding.ASCII.GetBytes("mntrRGB XYZ ").CopyTo(profile, 12);
		Encoding.ASCII.GetBytes("acsp").CopyTo(profile, 36);
		XYZ(white [0], white [1], white [2]).AsSpan(8).CopyTo(profile.AsSpan(68));
		BinaryPrimitives.WriteInt32BigEndian(profile.AsSpan(128), tags.Count);
		for (int i = 0; i < tags.Count; i++) {
			Encoding.ASCII.GetBytes(tags [i].Signature).CopyTo(profile, 132 + 12 * i);
			BinaryPrimitives.WriteInt32BigEndian(profile.AsSpan(136 + 12 * i), offsets [tags [i].Data]);
			BinaryPrimitives.WriteInt32BigEndian(profile.AsSpan(140 + 12 * i), tags [i].Data.Length);
			tags [i].Data.CopyTo(profile, offsets [tags [i].Data]);
		}
		return profile;
	}
	private byte[] Colorant(int column) => XYZ(fMatrixToPCS [0] [column], fMatrixToPCS [1] [column], fMatrixToPCS [2] [column]);
	private static byte[] XYZ(double x, double y, double z) {
		byte[] tag = Tag("XYZ ", 20);
		// Values are written as s15Fixed16 numbers, so 1.0 becomes 65536.
		BinaryPrimitives.WriteInt32BigEndian(tag.AsSpan(8), (int)Math.Round(x * 65536d));
		BinaryPrimitives.WriteInt32BigEndian(tag.AsSpan(12), (int)Math.Round(y * 65536d));
		BinaryPrimitives.WriteInt32BigEndian(tag.AsSpan(16), (int)Math.Round(z * 65536d));
		return tag;
	}
	private static byte[] Tag(string type, int length) {
		byte[] tag = new byte[length];
		Encoding.ASCII.GetBytes(type).CopyTo(tag, 0);
		return tag;
	}
}
