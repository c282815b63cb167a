using Newtonsoft.Json;
using Calretec.DesignSurface.ViewModels;
using Calretec.Common;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// Represents one node in the document,
    /// usually associated to a scene element.
    /// This is the M in MVVM.
    /// </summary>
    public class DocumentNode
    {
        /// <summary>
        /// This node's parent node.
        /// </summary>
        private DocumentNode parentNode;

        /// <summary>
        /// The children.
        /// </summary>
        private DocumentNodeChildrenCollection children;

        /// <summary>
        /// This node's scene node.
        /// </summary>
        private SceneElement sceneNode;

        /// <summary>
        /// Creates a new instance of end <see cref="DocumentNode"/>.
        /// </summary>
        public DocumentNode()
        {
            // Each node owns a collection bound to itself, so every list change made through
            // Children runs this node's adding, added, removing and removed hooks.
            children = new DocumentNodeChildrenCollection( this );
        }

        /// <summary>
        /// Gets or sets the node's associated <see cref="SceneNode"/>.
        /// </summary>
        [JsonIgnore]
        public virtual SceneElement SceneNode
        {
            get { return sceneNode; }
            set { sceneNode = value; }
        }

        /// <summary>
        /// Gets the node's parent.
        /// </summary>
        [JsonIgnore]
        public DocumentNode ParentNode
        {
            get { return parentNode; }
            // Only the child hooks of the parent change this link, so it follows list membership
            // without callers setting it.
            private set { parentNode = value; }
        }

        /// <summary>
        /// Gets this node's children.
        /// </summary>
        public virtual DocumentNodeChildrenCollection Children
        {
            get { return children; }
        }

        /// <summary>
        /// Called before the node is added to a parent node's children.
        /// </summary>
        /// <param name="child">The node that is about to be added.</param>
        public virtual void OnAddingChild(DocumentNode child)
        {
            Guard.CheckForNull(child, "child");
        }

        /// <summary>
        /// Called after the node has been added to a parent node's children.
        /// </summary>
        /// <param name="child">The node that was just added.</param>
        public virtual void OnAddedChild(DocumentNode child)
        {
            Guard.CheckForNull(child, "child");

            // The link is set only after the child is already in the list, so OnAddingChild
            // overrides still see the child's earlier ParentNode. Overrides must call base, or
            // ParentNode stops following the list.
            child.ParentNode = this;
        }

        /// <summary>
        /// Called before the node is removed from a parent node's children.
        /// </summary>
        /// <param name="child">The node that is about to be removed.</param>
        public virtual void OnRemovingChild(DocumentNode child)
        {
            Guard.CheckForNull(child, "child");

            // The link is cleared while the child is still in the list, so OnRemovedChild
            // overrides see a child whose ParentNode is already null.
            child.ParentNode = null;
        }

        /// <summary>
        /// Called after the node is removed from a parent node's children.
        /// </summary>
        /// <param name="child">The node that was just removed.</param>
        public virtual void OnRemovedChild(DocumentNode child)
        {
            Guard.CheckForNull(child, "child");
        }

        /// <summary>
        /// Call this if the node should reevaluate default values dependant on other values,
        /// </summary>
        public virtual void UpdateDefaultValues()
        {
        }

        /// <summary>
        /// Lets the factory run SetDefaults after the constructor has returned, so overrides never
        /// run on a partly built derived instance.
        /// </summary>
        internal void InitializeDefaults()
        {
            SetDefaults();
        }

        /// <summary>
        /// Called to set the node's default values,
        /// call <see cref="UpdateDefaultValues"/> to update default values later on.
        /// </summary>
        protected virtual void SetDefaults()
        {
        }
    }
}
