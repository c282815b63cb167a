/*
 * Exposes a catalog of icons as read-only properties, each of which builds a new WinUI FontIcon
 * whose Glyph is one character from an icon font. The class has no fields or other state, so every
 * instance yields equal icons and callers may create or share instances freely. No font family,
 * size or color is set here: the FontIcon draws the glyph with its default settings or with those
 * the caller sets on the returned object. Because a getter runs on every access, reading the same
 * property twice gives two distinct controls, each of which can be placed in its own parent.
 */
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

/// <summary>
/// Segoe Fluent Icons regular. 
/// </summary>
public partial class SegoeFluentIcons
{
    /// <summary>
    /// The expression body builds a new FontIcon on each read rather than caching one. A WinUI
    /// element can have only one parent in the visual tree, so a single shared instance could not
    /// be added to a second container. Changing a returned icon, for example setting Foreground,
    /// affects only that copy.
    /// </summary>
    public FontIcon Accept => new() { Glyph = "\uE8FB" };
    public FontIcon AcceptMedium => new() { Glyph = "\uEC61" };
    public FontIcon Accident => new() { Glyph = "\uF524" };
    public FontIcon AccidentSolid => new() { Glyph = "\uF525" };
    public FontIcon Accounts => new() { Glyph = "\uF0E0" };
    public FontIcon ActionCenter => new() { Glyph = "\uF2B7" };
    public FontIcon ActionCenterAsterisk => new() { Glyph = "\uF240" };
    public FontIcon ActionCenterMirrored => new() { Glyph = "\uEC2B" };
    public FontIcon ActionCenterNotification => new() { Glyph = "\uEC58" };
    public FontIcon ActionCenterNotificationMirrored => new() { Glyph = "\uEC59" };
    public FontIcon ActionCenterQuiet => new() { Glyph = "\uEC60" };
    public FontIcon ActionCenterQuietNotification => new() { Glyph = "\uEC68" };
    public FontIcon Add => new() { Glyph = "\uE710" };
    public FontIcon AddBold => new() { Glyph = "\uF109" };
    public FontIcon AddFriend => new() { Glyph = "\uE8FA" };
    public FontIcon AddNewLine => new() { Glyph = "\uEA37" };
    public FontIcon AddNewLineFill => new() { Glyph = "\uF541" };
    public FontIcon AddRemoteDevice => new() { Glyph = "\uEB4E" };
    public FontIcon AddSurfaceHub => new() { Glyph = "\uF0BD" };
    public FontIcon AddTo => new() { Glyph = "\uEC12" };
    public FontIcon AdjustHologram => new() { Glyph = "\uECD1" };
    public FontIcon Admin => new() { Glyph = "\uE7EF" };
    public FontIcon Airplane => new() { Glyph = "\uE709" };
    public FontIcon AirplaneSolid => new() { Glyph = "\uF130" };
    public FontIcon AlignCenter => new() { Glyph = "\uE8E3" };
    public FontIcon AlignLeft => new() { Glyph = "\uE8E4" };
    public FontIcon AlignRight => new() { Glyph = "\uE8E2" };
    public FontIcon AllApps => new() { Glyph = "\uECAA" };
    public FontIcon AllAppsMirrored => new() { Glyph = "\uF16A" };
    public FontIcon Annotation => new() { Glyph = "\uEF20" };
    public FontIcon AppIconDefault => new() { Glyph = "\uEA86" };
    public FontIcon ApplicationGuard => new() { Glyph = "\uEA18" };
    public FontIcon Apps => new() { Glyph = "\uF615" };
    public FontIcon AreaChart => new() { Glyph = "\uF1D4" };
    public FontIcon ArrowDown8 => new() { Glyph = "\uDB6C" };
    public FontIcon ArrowLeft8 => new() { Glyph = "\uDB66" };
    public FontIcon ArrowRight8 => new() { Glyph = "\uDB65" };
    public FontIcon ArrowUp8 => new() { Glyph = "\uDB6F" };
    public FontIcon AspectRatio => new() { Glyph = "\uF30E" };
    public FontIcon Asterisk => new() { Glyph = "\uEA38" };
    public FontIcon AsteriskBadge12 => new() { Glyph = "\uEA39" };
    public FontIcon Attach => new() { Glyph = "\uE723" };
    public FontIcon AttachCamera => new() { Glyph = "\uEF2A" };
    public FontIcon Audio => new() { Glyph = "\uE795" };
    /// <summary>
    /// Mirrored variants are separate properties. Nothing in this class picks one by flow
    /// direction, so a caller that wants right-to-left behavior must choose the property itself.
    /// </summary>
    public FontIcon Back => new() { Glyph = "\uE72B" };
    public FontIcon BackMirrored => new() { Glyph = "\uF045" };
    public FontIcon BackSolidBold => new() { Glyph = "\uF275" };
    public FontIcon BackSpaceQWERTY => new() { Glyph = "\uE750" };
    public FontIcon BackSpaceQWERTYLg => new() { Glyph = "\uF217" };
    public FontIcon BackSpaceQWERTYMd => new() { Glyph = "\uF213" };
    public FontIcon BackSpaceQWERTYSm => new() { Glyph = "\uF215" };
    public FontIcon BackToWindow => new() { Glyph = "\uE8D5" };
    public FontIcon BackgroundToggle => new() { Glyph = "\uEBB3" };
    public FontIcon Badge => new() { Glyph = "\uF011" };
    /// <summary>
    /// Numbered families are plain separate properties with no indexer or lookup. Code that maps a
    /// level to an icon must switch over the names itself, for example level 3 to BandBattery3.
    /// </summary>
    public FontIcon BandBattery0 => new() { Glyph = "\uF39B" };
    public FontIcon BandBattery1 => new() { Glyph = "\uF39C" };
    public FontIcon BandBattery2 => new() { Glyph = "\uF39D" };
    public FontIcon BandBattery3 => new() { Glyph = "\uF39E" };
    public FontIcon BandBattery4 => new() { Glyph = "\uF39F" };
    public FontIcon BandBattery5 => new() { Glyph = "\uF3A0" };
    public FontIcon BandBattery6 => new() { Glyph = "\uF3A1" };
    public FontIcon Bank => new() { Glyph = "\uEF72" };
    public FontIcon BarcodeScanner => new() { Glyph = "\uF153" };
    /// <summary>
    /// Entries follow ordinal name order. Battery10 sits between Battery1 and Battery2 because '1'
    /// then '0' compares below '2'. Uppercase also sorts before lowercase, which places
    /// BackToWindow before BackgroundToggle.
    /// </summary>
    public FontIcon Battery0 => new() { Glyph = "\uF138" };
    public FontIcon Battery1 => new() { Glyph = "\uF139" };
    public FontIcon Battery10 => new() { Glyph = "\uF142" };
    public FontIcon Battery2 => new() { Glyph = "\uF13A" };
    public FontIcon Battery3 => new() { Glyph = "\uF13B" };
    public FontIcon Battery4 => new() { Glyph = "\uF13C" };
    public FontIcon Battery5 => new() { Glyph = "\uEAE1" };
    public FontIcon Battery6 => new() { Glyph = "\uEADC" };
    public FontIcon Battery7 => new() { Glyph = "\uEADF" };
    public FontIcon Battery8 => new() { Glyph = "\uEADA" };
    public FontIcon Battery9 => new() { Glyph = "\uEADD" };
    /// <summary>
    /// Levels run 0 through 10 for Battery, BatteryCharging and BatterySaver, eleven properties
    /// each. A 0 to 100 percentage divided by 10 with integer division stays in range: 47 gives 4,
    /// and 100 gives 10.
    /// </summary>
    public FontIcon BatteryCharging0 => new() { Glyph = "\uEC04" };
    public FontIcon BatteryCharging1 => new() { Glyph = "\uEBEA" };
    public FontIcon BatteryCharging10 => new() { Glyph = "\uEC03" };
    public FontIcon BatteryCharging2 => new() { Glyph = "\uEBEB" };
    public FontIcon BatteryCharging3 => new() { Glyph = "\uEBEC" };
    public FontIcon BatteryCharging4 => new() { Glyph = "\uEBED" };
    public FontIcon BatteryCharging5 => new() { Glyph = "\uEBEE" };
    public FontIcon BatteryCharging6 => new() { Glyph = "\uEBEF" };
    public FontIcon BatteryCharging7 => new() { Glyph = "\uEBF0" };
    public FontIcon BatteryCharging8 => new() { Glyph = "\uEC01" };
    public FontIcon BatteryCharging9 => new() { Glyph = "\uEC02" };
    public FontIcon BatterySaver0 => new() { Glyph = "\uEBC4" };
    public FontIcon BatterySaver1 => new() { Glyph = "\uEBCF" };
    public FontIcon BatterySaver10 => new() { Glyph = "\uEBC8" };
    public FontIcon BatterySaver2 => new() { Glyph = "\uEBD1" };
    public FontIcon BatterySaver3 => new() { Glyph = "\uEBD0" };
    public FontIcon BatterySaver4 => new() { Glyph = "\uEBCD" };
    public FontIcon BatterySaver5 => new() { Glyph = "\uEBCE" };
    public FontIcon BatterySaver6 => new() { Glyph = "\uEBCB" };
    public FontIcon BatterySaver7 => new() { Glyph = "\uEBCC" };
    public FontIcon BatterySaver8 => new() { Glyph = "\uEBC9" };
    public FontIcon BatterySaver9 => new() { Glyph = "\uEBCA" };
    public FontIcon BatteryUnknown => new() { Glyph = "\uEBC5" };
    public FontIcon Beta => new() { Glyph = "\uF2AE" };
    public FontIcon BidiLtr => new() { Glyph = "\uF3AA" };
    public FontIcon BidiRtl => new() { Glyph = "\uF3AB" };
    public FontIcon BlockContact => new() { Glyph = "\uF0D3" };
    public FontIcon Blocked2 => new() { Glyph = "\uF140" };
    public FontIcon BlueLight => new() { Glyph = "\uECF9" };
    public FontIcon Bluetooth => new() { Glyph = "\uE702" };
    public FontIcon BodyCam => new() { Glyph = "\uEBBD" };
    public FontIcon Bold => new() { Glyph = "\uE8DD" };
    public FontIcon Bookmarks => new() { Glyph = "\uE8A4" };
    public FontIcon BookmarksMirrored => new() { Glyph = "\uE8A5" };
    public FontIcon Brightness => new() { Glyph = "\uE706" };
    public FontIcon Broom => new() { Glyph = "\uF0EA" };
    public FontIcon BrowsePhotos => new() { Glyph = "\uE9F9" };
    public FontIcon BrushSize => new() { Glyph = "\uEA05" };
    public FontIcon Bug => new() { Glyph = "\uB821" };
    public FontIcon BuildingEnergy => new() { Glyph = "\uED33" };
    public FontIcon BulletedList => new() { Glyph = "\uE8FD" };
    public FontIcon BulletedListMirrored => new() { Glyph = "\uE8FE" };
    public FontIcon Bullseye => new() { Glyph = "\uEA3A" };
    public FontIcon BumperLeft => new() { Glyph = "\uF245" };
    public FontIcon BumperRight => new() { Glyph = "\uF244" };
    public FontIcon Bus => new() { Glyph = "\uE806" };
    public FontIcon BusSolid => new() { Glyph = "\uF246" };
    public FontIcon ButtonA => new() { Glyph = "\uF092" };
    public FontIcon ButtonB => new() { Glyph = "\uF093" };
    public FontIcon ButtonMenu => new() { Glyph = "\uF247" };
    public FontIcon ButtonView2 => new() { Glyph = "\uF090" };
    public FontIcon ButtonX => new() { Glyph = "\uF094" };
    public FontIcon ButtonY => new() { Glyph = "\uF095" };
    /// <summary>
    /// Property names are used exactly as written, including short all-capital ones such as CC.
    /// Renaming a property breaks any binding path or XAML reference that uses the old name.
    /// </summary>
    public FontIcon CC => new() { Glyph = "\uE7F0" };
    public FontIcon CHTLanguageBar => new() { Glyph = "\uEC3B" };
    public FontIcon Cafe => new() { Glyph = "\uEF38" };
    /// <summary>
    /// Related icons share a name prefix, such as Calculator, so they group together in the ordinal
    /// order. There is no enum or category type behind the grouping.
    /// </summary>
    public FontIcon Calculator => new() { Glyph = "\uE8EF" };
    public FontIcon CalculatorAddition => new() { Glyph = "\uE948" };
    public FontIcon CalculatorBackspace => new() { Glyph = "\uE94A" };
    public FontIcon CalculatorDivide => new() { Glyph = "\uE94C" };
    public FontIcon CalculatorEqualTo => new() { Glyph = "\uE94E" };
    public FontIcon CalculatorMultiply => new() { Glyph = "\uE947" };
    public FontIcon CalculatorNegate => new() { Glyph = "\uE94B" };
    public FontIcon CalculatorPercentage => new() { Glyph = "\uE94F" };
    public FontIcon CalculatorSquareroot => new() { Glyph = "\uF572" };
    public FontIcon CalculatorSubtract => new() { Glyph = "\uE949" };
    /// <summary>
    /// Each getter allocates a new control. A view that shows the same icon in several places reads
    /// the property once per placement, since one instance cannot be reused across parents.
    /// </summary>
    public FontIcon Calendar => new() { Glyph = "\uE787" };
    public FontIcon CalendarDay => new() { Glyph = "\uE7BC" };
    public FontIcon CalendarMirrored => new() { Glyph = "\uE88E" };
    /// <summary>
    /// A new icon is added as one more line of the same shape: a property name and a single glyph
    /// escape. It should be placed in ordinal position so the list stays searchable by name.
    /// </summary>
    public FontIcon CalendarReply => new() { Glyph = "\uEA3B" };
}
