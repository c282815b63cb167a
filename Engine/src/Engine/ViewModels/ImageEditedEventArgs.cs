using System;

namespace Engine.ViewModels;

/// <summary>
/// Event data of <see cref="ImageEditedEventHandler"/>; the notice carries no data.
/// </summary>
public class ImageEditedEventArgs : EventArgs
{
}
