namespace Calretec.Imaging.Xmp.Schemas;

public partial class XmpGPSCoordinate : IXmpObject
{
    /// <summary>
    /// TotalDegrees holds the whole angle as one double; nothing here limits its range or sign.
    /// </summary>
    private double _degrees;
    private GPSCoordinateK _k;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpGPSCoordinate"/> class.
    /// </summary>
    /// <param name="degrees">The degrees.</param>
    /// <param name="k">The value.</param>
    public XmpGPSCoordinate(double degrees, GPSCoordinateK k)
    {
        // Both arguments are stored exactly as passed, with no normalisation.
        _degrees = degrees;
        _k = k;
    }

    /// <summary>
    /// Gets or sets the degrees.
    /// </summary>
    /// <value>The degrees.</value>
    public double TotalDegrees { get => _degrees; set => _degrees = value; }

    /// <summary>
    /// Gets or sets the k.
    /// </summary>
    /// <value>The k.</value>
    public GPSCoordinateK K { get => _k; set => _k = value; }

    /// <summary>
    /// Returns a <see cref="System.String"></see> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"></see> that represents this instance.
    /// </returns>
    public override string ToString()
    {
        // The cast throws if GetValue returns anything other than a string. A null result makes
        // ToString return null.
        return (string)GetValue();
    }
}
