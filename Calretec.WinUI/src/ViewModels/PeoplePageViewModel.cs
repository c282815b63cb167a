/*
 * Drives the people page's face-recognition status area, which shows the engine's status text and
 * one suspend-or-resume button. After Attach, each FacesRecognitionStatusUpdate message is applied
 * on the UI thread through UpdateUI, which also records whether the button currently means
 * suspend. Clicking the button publishes a start/stop message naming the action that matches that
 * recorded mode, and Dispose releases the subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;
using Calretec.ViewModels;
using Calretec.WinUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using uCoreServices;

namespace Calretec.WinUI.ViewModels
{
    public partial class PeoplePageViewModel : BaseViewModel<UserControl, PeoplePageViewModel>, IDisposable
    {
        protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();
        private ICommand? startStopCommand;
        public ThumbsViewModel ThumbsViewModel;
        /// <summary>
        /// True when the last update offered suspend, so a click means Suspend; otherwise a click
        /// means Resume.
        /// </summary>
        bool suspendClicked;

        [ObservableProperty]
        public Visibility progressBarVisibility;

        [ObservableProperty]
        public string? statusText;

        [ObservableProperty]
        public string? buttonText;

        [ObservableProperty]
        public Visibility hyperLinkVisibility = Visibility.Collapsed;

        [ObservableProperty]
        public Visibility buttonVisibility = Visibility.Collapsed;

        [ObservableProperty]
        public Visibility welcomeMessageVisibility = Visibility.Collapsed;

        [ObservableProperty]
        public string? welcomeMessageText;

        [ObservableProperty]
        public string? goToUnnamedText;

        /// <summary>
        /// The view must be a PeoplePage; otherwise the null-forgiving cast yields null and calling
        /// Init throws a NullReferenceException.
        /// </summary>
        public PeoplePageViewModel(Type viewType, uState state, ThumbsViewModel thumbsModel) : base(viewType, state)
        {
            StartStopCommand = new RelayCommand(OnStartStop_Click);
            ThumbsViewModel = thumbsModel;
            (View as PeoplePage)!.Init();
        }

        public string LearnMore => uPhoto.ResourceStrings.frmMigration.Learn_more;

        public void Attach()
        {
            Subscriptions.Add(
                Messages.Instance.Observe<FacesRecognitionStatusUpdate>()
                .ObserveOnUI()
                .Subscribe(args => OnStatusUpdate(args)));
        }

        public ICommand StartStopCommand
        {
            get => startStopCommand!;
            private set
            {
                startStopCommand = value;
            }
        }


        private void OnStartStop_Click()
        {
           Messages.Instance.Publish(new FacesRecognitionStopStartEngine(suspendClicked ? "Suspend" : "Resume"));
        }

        public void UpdateUI(string text, bool suspend, bool resume)
        {
            StatusText = text;
            // Suspend wins when both flags are set. With suspend false and resume true the button
            // reads Resume, and with both false it is blank and hidden.
            ButtonText = suspend ? uPhoto.ResourceStrings.Faces.Suspend : resume ? uPhoto.ResourceStrings.Faces.Resume : string.Empty;
            HyperLinkVisibility = Visibility.Collapsed;
            ButtonVisibility = (suspend || resume) ? Visibility.Visible : Visibility.Collapsed;
            suspendClicked = suspend;
        }

        void OnStatusUpdate(FacesRecognitionStatusUpdate e)
        {
            UpdateUI(e.text, e.suspend, e.resume);
        }

        public void Dispose()
        {
            // Clear disposes every stored subscription but leaves the collection usable, so Attach
            // could subscribe again afterwards.
            Subscriptions.Clear();
        }
    }
}
