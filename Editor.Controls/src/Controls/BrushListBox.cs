/*
 * Shows a palette of solid colour brushes as a hover-aware list and keeps one Brush Value in step
 * with the hover item and the selection. Hovering an item previews it in Value, leaving restores
 * the selected or last off-palette brush, and clicking an item commits it and raises Picked. Every
 * change to Value goes through OnValueChanged, which raises ValueChanged and then moves
 * SelectedItem to match Value. A shared changing flag stops these three paths from re-entering one
 * another, and IsSolid adds or removes a trailing transparent entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public class BrushListBox : HoverListBox
    {
        /// <summary>
        /// Defaults to false, so the transparent entry that ends DefaultColors stays in the list
        /// until IsSolid is set to true.
        /// </summary>
        public static readonly DependencyProperty IsSolidProperty = DependencyProperty.Register("IsSolid", typeof(bool),
                typeof(BrushListBox), new PropertyMetadata(false, OnIsSolidChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Brush),
                typeof(BrushListBox), new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// Each instance copies this list into its own collection, but the brush objects themselves
        /// are shared by all instances. The last entry has alpha 0 and the same colour as
        /// Brushes.Transparent, which is what OnIsSolidChanged looks for.
        /// </summary>
        private static List<SolidColorBrush> DefaultColors = new List<SolidColorBrush>()
        {
            new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
            new SolidColorBrush(Color.FromArgb(255,0,0,0)),
            new SolidColorBrush(Color.FromArgb(255,255,255,0)),
            new SolidColorBrush(Color.FromArgb(255,255,192,0)),
            new SolidColorBrush(Color.FromArgb(255,255,97,179)),
            new SolidColorBrush(Color.FromArgb(255,255,0,0)),
            new SolidColorBrush(Color.FromArgb(255,132,255,0)),
            new SolidColorBrush(Color.FromArgb(255,97,195,84)),
            new SolidColorBrush(Color.FromArgb(255,65,192,182)),
            new SolidColorBrush(Color.FromArgb(255,0,0,255)),
            new SolidColorBrush(Color.FromArgb(255,79,129,189)),
            new SolidColorBrush(Color.FromArgb(255,150,0,255)),
            new SolidColorBrush(Color.FromArgb(255,218,97,0)),
            new SolidColorBrush(Color.FromArgb(255,227,227,227)),
            new SolidColorBrush(Color.FromArgb(255,119,119,119)),
            new SolidColorBrush(Color.FromArgb(255,255,255,204)),
            new SolidColorBrush(Color.FromArgb(255,255,242,204)),
            new SolidColorBrush(Color.FromArgb(255,255,223,240)),
            new SolidColorBrush(Color.FromArgb(255,255,204,204)),
            new SolidColorBrush(Color.FromArgb(255,186,255,113)),
            new SolidColorBrush(Color.FromArgb(255,176,216,170)),
            new SolidColorBrush(Color.FromArgb(255,167,234,229)),
            new SolidColorBrush(Color.FromArgb(255,191,191,255)),
            new SolidColorBrush(Color.FromArgb(255,183,207,235)),
            new SolidColorBrush(Color.FromArgb(255,224,178,255)),
            new SolidColorBrush(Color.FromArgb(255,174,78,0)),
            new SolidColorBrush(Color.FromArgb(255,199,199,199)),
            new SolidColorBrush(Color.FromArgb(255,94,94,94)),
            new SolidColorBrush(Color.FromArgb(255,255,255,153)),
            new SolidColorBrush(Color.FromArgb(255,255,230,153)),
            new SolidColorBrush(Color.FromArgb(255,255,192,225)),
            new SolidColorBrush(Color.FromArgb(255,255,153,153)),
            new SolidColorBrush(Color.FromArgb(255,96,187,0)),
            new SolidColorBrush(Color.FromArgb(255,61,123,53)),
            new SolidColorBrush(Color.FromArgb(255,114,210,202)),
            new SolidColorBrush(Color.FromArgb(255,99,99,255)),
            new SolidColorBrush(Color.FromArgb(255,109,159,218)),
            new SolidColorBrush(Color.FromArgb(255,190,96,255)),
            new SolidColorBrush(Color.FromArgb(255,127,57,0)),
            new SolidColorBrush(Color.FromArgb(255,171,171,171)),
            new SolidColorBrush(Color.FromArgb(255,71,71,71)),
            new SolidColorBrush(Color.FromArgb(255,255,255,102)),
            new SolidColorBrush(Color.FromArgb(255,255,217,102)),
            new SolidColorBrush(Color.FromArgb(255,255,160,209)),
            new SolidColorBrush(Color.FromArgb(255,255,102,102)),
            new SolidColorBrush(Color.FromArgb(255,63,122,0)),
            new SolidColorBrush(Color.FromArgb(255,32,94,23)),
            new SolidColorBrush(Color.FromArgb(255,42,146,138)),
            new SolidColorBrush(Color.FromArgb(255,0,0,153)),
            new SolidColorBrush(Color.FromArgb(255,37,83,138)),
            new SolidColorBrush(Color.FromArgb(255,105,0,178)),
            new SolidColorBrush(Color.FromArgb(255,86,38,0)),
            new SolidColorBrush(Color.FromArgb(255,145,145,145)),
            new SolidColorBrush(Color.FromArgb(255,48,48,48)),
            new SolidColorBrush(Color.FromArgb(255,255,255,51)),
            new SolidColorBrush(Color.FromArgb(255,255,205,51)),
            new SolidColorBrush(Color.FromArgb(255,255,129,194)),
            new SolidColorBrush(Color.FromArgb(255,255,51,51)),
            new SolidColorBrush(Color.FromArgb(255,37,72,0)),
            new SolidColorBrush(Color.FromArgb(255,13,59,7)),
            new SolidColorBrush(Color.FromArgb(255,16,88,82)),
            new SolidColorBrush(Color.FromArgb(255,0,0,82)),
            new SolidColorBrush(Color.FromArgb(255,12,40,73)),
            new SolidColorBrush(Color.FromArgb(255,55,0,93)),
            new SolidColorBrush(Color.FromArgb(255,47,21,0)),
            new SolidColorBrush(Color.FromArgb(0,255,255,255)),
        };

        public event EventHandler Picked;
        /// <summary>
        /// Serves as the ItemsSource, so adding or removing brushes here changes the visible list
        /// directly.
        /// </summary>
        private ObservableCollection<SolidColorBrush> RecycledColors;

        public BrushListBox()
        {
            RecycledColors = new ObservableCollection<SolidColorBrush>(DefaultColors);
            ItemsSource = RecycledColors;
        }

        /// <summary>
        /// Returns the same collection that is bound as ItemsSource, not a copy.
        /// </summary>
        public ObservableCollection<SolidColorBrush> Colors
        {
            get => RecycledColors;
        }


        public bool IsSolid
        {
            get { return (bool)GetValue(IsSolidProperty); }
            set { SetValue(IsSolidProperty, value); }
        }

        private static void OnIsSolidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BrushListBox)d).OnIsSolidChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Reads the last entry, so the collection must hold at least one brush. Setting true drops
        /// a trailing transparent entry; setting false appends one only if it is missing, so
        /// repeated toggles never add duplicates.
        /// </summary>
        protected virtual void OnIsSolidChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                // Compares colours rather than references, so both the palette's own transparent
                // brush and an appended Brushes.Transparent are matched.
                if (RecycledColors[RecycledColors.Count - 1].Color == Brushes.Transparent.Color)
                {
                    RecycledColors.RemoveAt(RecycledColors.Count - 1);
                }
            }
            else
            {
                if (RecycledColors[RecycledColors.Count - 1].Color != Brushes.Transparent.Color)
                {
                    // This is not the DefaultColors instance, so UpdateSelectionBoundToSliderValue
                    // will not find it in the palette when Value is set to it from outside.
                    RecycledColors.Add(Brushes.Transparent);
                }
            }
        }

        bool colorChanging;
        /// <summary>
        /// Set while one of the hover, selection or sync paths is writing Value or SelectedItem, so
        /// the handlers those writes trigger return early instead of looping.
        /// </summary>
        bool changing;
        /// <summary>
        /// Holds the last Value that is not a palette brush, so hover can restore it when nothing
        /// is selected.
        /// </summary>
        Brush _selectedBrush;
        /// <summary>
        /// Previews the hovered brush in Value; when hover ends, restores SelectedItem first, then
        /// _selectedBrush, then null.
        /// </summary>
        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);

            if (changing)
            {
                return;
            }

            changing = true;

            if (newValue != null)
            {
                SetCurrentValue((Brush)newValue);
            }
            else
            {
                // Example: with red selected, hovering blue sets Value to blue, and leaving sets
                // it back to red. With no selection and a custom brush in _selectedBrush, that
                // brush is restored instead.
                if (SelectedItem != null)
                {
                    SetCurrentValue((Brush)SelectedItem);
                }
                else if (_selectedBrush != null)
                {
                    SetCurrentValue(_selectedBrush);
                }
                else
                {
                    SetCurrentValue(null);
                }
            }

            changing = false;
        }

        /// <summary>
        /// Writes through the Value setter so that ColorBackup and the change notifications apply
        /// to internal writes too.
        /// </summary>
        private void SetCurrentValue(Brush color)
        {
            colorChanging = true;
            Value = color;
            colorChanging = false;
        }

        public event RoutedPropertyChangedEventHandler<Brush> ValueChanged;
        internal Brush _oldBrush;
        /// <summary>
        /// While this is non-zero, Value changes neither update ColorBackup or _oldBrush nor raise
        /// ValueChanged.
        /// </summary>
        internal int loadingTime;
        internal Brush ColorBackup;
        public Brush Value
        {
            get { return (Brush)GetValue(ValueProperty); }
            set
            {
                // Skipped while loadingTime is non-zero, so ColorBackup keeps the value from
                // before that period.
                if (loadingTime == 0)
                {
                    ColorBackup = value;
                }

                SetValue(ValueProperty, value);
            }
        }


        /// <summary>
        /// Also runs for bindings and SetValue calls that skip the CLR setter, which is why
        /// ColorBackup is updated here as well.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BrushListBox ctl = (BrushListBox)d;
            if (ctl.loadingTime == 0)
            {
                ctl.ColorBackup = (Brush)e.NewValue;
                ctl._oldBrush = (Brush)e.OldValue;
            }
            if (ctl.loadingTime != 0)
                return;
            Brush newValue = ctl.Value;
            // Brush uses reference equality, so this only suppresses the event when the very same
            // instance is reported.
            if (ctl._oldBrush == newValue)
                return;
            ctl.OnValueChanged(ctl._oldBrush, newValue);
        }

        protected virtual void OnValueChanged(Brush oldValue, Brush newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));

            // Runs after listeners see the new value; during hover or selection changes, changing
            // is already set, so the selection is left alone.
            UpdateSelectionBoundToSliderValue();
        }

        /// <summary>
        /// Commits the clicked brush into Value and raises Picked. A null SelectedItem, such as
        /// when the sync clears the selection, commits nothing.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (SelectedItem == null || changing)
            {
                return;
            }

            changing = true;
            SetCurrentValue((Brush)SelectedItem);

            Picked?.Invoke(this, EventArgs.Empty);
            changing = false;
        }

        private void UpdateSelectionBoundToSliderValue()
        {
            if (changing)
            {
                return;
            }

            changing = true;
            // Contains matches brush instances, not colours, so an equal-coloured new brush or one
            // added through Colors falls to the else branch.
            if (Value != null && DefaultColors.Contains<Brush>(Value))
            {
                SelectedItem = Value;
            }
            else
            {
                // Clearing SelectedItem here fires OnSelectionChanged, which returns at once
                // because changing is set.
                _selectedBrush = Value;
                SelectedItem = null;
            }
            changing = false;
        }
    }
}
