namespace Calretec.Boost.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calretec.Boost.Properties.StringTable", typeof(StringTable).Assembly);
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
        
        public static string AllFilesFilter {
            get {
                return ResourceManager.GetString("AllFilesFilter", resourceCulture);
            }
        }
        
        public static string AllRightsReserved {
            get {
                return ResourceManager.GetString("AllRightsReserved", resourceCulture);
            }
        }
        
        public static string BadFileFormat {
            get {
                return ResourceManager.GetString("BadFileFormat", resourceCulture);
            }
        }
        
        public static string BuyAndContinue {
            get {
                return ResourceManager.GetString("BuyAndContinue", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelRequested {
            get {
                return ResourceManager.GetString("CancelRequested", resourceCulture);
            }
        }
        
        public static string CannotOpenPhoto {
            get {
                return ResourceManager.GetString("CannotOpenPhoto", resourceCulture);
            }
        }
        
        public static string CannotOpenProject {
            get {
                return ResourceManager.GetString("CannotOpenProject", resourceCulture);
            }
        }
        
        public static string CannotSave_Message {
            get {
                return ResourceManager.GetString("CannotSave_Message", resourceCulture);
            }
        }
        
        public static string CannotSaveChanges_BuyAndSave {
            get {
                return ResourceManager.GetString("CannotSaveChanges_BuyAndSave", resourceCulture);
            }
        }
        
        public static string CannotSaveChanges_DontSave {
            get {
                return ResourceManager.GetString("CannotSaveChanges_DontSave", resourceCulture);
            }
        }
        
        public static string CannotSaveChanges_Message {
            get {
                return ResourceManager.GetString("CannotSaveChanges_Message", resourceCulture);
            }
        }
        
        public static string CannotSaveProject {
            get {
                return ResourceManager.GetString("CannotSaveProject", resourceCulture);
            }
        }
        
        public static string Command_AboutText {
            get {
                return ResourceManager.GetString("Command_AboutText", resourceCulture);
            }
        }
        
        public static string Command_ActivateFullVersionText {
            get {
                return ResourceManager.GetString("Command_ActivateFullVersionText", resourceCulture);
            }
        }
        
        public static string Command_BatchExportKey {
            get {
                return ResourceManager.GetString("Command_BatchExportKey", resourceCulture);
            }
        }
        
        public static string Command_BatchExportKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_BatchExportKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_BatchExportText {
            get {
                return ResourceManager.GetString("Command_BatchExportText", resourceCulture);
            }
        }
        
        public static string Command_CancelAndReturnToText {
            get {
                return ResourceManager.GetString("Command_CancelAndReturnToText", resourceCulture);
            }
        }
        
        public static string Command_CheckForUpdatesText {
            get {
                return ResourceManager.GetString("Command_CheckForUpdatesText", resourceCulture);
            }
        }
        
        public static string Command_ClearRecentItemsText {
            get {
                return ResourceManager.GetString("Command_ClearRecentItemsText", resourceCulture);
            }
        }
        
        public static string Command_CloseText {
            get {
                return ResourceManager.GetString("Command_CloseText", resourceCulture);
            }
        }
        
        public static string Command_CommunityHelpText {
            get {
                return ResourceManager.GetString("Command_CommunityHelpText", resourceCulture);
            }
        }
        
        public static string Command_CreatePresetText {
            get {
                return ResourceManager.GetString("Command_CreatePresetText", resourceCulture);
            }
        }
        
        public static string Command_ExitKey {
            get {
                return ResourceManager.GetString("Command_ExitKey", resourceCulture);
            }
        }
        
        public static string Command_ExitText {
            get {
                return ResourceManager.GetString("Command_ExitText", resourceCulture);
            }
        }
        
        public static string Command_ExploreText {
            get {
                return ResourceManager.GetString("Command_ExploreText", resourceCulture);
            }
        }
        
        public static string Command_HelpKey {
            get {
                return ResourceManager.GetString("Command_HelpKey", resourceCulture);
            }
        }
        
        public static string Command_HelpText {
            get {
                return ResourceManager.GetString("Command_HelpText", resourceCulture);
            }
        }
        
        public static string Command_HomepageText {
            get {
                return ResourceManager.GetString("Command_HomepageText", resourceCulture);
            }
        }
        
        public static string Command_HomeText {
            get {
                return ResourceManager.GetString("Command_HomeText", resourceCulture);
            }
        }
        
        public static string Command_NewProjectKey {
            get {
                return ResourceManager.GetString("Command_NewProjectKey", resourceCulture);
            }
        }
        
        public static string Command_NewProjectText {
            get {
                return ResourceManager.GetString("Command_NewProjectText", resourceCulture);
            }
        }
        
        public static string Command_NextImageKey {
            get {
                return ResourceManager.GetString("Command_NextImageKey", resourceCulture);
            }
        }
        
        public static string Command_NextImageKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_NextImageKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_NextImageText {
            get {
                return ResourceManager.GetString("Command_NextImageText", resourceCulture);
            }
        }
        
        public static string Command_OneSafeBackupText {
            get {
                return ResourceManager.GetString("Command_OneSafeBackupText", resourceCulture);
            }
        }
        
        public static string Command_OpenKey {
            get {
                return ResourceManager.GetString("Command_OpenKey", resourceCulture);
            }
        }
        
        public static string Command_OpenKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_OpenKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_OpenRecentText {
            get {
                return ResourceManager.GetString("Command_OpenRecentText", resourceCulture);
            }
        }
        
        public static string Command_OpenText {
            get {
                return ResourceManager.GetString("Command_OpenText", resourceCulture);
            }
        }
        
        public static string Command_OptionsText {
            get {
                return ResourceManager.GetString("Command_OptionsText", resourceCulture);
            }
        }
        
        public static string Command_OurOtherProductsText {
            get {
                return ResourceManager.GetString("Command_OurOtherProductsText", resourceCulture);
            }
        }
        
        public static string Command_PreviousImageKey {
            get {
                return ResourceManager.GetString("Command_PreviousImageKey", resourceCulture);
            }
        }
        
        public static string Command_PreviousImageKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_PreviousImageKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_PreviousImageText {
            get {
                return ResourceManager.GetString("Command_PreviousImageText", resourceCulture);
            }
        }
        
        public static string Command_PrintExKey {
            get {
                return ResourceManager.GetString("Command_PrintExKey", resourceCulture);
            }
        }
        
        public static string Command_PrintExKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_PrintExKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_PrintExText {
            get {
                return ResourceManager.GetString("Command_PrintExText", resourceCulture);
            }
        }
        
        public static string Command_PrintKey {
            get {
                return ResourceManager.GetString("Command_PrintKey", resourceCulture);
            }
        }
        
        public static string Command_PrintKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_PrintKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_PrintText {
            get {
                return ResourceManager.GetString("Command_PrintText", resourceCulture);
            }
        }
        
        public static string Command_PurchaseText {
            get {
                return ResourceManager.GetString("Command_PurchaseText", resourceCulture);
            }
        }
        
        public static string Command_RedoKey {
            get {
                return ResourceManager.GetString("Command_RedoKey", resourceCulture);
            }
        }
        
        public static string Command_RedoKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_RedoKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_RedoText {
            get {
                return ResourceManager.GetString("Command_RedoText", resourceCulture);
            }
        }
        
        public static string Command_RefreshKey {
            get {
                return ResourceManager.GetString("Command_RefreshKey", resourceCulture);
            }
        }
        
        public static string Command_RefreshText {
            get {
                return ResourceManager.GetString("Command_RefreshText", resourceCulture);
            }
        }
        
        public static string Command_RegisterProductText {
            get {
                return ResourceManager.GetString("Command_RegisterProductText", resourceCulture);
            }
        }
        
        public static string Command_RemoveFromRecentItemsText {
            get {
                return ResourceManager.GetString("Command_RemoveFromRecentItemsText", resourceCulture);
            }
        }
        
        public static string Command_ReviewText {
            get {
                return ResourceManager.GetString("Command_ReviewText", resourceCulture);
            }
        }
        
        public static string Command_RotateLeftText {
            get {
                return ResourceManager.GetString("Command_RotateLeftText", resourceCulture);
            }
        }
        
        public static string Command_RotateRightText {
            get {
                return ResourceManager.GetString("Command_RotateRightText", resourceCulture);
            }
        }
        
        public static string Command_SaveAndReturnToText {
            get {
                return ResourceManager.GetString("Command_SaveAndReturnToText", resourceCulture);
            }
        }
        
        public static string Command_SaveAsKey {
            get {
                return ResourceManager.GetString("Command_SaveAsKey", resourceCulture);
            }
        }
        
        public static string Command_SaveAsKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SaveAsKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_SaveAsText {
            get {
                return ResourceManager.GetString("Command_SaveAsText", resourceCulture);
            }
        }
        
        public static string Command_SaveKey {
            get {
                return ResourceManager.GetString("Command_SaveKey", resourceCulture);
            }
        }
        
        public static string Command_SaveKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SaveKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_SaveText {
            get {
                return ResourceManager.GetString("Command_SaveText", resourceCulture);
            }
        }
        
        public static string Command_SendMailText {
            get {
                return ResourceManager.GetString("Command_SendMailText", resourceCulture);
            }
        }
        
        public static string Command_ShareOnFacebookText {
            get {
                return ResourceManager.GetString("Command_ShareOnFacebookText", resourceCulture);
            }
        }
        
        public static string Command_ShareOnFlickrText {
            get {
                return ResourceManager.GetString("Command_ShareOnFlickrText", resourceCulture);
            }
        }
        
        public static string Command_ShareOnGooglePlusText {
            get {
                return ResourceManager.GetString("Command_ShareOnGooglePlusText", resourceCulture);
            }
        }
        
        public static string Command_ShareOnTwitterText {
            get {
                return ResourceManager.GetString("Command_ShareOnTwitterText", resourceCulture);
            }
        }
        
        public static string Command_ShareText {
            get {
                return ResourceManager.GetString("Command_ShareText", resourceCulture);
            }
        }
        
        public static string Command_ShareWithInstaCardsText {
            get {
                return ResourceManager.GetString("Command_ShareWithInstaCardsText", resourceCulture);
            }
        }
        
        public static string Command_TechnicalSupportText {
            get {
                return ResourceManager.GetString("Command_TechnicalSupportText", resourceCulture);
            }
        }
        
        public static string Command_ToggleImageInfoKey {
            get {
                return ResourceManager.GetString("Command_ToggleImageInfoKey", resourceCulture);
            }
        }
        
        public static string Command_ToggleImageInfoKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ToggleImageInfoKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_ToggleImageInfoText {
            get {
                return ResourceManager.GetString("Command_ToggleImageInfoText", resourceCulture);
            }
        }
        
        public static string Command_UndoAllKey {
            get {
                return ResourceManager.GetString("Command_UndoAllKey", resourceCulture);
            }
        }
        
        public static string Command_UndoAllKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_UndoAllKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_UndoAllText {
            get {
                return ResourceManager.GetString("Command_UndoAllText", resourceCulture);
            }
        }
        
        public static string Command_UndoKey {
            get {
                return ResourceManager.GetString("Command_UndoKey", resourceCulture);
            }
        }
        
        public static string Command_UndoKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_UndoKeyDisplayString", resourceCulture);
            }
        }
        
        public static string Command_UndoText {
            get {
                return ResourceManager.GetString("Command_UndoText", resourceCulture);
            }
        }
        
        public static string Command_UpgradeText {
            get {
                return ResourceManager.GetString("Command_UpgradeText", resourceCulture);
            }
        }
        
        public static string Command_UserFeedbackText {
            get {
                return ResourceManager.GetString("Command_UserFeedbackText", resourceCulture);
            }
        }
        
        public static string Command_VideoTutorialsText {
            get {
                return ResourceManager.GetString("Command_VideoTutorialsText", resourceCulture);
            }
        }
        
        public static string CrashReportDialog_Error {
            get {
                return ResourceManager.GetString("CrashReportDialog_Error", resourceCulture);
            }
        }
        
        public static string CrashReportDialog_Message {
            get {
                return ResourceManager.GetString("CrashReportDialog_Message", resourceCulture);
            }
        }
        
        public static string CrashReportDialog_No {
            get {
                return ResourceManager.GetString("CrashReportDialog_No", resourceCulture);
            }
        }
        
        public static string CrashReportDialog_Title {
            get {
                return ResourceManager.GetString("CrashReportDialog_Title", resourceCulture);
            }
        }
        
        public static string CrashReportDialog_Yes {
            get {
                return ResourceManager.GetString("CrashReportDialog_Yes", resourceCulture);
            }
        }
        
        public static string DataChoices {
            get {
                return ResourceManager.GetString("DataChoices", resourceCulture);
            }
        }
        
        public static string DataChoices_EnableProblemReports {
            get {
                return ResourceManager.GetString("DataChoices_EnableProblemReports", resourceCulture);
            }
        }
        
        public static string DataChoices_EnableTelemetry {
            get {
                return ResourceManager.GetString("DataChoices_EnableTelemetry", resourceCulture);
            }
        }
        
        public static string DataChoices_ProblemReports {
            get {
                return ResourceManager.GetString("DataChoices_ProblemReports", resourceCulture);
            }
        }
        
        public static string DataChoices_ProblemReportsMessage {
            get {
                return ResourceManager.GetString("DataChoices_ProblemReportsMessage", resourceCulture);
            }
        }
        
        public static string DataChoices_Telemetry {
            get {
                return ResourceManager.GetString("DataChoices_Telemetry", resourceCulture);
            }
        }
        
        public static string DataChoices_TelemetryMessage {
            get {
                return ResourceManager.GetString("DataChoices_TelemetryMessage", resourceCulture);
            }
        }
        
        public static string EditInExternalEditorMessage {
            get {
                return ResourceManager.GetString("EditInExternalEditorMessage", resourceCulture);
            }
        }
        
        public static string EditInPhotoCutter {
            get {
                return ResourceManager.GetString("EditInPhotoCutter", resourceCulture);
            }
        }
        
        public static string EditInPhotoCutter_ToolTip {
            get {
                return ResourceManager.GetString("EditInPhotoCutter_ToolTip", resourceCulture);
            }
        }
        
        public static string EditInPhotoEditor {
            get {
                return ResourceManager.GetString("EditInPhotoEditor", resourceCulture);
            }
        }
        
        public static string EditInPhotoEditor_ToolTip {
            get {
                return ResourceManager.GetString("EditInPhotoEditor_ToolTip", resourceCulture);
            }
        }
        
        public static string EditInPhotoEraser {
            get {
                return ResourceManager.GetString("EditInPhotoEraser", resourceCulture);
            }
        }
        
        public static string EditInPhotoEraser_ToolTip {
            get {
                return ResourceManager.GetString("EditInPhotoEraser_ToolTip", resourceCulture);
            }
        }
        
        public static string EditInPhotoFocus {
            get {
                return ResourceManager.GetString("EditInPhotoFocus", resourceCulture);
            }
        }
        
        public static string EditInPhotoFocus_ToolTip {
            get {
                return ResourceManager.GetString("EditInPhotoFocus_ToolTip", resourceCulture);
            }
        }
        
        public static string EditInPhotoMaximizer {
            get {
                return ResourceManager.GetString("EditInPhotoMaximizer", resourceCulture);
            }
        }
        
        public static string EditInPhotoMaximizer_ToolTip {
            get {
                return ResourceManager.GetString("EditInPhotoMaximizer_ToolTip", resourceCulture);
            }
        }
        
        public static string ExportPhoto {
            get {
                return ResourceManager.GetString("ExportPhoto", resourceCulture);
            }
        }
        
        public static string ExternalEditing_Caption {
            get {
                return ResourceManager.GetString("ExternalEditing_Caption", resourceCulture);
            }
        }
        
        public static string ExternalEditing_Message {
            get {
                return ResourceManager.GetString("ExternalEditing_Message", resourceCulture);
            }
        }
        
        public static string ExternalEditing_ModifyOriginal {
            get {
                return ResourceManager.GetString("ExternalEditing_ModifyOriginal", resourceCulture);
            }
        }
        
        public static string ExternalEditing_ModifyOriginal_Desc {
            get {
                return ResourceManager.GetString("ExternalEditing_ModifyOriginal_Desc", resourceCulture);
            }
        }
        
        public static string ExternalEditing_ModifyWithSettings {
            get {
                return ResourceManager.GetString("ExternalEditing_ModifyWithSettings", resourceCulture);
            }
        }
        
        public static string ExternalEditing_ModifyWithSettings_Desc {
            get {
                return ResourceManager.GetString("ExternalEditing_ModifyWithSettings_Desc", resourceCulture);
            }
        }
        
        public static string FeatureAvailableInPremium {
            get {
                return ResourceManager.GetString("FeatureAvailableInPremium", resourceCulture);
            }
        }
        
        public static string FILE_EXPORT {
            get {
                return ResourceManager.GetString("FILE_EXPORT", resourceCulture);
            }
        }
        
        public static string FILE_HOME {
            get {
                return ResourceManager.GetString("FILE_HOME", resourceCulture);
            }
        }
        
        public static string FILE_MENU {
            get {
                return ResourceManager.GetString("FILE_MENU", resourceCulture);
            }
        }
        
        public static string FILE_OPEN {
            get {
                return ResourceManager.GetString("FILE_OPEN", resourceCulture);
            }
        }
        
        public static string FILE_SAVE {
            get {
                return ResourceManager.GetString("FILE_SAVE", resourceCulture);
            }
        }
        
        public static string FILE_SHARE {
            get {
                return ResourceManager.GetString("FILE_SHARE", resourceCulture);
            }
        }
        
        public static string HideFilmstrip {
            get {
                return ResourceManager.GetString("HideFilmstrip", resourceCulture);
            }
        }
        
        public static string HidePanels {
            get {
                return ResourceManager.GetString("HidePanels", resourceCulture);
            }
        }
        
        public static string Homepage {
            get {
                return ResourceManager.GetString("Homepage", resourceCulture);
            }
        }
        
        public static string Hub_About {
            get {
                return ResourceManager.GetString("Hub_About", resourceCulture);
            }
        }
        
        public static string Hub_Explore {
            get {
                return ResourceManager.GetString("Hub_Explore", resourceCulture);
            }
        }
        
        public static string Hub_Open {
            get {
                return ResourceManager.GetString("Hub_Open", resourceCulture);
            }
        }
        
        public static string Hub_RecentFiles {
            get {
                return ResourceManager.GetString("Hub_RecentFiles", resourceCulture);
            }
        }
        
        public static string Hub_Samples {
            get {
                return ResourceManager.GetString("Hub_Samples", resourceCulture);
            }
        }
        
        public static string Hub_Tutorials {
            get {
                return ResourceManager.GetString("Hub_Tutorials", resourceCulture);
            }
        }
        
        public static string Interface {
            get {
                return ResourceManager.GetString("Interface", resourceCulture);
            }
        }
        
        public static string IsDpiAware {
            get {
                return ResourceManager.GetString("IsDpiAware", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        public static string MyPostCard {
            get {
                return ResourceManager.GetString("MyPostCard", resourceCulture);
            }
        }
        
        public static string MyPostCard_Promo {
            get {
                return ResourceManager.GetString("MyPostCard_Promo", resourceCulture);
            }
        }
        
        public static string MyPostCard_ToolTip {
            get {
                return ResourceManager.GetString("MyPostCard_ToolTip", resourceCulture);
            }
        }
        
        public static string NeedsRestart {
            get {
                return ResourceManager.GetString("NeedsRestart", resourceCulture);
            }
        }
        
        public static string NoRecentFiles {
            get {
                return ResourceManager.GetString("NoRecentFiles", resourceCulture);
            }
        }
        
        public static string OPEN {
            get {
                return ResourceManager.GetString("OPEN", resourceCulture);
            }
        }
        
        public static string OpenMenu {
            get {
                return ResourceManager.GetString("OpenMenu", resourceCulture);
            }
        }
        
        public static string OpenPhoto {
            get {
                return ResourceManager.GetString("OpenPhoto", resourceCulture);
            }
        }
        
        public static string OpenProject {
            get {
                return ResourceManager.GetString("OpenProject", resourceCulture);
            }
        }
        
        public static string OR {
            get {
                return ResourceManager.GetString("OR", resourceCulture);
            }
        }
        
        public static string Palette_Histogram {
            get {
                return ResourceManager.GetString("Palette_Histogram", resourceCulture);
            }
        }
        
        public static string Palette_PanAndZoom {
            get {
                return ResourceManager.GetString("Palette_PanAndZoom", resourceCulture);
            }
        }
        
        public static string PanAndZoom {
            get {
                return ResourceManager.GetString("PanAndZoom", resourceCulture);
            }
        }
        
        public static string Printing {
            get {
                return ResourceManager.GetString("Printing", resourceCulture);
            }
        }
        
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        public static string Recent_Desc {
            get {
                return ResourceManager.GetString("Recent_Desc", resourceCulture);
            }
        }
        
        public static string RECENTS {
            get {
                return ResourceManager.GetString("RECENTS", resourceCulture);
            }
        }
        
        public static string RemoveFromRecentFiles {
            get {
                return ResourceManager.GetString("RemoveFromRecentFiles", resourceCulture);
            }
        }
        
        public static string SAMPLES {
            get {
                return ResourceManager.GetString("SAMPLES", resourceCulture);
            }
        }
        
        public static string SaveAnyChanges_Cancel {
            get {
                return ResourceManager.GetString("SaveAnyChanges_Cancel", resourceCulture);
            }
        }
        
        public static string SaveAnyChanges_Discard {
            get {
                return ResourceManager.GetString("SaveAnyChanges_Discard", resourceCulture);
            }
        }
        
        public static string SaveAnyChanges_Message {
            get {
                return ResourceManager.GetString("SaveAnyChanges_Message", resourceCulture);
            }
        }
        
        public static string SaveAnyChanges_Save {
            get {
                return ResourceManager.GetString("SaveAnyChanges_Save", resourceCulture);
            }
        }
        
        public static string SaveProject {
            get {
                return ResourceManager.GetString("SaveProject", resourceCulture);
            }
        }
        
        public static string Saving {
            get {
                return ResourceManager.GetString("Saving", resourceCulture);
            }
        }
        
        public static string SendTo {
            get {
                return ResourceManager.GetString("SendTo", resourceCulture);
            }
        }
        
        public static string Sharing {
            get {
                return ResourceManager.GetString("Sharing", resourceCulture);
            }
        }
        
        public static string ShowFilmstrip {
            get {
                return ResourceManager.GetString("ShowFilmstrip", resourceCulture);
            }
        }
        
        public static string ShowHideFilmstrip {
            get {
                return ResourceManager.GetString("ShowHideFilmstrip", resourceCulture);
            }
        }
        
        public static string ShowHidePanels {
            get {
                return ResourceManager.GetString("ShowHidePanels", resourceCulture);
            }
        }
        
        public static string ShowPanels {
            get {
                return ResourceManager.GetString("ShowPanels", resourceCulture);
            }
        }
        
        public static string SSE2NotSupported {
            get {
                return ResourceManager.GetString("SSE2NotSupported", resourceCulture);
            }
        }
        
        public static string ToolTip_ShareWithInstaCards {
            get {
                return ResourceManager.GetString("ToolTip_ShareWithInstaCards", resourceCulture);
            }
        }
        
        public static string Trial {
            get {
                return ResourceManager.GetString("Trial", resourceCulture);
            }
        }
        
        public static string UseWindows10LikeIcons {
            get {
                return ResourceManager.GetString("UseWindows10LikeIcons", resourceCulture);
            }
        }
        
        public static string VCRedistLink {
            get {
                return ResourceManager.GetString("VCRedistLink", resourceCulture);
            }
        }
        
        public static string VCRedistMissing {
            get {
                return ResourceManager.GetString("VCRedistMissing", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string ButtonText_Close {
            get {
                return ResourceManager.GetString("ButtonText_Close", resourceCulture);
            }
        }
        
        public static string AppHelper_RunInTempDirectory {
            get {
                return ResourceManager.GetString("AppHelper_RunInTempDirectory", resourceCulture);
            }
        }
        
        public static string AppHelper_RunInTempDirectoryTitle {
            get {
                return ResourceManager.GetString("AppHelper_RunInTempDirectoryTitle", resourceCulture);
            }
        }
        
        public static string AppHelper_InitBeforeLiveUpdate {
            get {
                return ResourceManager.GetString("AppHelper_InitBeforeLiveUpdate", resourceCulture);
            }
        }
    }
}
