using System.Threading;

using Calretec.Core.Undo;

/// <summary>
/// The members of UndoGroup that its other half uses: the child list and the container ids.
/// </summary>
internal sealed partial class UndoGroup
{
    public IList<IUndoUnit> Units
    {
        get
        {
            return this.units.AsReadOnly();
        }
    }

    private static int NextContainerId()
    {
        return Interlocked.Increment(ref nextContainerId);
    }
}

/// <summary>
/// Messages of the undo framework.
/// </summary>
internal static class LocalizedResources
{
    public static string GetUndoGroupClosedMessage()
    {
        return "The undo group is closed; no more units can be added.";
    }

    public static string GetUndoGroupAlreadyExecutedMessage()
    {
        return "The undo group has already been undone or redone; no more units can be added.";
    }
}
