/*
 * Marks a property to be raised on every CollectionChanged of the collection registered under
 * SourceName. Several may be stacked, and TypeId returns the instance so that each one stays
 * distinct.
 */
using System;

namespace Calretec.Controls.MVVM {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ValueDependsOnCollectionAttribute : Attribute {
        private readonly string _sourceName;

        public ValueDependsOnCollectionAttribute(string sourceName) {
            _sourceName = sourceName;
        }

        public string SourceName {
            get { return _sourceName; }
        }

        public override object TypeId {
            get { return this; }
        }
    }
}
