/*
 * Maps icon names to glyph characters: each read-only instance property builds a new
 * Microsoft.UI.Xaml.Controls.FontIcon and sets only its Glyph to one escaped character. The
 * properties share no state and can be read in any order, because every get runs its own object
 * initializer. They are instance members, so a caller needs a SegoeFluentIcons object before
 * reading any of them. The properties are listed in ordinal, case-sensitive order of their names,
 * which is why the lowercase eSIM group comes after ZoomOut.
 */
namespace Calretec.WinUI;

using Microsoft.UI.Xaml.Controls;

public partial class SegoeFluentIcons
{
	/// <summary>
	/// The expression body runs on every read, so each read of TwoBars returns a separate FontIcon.
	/// Each copy can therefore go into its own parent instead of one control being moved between
	/// them. Font family, size and foreground are not set here and stay at FontIcon defaults unless
	/// the caller sets them.
	/// </summary>
	public FontIcon TwoBars => new()
	{
		Glyph = "\uE917" // TwoBars
	};

	/// <summary>
	/// Each trailing comment only repeats its property name and is ignored by the compiler. The
	/// Glyph escape is the only value the property contributes.
	/// </summary>
	public FontIcon TwoPage => new()
	{
		Glyph = "\uE918" // TwoPage
	};

	public FontIcon Type => new()
	{
		Glyph = "\uE90C" // Type
	};

	public FontIcon USB => new()
	{
		Glyph = "\uE902" // USB
	};

	public FontIcon USBSafeConnect => new()
	{
		Glyph = "\uE913" // USBSafeConnect
	};

	public FontIcon Underline => new()
	{
		Glyph = "\uE88D" // Underline
	};

	public FontIcon UnderscoreSpace => new()
	{
		Glyph = "\uE87C" // UnderscoreSpace
	};

	public FontIcon Undo => new()
	{
		Glyph = "\uE857" // Undo
	};

	public FontIcon Unfavorite => new()
	{
		Glyph = "\uE899" // Unfavorite
	};

	public FontIcon Unit => new()
	{
		Glyph = "\uE8F1" // Unit
	};

	public FontIcon Unknown => new()
	{
		Glyph = "\uE8A0" // Unknown
	};

	public FontIcon UnknownMirrored => new()
	{
		Glyph = "\uE939" // UnknownMirrored
	};

	public FontIcon Unlock => new()
	{
		Glyph = "\uE8BC" // Unlock
	};

	public FontIcon Unpin => new()
	{
		Glyph = "\uE840" // Unpin
	};

	public FontIcon UnsyncFolder => new()
	{
		Glyph = "\uEB09" // UnsyncFolder
	};

	public FontIcon Up => new()
	{
		Glyph = "\uE74A" // Up
	};

	public FontIcon UpArrowShiftKey => new()
	{
		Glyph = "\uEB4E" // UpArrowShiftKey
	};

	public FontIcon UpShiftKey => new()
	{
		Glyph = "\uE9AF" // UpShiftKey
	};

	public FontIcon UpdateRestore => new()
	{
		Glyph = "\uE777" // UpdateRestore
	};

	public FontIcon UpdateStatusDot => new()
	{
		Glyph = "\uE762" // UpdateStatusDot
	};

	public FontIcon Upload => new()
	{
		Glyph = "\uE898" // Upload
	};

	public FontIcon UserAPN => new()
	{
		Glyph = "\uF081" // UserAPN
	};

	public FontIcon VPN => new()
	{
		Glyph = "\uE8F6" // VPN
	};

	public FontIcon VerticalBattery0 => new()
	{
		Glyph = "\uEBC4" // VerticalBattery0
	};

	public FontIcon VerticalBattery1 => new()
	{
		Glyph = "\uEB94" // VerticalBattery1
	};

	public FontIcon VerticalBattery10 => new()
	{
		Glyph = "\uEBD0" // VerticalBattery10
	};

	public FontIcon VerticalBattery2 => new()
	{
		Glyph = "\uEBB2" // VerticalBattery2
	};

	public FontIcon VerticalBattery3 => new()
	{
		Glyph = "\uEBC5" // VerticalBattery3
	};

	public FontIcon VerticalBattery4 => new()
	{
		Glyph = "\uEBC3" // VerticalBattery4
	};

	public FontIcon VerticalBattery5 => new()
	{
		Glyph = "\uEBD6" // VerticalBattery5
	};

	public FontIcon VerticalBattery6 => new()
	{
		Glyph = "\uEBC1" // VerticalBattery6
	};

	public FontIcon VerticalBattery7 => new()
	{
		Glyph = "\uEBD7" // VerticalBattery7
	};

	public FontIcon VerticalBattery8 => new()
	{
		Glyph = "\uEBC2" // VerticalBattery8
	};

