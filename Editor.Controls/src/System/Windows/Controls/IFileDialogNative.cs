/*
 * Declares a RECT struct that wraps a LogicalRect and three ints, and an IUnknown-based COM
 * listener. The listener's PreserveSig methods return values directly for apply and can-apply
 * checks, change notice, state save and restore, and reset.
 */
using System.Runtime.InteropServices;

namespace System.Windows.Controls
{
    internal struct RECT
    {
        public LogicalRect Bounds;

        public int First;
        public int Second;
        public int Third;
    }

    [Guid("A0D37F6D-E8DE-4321-988D-0B25885D28FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFileDialogListener
    {
        [PreserveSig]
        bool OnApply(string previousFolder, string previousFilename);

        [PreserveSig]
        void OnChange();

        [PreserveSig]
        bool OnCanApply();

        [PreserveSig]
        string OnSaveState();

        [PreserveSig]
        string OnRestoreState();

        [PreserveSig]
        int OnReset();
    }
}
