/*
 * Attribute that maps schema properties: Read matches a query key against PropertyId, and Save
 * writes PropertyId in place of the property name when it is non-empty. Category defaults to
 * Inherit.
 */
using System;

namespace Calretec.Imaging.Xmp
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class XmpAttribute : Attribute
    {
        #region Constructors

        public XmpAttribute()
        {
            // make it easy and provide a default Category
            Category = XmpCategory.Inherit;
        }

        #endregion

        #region Properties

        public string Namespace { get; set; }
        public XmpCategory Category { get; set; }
        public string PropertyId { get; set; }

        #endregion
    }
}
