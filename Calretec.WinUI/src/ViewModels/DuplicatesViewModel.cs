/*
 * Splits a localized banner into two welcome lines and holds the list of duplicate items the view
 * shows. The list is filled from a DuplicatesModel by Init, and single items are dropped from it
 * by RemoveFromView.
 */
using System.CodeDom;
using System.Reactive.Disposables;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;
using uCoreServices;
using uPhoto;
using WinRT;
using DuplicatesTexts = uPhoto.ResourceStrings.Duplicates;

namespace Calretec.WinUI.ViewModels;

[GeneratedBindableCustomProperty]
public partial class DuplicatesViewModel : BaseViewModel<UserControl, DuplicatesViewModel>
{
    /// <summary>
    /// Public backing fields for the welcome-line properties. Writing these fields directly skips
    /// the change notification that the properties raise.
    /// </summary>
    public string WelcomeMessageLine12;
    public string WelcomeMessageLine22;
    protected readonly CompositeDisposable Subscriptions = new();
    private readonly ObservableCollectionEx<DuplicatesItem>                   dupItems = new();

    public DuplicatesViewModel(Type viewType, uState state) : base(viewType, state)
    {
        string[] parts = DuplicatesTexts.Banner.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length >= 4)
        {
            WelcomeMessageLine1 = parts[0] + " " + parts[1];
            WelcomeMessageLine2 = parts[2] + " " + parts[3];
            return;
        }
        WelcomeMessageLine1 = string.Join(" ", parts);
        WelcomeMessageLine2 = string.Empty;
    }

    public string WelcomeMessageLine1
    {
        get => WelcomeMessageLine12;
        set => SetProperty(ref WelcomeMessageLine12, value);
    }

    public string WelcomeMessageLine2
    {
        get => WelcomeMessageLine22;
        set => SetProperty(ref WelcomeMessageLine22, value);
    }

    public ObservableCollectionEx<DuplicatesItem> Duplicates => dupItems;


    /// <summary>
    /// Loads the model's items into the shown list through SetContent.
    /// </summary>
    public void Init(DuplicatesModel dm)
    {
        Duplicates.SetContent(dm.Items);
    }

    public void RemoveFromView(DuplicatesItem item)
    {
        Duplicates.Remove(item);
    }
}
