/*
 * Enumerations shared by the editor controls, covering indicator and pivot states, label and
 * header placement, sorting, dialog results, licensing and registration outcomes, scrolling and
 * snapping, styling, spinner units, wizard pages, and text-box update and validation modes. Every
 * enum except TextUpdateMode has a member equal to 0, so default(T) and an unset field of those
 * types have a name. Several enums declare aliases that reuse another member's value.
 * TextUpdateMode and ValidTextBoxFormats are bit flags, and their combined members equal the OR of
 * their parts.
 */
using System;

namespace Calretec.Controls
{
    public enum IndicatorState
    {
        Busy = 0,
        Completing = 1,
        Idle = 2,
        Blocked = 3,
        /// <summary>
        /// Default is an alias for Busy, and both are 0. Parsing either name gives the same value,
        /// and Enum.ToString for 0 returns one of the two names with no documented choice, so code
        /// cannot tell them apart.
        /// </summary>
        Default = Busy,
    }

    /// <summary>
    /// Selects a full or demo installation.
    /// </summary>
    public enum InstallMode
    {
        Full = 0,
        Demo = 1,
    }

    public enum LabelPosition
    {
        Right = 0,
        Bottom = 1,
        Left = 2,
        Top = 3,
        None = 4,
        Vertical = 5,
    }

    public enum LevelsControlChannel
    {
        /// <summary>
        /// Master, Red, Green and Blue have the same values here as in ToneCurveControlChannel, so
        /// a plain cast between the two enums keeps the channel.
        /// </summary>
        Master = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
    }

    /// <summary>
    /// Result of a licence signature check.
    /// </summary>
    public enum LicenceState
    {
        Checked = 0,
        BadSignature = 1,
    }

    public enum ListerSorting
    {
        AlphabeticalAscending = 0,
        AlphabeticalDescending = 1,
        DateAscending = 2,
        DateDescending = 3,
        SizeAscending = 4,
        SizeDescending = 5,
    }

    public enum MessageDialogResult
    {
        Yes = 0,
        No = 1,
        Cancel = 2,
        Maybe = 3,
        /// <summary>
        /// OK, Ok, Button1 and Primary are all aliases of Yes and equal 0, which is also
        /// default(MessageDialogResult). A switch cannot list Yes and any of these aliases as
        /// separate cases, because the compiler rejects duplicate case values.
        /// </summary>
        OK = Yes,
        Ok = Yes,
        Button1 = Yes,
        Primary = Yes,
    }

    public enum PivotHeaderFocusVisualPlacement
    {
        ItemHeaders = 0,
        SelectedItemHeader = 1,
    }

    public enum PivotHeaderPlacement
    {
        Top = 0,
        Right = 1,
        Left = 2,
        Bottom = 3,
    }

    public enum PivotItemPosition
    {
        /// <summary>
        /// PivotItemPosition and PivotState use the same names with different numbers. Center is 1
        /// here but 2 in PivotState, so casting PivotItemPosition.Center gives PivotState.Right.
        /// Converting by name keeps the meaning.
        /// </summary>
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum PivotSlideInAnimationGroup
    {
        Default = 0,
        GroupOne = 1,
        GroupTwo = 2,
        GroupThree = 3,
    }

    public enum PivotState
    {
        Left = 0,
        Right = 1,
        Center = 2,
    }

    /// <summary>
    /// Outcome of a registration check; values up to Refund are distinct outcomes.
    /// </summary>
    public enum RegCheckResult
    {
        OK = 0,
        Warning = 1,
        Error = 2,
        Quit = 3,
        Refund = 4,
    }

    public enum RegCheckType
    {
        CheckOnStart = 0,
        CheckOnRegister = 1,
        Checkcontinually = 2,
    }

    public enum RegProduct
    {
        Calretec = 0,
        Maximizer = 1,
        Focus = 2,
        /// <summary>
        /// Last sits after the real products, so it can serve as an upper bound.
        /// </summary>
        Last = 3,
    }

    /// <summary>
    /// Chooses whether a point is given in viewport or content coordinates.
    /// </summary>
    public enum RelativeCoordinates
    {
        Viewport = 0,
        Content = 1,
    }

    public enum SNV5GetResult
    {
        Invalid = 0,
        NoData = 1,
        DemoActive = 2,
        DemoExpired = 3,
        CompleteActive = 4,
        AddUsersActive = 5,
    }

    public enum SNV5SetResult
    {
        Invalid = 0,
        Register = 1,
        AlreadyRegistered = 2,
        DemoSingle = 3,
        DemoExpired = 4,
        LicenseRequired = 5,
    }

    public enum ScrollMode
    {
        Disabled = 0,
        Enabled = 1,
        Auto = 2,
    }

