using System;
using System.Runtime.CompilerServices;
using uPhoto.Controls;
using Microsoft.UI.Composition.Interactions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using System.Numerics;
using System.Linq;
using Microsoft.UI.Composition;

namespace Calretec.WinUI
{
    public partial class FilmStrip
    {
        /// <summary>
        /// On Film Strip load, create the interaction tracker and hook the events that drive smooth scrolling.
        /// </summary>
        /// <param name="sender">The control that sends the event.</param>
        /// <param name="e">The event arguments</param>
        private void FilmStrip_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree, so the existing tracker
            // is kept and the events are not hooked twice.
            if (_interactionTracker != null) return;

            // Create interaction tracker and set values
            var visual = ElementCompositionPreview.GetElementVisual(g_Scroller);
            _interactionTracker = InteractionTracker.CreateWithOwner(visual.Compositor, this);
            _interactionTracker.MinPosition = Vector3.Zero;
            _interactionTracker.PositionInertiaDecayRate = new Vector3(0.9995f);

            // Hook pointer and scrolling events
            g_Scroller.AddHandler(UIElement.PointerWheelChangedEvent, new PointerEventHandler(TrackerValues_Mouse_Wheel), true);
            g_Scroller.ExtentChanged += TrackerValuesChange;
            g_Scroller.ViewChanged += TrackerValuesChange;
            
            // Sets MaxPosition from the current scrollable width before any extent or view change
            // arrives.
            TrackerValuesChange(g_Scroller, null);
        }

        /// <summary>
        /// As only a PointerWheelChanged event is expected from the Scroller, update the tracker with the appropriate values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrackerValues_Mouse_Wheel(object sender, PointerRoutedEventArgs e)
        {
            float magicValue = 7.600856f;
            // One notch of 120 gives -200 × magicValue, about -1520, as added velocity. Turning
            // the wheel forward gives a negative delta.
            float delta = -e.GetCurrentPoint(g_Scroller).Properties.MouseWheelDelta / 120f * 200f * magicValue;

            if (!_isTrackerInteracting)
            {
                // First interaction with the wheel; give it a boost
                delta += Math.Sign(delta) * 30;
            }

            _interactionTracker?.TryUpdatePositionWithAdditionalVelocity(new Vector3(0, delta, 0));

            e.Handled = true;
        }

        /// <summary>
        /// The extent or view has changed; update the tracker's max position and move the tracker to the current offset.
        /// </summary>
        /// <param name="scrollView"></param>
        /// <param name="args"></param>
        private void TrackerValuesChange(ScrollView scrollView, object? args)
        {
            if (_interactionTracker == null)
                return;
            // The whole horizontal scroll range maps onto the tracker's Y axis, from 0 to
            // ScrollableWidth.
            _interactionTracker.MaxPosition = new Vector3(0, (float)scrollView.ScrollableWidth, 0);

            // Ignore position updates while interacting, after g_Scroller.ScrollTo() calls, or if change is less than 1 pixel
            if (_isTrackerInteracting || (Environment.TickCount64 - _lastTrackerUpdateTime < 150) || Math.Abs(scrollView.HorizontalOffset - _ScrollY) < 1)
                return;

            _ScrollY = (float)scrollView.HorizontalOffset;
            _interactionTracker.TryUpdatePosition(new Vector3(0, _ScrollY, 0));
        }
    }
}
