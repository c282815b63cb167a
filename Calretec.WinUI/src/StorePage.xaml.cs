/*
 * Shows the store web page in a WebView2 and acts as a bridge between it and the host. Once the
 * core WebView2 is ready, messages from the page are checked against the store origin and
 * dispatched by their "type" field. Close and URL-opening requests are handled here. Activate and
 * validate requests go to async callbacks supplied by the host, and their (success, reason) result
 * is posted back to the page. StoreUri must be set before any message gets through, because it
 * sets both the origin filter and the navigation target.
 */
using Microsoft.Web.WebView2.Core;
using Calretec.BusinessLogic;
using System.Text.Json;

namespace Calretec.WinUI
{
  /// <summary>
  /// Hosts a web store page in a WebView2 and relays the page's messages to the host.
  /// </summary>
  public sealed partial class StorePage : Microsoft.UI.Xaml.Controls.Page
  {
    /// <summary>
    /// Callback invoked when the page asks to close itself.
    /// </summary>
    public System.Action? CloseRequested { get; set; }

    public StorePage()
    {
      this.InitializeComponent();
      // WebMessageReceived lives on CoreWebView2, which does not exist yet, so the handler can
      // only be hooked from this initialization event.
      this.WebView.CoreWebView2Initialized += WebView_CoreWebView2Initialized;
    }

    /// <summary>
    /// Invoked for an "activate" message with the license and context values sent by the page.
    /// </summary>
    public System.Func<string, string, System.Threading.Tasks.Task<(bool success, string reason)>>? ActivateAsync { get; set; }
    public System.Func<System.Threading.Tasks.Task<(bool success, string reason)>>? DeactivateAsync { get; set; }

    private void WebView_CoreWebView2Initialized(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args)
    {
      // If initialization failed, no message handler is attached, and the page's messages are
      // never relayed.
      if (args.Exception != null) return;

      sender.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
    }

    private async void WebView_WebMessageReceived(Microsoft.Web.WebView2.Core.CoreWebView2 sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs args)
    {
      try
      {
        // While storeUri is still null, every message is dropped.
        if (!IsStoreOrigin(args.Source))
          return;

        var jsonString = args.WebMessageAsJson;
        using var doc = JsonDocument.Parse(jsonString);
        JsonElement root = doc.RootElement;
        // A page that posts a plain string arrives here as a JSON string, not an object, so it is
        // ignored, as is an object without a "type" property; unknown type values fall through the
        // switch.
        if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("type", out JsonElement typeEl))
          return;

        switch (typeEl.GetString())
        {
          case "close":
            // With no close callback set, closing falls back to a global back-navigation message.
            if (this.CloseRequested != null)
              this.CloseRequested();
            else
              Messages.Instance.Publish(new NavigationGoBack());
            break;
          case "openUrl":
            // Only absolute http or https URLs are opened in the shell; a "file:" or "mailto:"
            // URL, a relative path or a non-string value is ignored.
            if (root.TryGetProperty("url", out JsonElement urlEl)
                && urlEl.ValueKind == JsonValueKind.String
                && Uri.TryCreate(urlEl.GetString(), UriKind.Absolute, out var opened)
                && (opened.Scheme is "http" or "https"))
              Platform.Process.StartShell(opened.AbsoluteUri);
            break;
          case "activate":
            // A missing license or ctx is passed to the callback as an empty string rather than
            // null.
            string? license = root.TryGetProperty("license", out JsonElement le) ? le.GetString() : null;
            string? ctx = root.TryGetProperty("ctx", out JsonElement ce) ? ce.GetString() : null;
            await PostProxyResultAsync(sender, "activateResult", this.ActivateAsync == null
              ? null
              : () => this.ActivateAsync!(license ?? "", ctx ?? ""));
            break;
          case "validate":
            // A "validate" request is forwarded to DeactivateAsync, and the reply goes back as
            // "validateResult".
            await PostProxyResultAsync(sender, "validateResult", this.DeactivateAsync);
            break;
        }
      }
      catch (JsonException)
      {
        // Non-JSON messages from navigated page - ignore.
      }
    }

    /// <summary>
    /// Awaits an async operation and posts {type, success, reason} back to the page.
    /// </summary>
    private static async Task PostProxyResultAsync(Microsoft.Web.WebView2.Core.CoreWebView2 wv2, string messageName,
                                                   System.Func<Task<(bool success, string reason)>>? operation)
    {
      (bool success, string reason) outcome;
      try
      {
        // A reply is always posted. For example, an "activate" message with no ActivateAsync set
        // gets back type "activateResult", success false, reason "No host to forward the request
        // to."; a callback that throws gets success false with the exception message.
        outcome = operation is null
          ? (false, "No host to forward the request to.")
          : await operation();
      }
      catch (Exception ex)
      {
        outcome = (false, "Host validation crashed: " + ex.Message);
      }

      wv2.PostWebMessageAsJson(JsonSerializer.Serialize(new
      {
        type = messageName,
        success = outcome.success,
        reason = outcome.reason,
      }));
    }

    private Uri? storeUri;

    /// <summary>
    /// Only scheme, host and port are compared, without regard to case, so another path on the same
    /// server matches, while http versus https does not.
    /// </summary>
    private bool IsStoreOrigin(string? source) =>
      this.storeUri != null
      && Uri.TryCreate(source, UriKind.Absolute, out var src)
      && Uri.Compare(src, this.storeUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;

    /// <summary>Forwards the product page URL into the embedded WebView2.</summary>
    public Uri StoreUri
    {
      set
      {
        // The same value is used as the origin filter and as the page the WebView navigates to.
        this.storeUri = value;
        this.WebView.Source = value;
      }
    }
  }
}
