using System;

namespace Calretec.Engine.Controls;

/// <summary>
/// The members CreateProcessPresetDialog sorts and shows the preset sections by.
/// </summary>
public partial class PropertyToSerialize
{
    /// <summary>Shown in the dialog unless hidden.</summary>
    public bool IsVisible => !IsHidden;

    /// <summary>
    /// The type that provides the section; the engine's sections are settings groups, none of
    /// the dialog's marker types.
    /// </summary>
    public Type ProviderType { get; set; }

    /// <summary>The basic adjustments section.</summary>
    public bool IsBasic => PropertyName == "BasicAdjustments";

    /// <summary>The metadata section (shown apart from the adjustments).</summary>
    public bool IsMetadata => PropertyName == "Metadata";

    /// <summary>A named section whose own name is shown (not a plain adjustment).</summary>
    public bool IsNamed => HasSubProperties;

    /// <summary>A section edited in the editor's own panes rather than the basic list.</summary>
    public bool Editor { get; set; }
}
