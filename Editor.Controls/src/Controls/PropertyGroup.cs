/*
 * A named, identified group holding an observable list of PropertyItem entries, with lookup by
 * UniqueId.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class PropertyGroup : PropertyCommon
    {
        private ObservableCollection<PropertyItem> _properties = new ObservableCollection<PropertyItem>();

        public PropertyGroup()
        {
        }

        public ObservableCollection<PropertyItem> Properties => _properties;

        public PropertyItem GetItem(string uniqueId)
        {
            // Returns an item only when exactly one matches; no match and duplicate ids both yield
            // null, so ids must be unique within the group to be found.
            var myItems = _properties.Where((i) => i.UniqueId == uniqueId);
            if (myItems.Count() == 1)
            {
                return myItems.First();
            }
            else
            {
                return null;
            }
        }
    }
}
