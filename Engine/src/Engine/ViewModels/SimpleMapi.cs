/*
 * Opens a new message in the default mail program with one file attached, through the Simple MAPI
 * call MAPISendMail. SendMail writes one file descriptor into memory it allocates, points a
 * one-file message at it, and calls the native function. The memory block is freed in the finally
 * block.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Engine.ViewModels
{
    /// <summary>
    /// Simple MAPI: opens a new message of the default mail program with one file attached.
    /// </summary>
    internal static class SimpleMapi
    {
        /// <summary>
        /// MAPI_DIALOG opens the message for the user to edit instead of sending it at once;
        /// MAPI_LOGON_UI lets the mail program ask for a logon.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int SUCCESS_SUCCESS = 0;
        /// <summary>
        /// Returned when the user cancels the message; SendMail counts it as success, so no error
        /// is shown.
        /// </summary>
        private const int MAPI_USER_ABORT = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            /// <summary>
            /// -1 asks the mail program not to place the attachment inside the note text.
            /// </summary>
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// False when no mail program answered; a message the user closes counts as sent.
        /// </summary>
        public static bool SendMail(string file, string subject)
        {
            var size = Marshal.SizeOf(typeof(MapiFileDesc));
            var files = Marshal.AllocHGlobal(size);
            try
            {
                // StructureToPtr makes unmanaged copies of both strings; passing false is right
                // because the block was just allocated and holds no old structure.
                Marshal.StructureToPtr(new MapiFileDesc { path = file, name = Path.GetFileName(file) }, files, false);
                var message = new MapiMessage { subject = subject, fileCount = 1, files = files };
                // Zero session and window handles give a temporary session and no owner window.
                var result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_DIALOG | MAPI_LOGON_UI, 0);
                // Frees the unmanaged strings made by StructureToPtr; FreeHGlobal in the finally
                // block releases only the block itself.
                Marshal.DestroyStructure(files, typeof(MapiFileDesc));
                return result == SUCCESS_SUCCESS || result == MAPI_USER_ABORT;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(files);
            }
        }
    }
}
