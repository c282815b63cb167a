using System.Diagnostics;
using System.IO;

namespace Calretec.Imaging;

/// <summary>
/// Runs the DNG SDK's dng_validate tool (shipped next to the program, when it is) with the options
/// of a <see cref="dng_convert_params"/>, to turn a DNG into a TIFF.
/// </summary>
public static class DNG
{
	static readonly string ToolPath = Path.Combine(AppContext.BaseDirectory, "dng_validate.exe");

	public static bool IsDNGValidatePresent => File.Exists(ToolPath);

	/// <summary>
	/// Returns the tool's exit code (a <see cref="dng_error_code"/>), or dng_error_unknown when it
	/// cannot be run.
	/// </summary>
	public static int Convert(string path, dng_convert_params dcp)
	{
		if (!IsDNGValidatePresent)
			return (int)dng_error_code.dng_error_unknown;
		var psi = new ProcessStartInfo(ToolPath, dcp + " \"" + path + "\"") { UseShellExecute = false, CreateNoWindow = true };
		using var process = Process.Start(psi);
		if (process is null)
			return (int)dng_error_code.dng_error_unknown;
		process.WaitForExit();
		return process.ExitCode;
	}
}
