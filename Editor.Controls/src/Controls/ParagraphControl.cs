/*
 * Keeps paragraph alignment, list marker and bullet state in sync with the selections of every
 * rich text box in RichTexts, in both directions. Update reads the selections and writes the three
 * bindable properties with _ignorePropertyChange raised, so their change callbacks do not write
 * the values back. When a binding or code sets a property with the flag down, the callback applies
 * the value to every box and then calls OnContentChanged. The marker and bullet callbacks set each
 * other under the same flag. The static constructor creates two routed commands that run the
 * built-in indentation editing commands on each box.
 */
using System;
using System.Windows;
using ClearXaml.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Calretec.Controls
{
    /// <summary>
    ///     Implements all behaviors required by toolbar buttons for paragraph operations:
    ///     Text-align: left,center,right,justify, increase\decrease indentation, bullets\numbering.
    /// </summary>
    public class ParagraphControl : BaseRichTextControl
    {
        /// <summary>
        ///  To support propertyBullets button updating after each bullet-change
        /// </summary>
        public static TextMarkerStyle LastTextMarkerStyle = TextMarkerStyle.Disc;

        #region Public Properties

        /// <summary>
        /// Dependency property used as a bindable version of the CurrentTextAlignment property.  It represents the text
        /// alignment of the current selection.
        /// Returns: If the selection contains multiple text alignments, the value is null.
        /// </summary>
        public static new readonly DependencyProperty CurrentTextAlignmentProperty =
                DependencyProperty.Register("CurrentTextAlignment", typeof(TextAlignment?), typeof(ParagraphControl),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCurrentTextAlignmentPropertyChanged)));

        /// <summary>
        /// Bindable version of TextMarkerStyle property representing marker style for the current selection.
        /// </summary>
        public static readonly DependencyProperty CurrentTextMarkerStyleProperty =
                DependencyProperty.Register("CurrentTextMarkerStyle", typeof(TextMarkerStyle?), typeof(ParagraphControl),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCurrentTextMarkerStylePropertyChanged)));

        /// <summary>
        /// Bindable version of IsBulletList property for the current selection.
        /// </summary>
        public static readonly DependencyProperty IsBulletsProperty =
                DependencyProperty.Register("IsBullets", typeof(bool?), typeof(ParagraphControl),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnIsBulletsPropertyChanged)));

        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Runs once before any instance exists; creates the two indentation commands, stores them
        /// in the static fields behind the public properties, and registers class handlers through
        /// CommandHelpers so any ParagraphControl receiving them runs a handler.
        /// </summary>
        static ParagraphControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParagraphControl), new FrameworkPropertyMetadata(typeof(ParagraphControl)));

            Type controlTypeForCommandRegistration = typeof(ParagraphControl);

            RoutedCommand textIndentDecrease = new RoutedCommand("DecreaseTextIndent", typeof(ParagraphControl));

            SetIncreaseTextIndent(textIndentDecrease);
            CommandHelpers.RegisterCommandHandler(
                controlTypeForCommandRegistration,
                textIndentDecrease,
                new ExecutedRoutedEventHandler(OnIncreaseTextIndentExecuted));

            RoutedCommand textIndentIncrease = new RoutedCommand("IncreaseTextIndent", typeof(ParagraphControl));
            SetDecreaseTextIndent(textIndentIncrease);
            CommandHelpers.RegisterCommandHandler(
                controlTypeForCommandRegistration,
                textIndentIncrease,
                new ExecutedRoutedEventHandler(OnDecreaseTextIndentExecuted));
        }

        /// <summary>
        /// Initializes a new instance of the ParagraphControl class
        /// </summary>
        public ParagraphControl()
            : base()
        {
        }
        #endregion

        #region Control Method and Delegate Overrides
        /// <summary>
        /// Update buttons when Selection was changed in one of controlled RichTextControls
        /// </summary>
        protected override void Update()
        {
            // The flag stays raised while both updates run. Values read from the selections,
            // including null for a mixed selection, therefore reach the properties without their
            // callbacks reapplying them to the boxes or throwing on null.
            _ignorePropertyChange = true;

            UpdateTextAlignment();
            UpdateTextMarkerStyle();

            // Lowered again so that later sets from bindings or code are applied to the
            // selections.
            _ignorePropertyChange = false;
        }
        #endregion ContestedMethodOverrides

        #region Private Methods

        /// <summary>
        /// Text alignment of the current selection, or null when it is mixed.
        /// </summary>
        public TextAlignment? CurrentTextAlignment
        {
            get { return (TextAlignment?)GetValue(CurrentTextAlignmentProperty); }
            set { SetValue(CurrentTextAlignmentProperty, value); }
        }

        private static void OnCurrentTextAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ParagraphControl)d).OnCurrentTextAlignmentChanged((TextAlignment?)e.OldValue, (TextAlignment?)e.NewValue);
        }

        /// <summary>
        /// With the flag down a null value throws, since there is no single alignment to apply.
        /// Otherwise the value is applied to the selection of every box, and a content change is
        /// reported once after the loop, not once per box.
        /// </summary>
        protected virtual void OnCurrentTextAlignmentChanged(TextAlignment? oldValue,TextAlignment? newValue)
        {
            if (this._ignorePropertyChange == false)
            {
                if (newValue == null)
                {
                    throw new ArgumentException("CurrentTextAlignment cannot be null.");
                }

                foreach (var maker in RichTexts)
                {
                    maker.SourceElement.Selection.ApplyPropertyValue(Block.TextAlignmentProperty, newValue);
                }

                OnContentChanged();
            }
        }
        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Marker style of the current selection, or null when it is mixed.
        /// </summary>
        public TextMarkerStyle? CurrentTextMarkerStyle
        {
            get { return (TextMarkerStyle?)GetValue(CurrentTextMarkerStyleProperty); }
            set { SetValue(CurrentTextMarkerStyleProperty, value); }
        }

        private static void OnCurrentTextMarkerStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ParagraphControl)d).OnCurrentTextMarkerStyleChanged((TextMarkerStyle?)e.OldValue, (TextMarkerStyle?)e.NewValue);
        }

        /// <summary>
        /// Applies the marker to every box, then sets IsBullets to match with the flag raised, so
        /// OnIsBulletsChanged does not apply a marker a second time. For example, Decimal gives
        /// IsBullets true and None gives false.
        /// </summary>
        protected virtual void OnCurrentTextMarkerStyleChanged(TextMarkerStyle? oldValue, TextMarkerStyle? newValue)
        {
            if (this._ignorePropertyChange == false)
            {
                if (newValue == null)
                {
                    throw new ArgumentException("CurrentTextMarkerStyle cannot be null.");
                }
                foreach (var maker in RichTexts)
                {
                    RichTextBoxHelper.SelectionSetMarkerStyle(maker.SourceElement, newValue.Value);
                }
                _ignorePropertyChange = true;
                IsBullets = newValue.Value != TextMarkerStyle.None ? true : false;
                _ignorePropertyChange = false;

                OnContentChanged();
            }
            // Remember the latest non-None Marker if any
            if (newValue != null && newValue.Value != TextMarkerStyle.None)
            {
                // This runs even while the flag is raised, so markers read by Update are
                // remembered too. None is never stored: after Square and then None, setting
                // IsBullets to true applies Square again. The field is static, so every instance
                // shares the value.
                LastTextMarkerStyle = newValue.Value;
            }
        }

        /// <summary>
        /// Whether the current selection is a bulleted list, or null when it is mixed.
        /// </summary>
        public bool? IsBullets
        {
            get { return (bool?)GetValue(IsBulletsProperty); }
            set { SetValue(IsBulletsProperty, value); }
        }

        private static void OnIsBulletsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ParagraphControl)d).OnIsBulletsChanged((bool?)e.OldValue, (bool?)e.NewValue);
        }

        /// <summary>
        /// With the flag down a null value throws. True applies LastTextMarkerStyle, which is Disc
        /// until another non-None marker has been seen; false applies None.
        /// </summary>
        protected virtual void OnIsBulletsChanged(bool? oldValue, bool? newValue)
        {
            if (this._ignorePropertyChange == false)
            {
                if (newValue == null)
                {
                    throw new ArgumentException("IsBullets cannot be null.");
                }

                TextMarkerStyle style = newValue.Value ? LastTextMarkerStyle : TextMarkerStyle.None;
                foreach (var maker in RichTexts)
                {
                    RichTextBoxHelper.SelectionSetMarkerStyle(maker.SourceElement, style);
                }
                _ignorePropertyChange = true;
                // Set under the flag so the marker callback does not apply the style again. The
                // callback still records a non-None style in LastTextMarkerStyle, which leaves
                // that field unchanged here because the style came from it.
                CurrentTextMarkerStyle = style;
                _ignorePropertyChange = false;

                OnContentChanged();
            }
        }
        #endregion Private Fields

        #region Private Fields

        /// <summary>
        /// Null until the static constructor assigns it.
        /// </summary>
        public static RoutedCommand DecreaseTextIndent { get { return _decreaseTextIndent; } }

        /// <summary>
        /// RoutedUICommand to decrease current indentation.
        /// </summary>
        private static RoutedCommand _decreaseTextIndent;
        private static void SetDecreaseTextIndent(RoutedCommand value)
        {
            _decreaseTextIndent = value;
        }
        /// <summary>
        /// The class handler receives the control that the command was routed to.
        /// </summary>
        private static void OnDecreaseTextIndentExecuted(object target, ExecutedRoutedEventArgs args)
        {
            var ctrl = (ParagraphControl)target;
            if (ctrl != null)
                ctrl.OnDecreaseTextIndent();
        }

        /// <summary>
        /// Runs the built-in DecreaseIndentation in each box where it can execute, and skips the
        /// boxes that refuse it.
        /// </summary>
        protected virtual void OnDecreaseTextIndent()
        {
            bool decrease = false;

            foreach (var maker in RichTexts)
            {
                if (EditingCommands.DecreaseIndentation.CanExecute(null, maker.SourceElement) == true)
                {
                    EditingCommands.DecreaseIndentation.Execute(null, maker.SourceElement);
                    decrease = true;
                }
            }

            // If no box could decrease its indentation, no content change is reported.
            if (decrease == false)
                return;

            // Reported once after all boxes, however many of them changed.
            OnContentChanged();
        }

        public static RoutedCommand IncreaseTextIndent { get { return _increaseTextIndent; } }
        /// <summary>
        /// RoutedUICommand to increase current indentation.
        /// </summary>
        private static RoutedCommand _increaseTextIndent;
        private static void SetIncreaseTextIndent(RoutedCommand value)
        {
            _increaseTextIndent = value;
        }
        /// <summary>
        /// The class handler receives the control that the command was routed to.
        /// </summary>
        private static void OnIncreaseTextIndentExecuted(object target, ExecutedRoutedEventArgs args)
        {
            var ctrl = (ParagraphControl)target;
            if (ctrl != null)
                ctrl.OnIncreaseTextIndent();
        }

        /// <summary>
        /// Mirrors OnDecreaseTextIndent: runs IncreaseIndentation in each box where it can execute,
        /// and reports a content change only if at least one box ran it.
        /// </summary>
        protected virtual void OnIncreaseTextIndent()
        {
            bool increase = false;

            foreach (var maker in RichTexts)
            {
                if (EditingCommands.IncreaseIndentation.CanExecute(null, maker.SourceElement) == true)
                {
                    EditingCommands.IncreaseIndentation.Execute(null, maker.SourceElement);
                    increase = true;
                }
            }

            if (increase == false)
                return;

            OnContentChanged();
        }
        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// This method is called from Update() when SourceChanged event is fired
        /// It executes on the current selection
        /// </summary>
        private void UpdateTextAlignment()
        {
            object value = null;
            // An UnsetValue result is shown as null, meaning no single alignment. Any other value
            // that is not a TextAlignment returns early and leaves the previous alignment in
            // place.
            value = GetPropertyValue(Block.TextAlignmentProperty);
            if (value == DependencyProperty.UnsetValue)
            {
                CurrentTextAlignment = null;
                return;
            }

            if (!(value is TextAlignment))
            {
                return;
            }
            CurrentTextAlignment = (TextAlignment)value;

           
        }

        /// <summary>
        /// Checks if all controlled TextControls has the same TextMarkerStyle.
        /// It means if selection spans on TextControl1,TextControl2 anlso Checks TextControl1[start-end] selection==TextControl2[start-end] selection
        /// </summary>
        private object GetCommonTextMarkerStyle()
        {
            // Starts as UnsetValue, so when no box has a SourceElement the result is UnsetValue
            // and the control shows the mixed state.
            object textMarkerStyle = DependencyProperty.UnsetValue;
            object richValue;
            bool richFinded = false;

            foreach (var maker in RichTexts)
            {
                // Boxes without a SourceElement are skipped and do not affect the result.
                if (maker.SourceElement != null)
                {
                    richValue = RichTextBoxHelper.SelectionGetMarkerStyle(maker.SourceElement);

                    // No value for currently selected TextControl
                    if (richValue == DependencyProperty.UnsetValue)
                    {
                        // A single box with no readable marker makes the whole result unknown,
                        // whatever the other boxes hold.
                        return DependencyProperty.UnsetValue;
                    }

                    if (richFinded == false)
                    {
                        // The first box with a value sets the reference that every later box is
                        // compared against.
                        textMarkerStyle = richValue;
                        richFinded = true;
                    }
                    else
                    {
                        // Example: Disc and Disc give Disc; Disc and Decimal stop at the second
                        // box with UnsetValue.
                        if (!AreEquals(richValue, textMarkerStyle))
                        {
                            textMarkerStyle = DependencyProperty.UnsetValue;
                            break;
                        }
                    }
                }
            }
            return textMarkerStyle;
        }

        /// <summary>
        /// This method is called from Update() when SourceChanged event is fired
        /// It executes on the current selection
        /// </summary>
        private void UpdateTextMarkerStyle()
        {
            var value = GetCommonTextMarkerStyle();

            // UnsetValue clears both IsBullets and CurrentTextMarkerStyle to null. Update has the
            // flag raised, so these nulls do not throw.
            if (value == DependencyProperty.UnsetValue)
            {
                IsBullets = null;
                CurrentTextMarkerStyle = null;
                return;
            }

            // A value that is not a TextMarkerStyle leaves both properties unchanged.
            if (!(value is TextMarkerStyle))
                return;

            TextMarkerStyle textMarker = (TextMarkerStyle)value;
            // None means the selection is not a list; any other marker counts as bullets.
            IsBullets = textMarker != TextMarkerStyle.None ? true : false;
            CurrentTextMarkerStyle = textMarker;
        }
        #endregion Private Methods
    }
}
