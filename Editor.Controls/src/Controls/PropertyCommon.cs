/*
 * Holds the string UniqueId and Name shared by PropertyGroup and PropertyItem, both starting empty
 * and set through BindableBase's SetAndRaisePropertyChanged with the property's name.
 */
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class PropertyCommon : BindableBase
    {
        /// <summary>
        /// Empty rather than null, so a new instance never returns null.
        /// </summary>
        private string uniqueId=string.Empty;
        private string name=string.Empty;

        public PropertyCommon()
        {
        }

        public string UniqueId
        {
            get
            {
                return uniqueId;
            }
            set
            {
                this.SetAndRaisePropertyChanged(ref this.uniqueId, value, "UniqueId");
            }
        }

        public string Name
        {
            get { return name; }
            set { SetAndRaisePropertyChanged(ref name, value, "Name"); }
        }
    }
}
