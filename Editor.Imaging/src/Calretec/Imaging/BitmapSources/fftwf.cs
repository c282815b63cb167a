/*
 * Declares P/Invoke bindings for single-precision FFTW in libfftw3f-3, with its planner flags as
 * an enum. A caller allocates arrays with malloc and builds a 2-D real-to-complex or
 * complex-to-real plan. It runs the plan with execute and releases the plan with destroy_plan and
 * the arrays with free.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Planner flags of FFTW (fftw3.h).
/// </summary>
[Flags]
public enum fftw_flags : uint
{
    /// <summary>
    /// Measure is zero, the planner's default, so it sets no bit of its own and only the other
    /// flags can be combined with it.
    /// </summary>
    Measure = 0,
    DestroyInput = 1U << 0,
    Unaligned = 1U << 1,
    ConserveMemory = 1U << 2,
    Exhaustive = 1U << 3,
    PreserveInput = 1U << 4,
    Patient = 1U << 5,
    Estimate = 1U << 6,
}

/// <summary>
/// The single-precision FFTW entry points (libfftw3f).
/// </summary>
public static class fftwf
{
    private const string Library = "libfftw3f-3";

    [DllImport(Library, EntryPoint = "fftwf_malloc")]
    public static extern IntPtr malloc(int length);

    [DllImport(Library, EntryPoint = "fftwf_free")]
    public static extern void free(IntPtr mem);

    [DllImport(Library, EntryPoint = "fftwf_plan_dft_r2c_2d")]
    public static extern IntPtr dft_r2c_2d(int nx, int ny, IntPtr input, IntPtr output, fftw_flags flags);

    [DllImport(Library, EntryPoint = "fftwf_plan_dft_c2r_2d")]
    public static extern IntPtr dft_c2r_2d(int nx, int ny, IntPtr input, IntPtr output, fftw_flags flags);

    [DllImport(Library, EntryPoint = "fftwf_execute")]
    public static extern void execute(IntPtr plan);

    [DllImport(Library, EntryPoint = "fftwf_destroy_plan")]
    public static extern void destroy_plan(IntPtr plan);
}
