/*
 * Shows a fixed set of colour swatches through a ListCollectionView and keeps the selected swatch
 * and the Value brush in step in both directions. When a swatch becomes current, a copy of its
 * brush goes into Value. When Value changes, from outside or from that copy, ValueChanged is
 * raised and the first swatch whose brush matches becomes current, or the selection is cleared.
 * The _isChanging flag is shared by both directions so that each direction does not re-enter the
 * other. HasTransparent takes the last swatch out of the list or puts it back.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public class BrushPalette : Control
    {
        static BrushPalette()
        {
            // The default of true means the transparent swatch is in the list from the start; the
            // callback runs only when the value actually changes.
            HasTransparentProperty = DependencyProperty.Register("HasTransparent", typeof(bool), typeof(BrushPalette), new FrameworkPropertyMetadata(true, HasTransparentChanged));
            ValueProperty = DependencyProperty.Register("Value", typeof(Brush), typeof(BrushPalette), new PropertyMetadata(null, ValuePropertyChanged));
            // Makes the control look up its default style by its own type instead of inheriting
            // the Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushPalette), new FrameworkPropertyMetadata(typeof(BrushPalette)));
        }

        /// <summary>
        /// Backing list for the swatches. Its order is the order the view exposes, and the
        /// transparent swatch must stay last because OnHasTransparentChanged removes whatever is at
        /// the end.
        /// </summary>
        private ObservableCollection<BoxedBrush> _innerBrushes = new ObservableCollection<BoxedBrush>();
        private ListCollectionView _brushes;
        private BoxedBrush _emptyBrush;
        /// <summary>
        /// Holds the transparent swatch while it is out of the list; null means it is in the list.
        /// </summary>
        private BoxedBrush _transparentBrush;
        /// <summary>
        /// Set while either sync direction is running. It stops the loop in which Value moves the
        /// current item, CurrentChanged sets Value, and Value moves the current item again.
        /// </summary>
        private bool _isChanging;

        public BrushPalette()
        {
            // Every swatch up to the last one has alpha 255, so all of them are opaque solid
            // colours.
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 0, 0, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 192, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 97, 179)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 0, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 132, 255, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 97, 195, 84)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 65, 192, 182)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 0, 0, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 79, 129, 189)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 150, 0, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 218, 97, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 227, 227, 227)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 119, 119, 119)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 204)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 242, 204)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 223, 240)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 204, 204)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 186, 255, 113)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 176, 216, 170)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 167, 234, 229)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 191, 191, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 183, 207, 235)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 224, 178, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 174, 78, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 199, 199, 199)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 94, 94, 94)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 153)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 230, 153)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 192, 225)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 153, 153)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 96, 187, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 61, 123, 53)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 114, 210, 202)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 99, 99, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 109, 159, 218)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 190, 96, 255)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 127, 57, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 171, 171, 171)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 71, 71, 71)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 102)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 217, 102)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 160, 209)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 102, 102)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 63, 122, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 32, 94, 23)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 42, 146, 138)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 0, 0, 153)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 37, 83, 138)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 105, 0, 178)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 86, 38, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 145, 145, 145)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 48, 48, 48)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 255, 51)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 205, 51)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 129, 194)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 255, 51, 51)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 37, 72, 0)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 13, 59, 7)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 16, 88, 82)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 0, 0, 82)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 12, 40, 73)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 55, 0, 93)));
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(255, 47, 21, 0)));
            // Alpha 0 makes this the only transparent swatch. It has to be added last for the
            // HasTransparent toggle to find it.
            _innerBrushes.Add(new BoxedBrush(Color.FromArgb(0, 255, 255, 255), "Transparent"));

            // The view wraps the live collection, so later removals and re-adds from the
            // HasTransparent toggle show up in it. It also tracks the current item used as the
            // selection.
            _brushes = new ListCollectionView(_innerBrushes);
            _brushes.CurrentChanged += _OnCurrentBrushChanged;
        }

        public static readonly DependencyProperty HasTransparentProperty;

        public bool HasTransparent
        {
            get
            {
                return (bool)GetValue(HasTransparentProperty);
            }
            set
            {
                SetValue(HasTransparentProperty, value);
            }
        }

        private static void HasTransparentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushPalette)obj).OnHasTransparentChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Turning transparency off moves the last swatch into _transparentBrush; turning it on
        /// appends it back. Both branches return early if the swatch is already where it should be,
        /// so repeated calls do nothing.
        /// </summary>
        protected virtual void OnHasTransparentChanged(bool oldValue, bool newValue)
        {
            if (!newValue)
            {
                if (_transparentBrush != null)
                {
                    return;
                }
                // With the full list of 66 swatches, this takes index 65, the transparent one.
                _transparentBrush = _innerBrushes[_innerBrushes.Count - 1];
                _innerBrushes.Remove(_transparentBrush);
            }
            else
            {
                if (_transparentBrush == null)
                {
                    return;
                }
                _innerBrushes.Add(_transparentBrush);
                _transparentBrush = null;
            }
        }

        /// <summary>
        /// Runs when the view's current item moves and pushes that swatch's brush into Value.
        /// </summary>
        private void _OnCurrentBrushChanged(object sender, EventArgs e)
        {
            // When the selection is cleared, for example after Value matched no swatch, Value is
            // left as it is.
            if (Brushes.CurrentItem == null)
            {
                return;
            }
            Brush temp = (Brushes.CurrentItem as BoxedBrush).Brush;
            // This is true when _CurrentBrushChanged is the one moving the selection to match
            // Value, so Value must not be written back.
            if (_isChanging)
            {
                return;
            }
            _isChanging = true;
            // Value receives a modifiable clone, so changes to it do not reach the swatch's own
            // brush. Setting Value runs OnValueChanged, which skips re-selection because
            // _isChanging is still true.
            Value = temp == null ? null : temp.CloneCurrentValue();
            _isChanging = false;
        }

        /// <summary>
        /// The swatch view that a template or caller binds to for display and selection.
        /// </summary>
        public ListCollectionView Brushes
        {
            get
            {
                return _brushes;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Re-selects the swatch that matches a Value set before the template was applied.
            _CurrentBrushChanged(Value);
        }

        public event RoutedPropertyChangedEventHandler<Brush> ValueChanged;

        public static readonly DependencyProperty ValueProperty;

        public Brush Value
        {
            get
            {
                return (Brush)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void ValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushPalette)obj).OnValueChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        /// <summary>
        /// Raises ValueChanged first, then moves the selection to match the new brush.
        /// </summary>
        protected virtual void OnValueChanged(Brush oldValue, Brush newValue)
        {
            RoutedPropertyChangedEventHandler<Brush> h = ValueChanged;
            if (h != null)
            {
                h(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));
            }

            _CurrentBrushChanged(newValue);
        }

        /// <summary>
        /// Scans the view in order and makes the first swatch whose brush IsValueEqual reports as
        /// equal the current item, then returns true. If Value is, say, a gradient or a colour that
        /// is not in the list, the selection is cleared and false is returned. It also returns
        /// false without doing anything while a sync is already running.
        /// </summary>
        private bool _CurrentBrushChanged(Brush value)
        {
            if (!_isChanging)
            {
                _isChanging = true;
                // Iterating the view rather than _innerBrushes means the transparent swatch is
                // only considered while it is in the list.
                foreach (BoxedBrush b in _brushes)
                {
                    if (b.Brush.IsValueEqual(value))
                    {
                        Brushes.MoveCurrentTo(b);
                        _isChanging = false;
                        return true;
                    }
                }
                // Clearing the current item raises CurrentChanged, but _OnCurrentBrushChanged
                // returns on a null item, so Value is kept.
                Brushes.MoveCurrentTo(null);
                _isChanging = false;
            }
            return false;
        }
    }
}
