/*
 * Scene elements wrap document nodes and answer every tree question (parent, siblings, root,
 * descendants) by reading the wrapped node's own tree and resolving nodes through the view model's
 * GetSceneElement, so the document node tree is the one place structure lives. Initialize must run
 * before almost every other member: it binds the view model and node and writes the node's
 * back-reference so later lookups reuse this element. The child add and remove hooks are called by
 * the children collection and pass through to the view model once attached. Between BeginEdit and
 * EndEdit, property change notifications are queued without duplicates and raised in first-seen
 * order when the edit ends.
 */
using Calretec.Collections.Specialized;
using Calretec.Core;
using Calretec.Core.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using Calretec.DesignSurface.Models;
using System.Collections.ObjectModel;

namespace Calretec.DesignSurface.ViewModels
{
    public abstract partial class SceneElement : DisposableNotificationObject, IComparable
    {
        /// <summary>
        /// Set only by Initialize; while it is null the element counts as detached and the four
        /// child hooks do nothing.
        /// </summary>
        SceneViewModel viewModel;
        /// <summary>
        /// ParentNode and all sibling indexes read this node's tree, so they dereference it and
        /// need Initialize to have run first.
        /// </summary>
        DocumentNode node;
        ISceneElementChildrenCollection children;
        /// <summary>
        /// True from BeginEdit until EndEdit; RaisePropertyChanged reads it to decide between
        /// queueing and raising.
        /// </summary>
        bool editing;
        string name;
        public abstract ISceneElementChildrenCollection Children
        {
            get;
        }
        /// <summary>
        /// Property names queued during an edit, each at most once, in the order they were first
        /// raised.
        /// </summary>
        List<string> batchedPropertyChanges = new List<string>();
        protected SceneElement()
        {
        }
        public virtual bool IsVisible
        {
            get
            {
                return false;
            }
        }
        public virtual bool IsVisibleOnArtboard
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// The root and design-root flags only matter for elements that are root or design root; an
        /// element that is both passes when either flag is set. If the element passes and is
        /// selectable, visibility on the artboard decides, so a visible root with includeRoot false
        /// still gives false.
        /// </summary>
        public virtual bool GetIsVisuallySelectable(bool includeRoot, bool includeDesignRoot)
        {
            if (IsSelectable)
            {
                if (((!this.IsRoot) && (!this.IsDesignRoot)) || (
                    (this.IsRoot && includeRoot) ||
                     (this.IsDesignRoot && includeDesignRoot)))
                {
                    return this.IsVisibleOnArtboard;
                }
            }
            return false;
        }
        public virtual bool IsRoot
        {
            get { return false; }
        }
        public virtual bool IsDesignRoot
        {
            get { return false; }
        }
        public virtual bool IsVisuallySelectable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// A plain field with no change notification, unlike properties that go through
        /// RaisePropertyChanged.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        /// <summary>
        /// Orders two siblings by their positions in their shared parent's children, and elements
        /// with different parents throw instead of comparing. Example: with children [A, B, C],
        /// A.CompareTo(C) compares 0 with 2 and returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            SceneElement node = this;
            SceneElement target = (SceneElement)obj;
            SceneElement parent = node.ParentNode;
            if (parent == target.ParentNode)
            {
                return parent.Children.IndexOf(node).CompareTo(parent.Children.IndexOf(target));
            }
            throw new Exception(/*$>*/"c838dfed23a9ecb924402b95bdd0869c"/*<$*/);
        }
        /// <summary>
        /// A node that already has an element for this same view model is rejected, so each node
        /// has at most one element per view model. A node bound to another view model's element is
        /// rebound here because SceneNode is overwritten. OnInitialized runs last so subclasses see
        /// the fields set.
        /// </summary>
        internal virtual void Initialize(SceneViewModel viewModel, DocumentNode node)
        {
            SceneElement target = node.SceneNode;
            if ((target != null) &&
                (target.ViewModel == viewModel))
            {
                throw new InvalidOperationException(/*$>*/"c838dfed23a9ecb924402b95c8fa4e46"/*<$*/);
            }
            if (viewModel.IsExternal(node))
            {
                throw new InvalidOperationException(/*$>*/"c838dfed23a9ecb924402b95c38b3125"/*<$*/);
            }

            this.viewModel = viewModel;
            this.node = node;
            // The back-reference lets GetSceneElement return this element for the node instead of
            // creating a new one.
            this.node.SceneNode = this;
            OnInitialized();
        }
        protected virtual void OnInitialized()
        {
        }
        public bool IsAttached
        {
            get
            {
                return(this.viewModel!=null);
            }
        }
        /// <summary>
        /// The collection calls the Adding hook before it changes the document node list and the
        /// Added hook after, and the Removing and Removed pair works the same way. Detached
        /// elements skip the view model notification.
        /// </summary>
        public virtual void OnChildAdding(SceneElement child)
        {
            if (!this.IsAttached)
                return;
            this.viewModel.OnNodeAdding(this, child);
        }
        public virtual void OnChildAdded(SceneElement child)
        {
            if (!this.IsAttached)
                return;

            this.viewModel.OnNodeAdded(this, child);
        }
        public virtual void OnChildRemoving(SceneElement child)
        {
            if (!this.IsAttached)
                return;

            this.viewModel.OnNodeRemoving(this, child);
        }
        public virtual void OnChildRemoved(SceneElement child)
        {
            if (!this.IsAttached)
                return;

            this.viewModel.OnNodeRemoved(this, child);
        }
        /// <summary>
        /// Goes through the parent's Children collection rather than the node list, so the removing
        /// and removed hooks and collection events fire.
        /// </summary>
        public void Remove()
        {
            this.ParentNode.Children.Remove(this);
        }
        public virtual bool IsSelectable
        {
            get
            {
                return true;
            }
        }
        public virtual bool IsDropTarget
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the first item of the children-and-self sequence, the element itself.
        /// </summary>
        public IEnumerable<SceneElement> GetChildren()
        {
            return GetChildrenAndSelf().Skip<SceneElement>(1);
        }
        public IEnumerable<SceneElement> GetChildrenAndSelf()
        {
            return GetChildrenAndSelfIterator();
        }
        private IEnumerable<SceneElement> GetChildrenAndSelfIterator()
        {
            return new SceneElement.ChildrenAndSelfIterator(this, -2);
        }
        public IEnumerable<SceneElement> GetDescendants()
        {
            return GetDescendantsAndSelf()
                .Skip<SceneElement>(1);
        }
        public IEnumerable<SceneElement> GetDescendantsAndSelf()
        {
            return GetDescendantsAndSelfIterator();
        }
        public IEnumerable<SceneElement> GetDescendantsAndSelfIterator()
        {
            return new SceneElement.DescendantsAndSelfIterator(this, -2);
        }
        /// <summary>
        /// Null for an element without a parent, which the sibling members below check before using
        /// it.
        /// </summary>
        public ISceneElementChildrenCollection Siblings
        {
            get
            {
                return this.ParentNode?.Children;
            }
        }
        /// <summary>
        /// Index 0 (first child) and -1 (not found) both give null.
        /// </summary>
        public SceneElement PreviousNode
        {
            get
            {
                ISceneElementChildrenCollection siblings = this.Siblings;
                if (siblings != null)
                {
                    int index = siblings.IndexOf(this);
                    if (index > 0)
                    {
                        return siblings[index - 1];
                    }
                }
                return null;
            }
        }
        public SceneElement NextNode
        {
            get
            {
                ISceneElementChildrenCollection siblings = this.Siblings;
                if (siblings != null)
                {
                    int index = siblings.IndexOf(this);
                    // An element that is not in the list (index -1) has no next node.
                    if (index >= 0 && index < (siblings.Count - 1))
                    {
                        return siblings[index + 1];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns a new snapshot each call, in document order. Example: with siblings [A, B, C], C
        /// gets [A, B], while A or an element missing from the list (index -1) gets an empty list.
        /// </summary>
        public ReadOnlyCollection<SceneElement> PreviousSiblings
        {
            get
            {
                List<SceneElement> list = new List<SceneElement>();
                ISceneElementChildrenCollection siblings = this.Siblings;
                if (siblings != null)
                {
                    int index = siblings.IndexOf(this);
                    for (int i = 0; i < index; i++)
                    {
                        list.Add(siblings[i]);
                    }
                }
                return new ReadOnlyCollection<SceneElement>(list);
            }
        }
        /// <summary>
        /// Returns a new snapshot each call. Example: with siblings [A, B, C], A gets [B, C] and C
        /// gets an empty list.
        /// </summary>
        public ReadOnlyCollection<SceneElement> NextSiblings
        {
            get
            {
                List<SceneElement> list = new List<SceneElement>();
                ISceneElementChildrenCollection siblings = this.Siblings;
                if (siblings != null)
                {
                    // An element missing from its siblings (IndexOf -1, so index 0) gets none back.
                    int index = siblings.IndexOf(this) + 1;
                    while (index > 0 && index < siblings.Count)
                    {
                        list.Add(siblings[index]);
                        index++;
                    }
                }
                return new ReadOnlyCollection<SceneElement>(list);
            }
        }
        /// <summary>
        /// Each step up goes through ParentNode and so through the view model, which may create
        /// elements for ancestors that had none.
        /// </summary>
        public SceneElement RootNode
        {
            get
            {
                SceneElement sceneNode = this;
                while (sceneNode.ParentNode != null)
                {
                    sceneNode = sceneNode.ParentNode;
                }
                return sceneNode;
            }
        }
        /// <summary>
        /// The parent node is resolved through the view model, so an element is created and
        /// initialized on demand if the parent node has none for this view model.
        /// </summary>
        public SceneElement ParentNode
        {
            get
            {
                if (this.node.ParentNode == null)
                {
                    return null;
                }
                return this.ViewModel.GetSceneElement(this.node.ParentNode);
            }
        }
        public IEnumerable<SceneElement> Descendants
        {
            get
            {
                return this.GetDescendants();
            }
        }
        public SceneViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }
        public DocumentNode DocumentNode
        {
            get
            {
                return this.node;
            }
        }
        /// <summary>
        /// Edits do not nest: a second BeginEdit before EndEdit throws.
        /// </summary>
        public void BeginEdit()
        {
            if (this.editing)
            {
                throw new InvalidOperationException(/*$>*/"c838dfed23a9ecb924402b95b33a23e7"/*<$*/);
            }
            this.editing = true;
        }
        /// <summary>
        /// EndEdit without a matching BeginEdit throws. The flag is cleared before the flush, so
        /// changes raised by handlers during the flush go out at once instead of being queued.
        /// </summary>
        public void EndEdit()
        {
            if (!this.editing)
            {
                throw new InvalidOperationException(/*$>*/"c838dfed23a9ecb924402b95c4a8a252"/*<$*/);
            }
            this.editing = false;

            foreach (string propertyName in this.batchedPropertyChanges)
            {
                OnPropertyChangedInternal(propertyName);
            }
            this.batchedPropertyChanges.Clear();
        }
        public bool IsEditing
        {
            get { return this.editing; }
        }
        /// <summary>
        /// Example: during an edit, raising "X", "Y", "X" queues only X and Y, and EndEdit then
        /// raises X followed by Y.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            if (this.IsEditing)
            {
                if (this.batchedPropertyChanges.Contains(propertyName))
                    return;
                this.batchedPropertyChanges.Add(propertyName);
            }
            else
            {
                OnPropertyChangedInternal(propertyName);
            }
        }
        /// <summary>
        /// The one place notifications actually leave the element, for direct and flushed changes
        /// alike, so an override sees each raised name exactly once.
        /// </summary>
        protected virtual void OnPropertyChangedInternal(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }
}
