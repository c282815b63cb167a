/*
 * Gives a path editor what it needs from its host: targets per element and edit mode, modifier-key
 * and zoom state, the element being edited, selection sets for whole paths and their parts, and
 * transaction and path-finishing calls.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IGetPathEditorTarget
    {
        /// <summary>
        /// Taking a PathEditMode lets one element yield separate ScenePath and ClippingMask
        /// targets.
        /// </summary>
        PathEditorTarget GetPathEditorTarget(IPathElement element, PathEditMode pathEditMode);

        IEnumerable<PathEditorTarget> GetAllPathEditorTargets(IPathElement element);

        bool IsAltDown { get; }
        bool IsShiftDown { get; }

        double ZoomFactor { get; }

        IPathElement EditingElement
        {
            get;
            set;
        }

        IPathElement CreatePathElement();

        PathElementSelectionSet PathElementSelectionSet { get; }

        PathPartSelectionSet PathPartSelectionSet { get; }

        void EnsureEditTransaction2(string description);

        void CommitEditTransaction2();

        void MakeCompoundPath(IPathElement first, List<IPathElement> others);

        void FinalizePath(IPathElement element, bool commit);
    }
}
