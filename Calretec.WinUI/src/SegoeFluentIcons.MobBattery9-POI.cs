using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

/// <summary>
/// WinUI 3 <see cref="FontIcon"/> implementation based on the Segoe Fluent Icons font
/// </summary>
public partial class SegoeFluentIcons
{
	/// <summary>
	/// MobBattery9 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBattery9 => new () { Glyph = "\uEC2B" };

	/// <summary>
	/// MobBatteryCharging0 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging0 => new () { Glyph = "\uEC24" };

	/// <summary>
	/// MobBatteryCharging1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging1 => new () { Glyph = "\uEC37" };

	/// <summary>
	/// MobBatteryCharging10 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging10 => new () { Glyph = "\uEC32" };

	/// <summary>
	/// MobBatteryCharging2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging2 => new () { Glyph = "\uEC41" };

	/// <summary>
	/// MobBatteryCharging3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging3 => new () { Glyph = "\uEC3C" };

	/// <summary>
	/// MobBatteryCharging4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging4 => new () { Glyph = "\uEC4B" };

	/// <summary>
	/// MobBatteryCharging5 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging5 => new () { Glyph = "\uEB06" };

	/// <summary>
	/// MobBatteryCharging6 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging6 => new () { Glyph = "\uEAFD" };

	/// <summary>
	/// MobBatteryCharging7 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging7 => new () { Glyph = "\uEB10" };

	/// <summary>
	/// MobBatteryCharging8 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging8 => new () { Glyph = "\uEB0B" };

	/// <summary>
	/// MobBatteryCharging9 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryCharging9 => new () { Glyph = "\uEB1A" };

	/// <summary>
	/// MobBatterySaver0 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver0 => new () { Glyph = "\uEB01" };

	/// <summary>
	/// MobBatterySaver1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver1 => new () { Glyph = "\uEB18" };

	/// <summary>
	/// MobBatterySaver10 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver10 => new () { Glyph = "\uEB2F" };

	/// <summary>
	/// MobBatterySaver2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver2 => new () { Glyph = "\uEB26" };

	/// <summary>
	/// MobBatterySaver3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver3 => new () { Glyph = "\uEB3D" };

	/// <summary>
	/// MobBatterySaver4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver4 => new () { Glyph = "\uEB34" };

	/// <summary>
	/// MobBatterySaver5 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver5 => new () { Glyph = "\uEB4B" };

	/// <summary>
	/// MobBatterySaver6 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver6 => new () { Glyph = "\uEB42" };

	/// <summary>
	/// MobBatterySaver7 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver7 => new () { Glyph = "\uEB59" };

	/// <summary>
	/// MobBatterySaver8 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver8 => new () { Glyph = "\uEB50" };

	/// <summary>
	/// MobBatterySaver9 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatterySaver9 => new () { Glyph = "\uEBFF" };

	/// <summary>
	/// MobBatteryUnknown (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBatteryUnknown => new () { Glyph = "\uEBEE" };

	/// <summary>
	/// MobBluetooth (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobBluetooth => new () { Glyph = "\uEBFD" };

	/// <summary>
	/// MobCallForwarding (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobCallForwarding => new () { Glyph = "\uEBF4" };

	/// <summary>
	/// MobCallForwardingMirrored (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobCallForwardingMirrored => new () { Glyph = "\uEBFB" };

	/// <summary>
	/// MobDrivingMode (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobDrivingMode => new () { Glyph = "\uEB62" };

	/// <summary>
	/// MobLocation (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobLocation => new () { Glyph = "\uEBF9" };

	/// <summary>
	/// MobQuietHours (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobQuietHours => new () { Glyph = "\uEB2A" };

	/// <summary>
	/// MobSIMError (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSIMError => new () { Glyph = "\uEB47" };

	/// <summary>
	/// MobSIMLock (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSIMLock => new () { Glyph = "\uEB3E" };

	/// <summary>
	/// MobSIMMissing (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSIMMissing => new () { Glyph = "\uEB55" };

	/// <summary>
	/// MobSignal1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSignal1 => new () { Glyph = "\uEB4C" };

	/// <summary>
	/// MobSignal2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSignal2 => new () { Glyph = "\uEB5D" };

	/// <summary>
	/// MobSignal3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSignal3 => new () { Glyph = "\uEB54" };

