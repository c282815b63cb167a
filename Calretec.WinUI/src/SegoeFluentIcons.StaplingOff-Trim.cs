/*
 * Exposes a long run of named icon properties, each of which builds a new WinUI FontIcon whose
 * Glyph text comes from ResourceLookup.GetString with a fixed integer key. No field or cache is
 * kept. Every read of any property constructs a new element and repeats the lookup, so the object
 * holds no state between reads and the properties can be read in any order. The properties are
 * instance members, so callers need an object of SegoeFluentIcons to reach them. The result is a
 * XAML element, so reads belong on the UI thread, where WinUI elements are created and used.
 */
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

public partial class SegoeFluentIcons
{
	/// <summary>
	/// Each read returns a new instance, and this matters because a XAML element can sit under only
	/// one parent at a time. Reading StaplingOff twice gives two separate FontIcons that can go
	/// into two containers. Comparing those two with == gives false, because they are different
	/// references.
	/// </summary>
	public FontIcon StaplingOff => new FontIcon() { Glyph = ResourceLookup.GetString(1826928728) };

	public FontIcon StaplingPortraitBookBinding => new FontIcon() { Glyph = ResourceLookup.GetString(1826928751) };

	public FontIcon StaplingPortraitBottomLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826928742) };

	public FontIcon StaplingPortraitBottomRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826928765) };

	public FontIcon StaplingPortraitTopLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826928756) };

	/// <summary>
	/// Only Glyph is set here. Size, foreground and font family come from the FontIcon defaults or
	/// from whatever the caller assigns afterwards, so restyling an icon means changing the
	/// returned object rather than this property.
	/// </summary>
	public FontIcon StaplingPortraitTopRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826930571) };

	public FontIcon StaplingPortraitTwoBottom => new FontIcon() { Glyph = ResourceLookup.GetString(1826930562) };

	public FontIcon StaplingPortraitTwoLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930585) };

	public FontIcon StaplingPortraitTwoRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826930576) };

	public FontIcon StaplingPortraitTwoTop => new FontIcon() { Glyph = ResourceLookup.GetString(1826930599) };

	public FontIcon StartPoint => new FontIcon() { Glyph = ResourceLookup.GetString(1826930622) };

	public FontIcon StartPointSolid => new FontIcon() { Glyph = ResourceLookup.GetString(1826930613) };

	public FontIcon StartPresenting => new FontIcon() { Glyph = ResourceLookup.GetString(1826930636) };

	public FontIcon StatusCheckmark => new FontIcon() { Glyph = ResourceLookup.GetString(1826930627) };

	/// <summary>
	/// StatusCheckmark and StatusCheckmark7 pass different keys, so they are looked up as
	/// independent strings. The trailing digit is only part of the property name and is never
	/// passed to the lookup or read by it.
	/// </summary>
	public FontIcon StatusCheckmark7 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930650) };

	public FontIcon StatusCheckmarkLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930641) };

	public FontIcon StatusCircle => new FontIcon() { Glyph = ResourceLookup.GetString(1826930664) };

	public FontIcon StatusCircle7 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930687) };

	public FontIcon StatusCircleBlock => new FontIcon() { Glyph = ResourceLookup.GetString(1826930678) };

	/// <summary>
	/// StatusCircleBlock2 has its own key and is not built from StatusCircleBlock, so changing one
	/// entry leaves the other unchanged.
	/// </summary>
	public FontIcon StatusCircleBlock2 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930445) };

	public FontIcon StatusCircleCheckmark => new FontIcon() { Glyph = ResourceLookup.GetString(1826930436) };

	public FontIcon StatusCircleErrorX => new FontIcon() { Glyph = ResourceLookup.GetString(1826930459) };

	public FontIcon StatusCircleExclamation => new FontIcon() { Glyph = ResourceLookup.GetString(1826930450) };

	public FontIcon StatusCircleInfo => new FontIcon() { Glyph = ResourceLookup.GetString(1826930473) };

	/// <summary>
	/// The Inner, Outer and Ring variants each return one single-glyph FontIcon, and nothing here
	/// layers them. To show a combined symbol, the caller has to stack separate elements, for
	/// example in one Grid cell.
	/// </summary>
	public FontIcon StatusCircleInner => new FontIcon() { Glyph = ResourceLookup.GetString(1826930464) };

	public FontIcon StatusCircleLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930487) };

	public FontIcon StatusCircleOuter => new FontIcon() { Glyph = ResourceLookup.GetString(1826930510) };

	public FontIcon StatusCircleQuestionMark => new FontIcon() { Glyph = ResourceLookup.GetString(1826930501) };

	public FontIcon StatusCircleRing => new FontIcon() { Glyph = ResourceLookup.GetString(1826930524) };

	public FontIcon StatusCircleSync => new FontIcon() { Glyph = ResourceLookup.GetString(1826930515) };

	public FontIcon StatusConnecting1 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930538) };

	public FontIcon StatusConnecting2 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930529) };

	public FontIcon StatusDataTransfer => new FontIcon() { Glyph = ResourceLookup.GetString(1826930552) };

	public FontIcon StatusDataTransferRoaming => new FontIcon() { Glyph = ResourceLookup.GetString(1826930319) };

	/// <summary>
	/// The VPN, Roaming and dual-SIM variants are not StatusDataTransfer plus an overlay. Each one
	/// is looked up directly and returned as a single element.
	/// </summary>
	public FontIcon StatusDataTransferVPN => new FontIcon() { Glyph = ResourceLookup.GetString(1826930310) };

	public FontIcon StatusDualSIM1 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930333) };

	public FontIcon StatusDualSIM1VPN => new FontIcon() { Glyph = ResourceLookup.GetString(1826930324) };

	public FontIcon StatusDualSIM2 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930347) };

	public FontIcon StatusDualSIM2VPN => new FontIcon() { Glyph = ResourceLookup.GetString(1826930338) };

	public FontIcon StatusError => new FontIcon() { Glyph = ResourceLookup.GetString(1826930361) };

	public FontIcon StatusErrorCircle7 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930352) };

	public FontIcon StatusErrorFull => new FontIcon() { Glyph = ResourceLookup.GetString(1826930375) };

	/// <summary>
	/// The Left-suffixed status icons apply no flip, offset or alignment to their base icons.
	/// HorizontalAlignment and Margin stay at the FontIcon defaults unless the caller sets them.
	/// </summary>
	public FontIcon StatusErrorLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930398) };

	public FontIcon StatusExclamationCircle7 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930389) };

	public FontIcon StatusInfo => new FontIcon() { Glyph = ResourceLookup.GetString(1826930412) };

	public FontIcon StatusInfoLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930403) };

	/// <summary>
	/// Every getter is an expression body with no setter, so assigning to StatusPause7 or any other
	/// property here fails to compile. The only way to change what a property returns is to edit
	/// its key.
	/// </summary>
	public FontIcon StatusPause7 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930426) };

	public FontIcon StatusSGLTE => new FontIcon() { Glyph = ResourceLookup.GetString(1826930417) };

	public FontIcon StatusSGLTECell => new FontIcon() { Glyph = ResourceLookup.GetString(1826930184) };

	public FontIcon StatusSGLTEDataVPN => new FontIcon() { Glyph = ResourceLookup.GetString(1826930207) };

	public FontIcon StatusSecured => new FontIcon() { Glyph = ResourceLookup.GetString(1826930198) };

	public FontIcon StatusTriangle => new FontIcon() { Glyph = ResourceLookup.GetString(1826930221) };

	public FontIcon StatusTriangleExclamation => new FontIcon() { Glyph = ResourceLookup.GetString(1826930212) };

	public FontIcon StatusTriangleInner => new FontIcon() { Glyph = ResourceLookup.GetString(1826930235) };

	public FontIcon StatusTriangleLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930226) };

	public FontIcon StatusTriangleOuter => new FontIcon() { Glyph = ResourceLookup.GetString(1826930249) };

	public FontIcon StatusUnsecure => new FontIcon() { Glyph = ResourceLookup.GetString(1826930240) };

	public FontIcon StatusVPN => new FontIcon() { Glyph = ResourceLookup.GetString(1826930263) };

	public FontIcon StatusWarning => new FontIcon() { Glyph = ResourceLookup.GetString(1826930286) };

	public FontIcon StatusWarningLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826930277) };

	/// <summary>
	/// If a XAML binding re-reads one of these properties, the UI receives a brand-new FontIcon and
	/// the earlier element is no longer in that slot.
	/// </summary>
	public FontIcon Sticker2 => new FontIcon() { Glyph = ResourceLookup.GetString(1826930300) };

	public FontIcon StockDown => new FontIcon() { Glyph = ResourceLookup.GetString(1826930291) };

	public FontIcon StockUp => new FontIcon() { Glyph = ResourceLookup.GetString(1826930058) };

	public FontIcon Stop => new FontIcon() { Glyph = ResourceLookup.GetString(1826930049) };

	public FontIcon StopPoint => new FontIcon() { Glyph = ResourceLookup.GetString(1826930072) };

	/// <summary>
	/// StopPointSolid uses a different key from StopPoint; it is not the same glyph drawn with a
	/// heavier FontWeight. No weight or style property is set on any icon in this list.
	/// </summary>
	public FontIcon StopPointSolid => new FontIcon() { Glyph = ResourceLookup.GetString(1826930095) };

	public FontIcon StopPresenting => new FontIcon() { Glyph = ResourceLookup.GetString(1826930086) };

	public FontIcon Stopwatch => new FontIcon() { Glyph = ResourceLookup.GetString(1826930109) };

	public FontIcon StorageNetworkWireless => new FontIcon() { Glyph = ResourceLookup.GetString(1826930100) };

	public FontIcon StorageOptical => new FontIcon() { Glyph = ResourceLookup.GetString(1826930123) };

	public FontIcon StorageTape => new FontIcon() { Glyph = ResourceLookup.GetString(1826930114) };

	public FontIcon Streaming => new FontIcon() { Glyph = ResourceLookup.GetString(1826930137) };

	public FontIcon StreamingEnterprise => new FontIcon() { Glyph = ResourceLookup.GetString(1826930128) };

	public FontIcon Street => new FontIcon() { Glyph = ResourceLookup.GetString(1826930151) };

	public FontIcon StreetsideSplitExpand => new FontIcon() { Glyph = ResourceLookup.GetString(1826930174) };

	public FontIcon StreetsideSplitMinimize => new FontIcon() { Glyph = ResourceLookup.GetString(1826930165) };

	public FontIcon Strikethrough => new FontIcon() { Glyph = ResourceLookup.GetString(1826929932) };

	public FontIcon StrokeErase => new FontIcon() { Glyph = ResourceLookup.GetString(1826929923) };

	public FontIcon StrokeErase2 => new FontIcon() { Glyph = ResourceLookup.GetString(1826929946) };

	/// <summary>
	/// StrokeEraseMirrored selects a separate glyph rather than applying any flip to the
	/// StrokeErase icon. Choosing between the two for a given layout direction is left to the
	/// caller.
	/// </summary>
	public FontIcon StrokeEraseMirrored => new FontIcon() { Glyph = ResourceLookup.GetString(1826929937) };

	public FontIcon SubscriptionAdd => new FontIcon() { Glyph = ResourceLookup.GetString(1826929960) };

	public FontIcon SubscriptionAddMirrored => new FontIcon() { Glyph = ResourceLookup.GetString(1826929983) };

	public FontIcon Subtitles => new FontIcon() { Glyph = ResourceLookup.GetString(1826929974) };

	public FontIcon SubtitlesAudio => new FontIcon() { Glyph = ResourceLookup.GetString(1826929997) };

	public FontIcon SubtractBold => new FontIcon() { Glyph = ResourceLookup.GetString(1826929988) };

	public FontIcon SurfaceHub => new FontIcon() { Glyph = ResourceLookup.GetString(1826930011) };

	public FontIcon SurfaceHubSelected => new FontIcon() { Glyph = ResourceLookup.GetString(1826930002) };

	public FontIcon Sustainable => new FontIcon() { Glyph = ResourceLookup.GetString(1826930025) };

	public FontIcon Swipe => new FontIcon() { Glyph = ResourceLookup.GetString(1826930016) };

	public FontIcon SwipeRevealArt => new FontIcon() { Glyph = ResourceLookup.GetString(1826930039) };

	public FontIcon Switch => new FontIcon() { Glyph = ResourceLookup.GetString(1826929806) };

	public FontIcon SwitchApps => new FontIcon() { Glyph = ResourceLookup.GetString(1826929797) };

	public FontIcon SwitchUser => new FontIcon() { Glyph = ResourceLookup.GetString(1826929820) };

	public FontIcon Sync => new FontIcon() { Glyph = ResourceLookup.GetString(1826929811) };

	public FontIcon SyncBadge12 => new FontIcon() { Glyph = ResourceLookup.GetString(1826929834) };

	public FontIcon SyncError => new FontIcon() { Glyph = ResourceLookup.GetString(1826929825) };

	public FontIcon SyncFolder => new FontIcon() { Glyph = ResourceLookup.GetString(1826929848) };

	/// <summary>
	/// Inside this class, the simple name System binds to this property before it binds to the
	/// System namespace. Any code added to the class that names types through that prefix, such as
	/// System.String, must write global::System instead.
	/// </summary>
	public FontIcon System => new FontIcon() { Glyph = ResourceLookup.GetString(1826929871) };

	public FontIcon TVMonitor => new FontIcon() { Glyph = ResourceLookup.GetString(1826929862) };

	/// <summary>
	/// TVMonitorSelected is a separate glyph, not a visual state of TVMonitor. Showing the selected
	/// look means replacing the element, because the returned icon has no selected state of its
	/// own.
	/// </summary>
	public FontIcon TVMonitorSelected => new FontIcon() { Glyph = ResourceLookup.GetString(1826929885) };

	public FontIcon Tablet => new FontIcon() { Glyph = ResourceLookup.GetString(1826929876) };

	public FontIcon TabletMode => new FontIcon() { Glyph = ResourceLookup.GetString(1826929899) };

	public FontIcon TabletSelected => new FontIcon() { Glyph = ResourceLookup.GetString(1826929890) };

	public FontIcon Tag => new FontIcon() { Glyph = ResourceLookup.GetString(1826929913) };

	public FontIcon TapAndSend => new FontIcon() { Glyph = ResourceLookup.GetString(1826929904) };

	public FontIcon TaskView => new FontIcon() { Glyph = ResourceLookup.GetString(1826929671) };

	public FontIcon TaskViewExpanded => new FontIcon() { Glyph = ResourceLookup.GetString(1826929694) };

	public FontIcon TaskViewSettings => new FontIcon() { Glyph = ResourceLookup.GetString(1826929685) };

	public FontIcon TaskbarPhone => new FontIcon() { Glyph = ResourceLookup.GetString(1826929708) };

	public FontIcon ThisPC => new FontIcon() { Glyph = ResourceLookup.GetString(1826929699) };

	public FontIcon ThoughtBubble => new FontIcon() { Glyph = ResourceLookup.GetString(1826929722) };

	public FontIcon ThreeBars => new FontIcon() { Glyph = ResourceLookup.GetString(1826929713) };

	public FontIcon ThreeQuarterStarLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826929736) };

	public FontIcon ThreeQuarterStarRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826929759) };

	public FontIcon Tiles => new FontIcon() { Glyph = ResourceLookup.GetString(1826929750) };

	public FontIcon TiltDown => new FontIcon() { Glyph = ResourceLookup.GetString(1826929773) };

	public FontIcon TiltUp => new FontIcon() { Glyph = ResourceLookup.GetString(1826929764) };

	public FontIcon TimeLanguage => new FontIcon() { Glyph = ResourceLookup.GetString(1826929787) };

	public FontIcon ToggleBorder => new FontIcon() { Glyph = ResourceLookup.GetString(1826929778) };

	/// <summary>
	/// The Toggle entries (Border, Filled, Left, Right and Thumb) are independent single glyphs.
	/// Drawing a switch from them means the caller positions several FontIcons, each obtained by
	/// its own property read.
	/// </summary>
	public FontIcon ToggleFilled => new FontIcon() { Glyph = ResourceLookup.GetString(1826927497) };

	public FontIcon ToggleLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826927488) };

	public FontIcon ToggleRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826927511) };

	public FontIcon ToggleThumb => new FontIcon() { Glyph = ResourceLookup.GetString(1826927534) };

	public FontIcon TollSolid => new FontIcon() { Glyph = ResourceLookup.GetString(1826927525) };

	public FontIcon ToolTip => new FontIcon() { Glyph = ResourceLookup.GetString(1826927548) };

	public FontIcon Touch => new FontIcon() { Glyph = ResourceLookup.GetString(1826927539) };

	/// <summary>
	/// Each read calls GetString again. A view that shows one item per property therefore performs
	/// one lookup and one allocation per item. Callers that redraw often can keep the returned
	/// FontIcon instead, as long as it stays under a single parent.
	/// </summary>
	public FontIcon TouchPointer => new FontIcon() { Glyph = ResourceLookup.GetString(1826927562) };

	public FontIcon Touchpad => new FontIcon() { Glyph = ResourceLookup.GetString(1826927553) };

	public FontIcon Touchscreen => new FontIcon() { Glyph = ResourceLookup.GetString(1826927576) };

	public FontIcon Trackers => new FontIcon() { Glyph = ResourceLookup.GetString(1826927599) };

	public FontIcon TrackersMirrored => new FontIcon() { Glyph = ResourceLookup.GetString(1826927590) };

	public FontIcon TrafficCongestionSolid => new FontIcon() { Glyph = ResourceLookup.GetString(1826927613) };

	public FontIcon TrafficLight => new FontIcon() { Glyph = ResourceLookup.GetString(1826927604) };

	public FontIcon Train => new FontIcon() { Glyph = ResourceLookup.GetString(1826927371) };

	public FontIcon TrainSolid => new FontIcon() { Glyph = ResourceLookup.GetString(1826927362) };

	public FontIcon TreeFolderFolder => new FontIcon() { Glyph = ResourceLookup.GetString(1826927385) };

	public FontIcon TreeFolderFolderFill => new FontIcon() { Glyph = ResourceLookup.GetString(1826927376) };

	public FontIcon TreeFolderFolderOpen => new FontIcon() { Glyph = ResourceLookup.GetString(1826927399) };

	/// <summary>
	/// The four TreeFolder entries use four separate keys. The open, filled folder comes from
	/// TreeFolderFolderOpenFill, not from combining TreeFolderFolderOpen with TreeFolderFolderFill.
	/// </summary>
	public FontIcon TreeFolderFolderOpenFill => new FontIcon() { Glyph = ResourceLookup.GetString(1826927422) };

	public FontIcon TriggerLeft => new FontIcon() { Glyph = ResourceLookup.GetString(1826927413) };

	public FontIcon TriggerRight => new FontIcon() { Glyph = ResourceLookup.GetString(1826927436) };

	/// <summary>
	/// Trim has the same shape as every entry above. Glyph is assigned in an object initializer
	/// right after construction, so the caller never receives the element before its Glyph has been
	/// assigned.
	/// </summary>
	public FontIcon Trim => new FontIcon() { Glyph = ResourceLookup.GetString(1826927427) };
}
