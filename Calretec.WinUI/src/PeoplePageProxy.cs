/*
 * Passes a given view model to BaseControl; the parameterless constructor passes default in place
 * of a model.
 */
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

public partial class PeoplePageProxy : BaseControl<PeoplePageViewModel>
{
    public PeoplePageProxy(PeoplePageViewModel Model) : base(Model)
    {
    }

    public PeoplePageProxy() : this(default)
    {
    }
}
