/*
 * Enumerations of modes and states for the editor's controls. Each member has an explicit number,
 * so stored or compared values stay fixed if members are reordered. Several types add alias
 * members that reuse an existing value. An alias compares equal to its target, so a switch can
 * list only one of the two, and converting such a value to a string may return either name.
 */
namespace Calretec.Controls
{
    public enum AccordionSelectionMode
    {
        One = 0,
        OneOrMore = 1,
        ZeroOrOne = 2,
        ZeroOrMore = 3,
        /// <summary>
        /// Single is the same value as One (0), not a separate mode.
        /// </summary>
        Single = One
    }

    public enum AdjustmentItemLayout
    {
        StarAuto = 0,
        FiftyFifty = 1,
        NoLabel = 2,
        LabelAbove = 3
    }

    public enum BeforeAfterMode
    {
        After = 0,
        Before = 1,
        BeforeAfterLeftRight = 2,
        BeforeAfterLeftRightSplit = 3,
        BeforeAfterTopBottom = 4,
        BeforeAfterTopBottomSplit = 5,
        Off = 6,
        /// <summary>
        /// Single equals Off (6). Each Dock name below equals the matching Split value, and Side
        /// equals BeforeAfterLeftRightDock, so Side, the left/right Dock and the left/right Split
        /// all carry 3.
        /// </summary>
        Single = Off,
        BeforeAfterLeftRightDock = BeforeAfterLeftRightSplit,
        BeforeAfterTopBottomDock = BeforeAfterTopBottomSplit,
        Side = BeforeAfterLeftRightDock
    }

    public enum ButtonsOrder
    {
        YesNoCancel = 0,
        CancelNoYes = 1,
        /// <summary>
        /// Normal is the YesNoCancel order, value 0.
        /// </summary>
        Normal = YesNoCancel
    }

    public enum ColorPickerMode
    {
        Basic = 0,
        Advanced = 1,
        Full = 2
    }

    public enum CurveEditorDragMode
    {
        Auto = 0,
        Enabled = 1,
        Disabled = 2
    }

    public enum DragStatus
    {
        None = 0,
        DragQuery = 1,
        DragInProgress = 2,
        DragComplete = 3,
        DragCancel = 4,
        DropDestinationQuery = 5,
        DropSourceQuery = 6,
        DropPossible = 7,
        DropImpossible = 8,
        DropComplete = 9,
        DropCancel = 10,
        DragVisualQuery = 11
    }

    public enum EditorType
    {
        Info = 0,
        Slider = 1,
        ComboBox = 2,
        EnvelopeControl = 3,
        CheckBox = 4,
        Spinner = 5,
        NumericUpDown = 6,
        FontSizeComboBox = 7,
        BrushPicker = 8,
        FontControl = 9,
        ParagraphControl = 10,
        MonthComboBox = 11,
        HorizontalAlignmentControl = 12,
        VerticalAlignmentControl = 13,
        /// <summary>
        /// Font and Alignment are aliases of FontControl (9) and ParagraphControl (10); they add no
        /// new editor kinds.
        /// </summary>
        Font = FontControl,
        Alignment = ParagraphControl
    }

    public enum FillType
    {
        Unset = 0,
        NoFill = 1,
        Solid = 2,
        Gradient = 3,
        Other = 4,
        Palette = 5
    }

    public enum FlipViewState
    {
        Left = 0,
        Right = 1,
        Center = 2
    }

    public enum GradientType
    {
        Linear = 0,
        Radial = 1
    }

    public enum HistogramChannel
    {
        RGB = 0,
        R = 1,
        G = 2,
        B = 3,
        L = 4
    }
}
