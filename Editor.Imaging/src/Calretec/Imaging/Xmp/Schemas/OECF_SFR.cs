using System;

namespace Calretec.Imaging.Xmp.Schemas;

public class OECF_SFR : IXmpStructure
{
    /// <summary>
    /// Names would carry one entry per column, and Values would carry Columns × Rows rationals,
    /// e.g. 2 × 3 = 6. Nothing here checks either array length against Columns or Rows.
    /// </summary>
    private int _columns;
    private int _rows;
    private string[] _names;
    private Rational[] _values;

    /// <summary>
    /// Initializes a new instance of the <see cref="OECF_SFR"/> class.
    /// </summary>
    public OECF_SFR()
    {
    }

    /// <summary>
    /// Gets or sets the columns.
    /// </summary>
    /// <value>The columns.</value>
    public int Columns { get => _columns; set => _columns = value; }

    /// <summary>
    /// Gets or sets the rows.
    /// </summary>
    /// <value>The rows.</value>
    public int Rows { get => _rows; set => _rows = value; }

    /// <summary>
    /// Gets or sets the names.
    /// </summary>
    /// <value>The names.</value>
    public string[] Names { get => _names; set => _names = value; }

    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values.</value>
    public Rational[] Values { get => _values; set => _values = value; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>The value.</returns>
    public object GetValue()
    {
        throw new NotImplementedException();
    }
}
