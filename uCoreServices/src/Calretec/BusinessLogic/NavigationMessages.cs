using uCoreServices.TreeView;

namespace Calretec.BusinessLogic
{
    public class NavigationToNode
    {
        public Node_Base node;
        public NavigationToNode(Node_Base node) { this.node = node; }
    }

    /// <summary>The section tabs of the navigation bar.</summary>
    public class NavigationBarButtons
    {
        public bool visible;
        public List<Node_Base> nodes;
        public Node_Base selected;
        /// <summary>
        /// The nodes list is stored by reference, not copied.
        /// </summary>
        public NavigationBarButtons(bool visible, List<Node_Base> nodes, Node_Base selected) { this.visible = visible; this.nodes = nodes; this.selected = selected; }
    }

    public class NavigationBarButtonsFocus
    {
        public Node_Base selected;
        public NavigationBarButtonsFocus(Node_Base selected) { this.selected = selected; }
    }

    public class NavigationBarButtonTextChanged
    {
        public Node_Base node;
        public NavigationBarButtonTextChanged(Node_Base node) { this.node = node; }
    }
}

namespace Calretec.BusinessLogic
{
    /// <summary>A keyword chip clicked in search mode; append adds it to the search (shift+click).</summary>
    public class KeywordClick
    {
        public Calretec.UI.Keywords.KeywordInfo info;
        /// <summary>
        /// append false means the keyword is not added to the current search.
        /// </summary>
        public bool append;
        public KeywordClick(Calretec.UI.Keywords.KeywordInfo info, bool append) { this.info = info; this.append = append; }
    }
}
