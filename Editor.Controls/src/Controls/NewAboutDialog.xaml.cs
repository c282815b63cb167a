using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using Calretec.Controls.Properties;
using System.IO;

namespace Calretec.Controls
{
    public partial class NewAboutDialog : Window
    {
        public NewAboutDialog(Uri splashUri, bool bundle = false)
        {
            InitializeComponent();
            this.Title = StringTable.About;
        }

        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            var hyperlink = (Hyperlink)sender;
            try
            {
                // Shell execution opens the address with its registered handler; if that throws,
                // the address is passed to IExplore.exe instead.
                Process.Start(new ProcessStartInfo(hyperlink.NavigateUri.ToString()) { UseShellExecute = true });
            }
            catch (Exception)
            {
                Process.Start("IExplore.exe", hyperlink.NavigateUri.ToString());
            }
        }

        public static Style ButtonStyle
        {
            get;  set;
        }

        public static void Show(Window parent, string appName, string copyright, Uri splashUri, bool isBundle)
        {
            var dlg = new NewAboutDialog(splashUri, isBundle);
            dlg.Owner = parent;
            dlg.runAppName.Text = appName;
            dlg.runCopyright.Text = copyright;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Reads the PE link timestamp of a file: the 32-bit value at offset 60 gives the PE header
        /// position, and the timestamp lies 8 bytes after it, in seconds since 1970. Only the first
        /// 2048 bytes are read, so the header must fall within them.
        /// </summary>
        static DateTime GetLinkerTime(string filePath)
        {
            const int PeHeaderOffset = 60;
            const int LinkerTimestampOffset = 8;
            var buffer = new byte[2048];
            FileStream stream = null;
            try
            {
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                stream.Read(buffer, 0, 2048);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            var pos = BitConverter.ToInt32(buffer, PeHeaderOffset);
            var secondsSince1970 = BitConverter.ToInt32(buffer, pos + LinkerTimestampOffset);
            // The stamp counts seconds from 1970 in UTC, so the result is a UTC time.
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(secondsSince1970);
            return dt;
        }
    }
}
