/*
 * Exposes a set of named icons as read-only properties, each of which builds a new WinUI FontIcon,
 * sets its Glyph to one fixed character string and returns it. No property stores or caches
 * anything, so there is no shared state and no required call order. Reading a property twice
 * yields two separate FontIcon objects. This matters because a XAML element can sit in only one
 * parent at a time, so each control that needs an icon should read the property again rather than
 * share one returned object. Only Glyph is assigned, so font family, size and colour come from
 * FontIcon defaults, a style, or whatever the caller sets afterwards.
 */
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI
{
    public partial class SegoeFluentIcons
    {
        /// <summary>
        /// Every property below follows this pattern. The getter runs on each read, allocates a new
        /// FontIcon and fills Glyph through an object initializer. A caller can therefore change
        /// the returned icon's FontSize or Foreground without affecting any other read. The
        /// property is an instance member but reads no instance state, so every SegoeFluentIcons
        /// instance returns equivalent icons.
        /// </summary>
        public FontIcon ContactInfo { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// The Mirrored variant is a separate property with its own glyph string, not a flipped
        /// copy of ContactInfo. No property here reads FlowDirection, so a right-to-left layout
        /// gets this version only if the caller chooses it explicitly.
        /// </summary>
        public FontIcon ContactInfoMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon ContactPresence { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon ContactSolid { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Copy { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon CopyTo { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Courthouse { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Crop { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon CtrlSpatialLeft { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon CtrlSpatialRight { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Cut { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// Properties are kept in ordinal, case-sensitive name order, which is why DMC comes before
        /// DashKey: uppercase 'M' (0x4D) sorts below lowercase 'a' (0x61). Inserting a new entry at
        /// its ordinal position keeps the list easy to scan and merge.
        /// </summary>
        public FontIcon DMC { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DashKey { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DataSense { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DataSenseBar { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// Inside SegoeFluentIcons, the simple name DateTime resolves to this property before the
        /// System.DateTime struct. Code added to this class that needs the struct must write
        /// System.DateTime in full.
        /// </summary>
        public FontIcon DateTime { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DateTimeMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeclineCall { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DefaultAPN { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DefenderApp { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DefenderBadge12 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Delete { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeleteLines { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeleteLinesFill { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeleteWord { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeleteWordFill { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeliveryOptimization { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Design { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DetachablePC { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DevUpdate { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeveloperTools { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceDiscovery { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceLaptopNoPic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceLaptopPic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceMonitorLeftPic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceMonitorNoPic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DeviceMonitorRightPic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Devices { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Devices2 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Devices3 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Devices4 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Diagnostic { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial1 { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// Ordinal order places Dial10 through Dial16 between Dial1 and Dial2. The comparison goes
        /// character by character: "Dial10" and "Dial2" first differ at '1' versus '2', and '1'
        /// sorts first regardless of the numbers' values.
        /// </summary>
        public FontIcon Dial10 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial11 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial12 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial13 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial14 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial15 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial16 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial2 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial3 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial4 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial5 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial6 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial7 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial8 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dial9 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DialShape1 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DialShape2 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DialShape3 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DialShape4 { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// DialUp precedes Dialpad for the same ordinal reason, since uppercase 'U' (0x55) sorts
        /// below lowercase 'p' (0x70). Likewise, DownShiftKey sorts before Download further down.
        /// </summary>
        public FontIcon DialUp { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dialpad { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dictionary { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DictionaryAdd { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DictionaryCloud { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DirectAccess { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Directions { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DisableUpdates { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DisconnectDisplay { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DisconnectDrive { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dislike { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dock { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DockBottom { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DockLeft { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DockLeftMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DockRight { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DockRightMirrored { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// A binding or x:Bind to one of these properties reads the getter each time it evaluates
        /// and receives a new FontIcon each time. The glyph string never changes between reads, so
        /// the binding needs no change notification to stay correct.
        /// </summary>
        public FontIcon Document { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DocumentApproval { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DoublePinyin { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Down { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DownShiftKey { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Download { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DownloadMap { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Dpad { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Draw { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DrawSolid { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DrivingMode { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Drop { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DullSound { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DullSoundKey { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// The twelve Duplex properties cover every combination of orientation (Landscape,
        /// Portrait) and sidedness (OneSided, TwoSidedLongEdge, TwoSidedShortEdge). Each
        /// combination appears once plain and once Mirrored, giving 2 × 3 × 2 = 12 members, each
        /// backed by its own glyph.
        /// </summary>
        public FontIcon DuplexLandscapeOneSided { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexLandscapeOneSidedMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexLandscapeTwoSidedLongEdge { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexLandscapeTwoSidedLongEdgeMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexLandscapeTwoSidedShortEdge { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexLandscapeTwoSidedShortEdgeMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitOneSided { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitOneSidedMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitTwoSidedLongEdge { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitTwoSidedLongEdgeMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitTwoSidedShortEdge { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DuplexPortraitTwoSidedShortEdgeMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon DynamicLock { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// EMI sorts ahead of Ear because the ordinal comparison sees uppercase 'M' before
        /// lowercase 'a' at the second character.
        /// </summary>
        public FontIcon EMI { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Ear { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Earbud { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EaseOfAccess { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// Every read constructs a FontIcon, which is a DependencyObject bound to the thread that
        /// creates it. These getters should therefore be read on the UI thread that will display
        /// the icon. A list showing an icon per row allocates one object per row.
        /// </summary>
        public FontIcon Edit { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EditMirrored { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Education { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EducationIcon { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Eject { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Emoji { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Emoji2 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiSwatch { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// The EmojiTab group follows EmojiSwatch because, after the shared "Emoji" prefix, 'T'
        /// sorts after 'S'. Each tab property is an independent getter, and reading one never
        /// builds the others.
        /// </summary>
        public FontIcon EmojiTabCelebrationObjects { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabFavorites { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabFoodPlants { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabMoreSymbols { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabPeople { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabSmilesAnimals { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabSymbols { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabTextSmiles { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EmojiTabTransitPlaces { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EndPoint { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EndPointSolid { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EnglishPunctuation { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Equalizer { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EraseTool { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EraseToolFill { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EraseToolFill2 { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// Error, ErrorBadge and ErrorBadge12 are unrelated in code despite the shared prefix. Each
        /// creates only its own FontIcon with its own glyph string, and none derives its value from
        /// another.
        /// </summary>
        public FontIcon Error { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon ErrorBadge { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon ErrorBadge12 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Ethernet { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EthernetError { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon EthernetWarning { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon Event12 { get { return new FontIcon() { Glyph = "" }; } }

        public FontIcon ExpandTile { get { return new FontIcon() { Glyph = "" }; } }

        /// <summary>
        /// The last entry in this run, ExpandTileMirrored, follows the same pattern as the other
        /// Mirrored members. It returns a distinct glyph rather than a transformed ExpandTile, so
        /// no RenderTransform, FlowDirection or scale is set on the icon it returns.
        /// </summary>
        public FontIcon ExpandTileMirrored { get { return new FontIcon() { Glyph = "" }; } }
    }
}
