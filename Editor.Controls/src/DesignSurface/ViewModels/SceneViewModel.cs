/*
 * Binds a scene document to its selection set, active insertion point and default view, and maps
 * document nodes to scene elements, creating and caching elements on demand in GetSceneElement.
 * Children collections report changes through the OnNode hooks, and the added and removed hooks
 * raise a change for AllElements. ApplyChildrenChange replays a node-level children change on the
 * element tree, while ApplyCollectionChange and ApplyPropertyChange add one undo unit per affected
 * element to a single edit transaction opened with the property key and then commit it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calretec.Core;
using Calretec.Core.MVVM;
using Calretec.Core.Undo;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface.Views;
using Calretec.Documents;

namespace Calretec.DesignSurface.ViewModels
{
    public class SceneViewModel : DisposableNotificationObject
    {
        SceneView defaultView;
        SceneElement activeSceneInsertionPoint;
        SceneElementSelectionSet elementSelectionSet;
        Calretec.DesignSurface.Models.SceneDocument document;
        public SceneViewModel(Calretec.DesignSurface.Models.SceneDocument document)
        {
            this.Document = document;
            // The selection set handlers subscribed here are removed again in
            // DisposeManagedResources.
            this.ElementSelectionSet = new SceneElementSelectionSet(this, new SceneElementComparer());
            this.ElementSelectionSet.Changed += this.OnElementSelectionSetChanged;
            this.ElementSelectionSet.Changing += this.OnElementSelectionSetChanging;
        }
        public SceneElementSelectionSet ElementSelectionSet
        {
            get
            {
                return this.elementSelectionSet;
            }
            private set
            {
                this.elementSelectionSet = value;
            }
        }
        /// <summary>
        /// Unsubscribing first stops the selection set from calling into a disposed view model.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            this.ElementSelectionSet.Changed -= this.OnElementSelectionSetChanged;
            this.ElementSelectionSet.Changing -= this.OnElementSelectionSetChanging;
            base.DisposeManagedResources();
        }
        public event EventHandler SelectionChanged;
        public Calretec.DesignSurface.Models.SceneDocument Document
        {
            get
            {
                return this.document;
            }
            private set
            {
                this.document = value;
            }
        }
        public IDesignerContext DesignerContext
        {
            get
            {
                return this.Document.DesignerContext;
            }
        }
        /// <summary>
        /// The document undoes first and RefreshSelection runs after, so a subclass can match the
        /// selection to the restored document; the base version does nothing. Redo follows the same
        /// order.
        /// </summary>
        internal void Undo(IUndoUnitContainer container)
        {
            this.Document.Undo(container);
            this.RefreshSelection();
        }
        internal void Redo(IUndoUnitContainer container)
        {
            this.Document.Redo(container);
            this.RefreshSelection();
        }
        public virtual void RefreshSelection()
        {
        }
        /// <summary>
        /// The first view assigned stays: later assignments, null included, are ignored without
        /// error. SceneView's constructor is what sets it.
        /// </summary>
        public SceneView DefaultView
        {
            get
            {
                return this.defaultView;
            }
            set
            {
                if (this.defaultView != null)
                {
                    return;
                }
                this.defaultView = value;
            }
        }
        /// <summary>
        /// Always false as written, so the external-node checks here and in Initialize never throw.
        /// </summary>
        public bool IsExternal(DocumentNode node)
        {
            return false;
        }
        /// <summary>
        /// A node's own element is reused only when it belongs to this view model. Otherwise a type
        /// name is built by replacing every "Model" with "ViewModel" and then every "Document" with
        /// "Scene" across the whole assembly-qualified name, the assembly part included, and the
        /// type is created through its parameterless constructor. Example: namespace part
        /// Calretec.DesignSurface.Models.DocumentNode becomes
        /// Calretec.DesignSurface.ViewModels.SceneNode. Initialize then binds the new element to
        /// the node, replacing any element from another view model.
        /// </summary>
        public virtual SceneElement GetSceneElement(DocumentNode node)
        {
            SceneElement sceneElement = null;
            if (node != null)
            {
                if (this.IsExternal(node))
                {
                    throw new InvalidOperationException();
                }
                sceneElement = node.SceneNode;
                if (sceneElement == null || sceneElement.ViewModel != this)
                {
                    string typeName = node.GetType().AssemblyQualifiedName.Replace("Model", "ViewModel").Replace("Document", "Scene");
                    try
                    {
                        sceneElement = (Activator.CreateInstance(Type.GetType(typeName)) as SceneElement);
                    }
                    catch (Exception)
                    {
                    }
                    sceneElement.Initialize(this, node);
                }
            }
            return sceneElement;
        }
        /// <summary>
        /// Yields the descendants of the active insertion point, without the point itself, so the
        /// insertion point must be set before this is read.
        /// </summary>
        public IEnumerable<SceneElement> AllElements
        {
            get
            {
                return this.ActiveSceneInsertionPoint.GetDescendants();
            }
        }
        public virtual void OnNodeAdding(SceneElement parent, SceneElement child)
        {
        }
        /// <summary>
        /// Raising AllElements tells bindings to re-read the element list; the adding and removing
        /// hooks are empty extension points.
        /// </summary>
        public virtual void OnNodeAdded(SceneElement parent, SceneElement child)
        {
            this.RaisePropertyChanged("AllElements");
        }
        public virtual void OnNodeRemoving(SceneElement parent, SceneElement child)
        {
        }
        public virtual void OnNodeRemoved(SceneElement parent, SceneElement child)
        {
            this.RaisePropertyChanged("AllElements");
        }
        public event EventHandler ActiveSceneInsertionPointChanged;
        /// <summary>
        /// ActiveSceneInsertionPointChanged fires only when SetAndRaisePropertyChanged reports that
        /// the value changed, so assigning the current value raises nothing.
        /// </summary>
        public SceneElement ActiveSceneInsertionPoint
        {
            get
            {
                return this.activeSceneInsertionPoint;
            }
            set
            {
                if (!base.SetAndRaisePropertyChanged<SceneElement>(ref this.activeSceneInsertionPoint, value, "ActiveSceneInsertionPoint"))
                {
                    return;
                }
                EventHandler activeSceneInsertionPointChanged = this.ActiveSceneInsertionPointChanged;
                if (activeSceneInsertionPointChanged == null)
                {
                    return;
                }
                activeSceneInsertionPointChanged(this, EventArgs.Empty);
            }
        }
        private void OnElementSelectionSetChanging(object sender, SelectionSetChangingEventArgs<SceneElement> e)
        {
        }
        /// <summary>
        /// The subclass hook runs before the public SelectionChanged event.
        /// </summary>
        private void OnElementSelectionSetChanged(object sender, EventArgs e)
        {
            this.OnSelectionChanged();
            if (this.SelectionChanged == null)
            {
                return;
            }
            this.SelectionChanged(this, EventArgs.Empty);
        }
        protected virtual void OnSelectionChanged()
        {
        }
        /// <summary>
        /// A null old node means insert, a null new node means remove, and both set means a remove
        /// followed by an insert at the same index, which raises Remove and Add events rather than
        /// a single Replace. Example: old null, new N, index 2 inserts N's element at position 2.
        /// </summary>
        public void ApplyChildrenChange(DocumentNode node, int index, DocumentNode oldChildNode, DocumentNode newChildNode)
        {
            if (oldChildNode == null)
            {
                this.GetSceneElement(node).Children.Insert(index, this.GetSceneElement(newChildNode));
            }
            else
            {
                if (newChildNode == null)
                {
                    this.GetSceneElement(node).Children.RemoveAt(index);
                }
                else
                {
                    this.GetSceneElement(node).Children.RemoveAt(index);
                    this.GetSceneElement(node).Children.Insert(index, this.GetSceneElement(newChildNode));
                }
            }
        }
        public void RemoveElement(SceneElement child)
        {
            child.Remove();
        }
        /// <summary>
        /// Index int.MaxValue with a null old value means append: the target index becomes the
        /// current Count of the named collection property, read by reflection on each selected
        /// element's node, so that property must exist and implement IList. Example: a collection
        /// holding 3 items gets an undo unit at index 3. Only the append path passes the value
        /// through CloneIfNeeded.
        /// </summary>
        public void ApplyCollectionChange(string propertyKey, int index, object oldValue, object newValue)
        {
            using (ISceneEditTransaction sceneEditTransaction = this.Document.CreateEditTransaction(propertyKey))
            {
                foreach (SceneElement element in this.ElementSelectionSet.Selection)
                {
                    IUndoUnit undoUnitForCollectionChange;
                    if (index == int.MaxValue && oldValue == null)
                    {
                        newValue = this.CloneIfNeeded(newValue);
                        object collection = element.DocumentNode.GetType().GetProperty(propertyKey).GetValue(element.DocumentNode, null);
                        undoUnitForCollectionChange = new CollectionChangeUndoUnit(this, element.DocumentNode, propertyKey, (collection as System.Collections.IList).Count, oldValue, newValue);
                    }
                    else
                    {
                        undoUnitForCollectionChange = new CollectionChangeUndoUnit(this, element.DocumentNode, propertyKey, index, oldValue, newValue);
                    }
                    sceneEditTransaction.AddUndoUnit(undoUnitForCollectionChange);
                }
                sceneEditTransaction.Commit(true);
            }
        }
        /// <summary>
        /// The base version returns the same instance, so every selected element shares one value
        /// unless a subclass clones it.
        /// </summary>
        protected virtual object CloneIfNeeded(object newValue)
        {
            return newValue;
        }
        /// <summary>
        /// A Dictionary&lt;object, object&gt; value maps each element to its own new value, used as
        /// given. Any other value goes to every selected element after CloneIfNeeded. Each undo
        /// unit records the element's current value from GetPropertyValue as the old value. For
        /// keys containing "LetterS", the unit targets the parent of the dictionary's element.
        /// </summary>
        public virtual void ApplyPropertyChange(string propertyKey, object newValue)
        {
            Dictionary<object, object> dictionary = newValue as Dictionary<object, object>;
            using (ISceneEditTransaction sceneEditTransaction = this.Document.CreateEditTransaction(propertyKey))
            {
                if (dictionary != null)
                {
                    foreach (KeyValuePair<object, object> entry in dictionary)
                    {
                        SceneElement element = entry.Key as SceneElement;
                        if (propertyKey.Contains("LetterS"))
                        {
                            element = element.ParentNode;
                        }
                        object propertyValue = element.GetPropertyValue(propertyKey);
                        PropertyDictionaryChangeUndoUnit propertyDictionaryChangeUndoUnit = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode, propertyKey, propertyValue, entry.Value);
                        sceneEditTransaction.AddUndoUnit(propertyDictionaryChangeUndoUnit);
                    }
                }
                else
                {
                    foreach (SceneElement element in this.ElementSelectionSet.Selection)
                    {
                        newValue = this.CloneIfNeeded(newValue);
                        object propertyValue = element.GetPropertyValue(propertyKey);
                        IUndoUnit currentPropertyUndoUnit = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode, propertyKey, propertyValue, newValue);
                        sceneEditTransaction.AddUndoUnit(currentPropertyUndoUnit);
                    }
                }
                sceneEditTransaction.Commit(true);
            }
        }
    }
}
