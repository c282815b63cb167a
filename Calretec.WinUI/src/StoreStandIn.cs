namespace Calretec.WinUI;

/// <summary>
/// Stands in for the app store's purchase service, which no part holds: every request of the
/// store page answers "not paid", so what the store unlocks stays locked.
/// </summary>
public static class StoreStandIn
{
    private const string Unpaid = "Not paid.";

    public static Task<(bool success, string reason)> Activate(string license, string ctx) => NotPaid();

    public static Task<(bool success, string reason)> Validate() => NotPaid();

    public static Task<(bool success, string reason)> Deactivate() => NotPaid();

    public static void Attach(StorePage page)
    {
        page.ActivateAsync = Activate;
        page.DeactivateAsync = Deactivate;
    }

    private static Task<(bool success, string reason)> NotPaid() => Task.FromResult((false, Unpaid));
}
