/*
 * A comparable part of a path, linked to its owning path element.
 */
using System;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IObjectSubpart : IComparable
    {
        IPathElement SceneElement { get; }
    }
}
