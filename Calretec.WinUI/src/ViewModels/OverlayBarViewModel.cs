/*
 * Keeps an overlay bar's text and visibility in step with one context state by listening to three
 * message streams. Attach subscribes to selection, context-object and viewport messages, each
 * delivered on the UI thread. Each handler drops any message whose state is not the one this view
 * model holds. Selection changes give a count of selected photos. Context-object changes push the
 * state's filter into the view's filter control and decide whether the bar shows. Viewport changes
 * build a date-range title and a location subtitle from the visible photo thumbnails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using Calretec.WinUI;
using uCoreServices;
using uCoreServices.Text;
using uCoreServices.Enumerations;
using uPhoto.Controls;
using uStorage;
using uStorage.Data;
namespace Calretec.WinUI.ViewModels
{
    public partial class OverlayBarViewModel : ContextViewModel
    {
        [ObservableProperty]
        public partial string? SelectionText { get; set; }

        [ObservableProperty]
        public partial string? ViewportTitle { get; set; }

        [ObservableProperty]
        public partial string? ViewportSubTitle { get; set; }

        [ObservableProperty]
        public partial Visibility BarVisibility { get; set; }

        public OverlayBarViewModel() : base()
        {
        }

        public override void Attach()
        {
            Subscriptions.Add(
                Messages.Instance.Observe<ContextSelectionChanged>().ObserveOnUI()
                .Subscribe(args => 
                { 
                    OnSelectionChanged(args); 
                }));

            Subscriptions.Add(
                Messages.Instance.Observe<ContextObjectChanged>().ObserveOnUI()
                .Subscribe(args => OnContextObjectChanged(args)));

            // Sample passes on only the latest viewport message in each 200 ms window, so a burst
            // of scroll updates causes at most one recalculation per window.
            Subscriptions.Add(
                Messages.Instance.Observe<ContextViewPortChanged>().Sample(TimeSpan.FromMilliseconds(200))
                .ObserveOnUI()
                .Subscribe(args => { OnViewPortChanged(args); }));
        }

        public void ContextObjectChanged(uState state)
        {
            (View as OverlayBar)!.FilterControl.ViewModel.Set(state.GetFilter());
            BarVisibility = (state.SelectedObject is Models.Node_Photos) ? Visibility.Visible : Visibility.Collapsed;
            // A null property name tells bindings that every property may have changed, so all of
            // them refresh at once.
            OnPropertyChanged((string?)null);
        }

        private void OnViewPortChanged(uState state)
        {
            var processed = state.Thumbs.AsParallel().Where(x => x.Type == ItemType.Photo || x.Type == ItemType.RawImage).ToList();
            // Thumbnails with no date become DateTime.MinValue through GetValueOrDefault and are
            // dropped here, so they never widen the range.
            List<DateTime> dates = processed.Select(x => x.Date.GetValueOrDefault()).Where(x => x != DateTime.MinValue).ToList();
            DateTime min = dates.Count > 0 ? dates.Min() : DateTime.MinValue;
            DateTime max = dates.Count > 0 ? dates.Max() : DateTime.MinValue;
            GroupInfo group = BODescription.GroupFromFilesList(processed.Select(x => x.Thumb as PictureFile).ToList());
            
            // min and max are set together exactly when dates is non-empty, so a formatted range
            // appears only when at least one dated photo is visible.
            if (min != DateTime.MinValue && max != DateTime.MinValue)
            {
                ViewportTitle = TextFormatter.FormatDateRangeAlbum(min, max);
            }
            else
            {
                ViewportTitle = string.Empty;
            }
            ViewportSubTitle = group.Location;
        }

        private void OnSelectionChanged(ContextSelectionChanged args)
        {
            if (base.State != args.state)
                return; 

            int count = args.state.Selection.Count(t => t.Type == ItemType.Photo || t.Type == ItemType.RawImage);
            // Text appears only for two or more photos: one selected photo gives an empty string,
            // and three give the formatted count for 3.
            SelectionText = count > 1 ? TextFormatter.FormatPhotosSelected(count) : string.Empty;
        }

        private void OnContextObjectChanged(ContextObjectChanged e)
        {
            if (base.State != e.state)
                return;
            ContextObjectChanged(e.state);
        }

        private void OnViewPortChanged(ContextViewPortChanged e)
        {
            if (base.State != e.state)
                return;
            OnViewPortChanged(e.state);
        }
    }
}
