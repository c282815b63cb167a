/*
 * Marks a property as depending on one to five properties of the same object. Because it derives
 * from DependsOnPropertyAttribute, NotifyPropertyChangedObject's reflection scan puts it into the
 * same-object map, and a change to any listed property raises the marked one. Only one may sit on
 * a property, though it can sit alongside ValueDependsOnProperty.
 */
using System;

namespace Calretec.Controls.MVVM {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ValidationDependsOnPropertyAttribute : DependsOnPropertyAttribute {
        public ValidationDependsOnPropertyAttribute(string propertyName) : base(propertyName) {
        }
        public ValidationDependsOnPropertyAttribute(string propertyName1, string propertyName2) : base(propertyName1, propertyName2) {
        }
        public ValidationDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3) : base(propertyName1, propertyName2, propertyName3) {
        }
        public ValidationDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3, string propertyName4) : base(propertyName1, propertyName2, propertyName3, propertyName4) {
        }
        public ValidationDependsOnPropertyAttribute(string propertyName1, string propertyName2, string propertyName3, string propertyName4, string propertyName5) : base(propertyName1, propertyName2, propertyName3, propertyName4, propertyName5) {
        }
    }
}
