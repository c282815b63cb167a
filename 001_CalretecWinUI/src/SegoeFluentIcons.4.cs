using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

public partial class SegoeFluentIcons
{

	/// <summary>
	/// Each access builds a new FontIcon and runs a fresh lookup, because the property has no
	/// backing field. This matters because a WinUI element can sit under only one parent at a time.
	/// If one cached instance were handed to two buttons, the second assignment would fail at
	/// runtime. The cost is one allocation and one lookup per access, so in an item template every
	/// realized item pays it once. The integer passed to ResourceLookup.GetString is the only link
	/// between a property and its glyph. When copying a line to add an icon, change the key as
	/// well, or two names will silently show the same glyph.
	/// </summary>
	public FontIcon ExploitProtection => new() { Glyph = ResourceLookup.GetString(1826967830) };

	/// <summary>
	/// This key is separate from the one for ExploitProtection. A "Settings" variant never derives
	/// its glyph from the base icon, so editing one key leaves the other icon unchanged.
	/// </summary>
	public FontIcon ExploitProtectionSettings => new() { Glyph = ResourceLookup.GetString(1826967853) };

	public FontIcon ExploreContent => new() { Glyph = ResourceLookup.GetString(1826967844) };

	public FontIcon ExploreContentSingle => new() { Glyph = ResourceLookup.GetString(1826967867) };

	public FontIcon Export => new() { Glyph = ResourceLookup.GetString(1826967858) };

	/// <summary>
	/// The mirrored variant has its own key rather than a transform applied to Export. Choosing
	/// between Export and ExportMirrored is therefore up to the caller; nothing here flips
	/// anything.
	/// </summary>
	public FontIcon ExportMirrored => new() { Glyph = ResourceLookup.GetString(1826967881) };

	public FontIcon ExpressiveInputEntry => new() { Glyph = ResourceLookup.GetString(1826967872) };

	public FontIcon EyeGaze => new() { Glyph = ResourceLookup.GetString(1826967895) };

	public FontIcon Eyedropper => new() { Glyph = ResourceLookup.GetString(1826967918) };

	public FontIcon Family => new() { Glyph = ResourceLookup.GetString(1826967909) };

	public FontIcon FastForward => new() { Glyph = ResourceLookup.GetString(1826967932) };

	public FontIcon Favicon => new() { Glyph = ResourceLookup.GetString(1826967923) };

	/// <summary>
	/// The trailing digit is part of the name, not an index. Favicon and Favicon2 are unrelated
	/// lookups, and nothing here computes one from the other.
	/// </summary>
	public FontIcon Favicon2 => new() { Glyph = ResourceLookup.GetString(1826967690) };

	public FontIcon FavoriteList => new() { Glyph = ResourceLookup.GetString(1826967681) };

	public FontIcon FavoriteStar => new() { Glyph = ResourceLookup.GetString(1826967704) };

	public FontIcon FavoriteStarFill => new() { Glyph = ResourceLookup.GetString(1826967727) };

	public FontIcon Feedback => new() { Glyph = ResourceLookup.GetString(1826967718) };

	public FontIcon FeedbackApp => new() { Glyph = ResourceLookup.GetString(1826967741) };

	public FontIcon Ferry => new() { Glyph = ResourceLookup.GetString(1826967732) };

	public FontIcon FerrySolid => new() { Glyph = ResourceLookup.GetString(1826967755) };

	public FontIcon FileExplorer => new() { Glyph = ResourceLookup.GetString(1826967746) };

	public FontIcon FileExplorerApp => new() { Glyph = ResourceLookup.GetString(1826967769) };

	public FontIcon Filter => new() { Glyph = ResourceLookup.GetString(1826967760) };

	public FontIcon FingerInking => new() { Glyph = ResourceLookup.GetString(1826967783) };

	public FontIcon Fingerprint => new() { Glyph = ResourceLookup.GetString(1826967806) };

	public FontIcon FitPage => new() { Glyph = ResourceLookup.GetString(1826967797) };

	public FontIcon Flag => new() { Glyph = ResourceLookup.GetString(1826967564) };

	public FontIcon Flashlight => new() { Glyph = ResourceLookup.GetString(1826967555) };

	public FontIcon FlickDown => new() { Glyph = ResourceLookup.GetString(1826967578) };

	public FontIcon FlickLeft => new() { Glyph = ResourceLookup.GetString(1826967569) };

