using System.Threading.Tasks;

namespace Calretec.WinUI.SettingsUI;

/// <summary>
/// Interface implemented by the account view models (Flickr, Google, Gmail, SmugMug).
/// It abstracts the view model interplay and the authentication mechanisms of the services.
/// </summary>
public interface IAccountConnector {
	AccountKind Kind { get; }
	string Title { get; }
	string RemoveConfirmation { get; }
	/// <summary>
	/// When true, CompleteAsync must be given the code the user copies from the service after
	/// StartAuthenticationAsync.
	/// </summary>
	bool UsesVerifierCode { get; }

	event System.EventHandler<SettingsUI.AccountChangedEventArgs>? Changed;
	event System.EventHandler? Activate;

	AccountStatus GetStatus();
	Task StartAuthenticationAsync();
	/// <summary>
	/// Called after StartAuthenticationAsync; the returned string is the connector's own result
	/// text.
	/// </summary>
	Task<string> CompleteAsync( string verifierCode );
	void Remove();
	void Cancel();
}
