/*
 * COM callback interface, based on IUnknown and bound to its GUID, for file dialog notifications:
 * file selection, cancel queries, roaming, file type and registry changes. PreserveSig hands each
 * return value back as-is instead of turning HRESULTs into exceptions.
 */
using System.Runtime.InteropServices;
using Calretec.Controls;

namespace System.Windows.Controls
{
    [Guid("C6F71E17-D4B6-4DD0-BAB1-165ABD2B6D9B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFileDialogEventsNative
    {
        [PreserveSig]
        void OnFileSelected(int result);

        [PreserveSig]
        bool OnCanCancelDialog();

        [PreserveSig]
        void OnRoamingChange(string folder, string filename);

        [PreserveSig]
        void OnFileTypeChanged(nint result);

        [PreserveSig]
        void OnRegistryChanged(string value, RegCheckType checktype);
    }
}
