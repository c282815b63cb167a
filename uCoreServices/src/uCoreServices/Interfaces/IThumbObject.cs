/*
 * Describes an item shown as a thumbnail: its image URL, name, effect type, description, numeric
 * id and a date for ordering.
 */
using System;
using uCoreServices.Enumerations;

namespace uCoreServices.Interfaces
{
    public interface IThumbObject
    {
        string   ThumbnailUrl { get; }
        string   GetName();
        SpecialEffect GetEffectType();
        string   GetDescription();
        int      ObjID { get; }
        DateTime SortDate { get; }
    }
}