	/// <summary>
	/// MobSignal4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSignal4 => new () { Glyph = "\uEA89" };

	/// <summary>
	/// MobSignal5 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobSignal5 => new () { Glyph = "\uEA80" };

	/// <summary>
	/// MobWifi1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifi1 => new () { Glyph = "\uEA97" };

	/// <summary>
	/// MobWifi2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifi2 => new () { Glyph = "\uEACA" };

	/// <summary>
	/// MobWifi3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifi3 => new () { Glyph = "\uEAC5" };

	/// <summary>
	/// MobWifi4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifi4 => new () { Glyph = "\uEAD8" };

	/// <summary>
	/// MobWifiCall0 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCall0 => new () { Glyph = "\uEAD3" };

	/// <summary>
	/// MobWifiCall1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCall1 => new () { Glyph = "\uEAE6" };

	/// <summary>
	/// MobWifiCall2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCall2 => new () { Glyph = "\uEAE1" };

	/// <summary>
	/// MobWifiCall3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCall3 => new () { Glyph = "\uEAF4" };

	/// <summary>
	/// MobWifiCall4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCall4 => new () { Glyph = "\uEAF7" };

	/// <summary>
	/// MobWifiCallBars (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiCallBars => new () { Glyph = "\uEAEE" };

	/// <summary>
	/// MobWifiHotspot (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiHotspot => new () { Glyph = "\uEB05" };

	/// <summary>
	/// MobWifiWarning1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiWarning1 => new () { Glyph = "\uEAFC" };

	/// <summary>
	/// MobWifiWarning2 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiWarning2 => new () { Glyph = "\uEB0B" };

	/// <summary>
	/// MobWifiWarning3 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiWarning3 => new () { Glyph = "\uEB1A" };

	/// <summary>
	/// MobWifiWarning4 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobWifiWarning4 => new () { Glyph = "\uEB15" };

	/// <summary>
	/// MobeSIM (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobeSIM => new () { Glyph = "\uEB22" };

	/// <summary>
	/// MobeSIMBusy (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobeSIMBusy => new () { Glyph = "\uEB2F" };

	/// <summary>
	/// MobeSIMLocked (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobeSIMLocked => new () { Glyph = "\uEB3C" };

	/// <summary>
	/// MobeSIMNoProfile (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobeSIMNoProfile => new () { Glyph = "\uEB39" };

	/// <summary>
	/// MobileLocked (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobileLocked => new () { Glyph = "\uEB46" };

	/// <summary>
	/// MobileSelected (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobileSelected => new () { Glyph = "\uEB43" };

	/// <summary>
	/// MobileTablet (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MobileTablet => new () { Glyph = "\uEB5A" };

	/// <summary>
	/// More (Segoe Fluent Icons)
	/// </summary>
	public FontIcon More => new () { Glyph = "\uEB57" };

	/// <summary>
	/// Mouse (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Mouse => new () { Glyph = "\uEB64" };

	/// <summary>
	/// Move (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Move => new () { Glyph = "\uEB67" };

	/// <summary>
	/// MoveToFolder (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MoveToFolder => new () { Glyph = "\uEB66" };

	/// <summary>
	/// Movies (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Movies => new () { Glyph = "\uEB05" };

	/// <summary>
	/// MultiSelect (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultiSelect => new () { Glyph = "\uEB04" };

	/// <summary>
	/// MultiSelectMirrored (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultiSelectMirrored => new () { Glyph = "\uEB0B" };

	/// <summary>
	/// MultimediaDMP (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultimediaDMP => new () { Glyph = "\uEB0A" };

	/// <summary>
	/// MultimediaDMS (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultimediaDMS => new () { Glyph = "\uEB11" };

	/// <summary>
	/// MultimediaDVR (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultimediaDVR => new () { Glyph = "\uEB08" };

	/// <summary>
	/// MultimediaPMP (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MultimediaPMP => new () { Glyph = "\uEB17" };

	/// <summary>
	/// MusicAlbum (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MusicAlbum => new () { Glyph = "\uEB1E" };

	/// <summary>
	/// MusicInfo (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MusicInfo => new () { Glyph = "\uEB19" };

	/// <summary>
	/// MusicNote (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MusicNote => new () { Glyph = "\uEB24" };