	public FontIcon VerticalBattery9 => new()
	{
		Glyph = "\uEBD1" // VerticalBattery9
	};

	public FontIcon VerticalBatteryCharging0 => new()
	{
		Glyph = "\uEBB8" // VerticalBatteryCharging0
	};

	public FontIcon VerticalBatteryCharging1 => new()
	{
		Glyph = "\uEB9F" // VerticalBatteryCharging1
	};

	public FontIcon VerticalBatteryCharging10 => new()
	{
		Glyph = "\uEBBA" // VerticalBatteryCharging10
	};

	public FontIcon VerticalBatteryCharging2 => new()
	{
		Glyph = "\uEBA0" // VerticalBatteryCharging2
	};

	public FontIcon VerticalBatteryCharging3 => new()
	{
		Glyph = "\uEBB9" // VerticalBatteryCharging3
	};

	public FontIcon VerticalBatteryCharging4 => new()
	{
		Glyph = "\uEBA9" // VerticalBatteryCharging4
	};

	public FontIcon VerticalBatteryCharging5 => new()
	{
		Glyph = "\uEBA8" // VerticalBatteryCharging5
	};

	public FontIcon VerticalBatteryCharging6 => new()
	{
		Glyph = "\uEBA6" // VerticalBatteryCharging6
	};

	public FontIcon VerticalBatteryCharging7 => new()
	{
		Glyph = "\uEBA1" // VerticalBatteryCharging7
	};

	public FontIcon VerticalBatteryCharging8 => new()
	{
		Glyph = "\uEBA7" // VerticalBatteryCharging8
	};

	public FontIcon VerticalBatteryCharging9 => new()
	{
		Glyph = "\uEB8E" // VerticalBatteryCharging9
	};

	public FontIcon VerticalBatteryUnknown => new()
	{
		Glyph = "\uEB95" // VerticalBatteryUnknown
	};

	public FontIcon Vibrate => new()
	{
		Glyph = "\uEB52" // Vibrate
	};

	public FontIcon Video => new()
	{
		Glyph = "\uE714" // Video
	};

	public FontIcon Video360 => new()
	{
		Glyph = "\uEB1D" // Video360
	};

	public FontIcon VideoCapture => new()
	{
		Glyph = "\uE870" // VideoCapture
	};

	public FontIcon VideoChat => new()
	{
		Glyph = "\uE8AC" // VideoChat
	};

	public FontIcon VideoSolid => new()
	{
		Glyph = "\uE9CB" // VideoSolid
	};

	public FontIcon View => new()
	{
		Glyph = "\uE890" // View
	};

	public FontIcon ViewAll => new()
	{
		Glyph = "\uEE35" // ViewAll
	};

	public FontIcon ViewDashboard => new()
	{
		Glyph = "\uECA5" // ViewDashboard
	};

	public FontIcon VirtualMachineGroup => new()
	{
		Glyph = "\uEA4F" // VirtualMachineGroup
	};

	public FontIcon VoiceCall => new()
	{
		Glyph = "\uE865" // VoiceCall
	};

	public FontIcon Volume => new()
	{
		Glyph = "\uE993" // Volume
	};

	public FontIcon Volume0 => new()
	{
		Glyph = "\uE992" // Volume0
	};

	public FontIcon Volume1 => new()
	{
		Glyph = "\uE994" // Volume1
	};

	public FontIcon Volume2 => new()
	{
		Glyph = "\uE995" // Volume2
	};

	public FontIcon Volume3 => new()
	{
		Glyph = "\uE996" // Volume3
	};

	public FontIcon VolumeBars => new()
	{
		Glyph = "\uE89D" // VolumeBars
	};

	public FontIcon Walk => new()
	{
		Glyph = "\uE962" // Walk
	};

	public FontIcon WalkSolid => new()
	{
		Glyph = "\uE97B" // WalkSolid
	};

	public FontIcon Warning => new()
	{
		Glyph = "\uE7BA" // Warning
	};

	public FontIcon WebSearch => new()
	{
		Glyph = "\uEE77" // WebSearch
	};

	public FontIcon Webcam => new()
	{
		Glyph = "\uE961" // Webcam
	};

	public FontIcon Webcam2 => new()
	{
		Glyph = "\uE9A8" // Webcam2
	};

	public FontIcon Website => new()
	{
		Glyph = "\uEF09" // Website
	};

	public FontIcon Wheel => new()
	{
		Glyph = "\uE975" // Wheel
	};

	public FontIcon Wifi => new()
	{
		Glyph = "\uE701" // Wifi
	};

	public FontIcon Wifi1 => new()
	{
		Glyph = "\uE872" // Wifi1
	};

	public FontIcon Wifi2 => new()
	{
		Glyph = "\uE873" // Wifi2
	};

	public FontIcon Wifi3 => new()
	{
		Glyph = "\uE701" // Wifi3
	};

