/*
 * Shows a horizontal strip of thumbnails in an ItemsRepeater inside a ScrollView, with wheel
 * scrolling made smooth by a composition InteractionTracker whose Y axis stands for the strip's
 * horizontal offset. Wheel input adds velocity to the tracker, and while the tracker is
 * interacting or in inertia, ValuesChanged copies its position onto the scroller and records the
 * time. Scroller extent and view changes feed the tracker's bounds back, but skip re-syncing its
 * position during that motion or within 150 ms of it, so the two do not drive each other.
 * Initialize replaces the items, ScrollToItem centres one item and remembers it for the repeater's
 * next load, taps either select or publish a message, and Dispose unhooks the scroller and
 * releases the tracker.
 */
using System.Collections.Generic;
using uPhoto.Controls;
using Microsoft.UI.Composition.Interactions;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;
using Calretec.BusinessLogic;
using System.Linq;
using System.ComponentModel;
using System;
using System.Numerics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Hosting;

namespace Calretec.WinUI
{
    public partial class FilmStrip : UserControl, INotifyPropertyChanged, IDisposable, IInteractionTrackerOwner
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// This plain List is the repeater's ItemsSource and raises no change notifications, which
        /// is why Initialize sets ItemsSource to null and back after refilling it.
        /// </summary>
        public List<ThumbInfo> Thumbnails = [];
        private int _thumbWidth = 50;
        public int ThumbWidth { get => _thumbWidth; set => _thumbWidth = value; }

        /// <summary>
        /// ValuesChanged scrolls with these options: no animation and snap points ignored, so each
        /// tracker frame lands the scroller at exactly the tracker position.
        /// </summary>
        private readonly ScrollingScrollOptions _snapOptions = new(ScrollingAnimationMode.Disabled, ScrollingSnapPointsMode.Ignore);

        /// <summary>
        /// The last item ScrollToItem found in the list; OnLoaded scrolls back to it when the
        /// repeater loads again.
        /// </summary>
        private ThumbInfo? _oldCurrentThumbnail;
        private InteractionTracker? _interactionTracker;
        /// <summary>
        /// Set on entering the interacting or inertia state and cleared on idle or custom
        /// animation; it gates ValuesChanged and blocks re-syncing the tracker from scroller
        /// events.
        /// </summary>
        private bool _isTrackerInteracting;
        /// <summary>
        /// Tracker Y position mirroring the scroller's horizontal offset; a difference of under one
        /// pixel from the offset is not pushed back to the tracker.
        /// </summary>
        private float _ScrollY;
        /// <summary>
        /// Environment.TickCount64 of the last scroll made from the tracker; offsets reported
        /// within 150 ms of it are not copied back.
        /// </summary>
        private long _lastTrackerUpdateTime;

        public FilmStrip()
        {
            InitializeComponent();

            // Ensure the converter is available
            if (!Resources.ContainsKey("DoubleToThicknessConverter"))
            {
                // Added only when no resource with this key exists yet, so a converter defined in
                // XAML under the same key is kept.
                Resources.Add("DoubleToThicknessConverter", new BoolToThicknessConverter());
            }

            tracker_ItemsRepeater.ItemsSource = Thumbnails;

            // Hook manipulation
            tracker_ItemsRepeater.Loaded += OnLoaded;
            // Re-applies the repeater margin each time the scroller's computed horizontal scroll
            // bar visibility changes.
            g_Scroller.RegisterPropertyChangedCallback(ScrollView.ComputedHorizontalScrollBarVisibilityProperty, HorizontalScrollBarVisibilityChanged);

            // FilmStrip_Loaded returns early once a tracker exists, so loading again does not hook
            // the scroller twice.
            Loaded += FilmStrip_Loaded;

            // Bindings such as ThumbWidth resolve against the control itself.
            DataContext = this;
        }

        #region INotifyPropertyChanged
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region IDisposable
        public void Dispose()
        {
            // The scroller handlers are hooked only where the tracker is created, so they are
            // unhooked only when it exists.
            if (_interactionTracker != null)
            {
                // Unhook tracker
                g_Scroller.ExtentChanged -= TrackerValuesChange;
                g_Scroller.ViewChanged -= TrackerValuesChange;
                g_Scroller.RemoveHandler(PointerWheelChangedEvent, new PointerEventHandler(TrackerValues_Mouse_Wheel));

                // Destroy tracker
                _interactionTracker.Dispose();
                _interactionTracker = null;
            }

            Thumbnails.Clear();
            // The ItemsRepeater will hold cached realized elements.
            tracker_ItemsRepeater.ItemsSource = null;
            tracker_ItemsRepeater.Loaded -= OnLoaded;
        }
        #endregion

        #region IInteractionTrackerOwner - Tracker Methods
        public void ValuesChanged(InteractionTracker sender, InteractionTrackerValuesChangedArgs args)
        {
            // Positions set through TryUpdatePosition leave the tracker idle or in custom
            // animation, so they are not echoed back to the scroller.
            if (!_isTrackerInteracting) return;
            _ScrollY = args.Position.Y;
            _lastTrackerUpdateTime = Environment.TickCount64;
            g_Scroller.ScrollTo(_ScrollY, 0, _snapOptions);
        }

