/*
 * A user control whose bindings resolve against an InfoPanelViewModel handed to Init, which stores
 * it and makes it the DataContext; before Init, ViewModel is null.
 */
using Microsoft.UI.Xaml.Controls;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI.InfoPanel;

public sealed partial class MultiplePad : UserControl
{
    /// <summary>
    /// Label texts are copied from the resources once, when each instance is built.
    /// </summary>
    private readonly string photos = ResourceStrings.MultiplePad.Photos;
    private readonly string movies = ResourceStrings.MultiplePad.Movies;
    private readonly string events = ResourceStrings.MultiplePad.Events;
    private readonly string albums = ResourceStrings.MultiplePad.Albums;
    private readonly string persons = ResourceStrings.MultiplePad.Persons;
    private InfoPanelViewModel viewModel;

    public MultiplePad()
    {
        InitializeComponent();
    }

    public InfoPanelViewModel ViewModel
    {
        get => viewModel;
        private set => viewModel = value;
    }

    public void Init(InfoPanelViewModel m)
    {
        ViewModel = m;
        DataContext = ViewModel;
    }
}
