namespace System.Windows.Media;

/// <summary>
/// CIE L*a*b* colour: L in 0..100, a and b around 0.
/// </summary>
public struct Lab
{
    public float L, a, b;
    public Lab(float l, float a, float b)
    {
        this.L = l;
        this.a = a;
        this.b = b;
    }

    /// <summary>
    /// Converts to XYZ relative to the given reference white (CIE 1976 formulas).
    /// </summary>
    public void Lab2XYZ(ref XYZ xyz, XYZ white)
    {
        const double epsilon = 216.0 / 24389.0;
        const double kappa = 24389.0 / 27.0;
        double fy = (L + 16.0) / 116.0;
        double fx = fy + a / 500.0;
        double fz = fy - b / 200.0;
        double fx3 = fx * fx * fx;
        double fz3 = fz * fz * fz;
        double xr = fx3 > epsilon ? fx3 : (116.0 * fx - 16.0) / kappa;
        double yr = L > kappa * epsilon ? fy * fy * fy : L / kappa;
        double zr = fz3 > epsilon ? fz3 : (116.0 * fz - 16.0) / kappa;
        xyz.X = (float)(xr * white.X);
        xyz.Y = (float)(yr * white.Y);
        xyz.Z = (float)(zr * white.Z);
    }
}
