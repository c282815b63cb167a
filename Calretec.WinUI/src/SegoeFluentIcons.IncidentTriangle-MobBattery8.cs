/*
 * Exposes a set of named icon properties, each of which builds a new WinUI FontIcon and fills its
 * Glyph with the string that ResourceLookup.aey returns for a fixed integer argument. No field or
 * cache sits behind the properties, so they share no state and can be read in any order. They are
 * instance members, so a caller needs a SegoeFluentIcons object, although none of them reads
 * anything from that object. Only Glyph is set here. Font family, size and color come from the
 * FontIcon defaults, or from whatever the caller assigns after the getter returns.
 */
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI
{

public partial class SegoeFluentIcons
{
/// <summary>
/// Nothing is stored, so every read runs both the constructor and the lookup. Reading
/// IncidentTriangle in a loop of 100 iterations makes 100 FontIcon objects and 100 calls to
/// ResourceLookup.aey.
/// </summary>
public FontIcon IncidentTriangle
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968637)};}

/// <summary>
/// A new instance per read matters because a XAML element can sit under only one parent at a time.
/// Two buttons that both show this icon should each read IncomingCall, rather than share one
/// returned object.
/// </summary>
public FontIcon IncomingCall
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968628)};}

/// <summary>
/// For example, after var a = icons.Info; var b = icons.Info; the call ReferenceEquals(a, b) is
/// false. Setting a.Foreground or a.FontSize then changes only the first icon and leaves b and any
/// later reads untouched.
/// </summary>
public FontIcon Info
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968651)};}

/// <summary>
/// Info and Info2 are separate properties that pass separate arguments to the lookup. The digit in
/// the property name belongs only to the name and is not passed anywhere.
/// </summary>
public FontIcon Info2
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968642)};}

/// <summary>
/// FontIcon is a WinUI element, so this getter, like every other one here, has to be called on the
/// UI thread, the same as creating any other control.
/// </summary>
public FontIcon InfoSolid
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968665)};}

public FontIcon InkingCaret
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968656)};}

public FontIcon InkingColorFill
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968679)};}

public FontIcon InkingColorOutline
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968702)};}

public FontIcon InkingTool
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826968693)};}

/// <summary>
/// The accessor is expression-bodied and has no setter, so InkingToolFill is read-only and
/// assigning to it does not compile. To change which glyph it shows, edit the integer passed to the
/// lookup.
/// </summary>
public FontIcon InkingToolFill
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966412)};}

public FontIcon InkingToolFill2
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966403)};}

public FontIcon Input
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966426)};}

public FontIcon InsiderHubApp
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966417)};}

public FontIcon InstertWords
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966440)};}

public FontIcon InstertWordsFill
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966463)};}

public FontIcon InteractiveDashboard
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966454)};}

public FontIcon InternetSharing
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966477)};}

public FontIcon Italic
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966468)};}

public FontIcon Japanese
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966491)};}

public FontIcon JoinWords
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966482)};}

public FontIcon JoinWordsFill
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966505)};}

public FontIcon JpnRomanji
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966496)};}

public FontIcon JpnRomanjiLock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966519)};}

public FontIcon JpnRomanjiShift
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966286)};}

public FontIcon JpnRomanjiShiftLock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966277)};}

/// <summary>
/// Key12On and Keyboard12Key differ only in their names and arguments. Nothing in the getters links
/// related icons, so adding a variant means adding another property of the same shape with its own
/// argument.
/// </summary>
public FontIcon Key12On
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966300)};}

public FontIcon Keyboard12Key
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966291)};}

public FontIcon KeyboardBrightness
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966314)};}

public FontIcon KeyboardClassic
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966305)};}

public FontIcon KeyboardDismiss
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966328)};}

public FontIcon KeyboardDock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966351)};}

public FontIcon KeyboardFull
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966342)};}

public FontIcon KeyboardLeftAligned
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966365)};}

public FontIcon KeyboardLeftDock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966356)};}

public FontIcon KeyboardLeftHanded
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966379)};}

public FontIcon KeyboardLowerBrightness
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966370)};}

public FontIcon KeyboardNarrow
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966393)};}

public FontIcon KeyboardOneHanded
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966384)};}

public FontIcon KeyboardRightAligned
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966151)};}

public FontIcon KeyboardRightDock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966174)};}

public FontIcon KeyboardRightHanded
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966165)};}

public FontIcon KeyboardSettings
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966188)};}

public FontIcon KeyboardShortcut
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966179)};}

public FontIcon KeyboardSplit
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966202)};}

public FontIcon KeyboardStandard
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966193)};}

public FontIcon KeyboardUndock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966216)};}

public FontIcon Keyboardsettings20
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966239)};}

public FontIcon Kiosk
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966230)};}

public FontIcon KnowledgeArticle
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966253)};}

public FontIcon Korean
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966244)};}

public FontIcon LEDLight
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966267)};}

public FontIcon Label
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966258)};}

/// <summary>
/// Glyph is a string property, and the lookup result is assigned as it comes back. There is no
/// check, trimming or fallback here, so whatever string the lookup returns is what the icon
/// renders.
/// </summary>
public FontIcon LandscapeOrientation
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966025)};}

public FontIcon LandscapeOrientationMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966016)};}

public FontIcon LangJPN
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966039)};}

public FontIcon LanguageChs
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966062)};}

public FontIcon LanguageCht
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966053)};}

public FontIcon LanguageJpn
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966076)};}

public FontIcon LanguageKor
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966067)};}

public FontIcon LaptopSecure
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966090)};}

