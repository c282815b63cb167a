namespace Calretec.WinUI.Shell.Settings;

/// <summary>The icon files of the settings tabs (under Assets/Settings).</summary>
public static class Glyphs
{
    public const string General = "General.png";
    public const string Appearance = "Appearance.png";
    public const string Import = "Import.png";
    public const string Viewer = "Viewer.png";
    public const string Accounts = "Accounts.png";
    public const string Language = "Language.png";
    public const string Apps = "Apps.png";
}
