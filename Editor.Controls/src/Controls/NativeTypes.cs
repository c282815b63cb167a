using System.Runtime.InteropServices;

namespace Calretec.Controls
{
    /// <summary>
    /// The Win32 COPYDATASTRUCT of WM_COPYDATA; lpData is sent as an ANSI string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }

    /// <summary>
    /// The Win32 POINT that GetCursorPos fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MousePoint
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// The registration helper WS_Register.dll hands out (CreateCBSHelper), as WSProduct calls it.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface CBSHelperInterface
    {
        void InitProduct(int productId);
        bool Start();
        void ManualRegisterProduct([MarshalAs(UnmanagedType.LPWStr)] string eMail, [MarshalAs(UnmanagedType.LPWStr)] string regCode);
        void SetCheckRegCallBack(IntPtr callBack);
        void CheckRegister([MarshalAs(UnmanagedType.LPWStr)] string eMail, RegCheckType checkType);
    }

    /// <summary>
    /// The registration helper WS_Register.dll hands out (CreateRegHelper), as WSRegister calls it.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface W
    {
        bool __n512c594d1d75ae31cb4bbcee([MarshalAs(UnmanagedType.LPWStr)] string eMail, [MarshalAs(UnmanagedType.LPWStr)] string regCode);
        void __n512c594d1d75ae31cb4bbcee();
        bool __n39936ab4019856bc0951a1f6();
        [return: MarshalAs(UnmanagedType.BStr)]
        string __n4487eccd9aee4d5181bfce63();
        [return: MarshalAs(UnmanagedType.BStr)]
        string __n15beffe4dfa517883ae16beb();
        int __ndfc420ccdc69f3a254ae28a6();
    }

    /// <summary>
    /// WINDOWCOMPOSITIONATTRIBDATA of SetWindowCompositionAttribute: the attribute, a pointer
    /// to its data and the data size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        public IntPtr Data;
        public int SizeOfData;
    }

    /// <summary>
    /// ACCENT_POLICY: the accent state and its flags, colour and animation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }

    /// <summary>
    /// The window composition attributes (WCA_*) used here.
    /// </summary>
    internal enum WindowCompositionAttribute
    {
        AccentPolicy = 19,
    }

    /// <summary>
    /// The accent states (ACCENT_*) used here.
    /// </summary>
    internal enum AccentState
    {
        Disabled = 0,
        EnableBlurBehind = 3,
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Where a custom place is added in a file dialog (FDAP).
    /// </summary>
    internal enum FileDialogCustomPlace
    {
        Bottom = 0,
        Top = 1,
    }

    /// <summary>
    /// A rectangle by its edges, as Win32 lays it out.
    /// </summary>
    internal struct LogicalRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}

namespace Calretec.Controls.Converters
{
    internal static class SharedResource
    {
        /// <summary>
        /// The path that stands for the virtual folder of solution items, shown with the drives
        /// icon.
        /// </summary>
        public const string SolutionItemsFolder = "Solution Items";
    }
}