	public FontIcon FlickRight => new() { Glyph = ResourceLookup.GetString(1826967592) };

	public FontIcon FlickUp => new() { Glyph = ResourceLookup.GetString(1826967615) };

	public FontIcon Flow => new() { Glyph = ResourceLookup.GetString(1826967606) };

	public FontIcon Folder => new() { Glyph = ResourceLookup.GetString(1826967629) };

	public FontIcon FolderFill => new() { Glyph = ResourceLookup.GetString(1826967620) };

	public FontIcon FolderHorizontal => new() { Glyph = ResourceLookup.GetString(1826967643) };

	public FontIcon FolderOpen => new() { Glyph = ResourceLookup.GetString(1826967634) };

	public FontIcon FolderSelect => new() { Glyph = ResourceLookup.GetString(1826967657) };

	public FontIcon Font => new() { Glyph = ResourceLookup.GetString(1826967648) };

	public FontIcon FontColor => new() { Glyph = ResourceLookup.GetString(1826967671) };

	public FontIcon FontDecrease => new() { Glyph = ResourceLookup.GetString(1826969486) };

	public FontIcon FontIncrease => new() { Glyph = ResourceLookup.GetString(1826969477) };

	public FontIcon FontSize => new() { Glyph = ResourceLookup.GetString(1826969500) };

	public FontIcon Forward => new() { Glyph = ResourceLookup.GetString(1826969491) };

	public FontIcon ForwardCall => new() { Glyph = ResourceLookup.GetString(1826969514) };

	public FontIcon ForwardMirrored => new() { Glyph = ResourceLookup.GetString(1826969505) };

	public FontIcon ForwardSm => new() { Glyph = ResourceLookup.GetString(1826969528) };

	/// <summary>
	/// Long compound names like this are bound by their exact spelling. Renaming one breaks every
	/// binding path that uses it: x:Bind reports this at compile time, while Binding only fails
	/// quietly at runtime.
	/// </summary>
	public FontIcon ForwardSolidBold => new() { Glyph = ResourceLookup.GetString(1826969551) };

	public FontIcon FourBars => new() { Glyph = ResourceLookup.GetString(1826969542) };

	public FontIcon FreeFormClipping => new() { Glyph = ResourceLookup.GetString(1826969565) };

	public FontIcon Frigid => new() { Glyph = ResourceLookup.GetString(1826969556) };

	/// <summary>
	/// Digits inside a name, as in Full20 and Handwriting20, are literal characters of the property
	/// name. They are not a size or scale applied to the icon, since only Glyph is set.
	/// </summary>
	public FontIcon Full20 => new() { Glyph = ResourceLookup.GetString(1826969579) };

	public FontIcon FullAlpha => new() { Glyph = ResourceLookup.GetString(1826969570) };

	public FontIcon FullCircleMask => new() { Glyph = ResourceLookup.GetString(1826969593) };

	public FontIcon FullHiragana => new() { Glyph = ResourceLookup.GetString(1826969584) };

	public FontIcon FullKatakana => new() { Glyph = ResourceLookup.GetString(1826969351) };

	public FontIcon FullScreen => new() { Glyph = ResourceLookup.GetString(1826969374) };

	public FontIcon FuzzyReading => new() { Glyph = ResourceLookup.GetString(1826969365) };

	/// <summary>
	/// All-caps names such as GIF, HMD and IOT are kept as written. XAML property paths are
	/// case-sensitive, so "Gif" would not resolve.
	/// </summary>
	public FontIcon GIF => new() { Glyph = ResourceLookup.GetString(1826969388) };

	public FontIcon Game => new() { Glyph = ResourceLookup.GetString(1826969379) };

	public FontIcon GameConsole => new() { Glyph = ResourceLookup.GetString(1826969402) };

	public FontIcon GatewayRouter => new() { Glyph = ResourceLookup.GetString(1826969393) };

	public FontIcon GenericScan => new() { Glyph = ResourceLookup.GetString(1826969416) };

	public FontIcon GiftboxOpen => new() { Glyph = ResourceLookup.GetString(1826969439) };

	public FontIcon GlobalNavButton => new() { Glyph = ResourceLookup.GetString(1826969430) };

	public FontIcon Globe => new() { Glyph = ResourceLookup.GetString(1826969453) };

	public FontIcon Globe2 => new() { Glyph = ResourceLookup.GetString(1826969444) };

