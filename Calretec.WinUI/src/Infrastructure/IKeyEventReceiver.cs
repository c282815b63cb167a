using Windows.System;

namespace Calretec.WinUI.Infrastructure;

/// <summary>
/// Interface for receiving key-down and key-up notifications from<br/>
/// components that are interested in notification directly from a<br/>
/// UIElement's PreviewKeyDown and PreviewKeyUp events.
/// </summary>
public interface IKeyEventReceiver {
	/// <summary>
	/// Receives only the key, not the event args, so a receiver cannot mark the event handled.
	/// </summary>
	void PreviewKeyDown( object sender, VirtualKey eKey );
	void PreviewKeyUp( object sender, VirtualKey eKey );
}
