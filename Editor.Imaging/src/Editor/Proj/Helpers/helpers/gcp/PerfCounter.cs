namespace Editor.Proj.Helpers.helpers.gcp;

/// <summary>
/// The counter <see cref="HelperHost"/> holds; nothing reads or sets it.
/// </summary>
internal struct PerfCounter
{
}
