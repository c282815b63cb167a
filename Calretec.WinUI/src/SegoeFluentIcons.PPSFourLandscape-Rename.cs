using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI;

public partial class SegoeFluentIcons
{
    /// <summary>PPSFourLandscape</summary>
    public FontIcon PPSFourLandscape => new FontIcon { Glyph = ResourceLookup.aey(1826964047) };
    /// <summary>PPSFourPortrait</summary>
    public FontIcon PPSFourPortrait => new FontIcon { Glyph = ResourceLookup.aey(1826964038) };
    /// <summary>PPSOneLandscape</summary>
    public FontIcon PPSOneLandscape => new FontIcon { Glyph = ResourceLookup.aey(1826964061) };
    /// <summary>PPSOnePortrait</summary>
    public FontIcon PPSOnePortrait => new FontIcon { Glyph = ResourceLookup.aey(1826964052) };
    /// <summary>PPSTwoLandscape</summary>
    public FontIcon PPSTwoLandscape => new FontIcon { Glyph = ResourceLookup.aey(1826964075) };
    /// <summary>PPSTwoPortrait</summary>
    public FontIcon PPSTwoPortrait => new FontIcon { Glyph = ResourceLookup.aey(1826964066) };
    /// <summary>Package</summary>
    public FontIcon Package => new FontIcon { Glyph = ResourceLookup.aey(1826964089) };
    /// <summary>Page</summary>
    public FontIcon Page => new FontIcon { Glyph = ResourceLookup.aey(1826964080) };
    /// <summary>PageLeft</summary>
    public FontIcon PageLeft => new FontIcon { Glyph = ResourceLookup.aey(1826963847) };
    /// <summary>PageMarginLandscapeModerate</summary>
    public FontIcon PageMarginLandscapeModerate => new FontIcon { Glyph = ResourceLookup.aey(1826963870) };
    /// <summary>PageMarginLandscapeNarrow</summary>
    public FontIcon PageMarginLandscapeNarrow => new FontIcon { Glyph = ResourceLookup.aey(1826963861) };
    /// <summary>PageMarginLandscapeNormal</summary>
    public FontIcon PageMarginLandscapeNormal => new FontIcon { Glyph = ResourceLookup.aey(1826963884) };
    /// <summary>PageMarginLandscapeWide</summary>
    public FontIcon PageMarginLandscapeWide => new FontIcon { Glyph = ResourceLookup.aey(1826963875) };
    /// <summary>PageMarginPortraitModerate</summary>
    public FontIcon PageMarginPortraitModerate => new FontIcon { Glyph = ResourceLookup.aey(1826963898) };
    /// <summary>PageMarginPortraitNarrow</summary>
    public FontIcon PageMarginPortraitNarrow => new FontIcon { Glyph = ResourceLookup.aey(1826963889) };
    /// <summary>PageMarginPortraitNormal</summary>
    public FontIcon PageMarginPortraitNormal => new FontIcon { Glyph = ResourceLookup.aey(1826963912) };
    /// <summary>PageMarginPortraitWide</summary>
    public FontIcon PageMarginPortraitWide => new FontIcon { Glyph = ResourceLookup.aey(1826963935) };
    /// <summary>PageMirrored</summary>
    public FontIcon PageMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826963926) };
    /// <summary>PageRight</summary>
    public FontIcon PageRight => new FontIcon { Glyph = ResourceLookup.aey(1826963949) };
    /// <summary>PageSolid</summary>
    public FontIcon PageSolid => new FontIcon { Glyph = ResourceLookup.aey(1826963940) };
    /// <summary>PaginationDotOutline10</summary>
    public FontIcon PaginationDotOutline10 => new FontIcon { Glyph = ResourceLookup.aey(1826963963) };
    /// <summary>PaginationDotSolid10</summary>
    public FontIcon PaginationDotSolid10 => new FontIcon { Glyph = ResourceLookup.aey(1826963954) };
    /// <summary>PanMode</summary>
    public FontIcon PanMode => new FontIcon { Glyph = ResourceLookup.aey(1826963721) };
    /// <summary>ParkingLocation</summary>
    public FontIcon ParkingLocation => new FontIcon { Glyph = ResourceLookup.aey(1826963712) };
    /// <summary>ParkingLocationMirrored</summary>
    public FontIcon ParkingLocationMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826963735) };
    /// <summary>ParkingLocationSolid</summary>
    public FontIcon ParkingLocationSolid => new FontIcon { Glyph = ResourceLookup.aey(1826963758) };
    /// <summary>PartyLeader</summary>
    public FontIcon PartyLeader => new FontIcon { Glyph = ResourceLookup.aey(1826963749) };
    /// <summary>PassiveAuthentication</summary>
    public FontIcon PassiveAuthentication => new FontIcon { Glyph = ResourceLookup.aey(1826963772) };
    /// <summary>PasswordKeyHide</summary>
    public FontIcon PasswordKeyHide => new FontIcon { Glyph = ResourceLookup.aey(1826963763) };
    /// <summary>PasswordKeyShow</summary>
    public FontIcon PasswordKeyShow => new FontIcon { Glyph = ResourceLookup.aey(1826963786) };
    /// <summary>Paste</summary>
    public FontIcon Paste => new FontIcon { Glyph = ResourceLookup.aey(1826963777) };
    /// <summary>Pause</summary>
    public FontIcon Pause => new FontIcon { Glyph = ResourceLookup.aey(1826963800) };
    /// <summary>PauseBadge12</summary>
    public FontIcon PauseBadge12 => new FontIcon { Glyph = ResourceLookup.aey(1826963823) };
    /// <summary>PauseBold</summary>
    public FontIcon PauseBold => new FontIcon { Glyph = ResourceLookup.aey(1826963814) };
    /// <summary>PaymentCard</summary>
    public FontIcon PaymentCard => new FontIcon { Glyph = ResourceLookup.aey(1826963837) };
    /// <summary>PenPalette</summary>
    public FontIcon PenPalette => new FontIcon { Glyph = ResourceLookup.aey(1826963828) };
    /// <summary>PenPaletteMirrored</summary>
    public FontIcon PenPaletteMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826963595) };
    /// <summary>PenTips</summary>
    public FontIcon PenTips => new FontIcon { Glyph = ResourceLookup.aey(1826963586) };
    /// <summary>PenTipsMirrored</summary>
    public FontIcon PenTipsMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826963609) };
    /// <summary>PenWorkspace</summary>
    public FontIcon PenWorkspace => new FontIcon { Glyph = ResourceLookup.aey(1826963600) };
    /// <summary>PenWorkspaceMirrored</summary>
    public FontIcon PenWorkspaceMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826963623) };
    /// <summary>Pencil</summary>
    public FontIcon Pencil => new FontIcon { Glyph = ResourceLookup.aey(1826963646) };
    /// <summary>PencilFill</summary>
    public FontIcon PencilFill => new FontIcon { Glyph = ResourceLookup.aey(1826963637) };
    /// <summary>People</summary>
    public FontIcon People => new FontIcon { Glyph = ResourceLookup.aey(1826963660) };
    /// <summary>PeriodKey</summary>
    public FontIcon PeriodKey => new FontIcon { Glyph = ResourceLookup.aey(1826963651) };
    /// <summary>Permissions</summary>
    public FontIcon Permissions => new FontIcon { Glyph = ResourceLookup.aey(1826963674) };
    /// <summary>PersonalFolder</summary>
    public FontIcon PersonalFolder => new FontIcon { Glyph = ResourceLookup.aey(1826963665) };
    /// <summary>Personalize</summary>
    public FontIcon Personalize => new FontIcon { Glyph = ResourceLookup.aey(1826963688) };
    /// <summary>Phone</summary>
    public FontIcon Phone => new FontIcon { Glyph = ResourceLookup.aey(1826963711) };
    /// <summary>PhoneBook</summary>
    public FontIcon PhoneBook => new FontIcon { Glyph = ResourceLookup.aey(1826963702) };
    /// <summary>Photo</summary>
    public FontIcon Photo => new FontIcon { Glyph = ResourceLookup.aey(1826963469) };
    /// <summary>Photo2</summary>
    public FontIcon Photo2 => new FontIcon { Glyph = ResourceLookup.aey(1826963460) };
    /// <summary>Picture</summary>
    public FontIcon Picture => new FontIcon { Glyph = ResourceLookup.aey(1826963483) };
    /// <summary>PieSingle</summary>
    public FontIcon PieSingle => new FontIcon { Glyph = ResourceLookup.aey(1826963474) };
    /// <summary>Pin</summary>
    public FontIcon Pin => new FontIcon { Glyph = ResourceLookup.aey(1826963497) };
    /// <summary>PinFill</summary>
    public FontIcon PinFill => new FontIcon { Glyph = ResourceLookup.aey(1826963488) };
    /// <summary>Pinned</summary>
    public FontIcon Pinned => new FontIcon { Glyph = ResourceLookup.aey(1826963511) };
    /// <summary>PinnedFill</summary>
    public FontIcon PinnedFill => new FontIcon { Glyph = ResourceLookup.aey(1826963534) };
    /// <summary>PinyinIMELogo</summary>
    public FontIcon PinyinIMELogo => new FontIcon { Glyph = ResourceLookup.aey(1826963525) };
    /// <summary>Play</summary>
    public FontIcon Play => new FontIcon { Glyph = ResourceLookup.aey(1826963548) };
    /// <summary>Play36</summary>
    public FontIcon Play36 => new FontIcon { Glyph = ResourceLookup.aey(1826963539) };
    /// <summary>PlayBadge12</summary>
    public FontIcon PlayBadge12 => new FontIcon { Glyph = ResourceLookup.aey(1826963562) };
    /// <summary>PlaySolid</summary>
    public FontIcon PlaySolid => new FontIcon { Glyph = ResourceLookup.aey(1826963553) };
    /// <summary>PlaybackRate1x</summary>
    public FontIcon PlaybackRate1x => new FontIcon { Glyph = ResourceLookup.aey(1826963576) };
    /// <summary>PlaybackRateOther</summary>
    public FontIcon PlaybackRateOther => new FontIcon { Glyph = ResourceLookup.aey(1826965391) };
    /// <summary>PlayerSettings</summary>
    public FontIcon PlayerSettings => new FontIcon { Glyph = ResourceLookup.aey(1826965382) };
    /// <summary>PointErase</summary>
    public FontIcon PointErase => new FontIcon { Glyph = ResourceLookup.aey(1826965405) };
    /// <summary>PointEraseMirrored</summary>
    public FontIcon PointEraseMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826965396) };
    /// <summary>PointerHand</summary>
    public FontIcon PointerHand => new FontIcon { Glyph = ResourceLookup.aey(1826965419) };
    /// <summary>PoliceCar</summary>
    public FontIcon PoliceCar => new FontIcon { Glyph = ResourceLookup.aey(1826965410) };
    /// <summary>PostUpdate</summary>
    public FontIcon PostUpdate => new FontIcon { Glyph = ResourceLookup.aey(1826965433) };
    /// <summary>PowerButton</summary>
    public FontIcon PowerButton => new FontIcon { Glyph = ResourceLookup.aey(1826965424) };
    /// <summary>PowerButtonUpdate</summary>
    public FontIcon PowerButtonUpdate => new FontIcon { Glyph = ResourceLookup.aey(1826965447) };
    /// <summary>PresenceChicklet</summary>
    public FontIcon PresenceChicklet => new FontIcon { Glyph = ResourceLookup.aey(1826965470) };
    /// <summary>PresenceChickletVideo</summary>
    public FontIcon PresenceChickletVideo => new FontIcon { Glyph = ResourceLookup.aey(1826965461) };
    /// <summary>Preview</summary>
    public FontIcon Preview => new FontIcon { Glyph = ResourceLookup.aey(1826965484) };
    /// <summary>PreviewLink</summary>
    public FontIcon PreviewLink => new FontIcon { Glyph = ResourceLookup.aey(1826965475) };
    /// <summary>Previous</summary>
    public FontIcon Previous => new FontIcon { Glyph = ResourceLookup.aey(1826965498) };
    /// <summary>Print</summary>
    public FontIcon Print => new FontIcon { Glyph = ResourceLookup.aey(1826965489) };
    /// <summary>PrintAllPages</summary>
    public FontIcon PrintAllPages => new FontIcon { Glyph = ResourceLookup.aey(1826965256) };
    /// <summary>PrintCustomRange</summary>
    public FontIcon PrintCustomRange => new FontIcon { Glyph = ResourceLookup.aey(1826965279) };
    /// <summary>PrintDefault</summary>
    public FontIcon PrintDefault => new FontIcon { Glyph = ResourceLookup.aey(1826965270) };
    /// <summary>Printer3D</summary>
    public FontIcon Printer3D => new FontIcon { Glyph = ResourceLookup.aey(1826965293) };
    /// <summary>PrintfaxPrinterFile</summary>
    public FontIcon PrintfaxPrinterFile => new FontIcon { Glyph = ResourceLookup.aey(1826965284) };
    /// <summary>Priority</summary>
    public FontIcon Priority => new FontIcon { Glyph = ResourceLookup.aey(1826965307) };
    /// <summary>PrivateCall</summary>
    public FontIcon PrivateCall => new FontIcon { Glyph = ResourceLookup.aey(1826965298) };
    /// <summary>Process</summary>
    public FontIcon Process => new FontIcon { Glyph = ResourceLookup.aey(1826965321) };
    /// <summary>Processing</summary>
    public FontIcon Processing => new FontIcon { Glyph = ResourceLookup.aey(1826965312) };
    /// <summary>ProductivityMode</summary>
    public FontIcon ProductivityMode => new FontIcon { Glyph = ResourceLookup.aey(1826965335) };
    /// <summary>ProgressRingDots</summary>
    public FontIcon ProgressRingDots => new FontIcon { Glyph = ResourceLookup.aey(1826965358) };
    /// <summary>Project</summary>
    public FontIcon Project => new FontIcon { Glyph = ResourceLookup.aey(1826965349) };
    /// <summary>Projector</summary>
    public FontIcon Projector => new FontIcon { Glyph = ResourceLookup.aey(1826965372) };
    /// <summary>ProtectedDocument</summary>
    public FontIcon ProtectedDocument => new FontIcon { Glyph = ResourceLookup.aey(1826965363) };
    /// <summary>Protractor</summary>
    public FontIcon Protractor => new FontIcon { Glyph = ResourceLookup.aey(1826965130) };
    /// <summary>ProvisioningPackage</summary>
    public FontIcon ProvisioningPackage => new FontIcon { Glyph = ResourceLookup.aey(1826965121) };
    /// <summary>PuncKey</summary>
    public FontIcon PuncKey => new FontIcon { Glyph = ResourceLookup.aey(1826965144) };
    /// <summary>PuncKey0</summary>
    public FontIcon PuncKey0 => new FontIcon { Glyph = ResourceLookup.aey(1826965167) };
    /// <summary>PuncKey1</summary>
    public FontIcon PuncKey1 => new FontIcon { Glyph = ResourceLookup.aey(1826965158) };
    /// <summary>PuncKey2</summary>
    public FontIcon PuncKey2 => new FontIcon { Glyph = ResourceLookup.aey(1826965181) };
    /// <summary>PuncKey3</summary>
    public FontIcon PuncKey3 => new FontIcon { Glyph = ResourceLookup.aey(1826965172) };
    /// <summary>PuncKey4</summary>
    public FontIcon PuncKey4 => new FontIcon { Glyph = ResourceLookup.aey(1826965195) };
    /// <summary>PuncKey5</summary>
    public FontIcon PuncKey5 => new FontIcon { Glyph = ResourceLookup.aey(1826965186) };
    /// <summary>PuncKey6</summary>
    public FontIcon PuncKey6 => new FontIcon { Glyph = ResourceLookup.aey(1826965209) };
    /// <summary>PuncKey7</summary>
    public FontIcon PuncKey7 => new FontIcon { Glyph = ResourceLookup.aey(1826965200) };
    /// <summary>PuncKey8</summary>
    public FontIcon PuncKey8 => new FontIcon { Glyph = ResourceLookup.aey(1826965223) };
    /// <summary>PuncKey9</summary>
    public FontIcon PuncKey9 => new FontIcon { Glyph = ResourceLookup.aey(1826965246) };
    /// <summary>PuncKeyLeftBottom</summary>
    public FontIcon PuncKeyLeftBottom => new FontIcon { Glyph = ResourceLookup.aey(1826965237) };
    /// <summary>PuncKeyRightBottom</summary>
    public FontIcon PuncKeyRightBottom => new FontIcon { Glyph = ResourceLookup.aey(1826965004) };
    /// <summary>Puzzle</summary>
    public FontIcon Puzzle => new FontIcon { Glyph = ResourceLookup.aey(1826964995) };
    /// <summary>QRCode</summary>
    public FontIcon QRCode => new FontIcon { Glyph = ResourceLookup.aey(1826965018) };
    /// <summary>QWERTYOff</summary>
    public FontIcon QWERTYOff => new FontIcon { Glyph = ResourceLookup.aey(1826965009) };
    /// <summary>QWERTYOn</summary>
    public FontIcon QWERTYOn => new FontIcon { Glyph = ResourceLookup.aey(1826965032) };
    /// <summary>QuarentinedItems</summary>
    public FontIcon QuarentinedItems => new FontIcon { Glyph = ResourceLookup.aey(1826965055) };
    /// <summary>QuarentinedItemsMirrored</summary>
    public FontIcon QuarentinedItemsMirrored => new FontIcon { Glyph = ResourceLookup.aey(1826965046) };
    /// <summary>QuarterStarLeft</summary>
    public FontIcon QuarterStarLeft => new FontIcon { Glyph = ResourceLookup.aey(1826965069) };
    /// <summary>QuarterStarRight</summary>
    public FontIcon QuarterStarRight => new FontIcon { Glyph = ResourceLookup.aey(1826965060) };
    /// <summary>QuickNote</summary>
    public FontIcon QuickNote => new FontIcon { Glyph = ResourceLookup.aey(1826965083) };
    /// <summary>QuietHours</summary>
    public FontIcon QuietHours => new FontIcon { Glyph = ResourceLookup.aey(1826965074) };
    /// <summary>QuietHoursBadge12</summary>
    public FontIcon QuietHoursBadge12 => new FontIcon { Glyph = ResourceLookup.aey(1826965097) };
    /// <summary>RTTLogo</summary>
    public FontIcon RTTLogo => new FontIcon { Glyph = ResourceLookup.aey(1826965088) };
    /// <summary>Radar</summary>
    public FontIcon Radar => new FontIcon { Glyph = ResourceLookup.aey(1826965111) };
    /// <summary>RadioBtnOff</summary>
    public FontIcon RadioBtnOff => new FontIcon { Glyph = ResourceLookup.aey(1826964878) };
    /// <summary>RadioBtnOn</summary>
    public FontIcon RadioBtnOn => new FontIcon { Glyph = ResourceLookup.aey(1826964869) };
    /// <summary>RadioBullet</summary>
    public FontIcon RadioBullet => new FontIcon { Glyph = ResourceLookup.aey(1826964892) };
    /// <summary>RadioBullet2</summary>
    public FontIcon RadioBullet2 => new FontIcon { Glyph = ResourceLookup.aey(1826964883) };
    /// <summary>Read</summary>
    public FontIcon Read => new FontIcon { Glyph = ResourceLookup.aey(1826964906) };
    /// <summary>ReadingList</summary>
    public FontIcon ReadingList => new FontIcon { Glyph = ResourceLookup.aey(1826964897) };
    /// <summary>ReadingMode</summary>
    public FontIcon ReadingMode => new FontIcon { Glyph = ResourceLookup.aey(1826964920) };
    /// <summary>ReceiptPrinter</summary>
    public FontIcon ReceiptPrinter => new FontIcon { Glyph = ResourceLookup.aey(1826964943) };
    /// <summary>Recent</summary>
    public FontIcon Recent => new FontIcon { Glyph = ResourceLookup.aey(1826964934) };
    /// <summary>Record</summary>
    public FontIcon Record => new FontIcon { Glyph = ResourceLookup.aey(1826964957) };
    /// <summary>Record2</summary>
    public FontIcon Record2 => new FontIcon { Glyph = ResourceLookup.aey(1826964948) };
    /// <summary>RectangularClipping</summary>
    public FontIcon RectangularClipping => new FontIcon { Glyph = ResourceLookup.aey(1826964971) };
    /// <summary>RedEye</summary>
    public FontIcon RedEye => new FontIcon { Glyph = ResourceLookup.aey(1826964962) };
    /// <summary>Redo</summary>
    public FontIcon Redo => new FontIcon { Glyph = ResourceLookup.aey(1826964985) };
    /// <summary>Refresh</summary>
    public FontIcon Refresh => new FontIcon { Glyph = ResourceLookup.aey(1826964976) };
    /// <summary>Relationship</summary>
    public FontIcon Relationship => new FontIcon { Glyph = ResourceLookup.aey(1826964743) };
    /// <summary>RememberedDevice</summary>
    public FontIcon RememberedDevice => new FontIcon { Glyph = ResourceLookup.aey(1826964766) };
    /// <summary>Reminder</summary>
    public FontIcon Reminder => new FontIcon { Glyph = ResourceLookup.aey(1826964757) };
    /// <summary>ReminderFill</summary>
    public FontIcon ReminderFill => new FontIcon { Glyph = ResourceLookup.aey(1826964780) };
    /// <summary>Remote</summary>
    public FontIcon Remote => new FontIcon { Glyph = ResourceLookup.aey(1826964771) };
    /// <summary>Remove</summary>
    public FontIcon Remove => new FontIcon { Glyph = ResourceLookup.aey(1826964794) };
    /// <summary>RemoveFrom</summary>
    public FontIcon RemoveFrom => new FontIcon { Glyph = ResourceLookup.aey(1826964785) };
    /// <summary>Rename</summary>
    public FontIcon Rename => new FontIcon { Glyph = ResourceLookup.aey(1826964808) };
}
