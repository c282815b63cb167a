namespace Calretec.Imaging.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calretec.Imaging.Properties.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        public static string AllFormats {
            get {
                return ResourceManager.GetString("AllFormats", resourceCulture);
            }
        }
        
        public static string Aspect_Angle {
            get {
                return ResourceManager.GetString("Aspect_Angle", resourceCulture);
            }
        }
        
        public static string Aspect_AspectRatio {
            get {
                return ResourceManager.GetString("Aspect_AspectRatio", resourceCulture);
            }
        }
        
        public static string Aspect_EnterCustom {
            get {
                return ResourceManager.GetString("Aspect_EnterCustom", resourceCulture);
            }
        }
        
        public static string Aspect_EnterCustomTitle {
            get {
                return ResourceManager.GetString("Aspect_EnterCustomTitle", resourceCulture);
            }
        }
        
        public static string CropRatio_Add {
            get {
                return ResourceManager.GetString("CropRatio_Add", resourceCulture);
            }
        }
        
        public static string CropRatio_New {
            get {
                return ResourceManager.GetString("CropRatio_New", resourceCulture);
            }
        }
        
        public static string CropRatio_New_Desc {
            get {
                return ResourceManager.GetString("CropRatio_New_Desc", resourceCulture);
            }
        }
        
        public static string CropRatio_Original {
            get {
                return ResourceManager.GetString("CropRatio_Original", resourceCulture);
            }
        }
        
        public static string CropRatio_Original_Desc {
            get {
                return ResourceManager.GetString("CropRatio_Original_Desc", resourceCulture);
            }
        }
        
        public static string CropRatio_Unconstrained {
            get {
                return ResourceManager.GetString("CropRatio_Unconstrained", resourceCulture);
            }
        }
        
        public static string CropRatio_Unconstrained_Desc {
            get {
                return ResourceManager.GetString("CropRatio_Unconstrained_Desc", resourceCulture);
            }
        }
        
        public static string EXIF_Aperture {
            get {
                return ResourceManager.GetString("EXIF_Aperture", resourceCulture);
            }
        }
        
        public static string EXIF_Brightness {
            get {
                return ResourceManager.GetString("EXIF_Brightness", resourceCulture);
            }
        }
        
        public static string EXIF_CameraManufacturer {
            get {
                return ResourceManager.GetString("EXIF_CameraManufacturer", resourceCulture);
            }
        }
        
        public static string EXIF_CameraModel {
            get {
                return ResourceManager.GetString("EXIF_CameraModel", resourceCulture);
            }
        }
        
        public static string EXIF_CameraSerialNumber {
            get {
                return ResourceManager.GetString("EXIF_CameraSerialNumber", resourceCulture);
            }
        }
        
        public static string EXIF_Contrast {
            get {
                return ResourceManager.GetString("EXIF_Contrast", resourceCulture);
            }
        }
        
        public static string EXIF_ContrastText {
            get {
                return ResourceManager.GetString("EXIF_ContrastText", resourceCulture);
            }
        }
        
        public static string EXIF_DateTaken {
            get {
                return ResourceManager.GetString("EXIF_DateTaken", resourceCulture);
            }
        }
        
        public static string EXIF_DigitalZoom {
            get {
                return ResourceManager.GetString("EXIF_DigitalZoom", resourceCulture);
            }
        }
        
        public static string EXIF_Event {
            get {
                return ResourceManager.GetString("EXIF_Event", resourceCulture);
            }
        }
        
        public static string EXIF_EXIFVersion {
            get {
                return ResourceManager.GetString("EXIF_EXIFVersion", resourceCulture);
            }
        }
        
        public static string EXIF_ExposureBias {
            get {
                return ResourceManager.GetString("EXIF_ExposureBias", resourceCulture);
            }
        }
        
        public static string EXIF_ExposureIndex {
            get {
                return ResourceManager.GetString("EXIF_ExposureIndex", resourceCulture);
            }
        }
        
        public static string EXIF_ExposureProgram {
            get {
                return ResourceManager.GetString("EXIF_ExposureProgram", resourceCulture);
            }
        }
        
        public static string EXIF_ExposureProgramText {
            get {
                return ResourceManager.GetString("EXIF_ExposureProgramText", resourceCulture);
            }
        }
        
        public static string EXIF_ExposureTime {
            get {
                return ResourceManager.GetString("EXIF_ExposureTime", resourceCulture);
            }
        }
        
        public static string EXIF_Flash {
            get {
                return ResourceManager.GetString("EXIF_Flash", resourceCulture);
            }
        }
        
        public static string EXIF_FlashEnergy {
            get {
                return ResourceManager.GetString("EXIF_FlashEnergy", resourceCulture);
            }
        }
        
        public static string EXIF_FlashManufacturer {
            get {
                return ResourceManager.GetString("EXIF_FlashManufacturer", resourceCulture);
            }
        }
        
        public static string EXIF_FlashModel {
            get {
                return ResourceManager.GetString("EXIF_FlashModel", resourceCulture);
            }
        }
        
        public static string EXIF_FlashText {
            get {
                return ResourceManager.GetString("EXIF_FlashText", resourceCulture);
            }
        }
        
        public static string EXIF_FNumber {
            get {
                return ResourceManager.GetString("EXIF_FNumber", resourceCulture);
            }
        }
        
        public static string EXIF_FocalLength {
            get {
                return ResourceManager.GetString("EXIF_FocalLength", resourceCulture);
            }
        }
        
        public static string EXIF_FocalLengthInFilm {
            get {
                return ResourceManager.GetString("EXIF_FocalLengthInFilm", resourceCulture);
            }
        }
        
        public static string EXIF_FocalPlaneXResolution {
            get {
                return ResourceManager.GetString("EXIF_FocalPlaneXResolution", resourceCulture);
            }
        }
        
        public static string EXIF_FocalPlaneYResolution {
            get {
                return ResourceManager.GetString("EXIF_FocalPlaneYResolution", resourceCulture);
            }
        }
        
        public static string EXIF_GainControl {
            get {
                return ResourceManager.GetString("EXIF_GainControl", resourceCulture);
            }
        }
        
        public static string EXIF_GainControlText {
            get {
                return ResourceManager.GetString("EXIF_GainControlText", resourceCulture);
            }
        }
        
        public static string EXIF_ISOSpeed {
            get {
                return ResourceManager.GetString("EXIF_ISOSpeed", resourceCulture);
            }
        }
        
        public static string EXIF_LensManufacturer {
            get {
                return ResourceManager.GetString("EXIF_LensManufacturer", resourceCulture);
            }
        }
        
        public static string EXIF_LensModel {
            get {
                return ResourceManager.GetString("EXIF_LensModel", resourceCulture);
            }
        }
        
        public static string EXIF_LightSource {
            get {
                return ResourceManager.GetString("EXIF_LightSource", resourceCulture);
            }
        }
        
        public static string EXIF_MakerNote {
            get {
                return ResourceManager.GetString("EXIF_MakerNote", resourceCulture);
            }
        }
        
        public static string EXIF_MakerNoteOffset {
            get {
                return ResourceManager.GetString("EXIF_MakerNoteOffset", resourceCulture);
            }
        }
        
        public static string EXIF_MaxAperture {
            get {
                return ResourceManager.GetString("EXIF_MaxAperture", resourceCulture);
            }
        }
        
        public static string EXIF_MeteringMode {
            get {
                return ResourceManager.GetString("EXIF_MeteringMode", resourceCulture);
            }
        }
        
        public static string EXIF_MeteringModeText {
            get {
                return ResourceManager.GetString("EXIF_MeteringModeText", resourceCulture);
            }
        }
        
        public static string EXIF_Orientation {
            get {
                return ResourceManager.GetString("EXIF_Orientation", resourceCulture);
            }
        }
        
        public static string EXIF_OrientationText {
            get {
                return ResourceManager.GetString("EXIF_OrientationText", resourceCulture);
            }
        }
        
        public static string EXIF_PeopleNames {
            get {
                return ResourceManager.GetString("EXIF_PeopleNames", resourceCulture);
            }
        }
        
        public static string EXIF_PhotometricInterpretation {
            get {
                return ResourceManager.GetString("EXIF_PhotometricInterpretation", resourceCulture);
            }
        }
        
        public static string EXIF_PhotometricInterpretationText {
            get {
                return ResourceManager.GetString("EXIF_PhotometricInterpretationText", resourceCulture);
            }
        }
        
        public static string EXIF_ProgramMode {
            get {
                return ResourceManager.GetString("EXIF_ProgramMode", resourceCulture);
            }
        }
        
        public static string EXIF_ProgramModeText {
            get {
                return ResourceManager.GetString("EXIF_ProgramModeText", resourceCulture);
            }
        }
        
        public static string EXIF_RelatedSoundFile {
            get {
                return ResourceManager.GetString("EXIF_RelatedSoundFile", resourceCulture);
            }
        }
        
        public static string EXIF_Saturation {
            get {
                return ResourceManager.GetString("EXIF_Saturation", resourceCulture);
            }
        }
        
        public static string EXIF_SaturationText {
            get {
                return ResourceManager.GetString("EXIF_SaturationText", resourceCulture);
            }
        }
        
        public static string EXIF_Sharpness {
            get {
                return ResourceManager.GetString("EXIF_Sharpness", resourceCulture);
            }
        }
        
        public static string EXIF_SharpnessText {
            get {
                return ResourceManager.GetString("EXIF_SharpnessText", resourceCulture);
            }
        }
        
        public static string EXIF_ShutterSpeed {
            get {
                return ResourceManager.GetString("EXIF_ShutterSpeed", resourceCulture);
            }
        }
        
        public static string EXIF_SubjectDistance {
            get {
                return ResourceManager.GetString("EXIF_SubjectDistance", resourceCulture);
            }
        }
        
        public static string EXIF_TagViewAggregate {
            get {
                return ResourceManager.GetString("EXIF_TagViewAggregate", resourceCulture);
            }
        }
        
        public static string EXIF_TranscodedForSync {
            get {
                return ResourceManager.GetString("EXIF_TranscodedForSync", resourceCulture);
            }
        }
        
        public static string EXIF_WhiteBalance {
            get {
                return ResourceManager.GetString("EXIF_WhiteBalance", resourceCulture);
            }
        }
        
        public static string EXIF_WhiteBalanceText {
            get {
                return ResourceManager.GetString("EXIF_WhiteBalanceText", resourceCulture);
            }
        }
        
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x00 {
            get {
                return ResourceManager.GetString("FlashStatus_0x00", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x01 {
            get {
                return ResourceManager.GetString("FlashStatus_0x01", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x05 {
            get {
                return ResourceManager.GetString("FlashStatus_0x05", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x07 {
            get {
                return ResourceManager.GetString("FlashStatus_0x07", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x08 {
            get {
                return ResourceManager.GetString("FlashStatus_0x08", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x09 {
            get {
                return ResourceManager.GetString("FlashStatus_0x09", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x0d {
            get {
                return ResourceManager.GetString("FlashStatus_0x0d", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x0f {
            get {
                return ResourceManager.GetString("FlashStatus_0x0f", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x10 {
            get {
                return ResourceManager.GetString("FlashStatus_0x10", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x14 {
            get {
                return ResourceManager.GetString("FlashStatus_0x14", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x18 {
            get {
                return ResourceManager.GetString("FlashStatus_0x18", resourceCulture);
            }
        }

        public static string FlashStatus_0x19 {
            get {
                return ResourceManager.GetString("FlashStatus_0x19", resourceCulture);
            }
        }

        public static string FlashStatus_0x1d {
            get {
                return ResourceManager.GetString("FlashStatus_0x1d", resourceCulture);
            }
        }

        public static string FlashStatus_0x1f {
            get {
                return ResourceManager.GetString("FlashStatus_0x1f", resourceCulture);
            }
        }

        public static string FlashStatus_0x20 {
            get {
                return ResourceManager.GetString("FlashStatus_0x20", resourceCulture);
            }
        }

        public static string FlashStatus_0x30 {
            get {
                return ResourceManager.GetString("FlashStatus_0x30", resourceCulture);
            }
        }

        public static string FlashStatus_0x41 {
            get {
                return ResourceManager.GetString("FlashStatus_0x41", resourceCulture);
            }
        }

        public static string FlashStatus_0x45 {
            get {
                return ResourceManager.GetString("FlashStatus_0x45", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x47 {
            get {
                return ResourceManager.GetString("FlashStatus_0x47", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x49 {
            get {
                return ResourceManager.GetString("FlashStatus_0x49", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x4d {
            get {
                return ResourceManager.GetString("FlashStatus_0x4d", resourceCulture);
            }
        }

        public static string FlashStatus_0x4f {
            get {
                return ResourceManager.GetString("FlashStatus_0x4f", resourceCulture);
            }
        }

        public static string FlashStatus_0x50 {
            get {
                return ResourceManager.GetString("FlashStatus_0x50", resourceCulture);
            }
        }

        public static string FlashStatus_0x58 {
            get {
                return ResourceManager.GetString("FlashStatus_0x58", resourceCulture);
            }
        }

        public static string FlashStatus_0x59 {
            get {
                return ResourceManager.GetString("FlashStatus_0x59", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x5d {
            get {
                return ResourceManager.GetString("FlashStatus_0x5d", resourceCulture);
            }
        }
        
        public static string FlashStatus_0x5f {
            get {
                return ResourceManager.GetString("FlashStatus_0x5f", resourceCulture);
            }
        }
        
        public static string IPTC_Contact {
            get {
                return ResourceManager.GetString("IPTC_Contact", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Address {
            get {
                return ResourceManager.GetString("IPTC_Contact_Address", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_City {
            get {
                return ResourceManager.GetString("IPTC_Contact_City", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Country {
            get {
                return ResourceManager.GetString("IPTC_Contact_Country", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Creator {
            get {
                return ResourceManager.GetString("IPTC_Contact_Creator", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Email {
            get {
                return ResourceManager.GetString("IPTC_Contact_Email", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_JobTitle {
            get {
                return ResourceManager.GetString("IPTC_Contact_JobTitle", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Phone {
            get {
                return ResourceManager.GetString("IPTC_Contact_Phone", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_PostalCode {
            get {
                return ResourceManager.GetString("IPTC_Contact_PostalCode", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Region {
            get {
                return ResourceManager.GetString("IPTC_Contact_Region", resourceCulture);
            }
        }
        
        public static string IPTC_Contact_Website {
            get {
                return ResourceManager.GetString("IPTC_Contact_Website", resourceCulture);
            }
        }
        
        public static string IPTC_Content {
            get {
                return ResourceManager.GetString("IPTC_Content", resourceCulture);
            }
        }
        
        public static string IPTC_Content_Description {
            get {
                return ResourceManager.GetString("IPTC_Content_Description", resourceCulture);
            }
        }
        
        public static string IPTC_Content_DescriptionWriter {
            get {
                return ResourceManager.GetString("IPTC_Content_DescriptionWriter", resourceCulture);
            }
        }
        
        public static string IPTC_Content_Headline {
            get {
                return ResourceManager.GetString("IPTC_Content_Headline", resourceCulture);
            }
        }
        
        public static string IPTC_Content_Keywords {
            get {
                return ResourceManager.GetString("IPTC_Content_Keywords", resourceCulture);
            }
        }
        
        public static string IPTC_Content_SubjectCode {
            get {
                return ResourceManager.GetString("IPTC_Content_SubjectCode", resourceCulture);
            }
        }
        
        public static string IPTC_Image {
            get {
                return ResourceManager.GetString("IPTC_Image", resourceCulture);
            }
        }
        
        public static string IPTC_Location_City {
            get {
                return ResourceManager.GetString("IPTC_Location_City", resourceCulture);
            }
        }
        
        public static string IPTC_Location_Country {
            get {
                return ResourceManager.GetString("IPTC_Location_Country", resourceCulture);
            }
        }
        
        public static string IPTC_Location_CountryCode {
            get {
                return ResourceManager.GetString("IPTC_Location_CountryCode", resourceCulture);
            }
        }
        
        public static string IPTC_Location_Region {
            get {
                return ResourceManager.GetString("IPTC_Location_Region", resourceCulture);
            }
        }
        
        public static string IPTC_Location_Sublocation {
            get {
                return ResourceManager.GetString("IPTC_Location_Sublocation", resourceCulture);
            }
        }
        
        public static string IPTC_Location_WorldRegion {
            get {
                return ResourceManager.GetString("IPTC_Location_WorldRegion", resourceCulture);
            }
        }
        
        public static string IPTC_Status {
            get {
                return ResourceManager.GetString("IPTC_Status", resourceCulture);
            }
        }
        
        public static string IPTC_Status_CopyrightNotice {
            get {
                return ResourceManager.GetString("IPTC_Status_CopyrightNotice", resourceCulture);
            }
        }
        
        public static string IPTC_Status_Credit {
            get {
                return ResourceManager.GetString("IPTC_Status_Credit", resourceCulture);
            }
        }
        
        public static string IPTC_Status_Instructions {
            get {
                return ResourceManager.GetString("IPTC_Status_Instructions", resourceCulture);
            }
        }
        
        public static string IPTC_Status_JobID {
            get {
                return ResourceManager.GetString("IPTC_Status_JobID", resourceCulture);
            }
        }
        
        public static string IPTC_Status_RightsUsageTerms {
            get {
                return ResourceManager.GetString("IPTC_Status_RightsUsageTerms", resourceCulture);
            }
        }
        
        public static string IPTC_Status_Source {
            get {
                return ResourceManager.GetString("IPTC_Status_Source", resourceCulture);
            }
        }
        
        public static string IPTC_Status_Title {
            get {
                return ResourceManager.GetString("IPTC_Status_Title", resourceCulture);
            }
        }
        
        public static string Meta_Artist {
            get {
                return ResourceManager.GetString("Meta_Artist", resourceCulture);
            }
        }
        
        public static string Meta_CameraModel {
            get {
                return ResourceManager.GetString("Meta_CameraModel", resourceCulture);
            }
        }
        
        public static string Meta_Copyright {
            get {
                return ResourceManager.GetString("Meta_Copyright", resourceCulture);
            }
        }
        
        public static string Meta_DateTaken {
            get {
                return ResourceManager.GetString("Meta_DateTaken", resourceCulture);
            }
        }
        
        public static string Meta_Dimensions {
            get {
                return ResourceManager.GetString("Meta_Dimensions", resourceCulture);
            }
        }
        
        public static string Meta_ExposureTime {
            get {
                return ResourceManager.GetString("Meta_ExposureTime", resourceCulture);
            }
        }
        
        public static string Meta_File {
            get {
                return ResourceManager.GetString("Meta_File", resourceCulture);
            }
        }
        
        public static string Meta_FileSize {
            get {
                return ResourceManager.GetString("Meta_FileSize", resourceCulture);
            }
        }
        
        public static string Meta_FileSizeK {
            get {
                return ResourceManager.GetString("Meta_FileSizeK", resourceCulture);
            }
        }
        
        public static string Meta_Flash {
            get {
                return ResourceManager.GetString("Meta_Flash", resourceCulture);
            }
        }
        
        public static string Meta_FNumber {
            get {
                return ResourceManager.GetString("Meta_FNumber", resourceCulture);
            }
        }
        
        public static string Meta_FocalLength {
            get {
                return ResourceManager.GetString("Meta_FocalLength", resourceCulture);
            }
        }
        
        public static string Meta_Format {
            get {
                return ResourceManager.GetString("Meta_Format", resourceCulture);
            }
        }
        
        public static string Meta_ISOSpeed {
            get {
                return ResourceManager.GetString("Meta_ISOSpeed", resourceCulture);
            }
        }
        
        public static string Meta_LensModel {
            get {
                return ResourceManager.GetString("Meta_LensModel", resourceCulture);
            }
        }
        
        public static string Meta_Path {
            get {
                return ResourceManager.GetString("Meta_Path", resourceCulture);
            }
        }
        
        public static string Meta_ProgramMode {
            get {
                return ResourceManager.GetString("Meta_ProgramMode", resourceCulture);
            }
        }
    }
}
