/*
 * Holds conversion options as nullable values, where null means not set, and renders the set ones
 * into a string. ToString appends one fragment per option in a fixed order. Booleans appear only
 * when true, numbers whenever present, and file names only when neither null nor empty. FinalSpace
 * is written as its integer value, and FinalPixelType has no fragment.
 */
using System.Text;
namespace Calretec.Imaging;
public class dng_convert_params {
	/// <summary>
	/// All fields start null, and the properties pass values through without checks.
	/// </summary>
	bool? fVerbose, fFourColorBayer, fSixteenBits;
	int? fMosaicPlane;
	uint? fPreferredSize, fMinimumSize, fMaximumSize, fProxyDNGSize;
	dng_color_space_enum? fFinalSpace;
	uint? fFinalPixelType;
	string fDumpStage1, fDumpStage2, fDumpStage3, fDumpTIF, fDumpDNG;
	public dng_convert_params() {
	}
	public bool? Verbose {
		get => fVerbose;
		set => fVerbose = value;
	}
	public bool? FourColorBayer {
		get => fFourColorBayer;
		set => fFourColorBayer = value;
	}
	public bool? SixteenBits {
		get => fSixteenBits;
		set => fSixteenBits = value;
	}
	public int? MosaicPlane {
		get => fMosaicPlane;
		set => fMosaicPlane = value;
	}
	public uint? PreferredSize {
		get => fPreferredSize;
		set => fPreferredSize = value;
	}
	public uint? MinimumSize {
		get => fMinimumSize;
		set => fMinimumSize = value;
	}
	public uint? MaximumSize {
		get => fMaximumSize;
		set => fMaximumSize = value;
	}
	public uint? ProxyDNGSize {
		get => fProxyDNGSize;
		set => fProxyDNGSize = value;
	}
	public dng_color_space_enum? FinalSpace {
		get => fFinalSpace;
		set => fFinalSpace = value;
	}
	public uint? FinalPixelType {
		get => fFinalPixelType;
		set => fFinalPixelType = value;
	}
	public string DumpStage1 {
		get => fDumpStage1;
		set => fDumpStage1 = value;
	}
	public string DumpStage2 {
		get => fDumpStage2;
		set => fDumpStage2 = value;
	}
	public string DumpStage3 {
		get => fDumpStage3;
		set => fDumpStage3 = value;
	}
	public string DumpTIF {
		get => fDumpTIF;
		set => fDumpTIF = value;
	}
	public string DumpDNG {
		get => fDumpDNG;
		set => fDumpDNG = value;
	}

	public override string ToString() {
		var y = true;
		var sb = new StringBuilder();
		// This is a lifted comparison: a null Verbose compares unequal to true, so unset and false
		// are both omitted.
		if (Verbose == y) {
			sb.Append(bb.mr(1699755789));
		}
		if (FourColorBayer == y) {
			sb.Append(bb.mr(1699755827));
		}
		if (SixteenBits == y) {
			sb.Append(bb.mr(1699755832));
		}
		if (MosaicPlane.HasValue) {
			sb.Append(string.Format(bb.mr(1699755821), MosaicPlane.Value));
		}
		if (PreferredSize.HasValue) {
			sb.Append(string.Format(bb.mr(1699755743), PreferredSize.Value));
		}
		if (MinimumSize.HasValue) {
			sb.Append(string.Format(bb.mr(1699755726), MinimumSize.Value));
		}
		if (MaximumSize.HasValue) {
			sb.Append(string.Format(bb.mr(1699755774), MaximumSize.Value));
		}
		if (ProxyDNGSize.HasValue) {
			sb.Append(string.Format(bb.mr(1699755758), ProxyDNGSize.Value));
		}
		if (FinalSpace.HasValue) {
			// The cast to int makes the enum format as its number rather than its name.
			sb.Append(string.Format(bb.mr(1699755676), (int)FinalSpace.Value));
		}
		if (!string.IsNullOrEmpty(DumpStage1)) {
			sb.Append(string.Format(bb.mr(1699755662), DumpStage1));
		}
		if (!string.IsNullOrEmpty(DumpStage2)) {
			sb.Append(string.Format(bb.mr(1699755710), DumpStage2));
		}
		if (!string.IsNullOrEmpty(DumpStage3)) {
			sb.Append(string.Format(bb.mr(1699755694), DumpStage3));
		}
		if (!string.IsNullOrEmpty(DumpTIF)) {
			sb.Append(string.Format(bb.mr(1699755614), DumpTIF));
		}
		if (!string.IsNullOrEmpty(DumpDNG)) {
			sb.Append(string.Format(bb.mr(1699755596), DumpDNG));
		}
		return sb.ToString();
	}
}
