using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Windows;
using Calretec.Boost.ViewModels;
using Engine.Properties;

namespace Engine.ViewModels
{
    /// <summary>
    /// The shell of the editor program: the image types it opens, its name, and the recent
    /// documents kept in the user settings.
    /// </summary>
    public class EngineShellViewModel : ShellViewModel
    {
        protected static readonly Regex s_ImageExtensionRegex = new Regex(
            @"\.(jpe?g|jpe|jfif|png|bmp|dib|gif|tiff?|wdp|jxr|hdp|dng)$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        public EngineShellViewModel()
        {
            RecentDocuments = Settings.Default.RecentDocuments;
        }

        /// <summary>
        /// Matches the file names of the images the editor opens.
        /// </summary>
        public Regex ImageExtensionRegex
        {
            get { return s_ImageExtensionRegex; }
        }

        public override string AppName
        {
            get
            {
                var app = Application.Current as App;
                return app != null && app.Helper != null ? app.Helper.ProductName : base.AppName;
            }
        }

        /// <summary>
        /// Writes the recent list back to the settings on every change, newest first.
        /// </summary>
        protected override void OnRecentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnRecentItemsCollectionChanged(sender, e);
            var documents = new StringCollection();
            foreach (var item in RecentItems)
                documents.Add(item);
            RecentDocuments = documents;
            Settings.Default.RecentDocuments = documents;
            Settings.Default.Save();
        }
    }
}