	/// <summary>
	/// MusicSharing (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MusicSharing => new () { Glyph = "\uEB1B" };

	/// <summary>
	/// MusicSharingOff (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MusicSharingOff => new () { Glyph = "\uEB3A" };

	/// <summary>
	/// Mute (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Mute => new () { Glyph = "\uEB31" };

	/// <summary>
	/// MyNetwork (Segoe Fluent Icons)
	/// </summary>
	public FontIcon MyNetwork => new () { Glyph = "\uEB38" };

	/// <summary>
	/// NUIFPContinueSlideAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPContinueSlideAction => new () { Glyph = "\uEA3F" };

	/// <summary>
	/// NUIFPContinueSlideHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPContinueSlideHand => new () { Glyph = "\uEA36" };

	/// <summary>
	/// NUIFPPressAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPPressAction => new () { Glyph = "\uEA39" };

	/// <summary>
	/// NUIFPPressHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPPressHand => new () { Glyph = "\uEA30" };

	/// <summary>
	/// NUIFPPressRepeatAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPPressRepeatAction => new () { Glyph = "\uEA47" };

	/// <summary>
	/// NUIFPPressRepeatHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPPressRepeatHand => new () { Glyph = "\uEA3E" };

	/// <summary>
	/// NUIFPRollLeftAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPRollLeftAction => new () { Glyph = "\uEA51" };

	/// <summary>
	/// NUIFPRollLeftHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPRollLeftHand => new () { Glyph = "\uEA48" };

	/// <summary>
	/// NUIFPRollRightHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPRollRightHand => new () { Glyph = "\uEA57" };

	/// <summary>
	/// NUIFPRollRightHandAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPRollRightHandAction => new () { Glyph = "\uEA5E" };

	/// <summary>
	/// NUIFPStartSlideAction (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPStartSlideAction => new () { Glyph = "\uEA5B" };

	/// <summary>
	/// NUIFPStartSlideHand (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFPStartSlideHand => new () { Glyph = "\uEA6C" };

	/// <summary>
	/// NUIFace (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIFace => new () { Glyph = "\uEA63" };

	/// <summary>
	/// NUIIris (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NUIIris => new () { Glyph = "\uEA72" };

	/// <summary>
	/// Narrator (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Narrator => new () { Glyph = "\uEA69" };

	/// <summary>
	/// NarratorApp (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NarratorApp => new () { Glyph = "\uE7F8" };

	/// <summary>
	/// NarratorForward (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NarratorForward => new () { Glyph = "\uE7FF" };

	/// <summary>
	/// NarratorForwardMirrored (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NarratorForwardMirrored => new () { Glyph = "\uE7F6" };

	/// <summary>
	/// NearbySharing (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NearbySharing => new () { Glyph = "\uE7FD" };

	/// <summary>
	/// Network (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Network => new () { Glyph = "\uE7F4" };

	/// <summary>
	/// NetworkAdapter (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkAdapter => new () { Glyph = "\uE7FB" };

	/// <summary>
	/// NetworkConnected (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkConnected => new () { Glyph = "\uE7F2" };

	/// <summary>
	/// NetworkConnectedCheckmark (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkConnectedCheckmark => new () { Glyph = "\uE7F9" };

	/// <summary>
	/// NetworkOffline (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkOffline => new () { Glyph = "\uE7F0" };

	/// <summary>
	/// NetworkPhysical (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkPhysical => new () { Glyph = "\uE7F7" };

	/// <summary>
	/// NetworkPrinter (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkPrinter => new () { Glyph = "\uE7FE" };

	/// <summary>
	/// NetworkSharing (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkSharing => new () { Glyph = "\uE7F5" };

	/// <summary>
	/// NetworkTower (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NetworkTower => new () { Glyph = "\uE7FC" };

	/// <summary>
	/// NewFolder (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NewFolder => new () { Glyph = "\uE7F3" };

	/// <summary>
	/// NewWindow (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NewWindow => new () { Glyph = "\uE7DA" };

	/// <summary>
	/// Next (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Next => new () { Glyph = "\uE7D1" };

	/// <summary>
	/// NoiseCancelation (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NoiseCancelation => new () { Glyph = "\uE7E8" };

