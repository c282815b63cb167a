namespace Calretec.Engine
{
    /// <summary>
    /// Plain strings of the engine that are not in the string table.
    /// </summary>
    public static class Resources
    {
        public static string Format_CorruptedFile => "The preset file is corrupted or could not be saved: ";

        public static string Correction => "Correction";
    }
}

namespace Calretec.Imaging
{
    /// <summary>
    /// Plain imaging strings the engine shows.
    /// </summary>
    public static class Resources
    {
        public static string MsgBox_ReEditPreset => ". Please edit the preset again.";
    }
}