	public FontIcon WifiAttentionOverlay => new()
	{
		Glyph = "\uED3A" // WifiAttentionOverlay
	};

	public FontIcon WifiCall0 => new()
	{
		Glyph = "\uEAB8" // WifiCall0
	};

	public FontIcon WifiCall1 => new()
	{
		Glyph = "\uEAB7" // WifiCall1
	};

	public FontIcon WifiCall2 => new()
	{
		Glyph = "\uEAB9" // WifiCall2
	};

	public FontIcon WifiCall3 => new()
	{
		Glyph = "\uEABA" // WifiCall3
	};

	public FontIcon WifiCall4 => new()
	{
		Glyph = "\uEABB" // WifiCall4
	};

	public FontIcon WifiCallBars => new()
	{
		Glyph = "\uEABC" // WifiCallBars
	};

	public FontIcon WifiError0 => new()
	{
		Glyph = "\uEABD" // WifiError0
	};

	public FontIcon WifiError1 => new()
	{
		Glyph = "\uEABE" // WifiError1
	};

	public FontIcon WifiError2 => new()
	{
		Glyph = "\uEABF" // WifiError2
	};

	public FontIcon WifiError3 => new()
	{
		Glyph = "\uEAC0" // WifiError3
	};

	public FontIcon WifiError4 => new()
	{
		Glyph = "\uEAC1" // WifiError4
	};

	public FontIcon WifiEthernet => new()
	{
		Glyph = "\uEC27" // WifiEthernet
	};

	public FontIcon WifiHotspot => new()
	{
		Glyph = "\uEC05" // WifiHotspot
	};

	public FontIcon WifiWarning0 => new()
	{
		Glyph = "\uEA81" // WifiWarning0
	};

	public FontIcon WifiWarning1 => new()
	{
		Glyph = "\uEA82" // WifiWarning1
	};

	public FontIcon WifiWarning2 => new()
	{
		Glyph = "\uEA83" // WifiWarning2
	};

	public FontIcon WifiWarning3 => new()
	{
		Glyph = "\uEA84" // WifiWarning3
	};

	public FontIcon WifiWarning4 => new()
	{
		Glyph = "\uEA85" // WifiWarning4
	};

	public FontIcon WindDirection => new()
	{
		Glyph = "\uE9FD" // WindDirection
	};

	public FontIcon WindowSnipping => new()
	{
		Glyph = "\uEE66" // WindowSnipping
	};

	public FontIcon WindowsInsider => new()
	{
		Glyph = "\uED50" // WindowsInsider
	};

	public FontIcon Wire => new()
	{
		Glyph = "\uEB75" // Wire
	};

	/// <summary>
	/// WiredUSB comes after Wire because ordinal order compares the shorter name as a prefix first.
	/// New members must follow the same comparison to keep the order.
	/// </summary>
	public FontIcon WiredUSB => new()
	{
		Glyph = "\uEFF1" // WiredUSB
	};

	public FontIcon WirelessUSB => new()
	{
		Glyph = "\uEFE9" // WirelessUSB
	};

	public FontIcon Work => new()
	{
		Glyph = "\uE821" // Work
	};

	public FontIcon WorkSolid => new()
	{
		Glyph = "\uE96E" // WorkSolid
	};

	public FontIcon World => new()
	{
		Glyph = "\uE909" // World
	};

	public FontIcon XboxOneConsole => new()
	{
		Glyph = "\uF9A2" // XboxOneConsole
	};

	public FontIcon ZeroBars => new()
	{
		Glyph = "\uEC3C" // ZeroBars
	};

	public FontIcon ZipFolder => new()
	{
		Glyph = "\uF012" // ZipFolder
	};

	public FontIcon Zoom => new()
	{
		Glyph = "\uE71E" // Zoom
	};

	public FontIcon ZoomIn => new()
	{
		Glyph = "\uE8A3" // ZoomIn
	};

	public FontIcon ZoomMode => new()
	{
		Glyph = "\uE71E" // ZoomMode
	};

	public FontIcon ZoomOut => new()
	{
		Glyph = "\uE71F" // ZoomOut
	};

	public FontIcon eSIM => new()
	{
		Glyph = "\uEA14" // eSIM
	};

	public FontIcon eSIMBusy => new()
	{
		Glyph = "\uEA14" // eSIMBusy
	};

	public FontIcon eSIMLocked => new()
	{
		Glyph = "\uEA14" // eSIMLocked
	};

	/// <summary>
	/// eSIMNoProfile closes the ordinal order. Any new name that starts with an uppercase letter
	/// belongs before the eSIM group, not after it.
	/// </summary>
	public FontIcon eSIMNoProfile => new()
	{
		Glyph = "\uEA14" // eSIMNoProfile
	};
}
