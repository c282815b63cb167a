/*
 * Gives the sibling ordering of SceneElement.CompareTo as an IComparer for the selection set:
 * elements sort by their index in their shared parent's children, and elements with different
 * parents throw.
 */
using System.Collections.Generic;
using System;

namespace Calretec.DesignSurface.ViewModels
{
    public class SceneElementComparer : IComparer<SceneElement>
    {
        public SceneElementComparer()
        {
        }
        public int Compare(SceneElement x, SceneElement y)
        {
            SceneElement node = x.ParentNode;
        if (node == y.ParentNode)
        {
            return node.Children.IndexOf(x).CompareTo(node.Children.IndexOf(y));
        }
        throw new Exception(/*$>*/"c838dfed23a9ecb924402b95bdd0869c"/*<$*/);
        }
    }
}
