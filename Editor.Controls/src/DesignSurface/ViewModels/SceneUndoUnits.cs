using System.Collections;
using Calretec.Core.Undo;
using Calretec.DesignSurface.Models;

namespace Calretec.DesignSurface.ViewModels
{
    /// <summary>
    /// Inserts, removes or replaces one item of a node's collection property. Undo and Redo both
    /// apply the new item and then swap old and new.
    /// </summary>
    internal sealed class CollectionChangeUndoUnit : UndoUnit
    {
        private readonly SceneViewModel viewModel;
        private readonly DocumentNode node;
        private readonly string propertyKey;
        private readonly int index;
        private object oldValue;
        private object newValue;

        public CollectionChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, string propertyKey, int index, object oldValue, object newValue)
        {
            this.viewModel = viewModel;
            this.node = node;
            this.propertyKey = propertyKey;
            this.index = index;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public override void Undo()
        {
            base.Undo();
            this.Toggle();
        }

        public override void Redo()
        {
            base.Redo();
            this.Toggle();
        }

        private void Toggle()
        {
            IList collection = this.node.GetPropertyValue(this.propertyKey) as IList;
            if (this.oldValue == null)
                collection.Insert(this.index, this.newValue);
            else if (this.newValue == null)
                collection.RemoveAt(this.index);
            else
                collection[this.index] = this.newValue;
            object temp = this.oldValue;
            this.oldValue = this.newValue;
            this.newValue = temp;
        }
    }

    /// <summary>
    /// Sets one property of a node. Undo and Redo both apply the new value and then swap old and
    /// new; consecutive changes of the same property merge.
    /// </summary>
    internal sealed class PropertyDictionaryChangeUndoUnit : UndoUnit
    {
        private readonly SceneViewModel viewModel;
        private readonly DocumentNode node;
        private readonly string propertyKey;
        private object oldValue;
        private object newValue;

        public PropertyDictionaryChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, string propertyKey, object oldValue, object newValue)
        {
            this.viewModel = viewModel;
            this.node = node;
            this.propertyKey = propertyKey;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public override bool AllowsDeepMerge => true;

        public override int MergeKey => this.node.GetHashCode() ^ this.propertyKey.GetHashCode();

        /// <summary>
        /// Both units have been done, so each holds its own values swapped: the merged unit goes
        /// from this unit's value before to the other unit's value after.
        /// </summary>
        public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
        {
            mergedUnit = null;
            if (!(otherUnit is PropertyDictionaryChangeUndoUnit other) || other.node != this.node || other.propertyKey != this.propertyKey)
                return UndoUnitMergeResult.CouldNotMerge;
            if (Equals(other.oldValue, this.newValue))
                return UndoUnitMergeResult.MergedIntoNothing;
            mergedUnit = new PropertyDictionaryChangeUndoUnit(this.viewModel, this.node, this.propertyKey, other.oldValue, this.newValue);
            return UndoUnitMergeResult.MergedIntoOneUnit;
        }

        public override void Undo()
        {
            base.Undo();
            this.Toggle();
        }

        public override void Redo()
        {
            base.Redo();
            this.Toggle();
        }

        private void Toggle()
        {
            this.node.SetPropertyValue(this.propertyKey, this.newValue);
            object temp = this.oldValue;
            this.oldValue = this.newValue;
            this.newValue = temp;
        }
    }
}
