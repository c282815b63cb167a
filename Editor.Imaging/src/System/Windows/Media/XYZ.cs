/*
 * Holds float colour triples: XYZ, with a set of named reference values whose Y is 1, and xyY,
 * which keeps lowercase x and y beside an uppercase Y.
 */
namespace System.Windows.Media;

public struct XYZ
{
    /// <summary>
    /// The fields are public and writable, so callers can change any XYZ value they hold.
    /// </summary>
    public float X, Y, Z;
    public XYZ(float x, float y, float z)
    {
        this.X = x;
        this.Y = y;
        this.Z = z;
    }

    /// <summary>
    /// Every reference value has Y of 1.00000, so each X and Z is given relative to that Y.
    /// </summary>
    private static readonly XYZ illuminantA = new(1.09850f, 1.00000f, 0.35585f);
    private static readonly XYZ illuminantB = new(0.99072f, 1.00000f, 0.85223f);
    private static readonly XYZ illuminantC = new(0.98074f, 1.00000f, 1.18232f);
    private static readonly XYZ illuminantD50 = new(0.96422f, 1.00000f, 0.82521f);
    private static readonly XYZ illuminantD55 = new(0.95682f, 1.00000f, 0.92149f);
    private static readonly XYZ illuminantD65 = new(0.95047f, 1.00000f, 1.08883f);
    private static readonly XYZ illuminantD75 = new(0.94972f, 1.00000f, 1.22638f);
    private static readonly XYZ illuminantE = new(1.00000f, 1.00000f, 1.00000f);
    private static readonly XYZ illuminantF2 = new(0.99186f, 1.00000f, 0.67393f);
    private static readonly XYZ illuminantF7 = new(0.95041f, 1.00000f, 1.08747f);
    private static readonly XYZ illuminantF11 = new(1.00962f, 1.00000f, 0.64350f);

    /// <summary>
    /// Each property returns a copy of its private static struct, so changing X, Y or Z on the
    /// result leaves the shared value unchanged.
    /// </summary>
    public static XYZ A => illuminantA;
    public static XYZ B => illuminantB;
    public static XYZ C => illuminantC;
    public static XYZ D50 => illuminantD50;
    public static XYZ D55 => illuminantD55;
    public static XYZ D65 => illuminantD65;
    public static XYZ D75 => illuminantD75;
    public static XYZ E => illuminantE;
    public static XYZ F2 => illuminantF2;
    public static XYZ F7 => illuminantF7;
    public static XYZ F11 => illuminantF11;
}

public struct xyY
{
    public float x, y, Y;
    public xyY(float x, float y, float Y)
    {
        // C# names are case-sensitive, so x and Y are separate fields. The this. prefix keeps the
        // parameter Y from being assigned to itself.
        this.x = x;
        this.y = y;
        this.Y = Y;
    }
}
