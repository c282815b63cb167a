namespace Calretec.WinUI.SettingsUI;

/// <summary>A date format offered for the "date taken" line of the info panel.</summary>
public class DateFormatValue
{
    public string Format { get; set; }

    public override string ToString() => DateTime.Now.ToString(Format, System.Globalization.CultureInfo.CurrentCulture);
}
