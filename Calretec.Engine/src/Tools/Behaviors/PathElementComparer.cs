/*
 * Orders path elements by delegating to the first element's own Compare, so the ordering is
 * whatever IPathElement defines.
 */
using System.Collections.Generic;

namespace Calretec.Engine.Tools.Behaviors;

public class PathElementComparer : IComparer<IPathElement>
{
    public PathElementComparer()
    {
    }

    public int Compare(IPathElement x, IPathElement y)
    {
        return x.Compare(y);
    }
}