public FontIcon LaptopSelected
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966081)};}

public FontIcon LargeErase
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966104)};}

public FontIcon Leaf
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966127)};}

public FontIcon LeaveChat
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966118)};}

public FontIcon LeaveChatMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966141)};}

public FontIcon LeftArrowKeyTime0
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966132)};}

public FontIcon LeftDoubleQuote
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965899)};}

public FontIcon LeftQuote
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965890)};}

public FontIcon LeftStick
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965913)};}

public FontIcon Lexicon
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965904)};}

public FontIcon Library
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965927)};}

public FontIcon Light
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965950)};}

public FontIcon LearningTools
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965941)};}

public FontIcon Lightbulb
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965964)};}

public FontIcon LightningBolt
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965955)};}

public FontIcon Like
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965978)};}

public FontIcon LikeDislike
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965969)};}

public FontIcon LineDisplay
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965992)};}

/// <summary>
/// The lookup is keyed by the integer, not by the property name. Moving or reordering properties in
/// this class therefore changes nothing about which glyph each one returns; only editing the
/// argument does.
/// </summary>
public FontIcon Link
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966015)};}

public FontIcon List
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826966006)};}

public FontIcon ListMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965773)};}

public FontIcon LocaleLanguage
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965764)};}

public FontIcon Location
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965787)};}

public FontIcon Lock
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965778)};}

public FontIcon LockFeedback
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965801)};}

public FontIcon LockScreenGlance
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965792)};}

public FontIcon LockscreenDesktop
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965815)};}

public FontIcon LowerBrightness
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965838)};}

public FontIcon MagStripeReader
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965829)};}

public FontIcon Mail
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965852)};}

public FontIcon MailBadge12
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965843)};}

public FontIcon MailFill
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965866)};}

public FontIcon MailForward
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965857)};}

public FontIcon MailForwardMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965880)};}

public FontIcon MailReply
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965647)};}

public FontIcon MailReplyAll
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965638)};}

public FontIcon MailReplyAllMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965661)};}

public FontIcon MailReplyMirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965652)};}

/// <summary>
/// Because nothing is cached, the returned icon belongs entirely to the caller. Once the caller
/// drops its reference and the element leaves the visual tree, the object can be garbage collected
/// like any other.
/// </summary>
public FontIcon Manage
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965675)};}

public FontIcon MapCompassBottom
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965666)};}

public FontIcon MapCompassTop
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965689)};}

public FontIcon MapDirections
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965680)};}

public FontIcon MapDrive
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965703)};}

public FontIcon MapLayers
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965726)};}

public FontIcon MapPin
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965717)};}

public FontIcon MapPin2
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965740)};}

public FontIcon Marker
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965731)};}

public FontIcon Market
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965754)};}

public FontIcon MarketDown
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965745)};}

public FontIcon Marquee
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965512)};}

public FontIcon Media
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965535)};}

public FontIcon MediaStorageTower
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965526)};}

public FontIcon Megaphone
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965549)};}

public FontIcon Memo
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965540)};}

public FontIcon MergeCall
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965563)};}

public FontIcon Message
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965554)};}

public FontIcon MicClipping
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965577)};}

public FontIcon MicError
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965568)};}

public FontIcon MicLocationCombo
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965591)};}

public FontIcon MicOff
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965614)};}

public FontIcon MicOff2
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965605)};}

public FontIcon MicOn
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965628)};}

public FontIcon MicSleep
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826965619)};}

/// <summary>
/// Microphone, MicrophoneListening and MicOn are independent of each other. Reading one never
/// affects what another returns, since each read builds its object from scratch.
/// </summary>
public FontIcon Microphone
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967434)};}

public FontIcon MicrophoneListening
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967425)};}

public FontIcon MicrophoneSolidBold
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967448)};}

public FontIcon MiniContract2Mirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967471)};}

public FontIcon MiniExpand2Mirrored
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967462)};}

public FontIcon MiracastLogoLarge
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967485)};}

public FontIcon MiracastLogoSmall
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967476)};}

public FontIcon MixVolumes
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967499)};}

public FontIcon MixedMediaBadge
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967490)};}

public FontIcon MobActionCenter
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967513)};}

public FontIcon MobAirplane
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967504)};}

/// <summary>
/// MobBattery0 through MobBattery10 are listed in the string order of their names, so MobBattery10
/// comes before MobBattery2. This order is only textual and has no effect at run time.
/// </summary>
public FontIcon MobBattery0
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967527)};}

public FontIcon MobBattery1
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967550)};}

/// <summary>
/// In C#, an object initializer runs the constructor first, then evaluates ResourceLookup.aey, then
/// assigns Glyph. The FontIcon therefore exists briefly with its default Glyph before the lookup
/// result replaces it, and the caller never sees that intermediate state.
/// </summary>
public FontIcon MobBattery10
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967541)};}

public FontIcon MobBattery2
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967308)};}

public FontIcon MobBattery3
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967299)};}

public FontIcon MobBattery4
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967322)};}

public FontIcon MobBattery5
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967313)};}

public FontIcon MobBattery6
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967336)};}

public FontIcon MobBattery7
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967359)};}

/// <summary>
/// If ResourceLookup.aey throws, the exception leaves this getter after the FontIcon has been
/// constructed but before Glyph is assigned. That object is discarded and the caller receives no
/// icon, so a failed lookup shows up at the point where the property is read.
/// </summary>
public FontIcon MobBattery8
 {get => new FontIcon { Glyph = ResourceLookup.aey(1826967350)};}

}
}
