/*
 * Drives the face confirmation bar for one person or one unnamed cluster. Init picks the starting
 * layout: with a positive count, a title and a confirm button; otherwise, the confirmation panel.
 * CommandStart later switches from the button to the panel. Done, Cancel and Start publish
 * messages carrying the view of the latest context state. That state is set only after Attach has
 * subscribed to ContextObjectChanged and a message has arrived, so until then contextState is
 * null. GetView, and so every Init and CommandStart, expects View to be a FaceConfirmation.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using uCoreServices;
using uStorage.Data;
using uPhoto;
using WinRT;

namespace Calretec.WinUI.ViewModels;

[GeneratedBindableCustomProperty]
public partial class FaceConfirmationViewModel : ContextViewModel
{
    [ObservableProperty] private string       titleText;
    [ObservableProperty] private Visibility   barVisibility = Visibility.Collapsed;
    [ObservableProperty] private Visibility   subpanelFacesVisibility = Visibility.Collapsed;
    private                      uState       contextState;
    public                      Person       _person;
    public                      int          _count;
    internal                    string ConfirmAdditionalFacesText = ResourceStrings.Faces.Confirm_Additional_Faces;
    internal                    string SaveButtonText   = ResourceStrings.Buttons.Save;
    internal                    string CancelButtonText = ResourceStrings.Buttons.Cancel;

    public ICommand CommandDone;
    public ICommand CommandCancel;
    public ICommand CommandStart;

    public FaceConfirmationViewModel()
    {
        CommandDone   = new RelayCommand(CommandDoneHandler);
        CommandCancel = new RelayCommand(CommandCancelHandler);
        CommandStart  = new RelayCommand(CommandStartHandler);
    }

    /// <summary>
    /// Hides the base Dispose rather than overriding it, so it runs only when called through this
    /// type. It clears the subscription that Attach added.
    /// </summary>
    public new void Dispose()
    {
        Subscriptions.Clear();
    }

    private FaceConfirmation? GetView() => View as FaceConfirmation;


#region Properties and parts
    public override void Attach()
    {
        // ObserveOnUI delivers each context change on the UI thread, where Handle updates state
        // and raises property notifications.
        Subscriptions.Add(Messages.Instance.Observe<ContextObjectChanged>().ObserveOnUI().Subscribe(Handle));
    }

    private void Handle(uState state)
    {
        contextState = state;
        // A null property name tells bindings that every property may have changed, so they all
        // refresh.
        OnPropertyChanged(propertyName: null);
    }

    private void Handle(ContextObjectChanged e)
    {
        Handle(e.state);
    }
#endregion

#region Commands and Handlers

    public void CommandDoneHandler()
    {
        // An unnamed person is a cluster, so finishing sends the cluster variant of the done
        // message.
        if (_person.Unnamed)
            Messages.Instance.Publish(new FacesDoneConfirmingCluster(contextState.View));
        else
            Messages.Instance.Publish(new FacesDoneConfirming(contextState.View));

    }
    public void CommandCancelHandler()
    {
        Messages.Instance.Publish(new FacesCancelConfirming(contextState.View));
    }

    public void CommandStartHandler()
    {
        // Swaps the confirm button for the panel and switches the title to the right-click hint
        // before announcing the start.
        GetView().confirmationPanel.Visibility = Visibility.Visible;
        GetView().confirmButton.Visibility     = Visibility.Collapsed;
        TitleText                                    = ResourceStrings.Faces.Right_Click_to_Confirm;
        Messages.Instance.Publish(new FacesStartConfirming(contextState.View));
    }
#endregion

    public void Init(Person person, int count)
    {
        _person          = person;
        _count           = count;
        // With a count of 3, the title is the may_be_in format filled with the person's name and
        // 3. With a count of 0 or less, the title is empty, the panel is shown directly and
        // BarVisibility keeps its value.
        TitleText = count > 0 ? string.Format(ResourceStrings.Faces.may_be_in, _person.Name, count) : string.Empty;
        if (count > 0)
        {
            GetView().confirmButton.Visibility    = Visibility.Visible;
            GetView().confirmationPanel.Visibility = Visibility.Collapsed;
            BarVisibility                   = Visibility.Visible;
        }
        else
        {
            GetView().confirmButton.Visibility    = Visibility.Collapsed;
            GetView().confirmationPanel.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// A cluster skips the confirm button, and its count is the number of its faces.
    /// </summary>
    public void Init(Person cluster)
    {
        _person = cluster;
        _count  = cluster.Faces.Count;

        TitleText = ResourceStrings.Faces.Right_Click_to_Confirm;
        GetView().confirmButton.Visibility     = Visibility.Collapsed;
        GetView().confirmationPanel.Visibility = Visibility.Visible;
        BarVisibility                   = Visibility.Visible;
    }
}
