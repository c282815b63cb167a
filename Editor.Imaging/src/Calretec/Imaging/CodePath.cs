namespace Calretec.Imaging;

/// <summary>
/// The list of possible code paths that can be used to access pixel data.
/// </summary>
public enum CodePath
{
    /// <summary>
    /// Standard C# managed code path.
    /// </summary>
    CSharp,

    /// <summary>
    /// C++ native code path.
    /// </summary>
    Cpp,

    /// <summary>
    /// Native SSE extension code path.
    /// </summary>
    SSE,

    /// <summary>
    /// Native AVX extension code path.
    /// </summary>
    AVX,

    /// <summary>
    /// C++ accelerated massive parallelism code path.
    /// </summary>
    CppAMP,

    /// <summary>
    /// OpenCL code path.
    /// </summary>
    OpenCL,

    /// <summary>
    /// Intel IPP library code paths.
    /// </summary>
    IPP,
    IPPAsm,
    IPP_AVX2,

    /// <summary>
    /// Reference (plain managed) code path.
    /// </summary>
    ReferenceC = CSharp,

    SSE4 = SSE
}
