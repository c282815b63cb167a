/*
 * Exposes named Segoe Fluent icon glyphs as FontIcon elements for WinUI code. Every property
 * follows one pattern: its getter builds a new FontIcon and sets its Glyph to the string that
 * ResourceLookup.aey returns for a fixed integer key. No field or shared state is read, so results
 * depend only on the key and on aey, and the properties can be read in any order. Because they are
 * instance properties, callers need a SegoeFluentIcons object, though any instance gives the same
 * icons.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using Windows.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;

namespace Calretec.WinUI;

public partial class SegoeFluentIcons
{
    /// <summary>
    /// The expression body makes this a getter that runs on every read, so each access builds a
    /// separate FontIcon. A WinUI element can have only one parent, so handing out fresh objects
    /// lets the same icon appear in several places without reparenting errors.
    /// </summary>
    public FontIcon CalendarSolid => new()
    {
        Glyph = ResourceLookup.aey(1826970409)
    };
    /// <summary>
    /// Only Glyph is set in the initializer; FontFamily, FontSize and Foreground stay at the
    /// FontIcon defaults until the caller changes them on the returned object.
    /// </summary>
    public FontIcon CalendarWeek => new()
    {
        Glyph = ResourceLookup.aey(1826970400)
    };
    /// <summary>
    /// The integer key alone selects the glyph: renaming this property leaves the icon unchanged,
    /// and a copied property shows the same icon until its key is changed too.
    /// </summary>
    public FontIcon CallControl => new()
    {
        Glyph = ResourceLookup.aey(1826970423)
    };
    public FontIcon CallForwardInternational => new()
    {
        Glyph = ResourceLookup.aey(1826970446)
    };
    /// <summary>
    /// The Mirrored variant is a separate key, not a flipped copy; nothing here sets FlowDirection
    /// or a transform, so choosing between CallForwardInternational and this one is up to the
    /// caller.
    /// </summary>
    public FontIcon CallForwardInternationalMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826970437)
    };
    public FontIcon CallForwardRoaming => new()
    {
        Glyph = ResourceLookup.aey(1826970460)
    };
    public FontIcon CallForwardRoamingMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826970451)
    };
    public FontIcon CallForwarding => new()
    {
        Glyph = ResourceLookup.aey(1826970474)
    };
    public FontIcon CallForwardingMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826970465)
    };
    public FontIcon CalligraphyFill => new()
    {
        Glyph = ResourceLookup.aey(1826970488)
    };
    public FontIcon CalligraphyPen => new()
    {
        Glyph = ResourceLookup.aey(1826970255)
    };
    /// <summary>
    /// Two reads such as var a = icons.Calories; var b = icons.Calories; give two distinct objects
    /// with equal Glyph strings, so reference comparison between them is false.
    /// </summary>
    public FontIcon Calories => new()
    {
        Glyph = ResourceLookup.aey(1826970246)
    };
    public FontIcon Camera => new()
    {
        Glyph = ResourceLookup.aey(1826970269)
    };
    /// <summary>
    /// In the object initializer the FontIcon is constructed before aey runs; if the lookup throws,
    /// that object is dropped and the exception leaves the getter, so the caller receives no icon.
    /// </summary>
    public FontIcon Cancel => new()
    {
        Glyph = ResourceLookup.aey(1826986476)
    };
    public FontIcon CancelMedium => new()
    {
        Glyph = ResourceLookup.aey(1826970260)
    };
    public FontIcon Caption => new()
    {
        Glyph = ResourceLookup.aey(1826970283)
    };
    public FontIcon Car => new()
    {
        Glyph = ResourceLookup.aey(1826970274)
    };
    /// <summary>
    /// The trailing 8 is part of the name only; no size is applied here, so the icon renders at
    /// whatever FontSize the caller or the inherited style provides.
    /// </summary>
    public FontIcon CaretBottomRightSolidCenter8 => new()
    {
        Glyph = ResourceLookup.aey(1826970297)
    };
    public FontIcon CaretDown8 => new()
    {
        Glyph = ResourceLookup.aey(1826970288)
    };
    public FontIcon CaretDownSolid8 => new()
    {
        Glyph = ResourceLookup.aey(1826970311)
    };
    /// <summary>
    /// Customizations made by the caller, such as a Foreground brush, live only on the returned
    /// instance; the next read of CaretLeft8 starts again from defaults.
    /// </summary>
    public FontIcon CaretLeft8 => new()
    {
        Glyph = ResourceLookup.aey(1826970334)
    };
    public FontIcon CaretLeftSolid8 => new()
    {
        Glyph = ResourceLookup.aey(1826970325)
    };
    public FontIcon CaretRight8 => new()
    {
        Glyph = ResourceLookup.aey(1826970348)
    };
    public FontIcon CaretRightSolid8 => new()
    {
        Glyph = ResourceLookup.aey(1826970339)
    };
    public FontIcon CaretSolidDown => new()
    {
        Glyph = ResourceLookup.aey(1826970362)
    };
    public FontIcon CaretSolidLeft => new()
    {
        Glyph = ResourceLookup.aey(1826970353)
    };
    /// <summary>
    /// Every read calls aey again, so code that reads this inside a loop performs one lookup and
    /// one allocation per iteration; keep the result in a local when a single element is enough.
    /// </summary>
    public FontIcon CaretSolidRight => new()
    {
        Glyph = ResourceLookup.aey(1826970120)
    };
    public FontIcon CaretSolidUp => new()
    {
        Glyph = ResourceLookup.aey(1826970143)
    };
    public FontIcon CaretUp8 => new()
    {
        Glyph = ResourceLookup.aey(1826970134)
    };
    public FontIcon CaretUpSolid8 => new()
    {
        Glyph = ResourceLookup.aey(1826970157)
    };
    public FontIcon CashDrawer => new()
    {
        Glyph = ResourceLookup.aey(1826970148)
    };
    public FontIcon CellPhone => new()
    {
        Glyph = ResourceLookup.aey(1826970171)
    };
    public FontIcon Certificate => new()
    {
        Glyph = ResourceLookup.aey(1826970162)
    };
    public FontIcon CharacterAppearance => new()
    {
        Glyph = ResourceLookup.aey(1826970185)
    };
    public FontIcon Characters => new()
    {
        Glyph = ResourceLookup.aey(1826970176)
    };
    public FontIcon ChatBubbles => new()
    {
        Glyph = ResourceLookup.aey(1826970199)
    };
    public FontIcon CheckList => new()
    {
        Glyph = ResourceLookup.aey(1826970222)
    };
    /// <summary>
    /// Because FontIcon is a XAML element, each read constructs a UI object, so these getters
    /// belong on a thread that may create WinUI elements, normally the UI thread.
    /// </summary>
    public FontIcon CheckMark => new()
    {
        Glyph = ResourceLookup.aey(1826970213)
    };
    public FontIcon Checkbox => new()
    {
        Glyph = ResourceLookup.aey(1826970236)
    };
    public FontIcon Checkbox14 => new()
    {
        Glyph = ResourceLookup.aey(1826970227)
    };
    public FontIcon CheckboxComposite => new()
    {
        Glyph = ResourceLookup.aey(1826969994)
    };
    public FontIcon CheckboxComposite14 => new()
    {
        Glyph = ResourceLookup.aey(1826969985)
    };
    public FontIcon CheckboxCompositeReversed => new()
    {
        Glyph = ResourceLookup.aey(1826970008)
    };
    public FontIcon CheckboxFill => new()
    {
        Glyph = ResourceLookup.aey(1826970031)
    };
    public FontIcon CheckboxIndeterminate => new()
    {
        Glyph = ResourceLookup.aey(1826970022)
    };
    public FontIcon CheckboxIndeterminateCombo => new()
    {
        Glyph = ResourceLookup.aey(1826970045)
    };
    public FontIcon CheckboxIndeterminateCombo14 => new()
    {
        Glyph = ResourceLookup.aey(1826970036)
    };
    public FontIcon ChecklistMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826970059)
    };
    public FontIcon ChevronDown => new()
    {
        Glyph = ResourceLookup.aey(1826970050)
    };
    public FontIcon ChevronDownMed => new()
    {
        Glyph = ResourceLookup.aey(1826970073)
    };
    public FontIcon ChevronDownSmall => new()
    {
        Glyph = ResourceLookup.aey(1826970064)
    };
    public FontIcon ChevronLeft => new()
    {
        Glyph = ResourceLookup.aey(1826970087)
    };
    /// <summary>
    /// As with the 8-suffixed carets, the 20 is not turned into a font size; ChevronLeft20 and
    /// ChevronLeft32 differ only by key.
    /// </summary>
    public FontIcon ChevronLeft20 => new()
    {
        Glyph = ResourceLookup.aey(1826970110)
    };
    public FontIcon ChevronLeft32 => new()
    {
        Glyph = ResourceLookup.aey(1826970101)
    };
    public FontIcon ChevronLeftMed => new()
    {
        Glyph = ResourceLookup.aey(1826969868)
    };
    public FontIcon ChevronLeftSmall => new()
    {
        Glyph = ResourceLookup.aey(1826969859)
    };
    /// <summary>
    /// Directional pairs such as ChevronLeft and ChevronRight are independent keys; nothing here
    /// swaps them for right-to-left layouts.
    /// </summary>
    public FontIcon ChevronRight => new()
    {
        Glyph = ResourceLookup.aey(1826969882)
    };
    public FontIcon ChevronRight20 => new()
    {
        Glyph = ResourceLookup.aey(1826969873)
    };
    public FontIcon ChevronRight32 => new()
    {
        Glyph = ResourceLookup.aey(1826969896)
    };
    public FontIcon ChevronRightMed => new()
    {
        Glyph = ResourceLookup.aey(1826969919)
    };
    public FontIcon ChevronRightSmall => new()
    {
        Glyph = ResourceLookup.aey(1826969910)
    };
    public FontIcon ChevronUp => new()
    {
        Glyph = ResourceLookup.aey(1826969933)
    };
    public FontIcon ChevronUpMed => new()
    {
        Glyph = ResourceLookup.aey(1826969924)
    };
    public FontIcon ChevronUpSmall => new()
    {
        Glyph = ResourceLookup.aey(1826969947)
    };
    public FontIcon ChineseBoPoMoFo => new()
    {
        Glyph = ResourceLookup.aey(1826969938)
    };
    public FontIcon ChineseChangjie => new()
    {
        Glyph = ResourceLookup.aey(1826969961)
    };
    public FontIcon ChinesePinyin => new()
    {
        Glyph = ResourceLookup.aey(1826969952)
    };
    public FontIcon ChinesePunctuation => new()
    {
        Glyph = ResourceLookup.aey(1826969975)
    };
    public FontIcon ChineseQuick => new()
    {
        Glyph = ResourceLookup.aey(1826969742)
    };
    public FontIcon ChipCardCreditCardReader => new()
    {
        Glyph = ResourceLookup.aey(1826969733)
    };
    public FontIcon ChromeAnnotate => new()
    {
        Glyph = ResourceLookup.aey(1826969756)
    };
    /// <summary>
    /// Contrast variants, like this one beside ChromeAnnotate, are picked only by key; the getter
    /// does not check the current theme or high-contrast setting, so the caller must choose.
    /// </summary>
    public FontIcon ChromeAnnotateContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969747)
    };
    public FontIcon ChromeBack => new()
    {
        Glyph = ResourceLookup.aey(1826969770)
    };
    public FontIcon ChromeBackContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969761)
    };
    public FontIcon ChromeBackContrastMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826969784)
    };
    /// <summary>
    /// Combining mirrored and contrast forms does not compose two lookups:
    /// ChromeBackContrastMirrored and ChromeBackMirrored each have their own single key.
    /// </summary>
    public FontIcon ChromeBackMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826969807)
    };
    public FontIcon ChromeBackToWindow => new()
    {
        Glyph = ResourceLookup.aey(1826969798)
    };
    public FontIcon ChromeBackToWindowContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969821)
    };
    /// <summary>
    /// The getter holds no reference to the element it returns, so removing the icon from the tree
    /// leaves nothing in this class keeping it alive.
    /// </summary>
    public FontIcon ChromeClose => new()
    {
        Glyph = ResourceLookup.aey(1826969812)
    };
    public FontIcon ChromeCloseContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969835)
    };
    public FontIcon ChromeFullScreen => new()
    {
        Glyph = ResourceLookup.aey(1826969826)
    };
    public FontIcon ChromeFullScreenContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969849)
    };
    /// <summary>
    /// Adding another icon means another property of this same shape; its key has to be one aey
    /// resolves, since nothing here checks the glyph before it is assigned.
    /// </summary>
    public FontIcon ChromeMaximize => new()
    {
        Glyph = ResourceLookup.aey(1826969840)
    };
    public FontIcon ChromeMaximizeContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969607)
    };
    public FontIcon ChromeMinimize => new()
    {
        Glyph = ResourceLookup.aey(1826969630)
    };
    public FontIcon ChromeMinimizeContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969621)
    };
    public FontIcon ChromeRestore => new()
    {
        Glyph = ResourceLookup.aey(1826969644)
    };
    public FontIcon ChromeRestoreContrast => new()
    {
        Glyph = ResourceLookup.aey(1826969635)
    };
    /// <summary>
    /// Property names are the public contract: XAML or code that references this one by name stops
    /// compiling or binding if it is renamed, while the icon itself stays tied to the key.
    /// </summary>
    public FontIcon ChromeSwitch => new()
    {
        Glyph = ResourceLookup.aey(1826969658)
    };
    public FontIcon ChromeSwitchContast => new()
    {
        Glyph = ResourceLookup.aey(1826969649)
    };
    /// <summary>
    /// Fill and ring pairs (CircleFill, CircleRing) and their Badge12 forms are separate glyphs
    /// chosen by key, not a fill flag on one icon.
    /// </summary>
    public FontIcon CircleFill => new()
    {
        Glyph = ResourceLookup.aey(1826969672)
    };
    public FontIcon CircleFillBadge12 => new()
    {
        Glyph = ResourceLookup.aey(1826969695)
    };
    public FontIcon CircleRing => new()
    {
        Glyph = ResourceLookup.aey(1826969686)
    };
    public FontIcon CircleRingBadge12 => new()
    {
        Glyph = ResourceLookup.aey(1826969709)
    };
    public FontIcon CircleShapeSolid => new()
    {
        Glyph = ResourceLookup.aey(1826969700)
    };
    public FontIcon CityNext => new()
    {
        Glyph = ResourceLookup.aey(1826969723)
    };
    public FontIcon CityNext2 => new()
    {
        Glyph = ResourceLookup.aey(1826969714)
    };
    /// <summary>
    /// Clear and ClearAllInk, like every property here, share no cached lookup result; a value
    /// returned by aey is used once and then lives only in that FontIcon's Glyph.
    /// </summary>
    public FontIcon Clear => new()
    {
        Glyph = ResourceLookup.aey(1826971529)
    };
    public FontIcon ClearAllInk => new()
    {
        Glyph = ResourceLookup.aey(1826971520)
    };
    public FontIcon ClearAllInkMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826971543)
    };
    public FontIcon ClearSelection => new()
    {
        Glyph = ResourceLookup.aey(1826971566)
    };
    public FontIcon ClearSelectionMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826971557)
    };
    public FontIcon Click => new()
    {
        Glyph = ResourceLookup.aey(1826971580)
    };
    public FontIcon ClickSolid => new()
    {
        Glyph = ResourceLookup.aey(1826971571)
    };
    public FontIcon ClickedOutLoudSolidBold => new()
    {
        Glyph = ResourceLookup.aey(1826971594)
    };
    public FontIcon ClipboardList => new()
    {
        Glyph = ResourceLookup.aey(1826971585)
    };
    public FontIcon ClipboardListMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826971608)
    };
    public FontIcon ClippingTool => new()
    {
        Glyph = ResourceLookup.aey(1826971631)
    };
    public FontIcon ClosePane => new()
    {
        Glyph = ResourceLookup.aey(1826971622)
    };
    public FontIcon ClosePaneMirrored => new()
    {
        Glyph = ResourceLookup.aey(1826971645)
    };
    public FontIcon ClosedCaptionsInternational => new()
    {
        Glyph = ResourceLookup.aey(1826971636)
    };
    /// <summary>
    /// Since the getters have no side effects beyond allocating, reading one icon, such as Cloud,
    /// never changes what any other property returns.
    /// </summary>
    public FontIcon Cloud => new()
    {
        Glyph = ResourceLookup.aey(1826971403)
    };
    public FontIcon CloudDownload => new()
    {
        Glyph = ResourceLookup.aey(1826971394)
    };
    public FontIcon CloudPrinter => new()
    {
        Glyph = ResourceLookup.aey(1826971417)
    };
    public FontIcon CloudSearch => new()
    {
        Glyph = ResourceLookup.aey(1826971408)
    };
    public FontIcon Code => new()
    {
        Glyph = ResourceLookup.aey(1826971431)
    };
    public FontIcon CollapseContent => new()
    {
        Glyph = ResourceLookup.aey(1826971454)
    };
    public FontIcon CollapseContentSingle => new()
    {
        Glyph = ResourceLookup.aey(1826971445)
    };
    public FontIcon CollateLandscape => new()
    {
        Glyph = ResourceLookup.aey(1826971468)
    };
    public FontIcon CollateLandscapeSeparated => new()
    {
        Glyph = ResourceLookup.aey(1826971459)
    };
    public FontIcon CollatePortrait => new()
    {
        Glyph = ResourceLookup.aey(1826971482)
    };
    public FontIcon CollatePortraitSeparated => new()
    {
        Glyph = ResourceLookup.aey(1826971473)
    };
    /// <summary>
    /// Color returns a FontIcon, not a color value; to tint it, set Foreground on the returned
    /// instance.
    /// </summary>
    public FontIcon Color => new()
    {
        Glyph = ResourceLookup.aey(1826971496)
    };
    public FontIcon ColorOff => new()
    {
        Glyph = ResourceLookup.aey(1826971519)
    };
    public FontIcon ColorSolid => new()
    {
        Glyph = ResourceLookup.aey(1826971510)
    };
    public FontIcon CommaKey => new()
    {
        Glyph = ResourceLookup.aey(1826971277)
    };
    public FontIcon CommandPrompt => new()
    {
        Glyph = ResourceLookup.aey(1826971268)
    };
    public FontIcon Comment => new()
    {
        Glyph = ResourceLookup.aey(1826971291)
    };
    public FontIcon Communications => new()
    {
        Glyph = ResourceLookup.aey(1826971282)
    };
    public FontIcon CompanionApp => new()
    {
        Glyph = ResourceLookup.aey(1826971305)
    };
    public FontIcon CompanionDeviceFramework => new()
    {
        Glyph = ResourceLookup.aey(1826971296)
    };
    /// <summary>
    /// Completed and CompletedSolid differ only by key; the solid look comes from the glyph itself,
    /// not from any property set here.
    /// </summary>
    public FontIcon Completed => new()
    {
        Glyph = ResourceLookup.aey(1826971319)
    };
    public FontIcon CompletedSolid => new()
    {
        Glyph = ResourceLookup.aey(1826971342)
    };
    public FontIcon Component => new()
    {
        Glyph = ResourceLookup.aey(1826971333)
    };
    public FontIcon ComposeMode => new()
    {
        Glyph = ResourceLookup.aey(1826971356)
    };
    public FontIcon Connect => new()
    {
        Glyph = ResourceLookup.aey(1826971347)
    };
    public FontIcon ConnectApp => new()
    {
        Glyph = ResourceLookup.aey(1826971370)
    };
    public FontIcon Connected => new()
    {
        Glyph = ResourceLookup.aey(1826971361)
    };
    public FontIcon Construction => new()
    {
        Glyph = ResourceLookup.aey(1826971384)
    };
    public FontIcon ConstructionCone => new()
    {
        Glyph = ResourceLookup.aey(1826971151)
    };
    public FontIcon ConstructionSolid => new()
    {
        Glyph = ResourceLookup.aey(1826971142)
    };
    public FontIcon Contact => new()
    {
        Glyph = ResourceLookup.aey(1826971165)
    };
    /// <summary>
    /// Contact2 ends this group; like Contact it is a separate key rather than a numbered size or
    /// style variant derived in code.
    /// </summary>
    public FontIcon Contact2 => new()
    {
        Glyph = ResourceLookup.aey(1826971156)
    };
}
