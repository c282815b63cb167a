/*
 * Marks a property to be raised when an item of the collection registered under SourceName, with
 * item listening on, changes one of PropertyNames. Only one may sit on a property, so all item
 * property names go into a single attribute, up to five. The overloads taking two or more names
 * check each of them through Assert. The one-name form does not check, and stores the name as
 * given.
 */
using System;

namespace Calretec.Controls.MVVM {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ValueDependsOnCollectionItemPropertyAttribute : Attribute {
        private readonly string _sourceName;
        private readonly string[] _propertyNames;

        /// <summary>
        /// Stores a one-element array holding propertyName exactly as passed, including the default
        /// null.
        /// </summary>
        public ValueDependsOnCollectionItemPropertyAttribute(string sourceName, string propertyName = null) {
            _sourceName = sourceName;
            _propertyNames = new[] { propertyName };
        }

        /// <summary>
        /// Each name is checked before the array is built; the same pattern repeats for three, four
        /// and five names.
        /// </summary>
        public ValueDependsOnCollectionItemPropertyAttribute(string sourceName, string propertyName1, string propertyName2) {
            _sourceName = sourceName;
            Assert.IsNotEmpty(propertyName1, "propertyName1", notNull: false);
            Assert.IsNotEmpty(propertyName2, "propertyName2", notNull: false);
            _propertyNames = new[] { propertyName1, propertyName2 };
        }

        public ValueDependsOnCollectionItemPropertyAttribute(string sourceName, string propertyName1, string propertyName2, string propertyName3) {
            _sourceName = sourceName;
            Assert.IsNotEmpty(propertyName1, "propertyName1", notNull: false);
            Assert.IsNotEmpty(propertyName2, "propertyName2", notNull: false);
            Assert.IsNotEmpty(propertyName3, "propertyName3", notNull: false);
            _propertyNames = new[] { propertyName1, propertyName2, propertyName3 };
        }

        public ValueDependsOnCollectionItemPropertyAttribute(string sourceName, string propertyName1, string propertyName2, string propertyName3, string propertyName4) {
            _sourceName = sourceName;
            Assert.IsNotEmpty(propertyName1, "propertyName1", notNull: false);
            Assert.IsNotEmpty(propertyName2, "propertyName2", notNull: false);
            Assert.IsNotEmpty(propertyName3, "propertyName3", notNull: false);
            Assert.IsNotEmpty(propertyName4, "propertyName4", notNull: false);
            _propertyNames = new[] { propertyName1, propertyName2, propertyName3, propertyName4 };
        }

        public ValueDependsOnCollectionItemPropertyAttribute(string sourceName, string propertyName1, string propertyName2, string propertyName3, string propertyName4, string propertyName5) {
            _sourceName = sourceName;
            Assert.IsNotEmpty(propertyName1, "propertyName1", notNull: false);
            Assert.IsNotEmpty(propertyName2, "propertyName2", notNull: false);
            Assert.IsNotEmpty(propertyName3, "propertyName3", notNull: false);
            Assert.IsNotEmpty(propertyName4, "propertyName4", notNull: false);
            Assert.IsNotEmpty(propertyName5, "propertyName5", notNull: false);
            _propertyNames = new[] { propertyName1, propertyName2, propertyName3, propertyName4, propertyName5 };
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so changing an element changes what
        /// later reflection scans read.
        /// </summary>
        public string[] PropertyNames {
            get { return _propertyNames; }
        }

        public string SourceName {
            get { return _sourceName; }
        }

        /// <summary>
        /// Returning the instance makes each attribute its own identity instead of sharing one per
        /// type, as repeatable attributes need when collected by TypeDescriptor.
        /// </summary>
        public override object TypeId {
            get { return this; }
        }
    }
}