	public FontIcon Go => new() { Glyph = ResourceLookup.GetString(1826969467) };

	public FontIcon GoMirrored => new() { Glyph = ResourceLookup.GetString(1826969458) };

	public FontIcon GoToMessage => new() { Glyph = ResourceLookup.GetString(1826969225) };

	public FontIcon GoToStart => new() { Glyph = ResourceLookup.GetString(1826969216) };

	/// <summary>
	/// GotoToday uses a lowercase "to", unlike GoToMessage and GoToStart. Bindings must match this
	/// exact casing.
	/// </summary>
	public FontIcon GotoToday => new() { Glyph = ResourceLookup.GetString(1826969239) };

	public FontIcon GridView => new() { Glyph = ResourceLookup.GetString(1826969262) };

	public FontIcon GripperBarHorizontal => new() { Glyph = ResourceLookup.GetString(1826969253) };

	public FontIcon GripperBarVertical => new() { Glyph = ResourceLookup.GetString(1826969276) };

	public FontIcon GripperResize => new() { Glyph = ResourceLookup.GetString(1826969267) };

	public FontIcon GripperResizeMirrored => new() { Glyph = ResourceLookup.GetString(1826969290) };

	public FontIcon GripperTool => new() { Glyph = ResourceLookup.GetString(1826969281) };

	public FontIcon Groceries => new() { Glyph = ResourceLookup.GetString(1826969304) };

	public FontIcon Group => new() { Glyph = ResourceLookup.GetString(1826969327) };

	public FontIcon GroupList => new() { Glyph = ResourceLookup.GetString(1826969318) };

	public FontIcon GuestUser => new() { Glyph = ResourceLookup.GetString(1826969341) };

	public FontIcon HMD => new() { Glyph = ResourceLookup.GetString(1826969332) };

	/// <summary>
	/// The HWP prefix is part of each member name and is used as it stands. These are ordinary
	/// independent properties, not a grouped set.
	/// </summary>
	public FontIcon HWPInsert => new() { Glyph = ResourceLookup.GetString(1826969099) };

	public FontIcon HWPJoin => new() { Glyph = ResourceLookup.GetString(1826969090) };

	public FontIcon HWPNewLine => new() { Glyph = ResourceLookup.GetString(1826969113) };

	public FontIcon HWPOverwrite => new() { Glyph = ResourceLookup.GetString(1826969104) };

	public FontIcon HWPScratchOut => new() { Glyph = ResourceLookup.GetString(1826969127) };

	public FontIcon HWPSplit => new() { Glyph = ResourceLookup.GetString(1826969150) };

	public FontIcon HWPStrikeThrough => new() { Glyph = ResourceLookup.GetString(1826969141) };

	public FontIcon HalfAlpha => new() { Glyph = ResourceLookup.GetString(1826969164) };

	public FontIcon HalfDullSound => new() { Glyph = ResourceLookup.GetString(1826969155) };

	public FontIcon HalfKatakana => new() { Glyph = ResourceLookup.GetString(1826969178) };

	public FontIcon HalfStarLeft => new() { Glyph = ResourceLookup.GetString(1826969169) };

	public FontIcon HalfStarRight => new() { Glyph = ResourceLookup.GetString(1826969192) };

	public FontIcon Handwriting => new() { Glyph = ResourceLookup.GetString(1826969215) };

	public FontIcon Handwriting20 => new() { Glyph = ResourceLookup.GetString(1826969206) };

	public FontIcon HangUp => new() { Glyph = ResourceLookup.GetString(1826968973) };

	public FontIcon HardDrive => new() { Glyph = ResourceLookup.GetString(1826968964) };

	public FontIcon HeadlessDevice => new() { Glyph = ResourceLookup.GetString(1826968987) };

	public FontIcon Headphone => new() { Glyph = ResourceLookup.GetString(1826968978) };

	public FontIcon Headphone0 => new() { Glyph = ResourceLookup.GetString(1826969001) };

	public FontIcon Headphone1 => new() { Glyph = ResourceLookup.GetString(1826968992) };

	public FontIcon Headphone2 => new() { Glyph = ResourceLookup.GetString(1826969015) };

	public FontIcon Headphone3 => new() { Glyph = ResourceLookup.GetString(1826969038) };

	public FontIcon Headset => new() { Glyph = ResourceLookup.GetString(1826969029) };