    public enum ScrollingIndicatorMode
    {
        None = 0,
        TouchIndicator = 1,
        MouseIndicator = 2,
    }

    /// <summary>
    /// Success is 0; the failure codes start at 65537, which is 0x10001, and run consecutively.
    /// </summary>
    public enum SerializationExitCode
    {
        Success = 0,
        Invalid = 65537,
        BadSignature = 65538,
        Forbidden = 65539,
        MultiInstance = 65540,
    }

    public enum SnapPointsAlignment
    {
        Near = 0,
        Center = 1,
        Far = 2,
    }

    public enum SnapPointsType
    {
        None = 0,
        Optional = 1,
        Mandatory = 2,
        OptionalSingle = 3,
        MandatorySingle = 4,
    }

    public enum SpinnerUnitScope
    {
        Default = 0,
        Percent = 1,
        Angle = 2,
        TimeSeconds = 3,
        TimeMinutes = 4,
        TimeFrames = 5,
        Length = 6,
        LengthMetricOrInch = 7,
        LengthCm = 8,
        LengthInch = 9,
        Pixels = 10,
        PixelsFraction = 11,
        Exposure = 12,
        TemperatureKelvin = 13,
        Float1 = 14,
        Float2 = 15,
        Int = 16,
        PercentInt = 17,
        AngleInt = 18,
        ResolutionPpi = 19,
        ResolutionPpc = 20,
        Megapixels = 21,
        Decibel = 22,
        ZoomSlider = 23,
        AlphaChannel = 24,
        ColorChannel = 25,
        Log10 = 26,
        Log8 = 27,
        Log8_4 = 28,
        Log4 = 29,
        /// <summary>
        /// Centimeters, Inches and Rate are aliases of LengthCm (8), LengthInch (9) and Percent
        /// (1). They add no unit and compare equal to those members.
        /// </summary>
        Centimeters = LengthCm,
        Inches = LengthInch,
        Rate = Percent,
    }

    public enum StyleColor
    {
        Default = 0,
        Primary = 1,
        Success = 2,
        Info = 3,
        Warning = 4,
        Danger = 5,
        Link = 6,
        Inverse = 7,
    }

    public enum StyleLook
    {
        Normal = 0,
        Text = 1,
        Icon = 2,
        Image = 3,
        Overlay = 4,
        Round = 5,
        AppBar = 6,
    }

    public enum StyleOptions
    {
        None = 0,
        ArrowLeft = 1,
        ArrowTop = 2,
        ArrowRight = 3,
        ArrowBottom = 4,
        Earmark = 5,
        Search = 6,
        Delete = 7,
    }

    public enum StyleSize
    {
        Default = 0,
        Small = 1,
        Large = 2,
        XSmall = 3,
        XLarge = 4,
    }

    /// <summary>
    /// Bit flags; OnLostFocusOrEnterPressed is 3, the OR of OnLostFocus (1) and OnEnterPressed (2).
    /// </summary>
    [Flags]
    public enum TextUpdateMode : uint
    {
        /// <summary>
        /// No member of TextUpdateMode is 0, so default(TextUpdateMode) and an unset field hold a
        /// value with no name. HasFlag on that value returns false for every member.
        /// </summary>
        OnLostFocus = 1u,
        OnEnterPressed = 2u,
        OnTextChanged = 4u,
        OnLostFocusOrEnterPressed = 3u,
    }

    public enum ToneCurveControlChannel
    {
        Master = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
    }

    /// <summary>
    /// Bit flags; Any is 0. NonEmptyEmail is 5 (NonEmpty 1 plus Email 4), and NonEmptyEmailList is
    /// 13 (1 plus 4 plus List 8).
    /// </summary>
    [Flags]
    public enum ValidTextBoxFormats
    {
        /// <summary>
        /// Because Any is 0, HasFlag(ValidTextBoxFormats.Any) is true for every value, so a test
        /// for Any has to compare for equality instead.
        /// </summary>
        Any = 0,
        NonEmpty = 1,
        Numeric = 2,
        /// <summary>
        /// NonEmptyNumeric is 3, which is NonEmpty (1) combined with Numeric (2). Number, further
        /// down, is an alias of Numeric with the value 2.
        /// </summary>
        NonEmptyNumeric = 3,
        Email = 4,
        List = 8,
        NonEmptyEmail = 5,
        NonEmptyEmailList = 13,
        Number = Numeric,
    }

    public enum WizardPageButtonVisibility
    {
        Inherit = 0,
        Collapsed = 1,
        Hidden = 2,
        Visible = 3,
    }

    public enum WizardPageType
    {
        Blank = 0,
        Exterior = 1,
        Interior = 2,
    }

    public enum ZoomMode
    {
        Disabled = 0,
        Enabled = 1,
    }
}