	/// <summary>
	/// NoiseCancelationOff (Segoe Fluent Icons)
	/// </summary>
	public FontIcon NoiseCancelationOff => new () { Glyph = "\uE7F7" };

	/// <summary>
	/// OEM (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OEM => new () { Glyph = "\uE7E6" };

	/// <summary>
	/// OneBar (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OneBar => new () { Glyph = "\uE7FD" };

	/// <summary>
	/// OneHandedLeft20 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OneHandedLeft20 => new () { Glyph = "\uE7F4" };

	/// <summary>
	/// OneHandedRight20 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OneHandedRight20 => new () { Glyph = "\uE7FB" };

	/// <summary>
	/// OpenFile (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenFile => new () { Glyph = "\uE7F2" };

	/// <summary>
	/// OpenFolderHorizontal (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenFolderHorizontal => new () { Glyph = "\uE7F9" };

	/// <summary>
	/// OpenInNewWindow (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenInNewWindow => new () { Glyph = "\uE7F0" };

	/// <summary>
	/// OpenLocal (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenLocal => new () { Glyph = "\uE7F7" };

	/// <summary>
	/// OpenPane (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenPane => new () { Glyph = "\uE7FE" };

	/// <summary>
	/// OpenPaneMirrored (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenPaneMirrored => new () { Glyph = "\uE7F5" };

	/// <summary>
	/// OpenWith (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenWith => new () { Glyph = "\uE7EC" };

	/// <summary>
	/// OpenWithMirrored (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OpenWithMirrored => new () { Glyph = "\uE7E3" };

	/// <summary>
	/// Orientation (Segoe Fluent Icons)
	/// </summary>
	public FontIcon Orientation => new () { Glyph = "\uE7EA" };

	/// <summary>
	/// OtherUser (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OtherUser => new () { Glyph = "\uE7E1" };

	/// <summary>
	/// OutlineHalfStarLeft (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineHalfStarLeft => new () { Glyph = "\uE7E8" };

	/// <summary>
	/// OutlineHalfStarRight (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineHalfStarRight => new () { Glyph = "\uE7EF" };

	/// <summary>
	/// OutlineQuarterStarLeft (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineQuarterStarLeft => new () { Glyph = "\uE7E6" };

	/// <summary>
	/// OutlineQuarterStarRight (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineQuarterStarRight => new () { Glyph = "\uE7ED" };

	/// <summary>
	/// OutlineStarLeftHalf (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineStarLeftHalf => new () { Glyph = "\uE7E4" };

	/// <summary>
	/// OutlineStarRightHalf (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineStarRightHalf => new () { Glyph = "\uE7EB" };

	/// <summary>
	/// OutlineThreeQuarterStarLeft (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineThreeQuarterStarLeft => new () { Glyph = "\uE7E2" };

	/// <summary>
	/// OutlineThreeQuarterStarRight (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OutlineThreeQuarterStarRight => new () { Glyph = "\uE7E9" };

	/// <summary>
	/// OverwriteWords (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OverwriteWords => new () { Glyph = "\uE7E0" };

	/// <summary>
	/// OverwriteWordsFill (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OverwriteWordsFill => new () { Glyph = "\uE7E7" };

	/// <summary>
	/// OverwriteWordsFillKorean (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OverwriteWordsFillKorean => new () { Glyph = "\uE7CE" };

	/// <summary>
	/// OverwriteWordsKorean (Segoe Fluent Icons)
	/// </summary>
	public FontIcon OverwriteWordsKorean => new () { Glyph = "\uE7C5" };

	/// <summary>
	/// PC1 (Segoe Fluent Icons)
	/// </summary>
	public FontIcon PC1 => new () { Glyph = "\uE7CC" };

	/// <summary>
	/// PDF (Segoe Fluent Icons)
	/// </summary>
	public FontIcon PDF => new () { Glyph = "\uE7C3" };

	/// <summary>
	/// PINPad (Segoe Fluent Icons)
	/// </summary>
	public FontIcon PINPad => new () { Glyph = "\uE7CA" };

	/// <summary>
	/// PLAP (Segoe Fluent Icons)
	/// </summary>
	public FontIcon PLAP => new () { Glyph = "\uE7C1" };

	/// <summary>
	/// POI (Segoe Fluent Icons)
	/// </summary>
	public FontIcon POI => new () { Glyph = "\uE7C8" };
}
