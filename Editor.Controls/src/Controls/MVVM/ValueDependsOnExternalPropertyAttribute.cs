/*
 * Marks a property to be raised when the outside object registered under SourceName changes
 * PropertyName. Several may be stacked, and each instance keeps its own TypeId.
 */
using System;

namespace Calretec.Controls.MVVM {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ValueDependsOnExternalPropertyAttribute : Attribute {
        private readonly string _sourceName;
        private readonly string _propertyName;

        public ValueDependsOnExternalPropertyAttribute(string sourceName, string propertyName = null) {
            _sourceName = sourceName;
            // Null becomes the empty key, whose dependents are raised on every named change of
            // that source.
            _propertyName = propertyName ?? string.Empty;
        }

        public string SourceName {
            get { return _sourceName; }
        }

        public string PropertyName {
            get { return _propertyName; }
        }

        public override object TypeId {
            get { return this; }
        }
    }
}
