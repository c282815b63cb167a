/*
 * Two UserControl bases: one whose Dispose releases every subscription gathered in Subscriptions,
 * and a generic one that holds its view model and relays each of four navigation callbacks to it
 * before calling a matching overridable hook.
 */
using System;
using System.Reactive.Disposables;
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

public class BaseControl : UserControl, IDisposable
{
    protected readonly CompositeDisposable Subscriptions = new();


    public void Dispose() => Subscriptions.Dispose();
}

public class BaseControl<T> : UserControl, INavigationCallbacks where T : INavigationCallbacks
{
    public readonly T ViewModel;

    protected readonly CompositeDisposable Subscriptions = new();


    protected BaseControl( T viewModel ) => ViewModel = viewModel;


    public virtual void NavigatedFrom() { }
    public virtual void NavigatedTo() { }
    public virtual void NavigatingFrom() { }
    public virtual void NavigatingTo() { }

    /// <summary>
    /// The view model handles each event first, so an override of the hook always runs after it.
    /// </summary>
    void INavigationCallbacks.OnNavigatedFrom()
    {
        ViewModel.OnNavigatedFrom();
        NavigatedFrom();
    }

    void INavigationCallbacks.OnNavigatedTo()
    {
        ViewModel.OnNavigatedTo();
        NavigatedTo();
    }

    void INavigationCallbacks.OnNavigatingFrom()
    {
        ViewModel.OnNavigatingFrom();
        NavigatingFrom();
    }

    void INavigationCallbacks.OnNavigatingTo()
    {
        ViewModel.OnNavigatingTo();
        NavigatingTo();
    }
}
