/*
 * Snaps a rectangle's flagged edges to a Vector; Start, Stop and IsStarted manage engine state.
 */
using System.Windows;

namespace Calretec.Engine.Tools
{
    public interface ISnappingEngine
    {
        bool IsStarted { get; }

        void Stop();

        void Start();

        Vector SnapRect(Rect rect, EdgeFlags edgeFlags);
    }
}
