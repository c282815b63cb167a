/*
 * Generic base for view models that build and own their view. The constructor creates the view by
 * reflection, passing the view model itself as the view's constructor argument, and keeps the
 * shared uState. Groups, Selection and Thumbs read the state's collections on every access and
 * cache nothing. The navigation hooks do nothing unless a derived class overrides them.
 */
using System;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;
using uPhoto.Controls;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels;

public abstract class BaseViewModel<T, T2> : CommunityToolkit.Mvvm.ComponentModel.ObservableObject, INavigationCallbacks where T : UserControl where T2 : BaseViewModel<T, T2>
{
    #region Public fields

    public readonly uState State;

    public T View;

    #endregion Public fields

    #region Public constructors

    public BaseViewModel(System.Type viewType, uState state)
    {
        // viewType must be T or derive from it; otherwise ArgumentException is thrown before State
        // is set.
        if (typeof(T).IsAssignableFrom(viewType))
        {
            this.State = state;
            // State is assigned first so the view's constructor can already read it through the
            // view model it receives; viewType needs a public constructor accepting this view
            // model.
            View = (T)Activator.CreateInstance(viewType, this);
        }
        else
        {
            this.View = null;
            throw new ArgumentException("A type must be provided by derived class");
        }
    }

    #endregion Public constructors

    #region Public properties

    public ObservableCollectionEx<GroupInfo> Groups
    {
        get
        {
            return this.State.Groups;
        }
    }

    public ObservableCollectionEx<ThumbInfo> Selection
    {
        get
        {
            return this.State.Selection;
        }
    }

    public ObservableCollectionEx<ThumbInfo> Thumbs
    {
        get
        {
            return this.State.Thumbs;
        }
    }

    #endregion Public properties

    #region Public methods

    public virtual void OnNavigatedFrom()
    {
    }

    public virtual void OnNavigatedTo()
    {
    }

    public virtual void OnNavigatingFrom()
    {
    }

    public virtual void OnNavigatingTo()
    {
    }

    #endregion Public methods
}
