namespace Calretec.Engine.Tools.Behaviors;

/// <summary>Where a point lies on a text box (TextBoxInfoViewModel.HitTest returns it as int).</summary>
public enum PointState
{
    None,
    InText,
    InBackground,
    InEmpty
}
