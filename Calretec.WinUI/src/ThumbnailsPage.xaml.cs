/*
 * Places the thumbs view of a ThumbsViewModel in the page grid and ties the overlay, context bar,
 * face confirmation bar and buttons bar to the page's navigation lifecycle. While navigating to
 * the page, their view models are attached and a context-change subscription is added. While
 * navigating away, they are disposed and the subscription is cleared. The thumbs view's
 * interaction is set up after arrival and torn down on leaving, and key events are passed straight
 * to it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;
using Calretec.ViewModels;
using System.Reactive.Threading.Tasks;
using Windows.System;

using static Calretec.WinUI.ViewModels.ContextBarViewModel;

namespace Calretec.WinUI
{
  public sealed partial class ThumbnailsPage : ThumbnailsPageProxy, IThumbnailsHostPage, Infrastructure.IKeyEventReceiver
  {
    public ThumbnailsPage()
    {
      this.InitializeComponent();
    }

    public ThumbnailsPage(ThumbsViewModel model) : base(model)
    {
      this.InitializeComponent();
      // The model's view goes into grid row 1, and the overlay gets the model's state and is
      // refreshed from it at once, so it is correct before any ContextObjectChanged message
      // arrives.
      Grid.SetRow(model.View, 1);
      RootGrid.Children.Add(model.View);
      Overlay.ViewModel.State = model.State;
      Overlay.ViewModel.ContextObjectChanged(Overlay.ViewModel.State);
      ContextBar1.ViewModel.ThumbsView = this.ThumbnailsView;
    }

    public ThumbsView ThumbnailsView => (ThumbsView)ViewModel.View;

    public override void NavigatingTo()
    {
      (ViewModel.View as INavigationCallbacks)?.OnNavigatingTo();

      Overlay.ViewModel.Attach();
      ContextBar1.ViewModel.Attach();
      FaceConfirmationBar1.ViewModel.Attach();
      ButtonsBar1.ViewModel.Attach();

      // The message is observed on the UI thread because the handler resizes a grid row. The
      // subscription is kept in Subscriptions so that NavigatingFrom can drop it.
      Subscriptions.Add(
        Messages.Instance.Observe<ContextObjectChanged>()
          .ObserveOnUI()
          .Subscribe(OnContextObjectChanged)
      );
    }

    public override void NavigatedTo()
    {
      ThumbnailsView.InitializeInteraction();
      (ViewModel.View as INavigationCallbacks)?.OnNavigatedTo();
    }

    public override void NavigatingFrom()
    {
      Overlay.ViewModel.Dispose();
      ContextBar1.ViewModel.Dispose();
      FaceConfirmationBar1.ViewModel.Dispose();
      ButtonsBar1.ViewModel.Dispose();
      Subscriptions.Clear();

      ThumbnailsView.FinalizeInteraction();
      (ViewModel.View as INavigationCallbacks)?.OnNavigatingFrom();
    }
    public override void NavigatedFrom()
    {
      (ViewModel.View as INavigationCallbacks)?.OnNavigatedFrom();
    }

    //IKeyEventReceiver - forwards to ThumbsView for keyboard handling
    void Infrastructure.IKeyEventReceiver.PreviewKeyDown(object? sender, VirtualKey key)
    {
      (ThumbnailsView as Infrastructure.IKeyEventReceiver)!.PreviewKeyDown(sender, key);
    }

    void Infrastructure.IKeyEventReceiver.PreviewKeyUp(object? sender, VirtualKey key)
    {
      (ThumbnailsView as Infrastructure.IKeyEventReceiver)!.PreviewKeyUp(sender, key);
    }

    /// <summary>
    /// The HideTags row is 50 pixels tall when Visible accepts the selected object, and 0
    /// otherwise.
    /// </summary>
    private void OnContextObjectChanged(ContextObjectChanged e)
    {
      //overlay visibility is driven by the context object
      HideTags.Height = new GridLength(Visible(e.state.SelectedObject) ? 50 : 0);
    }
  }
}
