/*
 * Pairs a smart album attribute with a name; ToString returns that name, so it shows wherever the
 * item is formatted.
 */
using uStorage.Data;

namespace uStorage.SmartAlbums
{
    public class AttributeItem
    {
        public SAAttribute attribute;
        public string name;

        public override string ToString()
        {
            return name;
        }
    }
}
