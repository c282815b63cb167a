/*
 * Exposes a set of icon properties that each build a new WinUI FontIcon on every read and fill its
 * Glyph with the string ResourceLookup.aey returns for a fixed integer argument. The properties
 * share no state and cache nothing, so they can be read in any order, and every access repeats
 * both the aey call and the allocation. Only Glyph is assigned. Font family, size and colour come
 * from FontIcon defaults, from whatever the caller sets afterward, or from values the parent
 * element passes down.
 */
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

public partial class SegoeFluentIcons
{
    /// <summary>
    /// This expression-bodied getter runs on each access, so two reads of Repair give two distinct
    /// FontIcon objects and comparing them by reference is false; compare their Glyph strings
    /// instead. A fresh object is what lets one property feed several places at once, because a
    /// XAML element that already has a parent in the visual tree cannot be added under a second
    /// parent.
    /// </summary>
    public FontIcon Repair => new FontIcon { Glyph = ResourceLookup.aey(1826964831) };
    /// <summary>
    /// The integer goes to aey unchanged, with no validation or range check here. Nothing catches
    /// an exception thrown by aey, so it passes straight out of the getter and no icon is produced.
    /// </summary>
    public FontIcon RepeatAll => new FontIcon { Glyph = ResourceLookup.aey(1826964822) };
    public FontIcon RepeatOff => new FontIcon { Glyph = ResourceLookup.aey(1826964845) };
    public FontIcon RepeatOne => new FontIcon { Glyph = ResourceLookup.aey(1826964836) };
    public FontIcon Replay => new FontIcon { Glyph = ResourceLookup.aey(1826964859) };
    public FontIcon Reply => new FontIcon { Glyph = ResourceLookup.aey(1826964850) };
    /// <summary>
    /// The mirrored icon is its own property with its own aey argument. Nothing here sets
    /// FlowDirection or a transform, so a right-to-left layout does not switch between Reply and
    /// ReplyMirrored by itself; the caller must choose which one to read.
    /// </summary>
    public FontIcon ReplyMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826964617) };
    public FontIcon ReportDocument => new FontIcon { Glyph = ResourceLookup.aey(1826964608) };
    public FontIcon ReportHacked => new FontIcon { Glyph = ResourceLookup.aey(1826964631) };
    public FontIcon ResetDevice => new FontIcon { Glyph = ResourceLookup.aey(1826964654) };
    public FontIcon ResetDrive => new FontIcon { Glyph = ResourceLookup.aey(1826964645) };
    public FontIcon Reshare => new FontIcon { Glyph = ResourceLookup.aey(1826964668) };
    public FontIcon ResizeMouseLarge => new FontIcon { Glyph = ResourceLookup.aey(1826964659) };
    public FontIcon ResizeMouseMedium => new FontIcon { Glyph = ResourceLookup.aey(1826964682) };
    /// <summary>
    /// Like the other mirrored entries, this is a separate glyph lookup rather than a flipped copy
    /// of ResizeMouseMedium, so changing one property's argument leaves its partner unaffected.
    /// </summary>
    public FontIcon ResizeMouseMediumMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826964673) };
    public FontIcon ResizeMouseSmall => new FontIcon { Glyph = ResourceLookup.aey(1826964696) };
    public FontIcon ResizeMouseSmallMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826964719) };
    public FontIcon ResizeMouseTall => new FontIcon { Glyph = ResourceLookup.aey(1826964710) };
    public FontIcon ResizeMouseTallMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826964733) };
    public FontIcon ResizeMouseWide => new FontIcon { Glyph = ResourceLookup.aey(1826964724) };
    /// <summary>
    /// Each icon in this run of similar names has its own property and argument. Nothing here
    /// derives one glyph from another.
    /// </summary>
    public FontIcon ResizeTouchLarger => new FontIcon { Glyph = ResourceLookup.aey(1826964491) };
    public FontIcon ResizeTouchNarrower => new FontIcon { Glyph = ResourceLookup.aey(1826964482) };
    public FontIcon ResizeTouchNarrowerMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826964505) };
    public FontIcon ResizeTouchShorter => new FontIcon { Glyph = ResourceLookup.aey(1826964496) };
    public FontIcon ResizeTouchSmaller => new FontIcon { Glyph = ResourceLookup.aey(1826964519) };
    public FontIcon RestartUpdate => new FontIcon { Glyph = ResourceLookup.aey(1826964542) };
    public FontIcon ReturnKey => new FontIcon { Glyph = ResourceLookup.aey(1826964533) };
    public FontIcon ReturnKeyLg => new FontIcon { Glyph = ResourceLookup.aey(1826964556) };
    public FontIcon ReturnKeySm => new FontIcon { Glyph = ResourceLookup.aey(1826964547) };
    public FontIcon ReturnToCall => new FontIcon { Glyph = ResourceLookup.aey(1826964570) };
    public FontIcon ReturnToWindow => new FontIcon { Glyph = ResourceLookup.aey(1826964561) };
    public FontIcon RevToggleKey => new FontIcon { Glyph = ResourceLookup.aey(1826964584) };
    public FontIcon RevealPasswordMedium => new FontIcon { Glyph = ResourceLookup.aey(1826964607) };
    public FontIcon Rewind => new FontIcon { Glyph = ResourceLookup.aey(1826964598) };
    /// <summary>
    /// The trailing digits are part of the property names only; no index is computed. To choose
    /// among RightArrowKeyTime0 through RightArrowKeyTime4 by a number, the caller needs its own
    /// switch or table, because this class offers no lookup by position.
    /// </summary>
    public FontIcon RightArrowKeyTime0 => new FontIcon { Glyph = ResourceLookup.aey(1826929549) };
    public FontIcon RightArrowKeyTime1 => new FontIcon { Glyph = ResourceLookup.aey(1826929540) };
    public FontIcon RightArrowKeyTime2 => new FontIcon { Glyph = ResourceLookup.aey(1826929563) };
    public FontIcon RightArrowKeyTime3 => new FontIcon { Glyph = ResourceLookup.aey(1826929554) };
    public FontIcon RightArrowKeyTime4 => new FontIcon { Glyph = ResourceLookup.aey(1826929577) };
    public FontIcon RightDoubleQuote => new FontIcon { Glyph = ResourceLookup.aey(1826929568) };
    public FontIcon RightQuote => new FontIcon { Glyph = ResourceLookup.aey(1826929591) };
    public FontIcon RightStick => new FontIcon { Glyph = ResourceLookup.aey(1826929614) };
    public FontIcon Ringer => new FontIcon { Glyph = ResourceLookup.aey(1826929605) };
    /// <summary>
    /// The 12 belongs to the name and is not passed anywhere; the only input to the glyph is the
    /// constant given to aey.
    /// </summary>
    public FontIcon RingerBadge12 => new FontIcon { Glyph = ResourceLookup.aey(1826929628) };
    public FontIcon RingerSilent => new FontIcon { Glyph = ResourceLookup.aey(1826929619) };
    public FontIcon RoamingDomestic => new FontIcon { Glyph = ResourceLookup.aey(1826929642) };
    public FontIcon RoamingInternational => new FontIcon { Glyph = ResourceLookup.aey(1826929633) };
    public FontIcon Robot => new FontIcon { Glyph = ResourceLookup.aey(1826929656) };
    public FontIcon Rotate => new FontIcon { Glyph = ResourceLookup.aey(1826929423) };
    public FontIcon RotateCamera => new FontIcon { Glyph = ResourceLookup.aey(1826929414) };
    public FontIcon RotateMapLeft => new FontIcon { Glyph = ResourceLookup.aey(1826929437) };
    public FontIcon RotateMapRight => new FontIcon { Glyph = ResourceLookup.aey(1826929428) };
    public FontIcon RotationLock => new FontIcon { Glyph = ResourceLookup.aey(1826929451) };
    public FontIcon Ruler => new FontIcon { Glyph = ResourceLookup.aey(1826929442) };
    public FontIcon SDCard => new FontIcon { Glyph = ResourceLookup.aey(1826929465) };
    public FontIcon SIMError => new FontIcon { Glyph = ResourceLookup.aey(1826929456) };
    public FontIcon SIMLock => new FontIcon { Glyph = ResourceLookup.aey(1826929479) };
    public FontIcon SIMMissing => new FontIcon { Glyph = ResourceLookup.aey(1826929502) };
    public FontIcon SIPMove => new FontIcon { Glyph = ResourceLookup.aey(1826929493) };
    public FontIcon SIPRedock => new FontIcon { Glyph = ResourceLookup.aey(1826929516) };
    public FontIcon SIPUndock => new FontIcon { Glyph = ResourceLookup.aey(1826929507) };
    public FontIcon Safe => new FontIcon { Glyph = ResourceLookup.aey(1826929530) };
    /// <summary>
    /// Save, SaveAs, SaveCopy and SaveLocal each return an independent object, so setting FontSize
    /// or Foreground on one returned icon changes none of the others, including later reads of the
    /// same property.
    /// </summary>
    public FontIcon Save => new FontIcon { Glyph = ResourceLookup.aey(1826929521) };
    public FontIcon SaveAs => new FontIcon { Glyph = ResourceLookup.aey(1826929288) };
    public FontIcon SaveCopy => new FontIcon { Glyph = ResourceLookup.aey(1826929311) };
    public FontIcon SaveLocal => new FontIcon { Glyph = ResourceLookup.aey(1826929302) };
    public FontIcon Scan => new FontIcon { Glyph = ResourceLookup.aey(1826929325) };
    public FontIcon ScreenTime => new FontIcon { Glyph = ResourceLookup.aey(1826929316) };
    public FontIcon ScrollMode => new FontIcon { Glyph = ResourceLookup.aey(1826929339) };
    public FontIcon ScrollUpDown => new FontIcon { Glyph = ResourceLookup.aey(1826929330) };
    public FontIcon Search => new FontIcon { Glyph = ResourceLookup.aey(1826929353) };
    public FontIcon SearchAndApps => new FontIcon { Glyph = ResourceLookup.aey(1826929344) };
    public FontIcon SearchMedium => new FontIcon { Glyph = ResourceLookup.aey(1826929367) };
    public FontIcon SelectAll => new FontIcon { Glyph = ResourceLookup.aey(1826929390) };
    public FontIcon Send => new FontIcon { Glyph = ResourceLookup.aey(1826929381) };
    public FontIcon SendFill => new FontIcon { Glyph = ResourceLookup.aey(1826929404) };
    public FontIcon SendFillMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826929395) };
    /// <summary>
    /// Like ReplyMirrored, SendMirrored is a separate lookup that is not tied to Send, so the two
    /// can be used side by side without interfering.
    /// </summary>
    public FontIcon SendMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826929162) };
    public FontIcon Sensor => new FontIcon { Glyph = ResourceLookup.aey(1826929153) };
    public FontIcon Set => new FontIcon { Glyph = ResourceLookup.aey(1826929176) };
    public FontIcon SetHistoryStatus => new FontIcon { Glyph = ResourceLookup.aey(1826929199) };
    public FontIcon SetHistoryStatus2 => new FontIcon { Glyph = ResourceLookup.aey(1826929190) };
    public FontIcon SetSolid => new FontIcon { Glyph = ResourceLookup.aey(1826929213) };
    public FontIcon SetTile => new FontIcon { Glyph = ResourceLookup.aey(1826929204) };
    public FontIcon SetlockScreen => new FontIcon { Glyph = ResourceLookup.aey(1826929227) };
    /// <summary>
    /// These are instance properties even though none of them reads an instance field, so a caller
    /// must hold a SegoeFluentIcons object to reach them. Any instance gives the same glyph strings
    /// as long as aey returns the same value for a given argument.
    /// </summary>
    public FontIcon Settings => new FontIcon { Glyph = ResourceLookup.aey(1826929218) };
    public FontIcon SettingsBattery => new FontIcon { Glyph = ResourceLookup.aey(1826929241) };
    public FontIcon SettingsDisplaySound => new FontIcon { Glyph = ResourceLookup.aey(1826929232) };
    public FontIcon SettingsSolid => new FontIcon { Glyph = ResourceLookup.aey(1826929255) };
    /// <summary>
    /// The properties raise no change notifications. A XAML binding to Share gets an icon when the
    /// binding is evaluated, and a later re-evaluation gets another new object rather than an
    /// update to the first.
    /// </summary>
    public FontIcon Share => new FontIcon { Glyph = ResourceLookup.aey(1826929278) };
    public FontIcon ShareBroadband => new FontIcon { Glyph = ResourceLookup.aey(1826929269) };
    public FontIcon Shield => new FontIcon { Glyph = ResourceLookup.aey(1826929036) };
    public FontIcon Shop => new FontIcon { Glyph = ResourceLookup.aey(1826929027) };
    public FontIcon ShoppingCart => new FontIcon { Glyph = ResourceLookup.aey(1826929050) };
    public FontIcon ShowBcc => new FontIcon { Glyph = ResourceLookup.aey(1826929041) };
    public FontIcon ShowResults => new FontIcon { Glyph = ResourceLookup.aey(1826929064) };
    public FontIcon ShowResultsMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826929087) };
    public FontIcon Shuffle => new FontIcon { Glyph = ResourceLookup.aey(1826929078) };
    public FontIcon SignOut => new FontIcon { Glyph = ResourceLookup.aey(1826929101) };
    /// <summary>
    /// SignalBars1 through SignalBars5 have no shared logic. A caller showing a level from 1 to 5
    /// must map that level to the matching property, and there is no entry here for 0 or for values
    /// above 5.
    /// </summary>
    public FontIcon SignalBars1 => new FontIcon { Glyph = ResourceLookup.aey(1826929092) };
    public FontIcon SignalBars2 => new FontIcon { Glyph = ResourceLookup.aey(1826929115) };
    public FontIcon SignalBars3 => new FontIcon { Glyph = ResourceLookup.aey(1826929106) };
    public FontIcon SignalBars4 => new FontIcon { Glyph = ResourceLookup.aey(1826929129) };
    public FontIcon SignalBars5 => new FontIcon { Glyph = ResourceLookup.aey(1826929120) };
    public FontIcon SignalError => new FontIcon { Glyph = ResourceLookup.aey(1826929143) };
    public FontIcon SignalNotConnected => new FontIcon { Glyph = ResourceLookup.aey(1826928910) };
    public FontIcon SignalRoaming => new FontIcon { Glyph = ResourceLookup.aey(1826928901) };
    public FontIcon SignatureCapture => new FontIcon { Glyph = ResourceLookup.aey(1826928924) };
    /// <summary>
    /// The numbers in SkipBack10 and SkipForward30 are part of the names only; neither getter takes
    /// or uses a duration.
    /// </summary>
    public FontIcon SkipBack10 => new FontIcon { Glyph = ResourceLookup.aey(1826928915) };
    public FontIcon SkipForward30 => new FontIcon { Glyph = ResourceLookup.aey(1826928938) };
    public FontIcon SliderThumb => new FontIcon { Glyph = ResourceLookup.aey(1826928929) };
    public FontIcon Slideshow => new FontIcon { Glyph = ResourceLookup.aey(1826928952) };
    public FontIcon SlowMotionOn => new FontIcon { Glyph = ResourceLookup.aey(1826928975) };
    public FontIcon SmallErase => new FontIcon { Glyph = ResourceLookup.aey(1826928966) };
    public FontIcon SmartScreen => new FontIcon { Glyph = ResourceLookup.aey(1826928989) };
    public FontIcon Smartcard => new FontIcon { Glyph = ResourceLookup.aey(1826928980) };
    public FontIcon SmartcardVirtual => new FontIcon { Glyph = ResourceLookup.aey(1826929003) };
    public FontIcon Sort => new FontIcon { Glyph = ResourceLookup.aey(1826928994) };
    /// <summary>
    /// SpatialVolume0 through SpatialVolume3 follow the same naming as the other numbered sets:
    /// four separate getters with no index parameter, so a value outside 0 to 3 has no matching
    /// property.
    /// </summary>
    public FontIcon SpatialVolume0 => new FontIcon { Glyph = ResourceLookup.aey(1826929017) };
    public FontIcon SpatialVolume1 => new FontIcon { Glyph = ResourceLookup.aey(1826929008) };
    public FontIcon SpatialVolume2 => new FontIcon { Glyph = ResourceLookup.aey(1826928775) };
    public FontIcon SpatialVolume3 => new FontIcon { Glyph = ResourceLookup.aey(1826928798) };
    public FontIcon Speakers => new FontIcon { Glyph = ResourceLookup.aey(1826928789) };
    public FontIcon SpecialEffectSize => new FontIcon { Glyph = ResourceLookup.aey(1826928812) };
    public FontIcon Speech => new FontIcon { Glyph = ResourceLookup.aey(1826928803) };
    public FontIcon SpeechSolidBold => new FontIcon { Glyph = ResourceLookup.aey(1826928826) };
    public FontIcon SpeedHigh => new FontIcon { Glyph = ResourceLookup.aey(1826928817) };
    public FontIcon SpeedMedium => new FontIcon { Glyph = ResourceLookup.aey(1826928840) };
    public FontIcon SpeedOff => new FontIcon { Glyph = ResourceLookup.aey(1826928863) };
    public FontIcon Spelling => new FontIcon { Glyph = ResourceLookup.aey(1826928854) };
    public FontIcon SpellingChinese => new FontIcon { Glyph = ResourceLookup.aey(1826928877) };
    public FontIcon SpellingKorean => new FontIcon { Glyph = ResourceLookup.aey(1826928868) };
    public FontIcon SpellingSerbian => new FontIcon { Glyph = ResourceLookup.aey(1826928891) };
    /// <summary>
    /// The 20 belongs to the name and is not a size or count applied to the icon; FontSize stays at
    /// its default unless the caller sets it.
    /// </summary>
    public FontIcon Split20 => new FontIcon { Glyph = ResourceLookup.aey(1826928882) };
    /// <summary>
    /// The stapling properties below are separate getters with separate arguments. Reading one does
    /// not affect the others, and none of them records which icon was last handed out.
    /// </summary>
    public FontIcon StaplingLandscapeBookBinding => new FontIcon { Glyph = ResourceLookup.aey(1826928649) };
    public FontIcon StaplingLandscapeBottomLeft => new FontIcon { Glyph = ResourceLookup.aey(1826928640) };
    public FontIcon StaplingLandscapeBottomRight => new FontIcon { Glyph = ResourceLookup.aey(1826928663) };
    public FontIcon StaplingLandscapeTopLeft => new FontIcon { Glyph = ResourceLookup.aey(1826928686) };
    public FontIcon StaplingLandscapeTopRight => new FontIcon { Glyph = ResourceLookup.aey(1826928677) };
    public FontIcon StaplingLandscapeTwoBottom => new FontIcon { Glyph = ResourceLookup.aey(1826928700) };
    public FontIcon StaplingLandscapeTwoLeft => new FontIcon { Glyph = ResourceLookup.aey(1826928691) };
    public FontIcon StaplingLandscapeTwoRight => new FontIcon { Glyph = ResourceLookup.aey(1826928714) };
    /// <summary>
    /// Like every getter above, the last entry allocates on each read. Code that reads these
    /// properties inside a frequently rebuilt template or a large list pays one aey call and one
    /// FontIcon allocation per read, so the result should be stored if it is needed more than once.
    /// </summary>
    public FontIcon StaplingLandscapeTwoTop => new FontIcon { Glyph = ResourceLookup.aey(1826928705) };
}