        public void InteractingStateEntered(InteractionTracker sender, InteractionTrackerInteractingStateEnteredArgs args)
        {
            _isTrackerInteracting = true;
        }
        public void InertiaStateEntered(InteractionTracker sender, InteractionTrackerInertiaStateEnteredArgs args)
        {
            _isTrackerInteracting = true;
        }

        public void IdleStateEntered(InteractionTracker sender, InteractionTrackerIdleStateEnteredArgs args)
        {
            _isTrackerInteracting = false;

        }
        /// <summary>
        /// Position requests made by TrackerValuesChange end up here; they count as not interacting
        /// so later scroller changes can keep the tracker in step.
        /// </summary>
        public void CustomAnimationStateEntered(InteractionTracker sender, InteractionTrackerCustomAnimationStateEnteredArgs args)
        {
            _isTrackerInteracting = false;
        }

        /// <summary>
        /// Ignored tracker requests need no handling.
        /// </summary>
        public void RequestIgnored(InteractionTracker sender, InteractionTrackerRequestIgnoredArgs args)
        {
        }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_oldCurrentThumbnail != null)
            {
                ScrollToItem(_oldCurrentThumbnail, false);
            }
            if (Thumbnails.Any())
            {
                // ActualWidth 800 with 10 items gives 80, so ThumbWidth becomes 80; 4 items give
                // 200, capped at 108; 20 items give 40, leaving the width unchanged.
                var currentThumbSize = Convert.ToInt32(ActualWidth / Thumbnails.Count);
                if (currentThumbSize > 50)
                {
                    ThumbWidth = Math.Min(108, currentThumbSize);
                    // The ThumbWidth setter raises no notification, so the change is announced
                    // here.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ThumbWidth)));
                }
            }
        }

        #region Container interface methods
        public void Initialize(IEnumerable<ThumbInfo> thumbs)
        {
            Thumbnails.Clear();
            Thumbnails.AddRange(thumbs);
            tracker_ItemsRepeater.ItemsSource = null;
            tracker_ItemsRepeater.ItemsSource = Thumbnails;
        }

        /// <summary>
        /// A tap shows the photo; with Ctrl or Shift it selects instead (as in the grid), so the
        /// commands act on several photos of the strip.
        /// </summary>
        private void Grid_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Null when the sender is not a Grid or its DataContext is not a ThumbInfo; it is
            // passed on as it is.
            var thumb = (sender as Grid)?.DataContext as ThumbInfo;
            bool ctrl = IsDown(Windows.System.VirtualKey.Control), shift = IsDown(Windows.System.VirtualKey.Shift);
            if (ctrl || shift)
            {
                // With a modifier held, the tap only changes the selection and no tapped message
                // is published.
                uCoreServices.DataContext.Instance.Select(Thumbnails, thumb, ctrl, shift);
                return;
            }
            Messages.Instance.Publish(new FilmstripImageTapped(thumb));
        }

        /// <summary>
        /// Tests only the Down flag, so a toggled lock state on the key does not count.
        /// </summary>
        private static bool IsDown(Windows.System.VirtualKey key) =>
            (Microsoft.UI.Input.InputKeyboardSource.GetKeyStateForCurrentThread(key) & Windows.UI.Core.CoreVirtualKeyStates.Down) == Windows.UI.Core.CoreVirtualKeyStates.Down;

        public void ScrollToItem(ThumbInfo? target, bool animate)
        {
            // IndexOf gives -1 for null or an item not in the list, and then nothing scrolls or is
            // remembered.
            int index = Thumbnails.IndexOf(target);

            if (index < 0)
                return;

            // Store the last scrolled-to item
            _oldCurrentThumbnail = target;

            // If realized try to bring its exact UI element into view
            // First try to see if it's already realized
            var element = tracker_ItemsRepeater.TryGetElement(index);
            // GetOrCreateElement realizes an element outside the viewport so it can still be
            // brought into view.
            if (element == null)
            {
                // If not realized, try to create it
                element = tracker_ItemsRepeater.GetOrCreateElement(index);
            }

            // Once the element is realized, scroll it into view
            if (element != null)
            {
                // Ratios of 0.5 centre the item in the viewport on both axes.
                element.StartBringIntoView(new BringIntoViewOptions()
                {
                    HorizontalAlignmentRatio = .5,
                    VerticalAlignmentRatio = .5,
                    AnimationDesired = animate
                });
                return;
            }
        }
        #endregion

        #region Leave room for the horizontal scroll bar
        private void HorizontalScrollBarVisibilityChanged(DependencyObject sender, DependencyProperty dp)
        {
            // The right margin is always 10; the bottom margin is 15 only while the horizontal
            // scroll bar is visible.
            tracker_ItemsRepeater.Margin = new Thickness(0, 0, 10, g_Scroller.ComputedHorizontalScrollBarVisibility == Visibility.Visible ? 15 : 0);
        }
        #endregion
    }
}
