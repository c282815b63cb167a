/*
 * Marks a property as depending on up to six properties of the same object. Like
 * ValidationDependsOnProperty it derives from DependsOnPropertyAttribute, so both feed the
 * same-object map.
 */
using System;

namespace Calretec.Controls.MVVM {
    /// <summary>
    /// Only one may sit on a property, so all names go into one attribute, and six is the most any
    /// overload takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ValueDependsOnPropertyAttribute : DependsOnPropertyAttribute {

        /// <summary>
        /// The default argument passes null straight on to the base constructor.
        /// </summary>
        public ValueDependsOnPropertyAttribute(string propertyName = null) : base(propertyName) {
        }
        public ValueDependsOnPropertyAttribute(string propertyName1, string propertyName2) : base(propertyName1, propertyName2) {
        }
        public ValueDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3) : base(propertyName1, propertyName2, propertyName3) {
        }
        public ValueDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3, string propertyName4) : base(propertyName1, propertyName2, propertyName3, propertyName4) {
        }
        public ValueDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3, string propertyName4, string propertyName5) : base(propertyName1, propertyName2, propertyName3, propertyName4, propertyName5) {
        }
        public ValueDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3, string propertyName4, string propertyName5, string propertyName6) : base(propertyName1, propertyName2, propertyName3, propertyName4, propertyName5, propertyName6) {
        }
    }
}
