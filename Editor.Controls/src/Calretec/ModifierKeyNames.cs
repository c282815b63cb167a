namespace Calretec
{
    /// <summary>
    /// The display names of the modifier keys, from the same resources KeyUtil uses.
    /// </summary>
    internal static class ModifierKeyNames
    {
        public static string CtrlKey() => Resources.Ctrl;

        public static string ShiftKey() => Resources.Shift;

        public static string AltKey() => Resources.Alt;

        public static string WinKey() => Resources.Win;
    }
}
