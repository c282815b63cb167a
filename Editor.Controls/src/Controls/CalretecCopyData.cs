/*
 * Broadcasts a short named notification to other running processes whose names begin with one of
 * three prefixes, by sending each such process's main window a WM_COPYDATA message. Each public
 * helper fills a COPYDATASTRUCT with its own numeric code and string, then hands it to
 * SendCopyData. SendCopyData passes the sending process's own main window handle as wParam.
 */
using System; 
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Calretec.Controls
{
    public static class CalretecCopyData
    {
        public const int WM_COPYDATA = 0x4A;
        public const string WM_LIVEUPDATE = "LiveUpdate";
        public const string WM_ACTIVPROD = "ActivationFailed";
        public const string WM_UPDLICENSE = "UpdateLicense";
        /// <summary>
        /// SendMessage waits until the target window has handled the message, so the broadcast loop
        /// reaches receivers one at a time.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public static void LiveUpdate(bool self=true)
        {
            // cbData is the string length plus one, e.g. the 10 characters of "LiveUpdate" give
            // 11.
            var cds = new COPYDATASTRUCT { dwData = 1, lpData = WM_LIVEUPDATE , cbData = WM_LIVEUPDATE.Length + 1 };
            SendCopyData(ref cds,self);
        }

        public static void UpdateLicense (bool self=true)
        {
            var cds = new COPYDATASTRUCT { dwData = 2, lpData = WM_UPDLICENSE, cbData = WM_UPDLICENSE.Length + 1 };
            SendCopyData(ref cds,self);
        }

        public static void ActivationFailed(bool self=true)
        {
            var cds = new COPYDATASTRUCT { dwData = 3, lpData = WM_ACTIVPROD, cbData = WM_ACTIVPROD.Length + 1 };
            SendCopyData(ref cds,self);
        }

        public static void SendCopyData(ref COPYDATASTRUCT cds, bool self)
        {

            MainWindowFinder finder = new MainWindowFinder();

            Process  currentPROC =Process.GetCurrentProcess() ;

            IntPtr caller = finder.FindMainWindow(currentPROC.Id);

            foreach (Process p in Process.GetProcesses())
            {

                 // With self true, the sending process is skipped even when its name matches a
                 // prefix.
                 if (self && p.Id == currentPROC.Id) 
                     continue;
                
                if (p.ProcessName.StartsWith("PHO") || p.ProcessName.StartsWith("DMX") || p.ProcessName.StartsWith("Calretec DMX Manager"))
                {
                    SendMessage(finder.FindMainWindow(p.Id), WM_COPYDATA,caller , ref cds);
                }
            }
        }


    }
}
