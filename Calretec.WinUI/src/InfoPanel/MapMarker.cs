namespace Calretec.WinUI.InfoPanel;

/// <summary>A marker of the mini map: the point it stands at (its item template draws it).</summary>
public sealed class MapMarker<T>
{
    public MapMarker(T location)
    {
        Location = location;
    }

    public T Location { get; }
}
