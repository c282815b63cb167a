/*
 * Turns an Expander into a tool palette: dependency properties carry header brushes, command slots
 * and visibility flags, and the change callbacks for IsPaletteVisible and IsActive raise plain CLR
 * events from private delegate fields. The constructor binds IsPaletteVisible to the control's own
 * Visibility and attaches handlers that stop Expanded and Collapsed events from nested expanders
 * at this palette. When the palette itself expands, OnExpanded tells its items control through
 * PaletteExpanded, but only once OnItemsControlChanged has stored that control in the ItemsControl
 * field. OnApplyTemplate connects the template's NotAvailableButton, whose clicks become
 * NotAvailableClick only while IsNotAvailable is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Calretec.Controls.Converters;

namespace Calretec.Controls
{
    /// <summary>
    /// An Expander used as a tool palette. Expanded and Collapsed events coming up from nested
    /// expanders are handled here, so they do not pass beyond this palette.
    /// </summary>
    public partial class Palette : Expander
    {
        /// <summary>
        /// Defaults to false, which keeps NotAvailableClick silent; the callback forwards to a
        /// virtual hook that is empty here.
        /// </summary>
        public static readonly DependencyProperty IsNotAvailableProperty = DependencyProperty.Register(
            nameof(IsNotAvailable), typeof(bool), typeof(Palette),
            new PropertyMetadata(false,
                (s, e) => ((Palette)s).OnIsNotAvailableChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// Starts at false but is driven by the Visibility binding made in the constructor; each
        /// change raises IsPaletteVisibleChanged through OnIsPaletteVisibleChanged.
        /// </summary>
        public static readonly DependencyProperty IsPaletteVisibleProperty = DependencyProperty.Register(
            nameof(IsPaletteVisible), typeof(bool), typeof(Palette),
            new PropertyMetadata(false,
                (s, e) => ((Palette)s).OnIsPaletteVisibleChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// Defaults to true and binds two-way by default, so a binding on IsActive with no Mode set
        /// writes changes back to its source; each change raises IsActiveChanged.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(Palette),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (s, e) => ((Palette)s).OnIsActiveChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// The command properties default to null and have no change callback, so setting one only
        /// stores the value.
        /// </summary>
        public static readonly DependencyProperty ResetCommandProperty = DependencyProperty.Register(
            nameof(ResetCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty NewPresetCommandProperty = DependencyProperty.Register(
            nameof(NewPresetCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register(
            nameof(RefreshCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true; its callback goes to OnIsActivableChanged, which does nothing unless a
        /// subclass overrides it.
        /// </summary>
        public static readonly DependencyProperty IsActivableProperty = DependencyProperty.Register(
            nameof(IsActivable), typeof(bool), typeof(Palette),
            new PropertyMetadata(true, (s, e) => ((Palette)s).OnIsActivableChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// The visibility flags from here on default to false and have no callbacks; flipping one
        /// only stores the value.
        /// </summary>
        public static readonly DependencyProperty IsResetVisibleProperty = DependencyProperty.Register(
            nameof(IsResetVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCreateNewVisibleProperty = DependencyProperty.Register(
            nameof(IsCreateNewVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsIdentityProperty = DependencyProperty.Register(
            nameof(IsIdentity), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        /// <summary>
        /// Typed as object, so a string or any tooltip content can be assigned.
        /// </summary>
        public static readonly DependencyProperty HeaderToolTipProperty = DependencyProperty.Register(
            nameof(HeaderToolTip), typeof(object), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
            nameof(HeaderBackground), typeof(Brush), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderAlternateBackgroundProperty = DependencyProperty.Register(
            nameof(HeaderAlternateBackground), typeof(Brush), typeof(Palette), new PropertyMetadata(null));

        /// <summary>
        /// Unlike the other flags, this defaults to true.
        /// </summary>
        public static readonly DependencyProperty CanCollapseProperty = DependencyProperty.Register(
            nameof(CanCollapse), typeof(bool), typeof(Palette), new PropertyMetadata(true));

        /// <summary>
        /// Holds a ContextMenu instance and defaults to null.
        /// </summary>
        public static readonly DependencyProperty FilterDropDownProperty = DependencyProperty.Register(
            nameof(FilterDropDown), typeof(ContextMenu), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty IsFilterHighlightedProperty = DependencyProperty.Register(
            nameof(IsFilterHighlighted), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsToggleSwitchVisibleProperty = DependencyProperty.Register(
            nameof(IsToggleSwitchVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsRefreshVisibleProperty = DependencyProperty.Register(
            nameof(IsRefreshVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFilterVisibleProperty = DependencyProperty.Register(
            nameof(IsFilterVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty IsWarningVisibleProperty = DependencyProperty.Register(
            nameof(IsWarningVisible), typeof(bool), typeof(Palette), new PropertyMetadata(false));

        public static readonly DependencyProperty WarningCommandProperty = DependencyProperty.Register(
            nameof(WarningCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty RotateCommandProperty = DependencyProperty.Register(
            nameof(RotateCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        public static readonly DependencyProperty ClearSelectionCommandProperty = DependencyProperty.Register(
            nameof(ClearSelectionCommand), typeof(ICommand), typeof(Palette), new PropertyMetadata(null));

        /// <summary>
        /// Null until OnItemsControlChanged assigns it; OnExpanded checks it before notifying.
        /// </summary>
        internal ItemsControl ItemsControl;
        /// <summary>
        /// Keeps the button currently wired, so OnApplyTemplate can detach the click handler from
        /// it when the template changes.
        /// </summary>
        private Button? _notAvailableButton;
        /// <summary>
        /// Backing delegate for NotAvailableClick; null while nothing is subscribed.
        /// </summary>
        private EventHandler? _notAvailableClick;
        /// <summary>
        /// Backing delegates for IsPaletteVisibleChanged and IsActiveChanged; each is null until a
        /// handler is added.
        /// </summary>
        private RoutedPropertyChangedEventHandler<bool>? _isPaletteVisibleChangedHandler;
        private RoutedPropertyChangedEventHandler<bool>? _isActiveChangedHandler;

        static Palette()
        {
            // Points the default style key at Palette, so a theme style for this type is used
            // instead of the Expander style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Palette), new FrameworkPropertyMetadata(typeof(Palette)));
        }

        public Palette()
        {
            // IsPaletteVisible follows this control's own Visibility through a converter, so
            // visibility changes raise IsPaletteVisibleChanged. Setting IsPaletteVisible directly
            // overwrites this binding.
            SetBinding(IsPaletteVisibleProperty,
                new Binding(nameof(Visibility))
                    { Source = this, Converter = new VisibilityToBooleanConverter() });

            // Expanded and Collapsed are bubbling routed events, so these handlers receive the
            // palette's own events as well as those raised by expanders nested inside it.
            Expanded += OnExpanded;
            Collapsed += OnCollapsed;
        }

        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            // A collapse of the palette itself keeps routing; a collapse from a nested expander is
            // marked handled so it stops at this palette.
            if (e.OriginalSource == this)
            {
                return;
            }

            // Setting Handled stops the nested collapse here, so ancestors of this palette do not
            // see it.
            e.Handled = true;
        }

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            // Nested expanders' Expanded events are stopped here, and only this palette's own
            // expansion reaches the items control.
            if (e.OriginalSource != this)
            {
                // This runs before the checks below, so a nested expansion is always stopped,
                // whatever the state of ItemsControl.
                e.Handled = true;
            }

            // ItemsControl is null until OnItemsControlChanged assigns it, so an expansion that
            // happens before then is not reported.
            if (e.OriginalSource != this || ItemsControl == null || IsExpanded == false)
            {
                // IsExpanded is read again when the handler runs; if it is already false,
                // PaletteExpanded is not called.
                return;
            }

            (ItemsControl as PaletteItemsControl).PaletteExpanded(this);
        }

        public override void OnApplyTemplate()
        {
            // Base runs first, so the new template is in place before GetTemplateChild looks up
            // its parts.
            base.OnApplyTemplate();

            // The handler is removed from the previous template's button before a new template is
            // looked up, so re-templating does not attach it twice.
            if (_notAvailableButton != null)
            {
                _notAvailableButton.Click -= OnNotAvailableButton_Click;
            }

            // The as-cast gives null both when no part has that name and when the part is not a
            // Button.
            _notAvailableButton = GetTemplateChild("NotAvailableButton") as Button;

            // Templates without a NotAvailableButton part are allowed; NotAvailableClick then
            // never fires.
            if (_notAvailableButton == null)
            {
                return;
            }

            // Runs after the old handler was removed, so the current button holds exactly one
            // subscription from this palette.
            _notAvailableButton.Click += OnNotAvailableButton_Click;
        }

        private void OnNotAvailableButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are passed on only while IsNotAvailable is true, so the button does nothing
            // in the normal state.
            if (!IsNotAvailable)
            {
                return;
            }

            // The null-conditional call skips invocation when nothing is subscribed; sender is the
            // palette, not the button.
            _notAvailableClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Backed by a private delegate and not a routed event, so only direct subscribers are
        /// called and nothing bubbles through the tree.
        /// </summary>
        public event EventHandler NotAvailableClick
        {
            // Delegate.Combine appends to the invocation list, so adding the same handler twice
            // makes it run twice per click.
            add => _notAvailableClick = (EventHandler?)Delegate.Combine(_notAvailableClick, value);
            // Delegate.Remove takes out the last matching entry, and the field goes back to null
            // when the list becomes empty.
            remove => _notAvailableClick = (EventHandler?)Delegate.Remove(_notAvailableClick, value);
        }

        public bool IsNotAvailable
        {
            get { return (bool)GetValue(IsNotAvailableProperty); }
            set { SetValue(IsNotAvailableProperty, value); }
        }

        /// <summary>
        /// Empty hook; the click gating in OnNotAvailableButton_Click reads the property directly
        /// and does not depend on this.
        /// </summary>
        protected virtual void OnIsNotAvailableChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Called from outside the palette to attach it to its owning items control; objects that
        /// are not Palettes are ignored.
        /// </summary>
        internal static void OnItemsControlChanged(
            DependencyObject d,
            object oldValue,
            ItemsControl newValue)
        {
            // d is typed loosely, so non-Palette objects reach this method and are filtered out
            // here.
            var palette = d as Palette;

            if (palette == null)
            {
                return;
            }

            // oldValue is not consulted; passing null clears the field, and OnExpanded then stops
            // notifying.
            palette.ItemsControl = newValue;
        }

        /// <summary>
        /// This is a plain CLR event carrying routed-style args; it is not raised through the
        /// element tree.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsPaletteVisibleChanged
        {
            // Same Combine/Remove pattern as NotAvailableClick, so duplicate subscriptions are
            // each called.
            add => _isPaletteVisibleChangedHandler =
                (RoutedPropertyChangedEventHandler<bool>?)Delegate.Combine(_isPaletteVisibleChangedHandler, value);
            remove => _isPaletteVisibleChangedHandler =
                (RoutedPropertyChangedEventHandler<bool>?)Delegate.Remove(_isPaletteVisibleChangedHandler, value);
        }

        /// <summary>
        /// Reading this gives the converted Visibility for as long as the constructor's binding is
        /// in place.
        /// </summary>
        public bool IsPaletteVisible
        {
            get { return (bool)GetValue(IsPaletteVisibleProperty); }
            set { SetValue(IsPaletteVisibleProperty, value); }
        }

        /// <summary>
        /// Raised on every change, including ones that come through the Visibility binding.
        /// </summary>
        protected virtual void OnIsPaletteVisibleChanged(bool oldValue, bool newValue)
        {
            // Returning early avoids building event args when no one is listening.
            if (_isPaletteVisibleChangedHandler == null)
            {
                return;
            }

            // The args are only handed to each delegate and are never routed, so every subscriber
            // is called even if an earlier one sets Handled.
            _isPaletteVisibleChangedHandler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// Raised from OnIsActiveChanged, and so also by changes that arrive through a two-way
        /// binding on IsActive.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsActiveChanged
        {
            add => _isActiveChangedHandler =
                (RoutedPropertyChangedEventHandler<bool>?)Delegate.Combine(_isActiveChangedHandler, value);
            remove => _isActiveChangedHandler =
                (RoutedPropertyChangedEventHandler<bool>?)Delegate.Remove(_isActiveChangedHandler, value);
        }

        /// <summary>
        /// Because of the two-way default, setting this on a bound palette also updates the bound
        /// source.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Subclasses that override this must call the base method or IsActiveChanged stops firing.
        /// </summary>
        protected virtual void OnIsActiveChanged(bool oldValue, bool newValue)
        {
            // Example: a change from true to false raises the event with OldValue true and
            // NewValue false.
            if (_isActiveChangedHandler == null)
            {
                return;
            }

            _isActiveChangedHandler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// The getters cast the stored value, so a command property that was never set returns
        /// null.
        /// </summary>
        public ICommand ResetCommand
        {
            get { return (ICommand)GetValue(ResetCommandProperty); }
            set { SetValue(ResetCommandProperty, value); }
        }

        public ICommand NewPresetCommand
        {
            get { return (ICommand)GetValue(NewPresetCommandProperty); }
            set { SetValue(NewPresetCommandProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Stored and passed to OnIsActivableChanged; it is not consulted when IsActive changes.
        /// </summary>
        public bool IsActivable
        {
            get { return (bool)GetValue(IsActivableProperty); }
            set { SetValue(IsActivableProperty, value); }
        }

        protected virtual void OnIsActivableChanged(bool oldValue, bool newValue)
        {
        }

        public bool IsResetVisible
        {
            get { return (bool)GetValue(IsResetVisibleProperty); }
            set { SetValue(IsResetVisibleProperty, value); }
        }

        public bool IsCreateNewVisible
        {
            get { return (bool)GetValue(IsCreateNewVisibleProperty); }
            set { SetValue(IsCreateNewVisibleProperty, value); }
        }

        public bool IsIdentity
        {
            get { return (bool)GetValue(IsIdentityProperty); }
            set { SetValue(IsIdentityProperty, value); }
        }

        /// <summary>
        /// Returned without a cast, unlike the typed properties around it.
        /// </summary>
        public object HeaderToolTip
        {
            get { return GetValue(HeaderToolTipProperty); }
            set { SetValue(HeaderToolTipProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        public Brush HeaderAlternateBackground
        {
            get { return (Brush)GetValue(HeaderAlternateBackgroundProperty); }
            set { SetValue(HeaderAlternateBackgroundProperty, value); }
        }

        /// <summary>
        /// Stored only; the Collapsed handler does not read it.
        /// </summary>
        public bool CanCollapse
        {
            get { return (bool)GetValue(CanCollapseProperty); }
            set { SetValue(CanCollapseProperty, value); }
        }

        public ContextMenu FilterDropDown
        {
            get { return (ContextMenu)GetValue(FilterDropDownProperty); }
            set { SetValue(FilterDropDownProperty, value); }
        }

        /// <summary>
        /// Stored only, with no callback; its effect depends on whatever reads it.
        /// </summary>
        public bool IsFilterHighlighted
        {
            get { return (bool)GetValue(IsFilterHighlightedProperty); }
            set { SetValue(IsFilterHighlightedProperty, value); }
        }

        public bool IsToggleSwitchVisible
        {
            get { return (bool)GetValue(IsToggleSwitchVisibleProperty); }
            set { SetValue(IsToggleSwitchVisibleProperty, value); }
        }

        public bool IsRefreshVisible
        {
            get { return (bool)GetValue(IsRefreshVisibleProperty); }
            set { SetValue(IsRefreshVisibleProperty, value); }
        }

        public bool IsFilterVisible
        {
            get { return (bool)GetValue(IsFilterVisibleProperty); }
            set { SetValue(IsFilterVisibleProperty, value); }
        }

        public bool IsWarningVisible
        {
            get { return (bool)GetValue(IsWarningVisibleProperty); }
            set { SetValue(IsWarningVisibleProperty, value); }
        }

        /// <summary>
        /// Same pattern as the other command slots: null until assigned, with no change callback.
        /// </summary>
        public ICommand WarningCommand
        {
            get { return (ICommand)GetValue(WarningCommandProperty); }
            set { SetValue(WarningCommandProperty, value); }
        }

        public ICommand RotateCommand
        {
            get { return (ICommand)GetValue(RotateCommandProperty); }
            set { SetValue(RotateCommandProperty, value); }
        }

        public ICommand ClearSelectionCommand
        {
            get { return (ICommand)GetValue(ClearSelectionCommandProperty); }
            set { SetValue(ClearSelectionCommandProperty, value); }
        }
    }
}
