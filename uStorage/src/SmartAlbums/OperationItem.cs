/*
 * Pairs a smart album operation with a name; ToString returns that name, so it shows wherever the
 * item is formatted.
 */
using uStorage.Data;

namespace uStorage.SmartAlbums
{
    public class OperationItem
    {
        public SAOperation operation;
        public string name;

        public override string ToString()
        {
            return name;
        }
    }
}