	public FontIcon Health => new() { Glyph = ResourceLookup.GetString(1826969052) };

	public FontIcon Heart => new() { Glyph = ResourceLookup.GetString(1826969043) };

	public FontIcon HeartBroken => new() { Glyph = ResourceLookup.GetString(1826969066) };

	public FontIcon HeartFill => new() { Glyph = ResourceLookup.GetString(1826969057) };

	public FontIcon Help => new() { Glyph = ResourceLookup.GetString(1826969080) };

	public FontIcon HelpMirrored => new() { Glyph = ResourceLookup.GetString(1826968847) };

	public FontIcon Hide => new() { Glyph = ResourceLookup.GetString(1826968838) };

	public FontIcon HideBcc => new() { Glyph = ResourceLookup.GetString(1826968861) };

	public FontIcon Highlight => new() { Glyph = ResourceLookup.GetString(1826968852) };

	public FontIcon HighlightFill => new() { Glyph = ResourceLookup.GetString(1826968875) };

	public FontIcon HighlightFill2 => new() { Glyph = ResourceLookup.GetString(1826968866) };

	public FontIcon History => new() { Glyph = ResourceLookup.GetString(1826968889) };

	public FontIcon HolePunchLandscapeBottom => new() { Glyph = ResourceLookup.GetString(1826968880) };

	public FontIcon HolePunchLandscapeLeft => new() { Glyph = ResourceLookup.GetString(1826968903) };

	public FontIcon HolePunchLandscapeRight => new() { Glyph = ResourceLookup.GetString(1826968926) };

	public FontIcon HolePunchLandscapeTop => new() { Glyph = ResourceLookup.GetString(1826968917) };

	public FontIcon HolePunchOff => new() { Glyph = ResourceLookup.GetString(1826968940) };

	public FontIcon HolePunchPortraitBottom => new() { Glyph = ResourceLookup.GetString(1826968931) };

	public FontIcon HolePunchPortraitLeft => new() { Glyph = ResourceLookup.GetString(1826968954) };

	public FontIcon HolePunchPortraitRight => new() { Glyph = ResourceLookup.GetString(1826968945) };

	public FontIcon HolePunchPortraitTop => new() { Glyph = ResourceLookup.GetString(1826968712) };

	public FontIcon HoloLens => new() { Glyph = ResourceLookup.GetString(1826968735) };

	public FontIcon HoloLensSelected => new() { Glyph = ResourceLookup.GetString(1826968726) };

	public FontIcon Home => new() { Glyph = ResourceLookup.GetString(1826968749) };

	public FontIcon HomeGroup => new() { Glyph = ResourceLookup.GetString(1826968740) };

	public FontIcon HomeSolid => new() { Glyph = ResourceLookup.GetString(1826968763) };

	public FontIcon HorizontalTabKey => new() { Glyph = ResourceLookup.GetString(1826968754) };

	/// <summary>
	/// IBeam and IDBadge begin with two capitals. A case-sensitive lookup by name must use them
	/// exactly.
	/// </summary>
	public FontIcon IBeam => new() { Glyph = ResourceLookup.GetString(1826968777) };

	public FontIcon IBeamOutline => new() { Glyph = ResourceLookup.GetString(1826968768) };

	public FontIcon IDBadge => new() { Glyph = ResourceLookup.GetString(1826968791) };

	public FontIcon IOT => new() { Glyph = ResourceLookup.GetString(1826968814) };

	public FontIcon ImageExport => new() { Glyph = ResourceLookup.GetString(1826968805) };

	public FontIcon Import => new() { Glyph = ResourceLookup.GetString(1826968828) };

	public FontIcon ImportAll => new() { Glyph = ResourceLookup.GetString(1826968819) };

	public FontIcon ImportAllMirrored => new() { Glyph = ResourceLookup.GetString(1826968586) };

	public FontIcon ImportMirrored => new() { Glyph = ResourceLookup.GetString(1826968577) };

	public FontIcon Important => new() { Glyph = ResourceLookup.GetString(1826968600) };

	public FontIcon ImportantBadge12 => new() { Glyph = ResourceLookup.GetString(1826968623) };

	/// <summary>
	/// This is the last entry in this alphabetical run. New icons belong in name order, and the
	/// keys are not sequential, so a neighbour's key says nothing about the next one.
	/// </summary>
	public FontIcon InPrivate => new() { Glyph = ResourceLookup.GetString(1826968614) };

}
