using System.ComponentModel;
using System.Diagnostics;

namespace Calretec.Platform
{
    /// <summary>Starting programs and documents through the shell.</summary>
    public static class Process
    {
        /// <summary>Opens a document, folder or web address with the program the shell gives it.</summary>
        public static void StartShell(string target, object arguments = null)
        {
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            var info = new ProcessStartInfo(target) { UseShellExecute = true };
            if (arguments != null)
            {
                info.Arguments = arguments.ToString();
            }
            try
            {
                System.Diagnostics.Process.Start(info);
            }
            catch (Win32Exception ex)
            {
                uCoreServices.Logger.Logger.Append("StartShell " + target + ": " + ex.Message);
            }
        }
    }
}
