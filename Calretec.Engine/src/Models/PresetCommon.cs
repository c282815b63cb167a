/*
 * Base for presets: holds a display name and a file path, both raising change notifications. The
 * constructor derives Name from the path, so "C:\P\Warm.plnpst" yields "Warm".
 */
using Calretec.Core.MVVM;
using System.IO;

namespace Calretec.Engine.Models
{
    public class PresetCommon : NotificationObject
    {
        private string _Name;
        private string _FileName;

        public PresetCommon(string fileName)
        {
            FileName = fileName;
            Name = Path.GetFileNameWithoutExtension(fileName);
        }

        public string Name
        {
            get { return _Name; }
            set { SetAndRaisePropertyChanged(ref _Name, value, "Name"); }
        }

        public string FileName
        {
            get { return _FileName; }
            set { SetAndRaisePropertyChanged(ref _FileName, value, "FileName"); }
        }
    }
}
