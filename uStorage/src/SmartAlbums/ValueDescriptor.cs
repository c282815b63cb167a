/*
 * Holds a list of BaseValue entries and an editable flag that defaults to false; Values stays null
 * until assigned.
 */
using uStorage.Data;
using uStorage.Data.SmartAlbumValues;

namespace uStorage.SmartAlbums;

public class ValueDescriptor
{
    public List<BaseValue> Values;
    public bool IsEditable = false;
}
