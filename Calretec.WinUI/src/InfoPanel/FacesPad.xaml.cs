/*
 * Shows the view model's persons in a wrapping repeater, followed by the view model itself as a
 * last item, and rebuilds that list whenever the persons collection changes. Init must run first,
 * because it sets the view model and subscribes to changes. The control tap handler publishes an
 * add-face message for the first selected item when that item's object is a picture file.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;
using uStorage.Data;
using WinRT;

namespace Calretec.WinUI.InfoPanel;

[WinRTExposedType(typeof(ComponentConnectorExposed))]
public sealed partial class FacesPad : UserControl
{
    /// <summary>
    /// The repeater's items. With two persons, it holds three items: both persons, then the view
    /// model.
    /// </summary>
    private readonly ObservableCollection<object> _facesPadItems = [];
    private InfoPanelViewModel _viewModel = null!;

    public FacesPad()
    {
        InitializeComponent();
        FacesRepeater.Layout = new WrapLayout()
        {
            HorizontalSpacing = 10,
            VerticalSpacing = 4,
            Orientation = Orientation.Horizontal,
        };
        FacesRepeater.ItemsSource = _facesPadItems;
    }

    public InfoPanelViewModel ViewModel => _viewModel;

    private void SetViewModel(InfoPanelViewModel viewModel) => _viewModel = viewModel;

    public void Init(InfoPanelViewModel viewModel)
    {
        SetViewModel(viewModel);
        DataContext = ViewModel;
        ViewModel.persons.CollectionChanged += Faces_CollectionChanged;
        // Fills the list once at start, since the event only fires on later changes.
        Faces_CollectionChanged();
    }

    private void Faces_CollectionChanged(object? _ = null, NotifyCollectionChangedEventArgs? __ = null)
    {
        // Rebuilds the whole list instead of applying the event's delta, so the view model always
        // stays last.
        _facesPadItems.Clear();
        foreach (var item in ViewModel.persons)
        {
            _facesPadItems.Add(item);
        }
        _facesPadItems.Add(ViewModel);
    }

    private void FaceUIComp_FaceImage_Tapped(object sender, TappedRoutedEventArgs e)
    { }

    private void FaceUIComp_Control_Tapped(object sender, TappedRoutedEventArgs e)
    {
        // Checks for an empty selection first, because First would throw on it.
        if (uCoreServices.DataContext.Instance.Selection.Any()
            && uCoreServices.DataContext.Instance.Selection.First().DBObject is PictureFile f)
        {
            Messages.Instance.Publish(new InfoPanelAddFace(uCoreServices.DataContext.Instance.Selection.First()));
        }
    }
}
