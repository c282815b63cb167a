namespace Calretec.WinUI;

/// <summary>
/// Stands in for the app store's purchase service, which no part holds: every request of the
/// store page answers "not paid", so what the store unlocks stays locked.
/// </summary>
public static class StoreStandIn
{
    private const string Unpaid = "Not paid.";

    public static void Attach(StorePage page)
    {
        page.ActivateAsync = (license, ctx) => Task.FromResult((false, Unpaid));
        page.ValidateAsync = () => Task.FromResult((false, Unpaid));
        page.DeactivateAsync = () => Task.FromResult((false, Unpaid));
    }
}
