namespace Engine.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Engine.Properties.StringTable", typeof(StringTable).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to Adjustments.
        /// </summary>
        public static string Adjustments {
            get {
                return ResourceManager.GetString("Adjustments", resourceCulture);
            }
        }

        public static string AllRightsReserved {
            get {
                return ResourceManager.GetString("AllRightsReserved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot export photo.
        /// </summary>
        public static string CannotExportPhoto {
            get {
                return ResourceManager.GetString("CannotExportPhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot open photo.
        /// </summary>
        public static string CannotOpenPhoto {
            get {
                return ResourceManager.GetString("CannotOpenPhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot save changes to {0}.
        ///
        ///{1}.
        /// </summary>
        /// <remarks><para>{0}: <see cref="T:System.String"/> — file path</para><para>{1}: <see cref="T:System.String"/> — message</para></remarks>
        public static string CannotSave_Message {
            get {
                return ResourceManager.GetString("CannotSave_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Buy &amp;&amp; Save.
        /// </summary>
        /// <remarks><para>button: MessageDialogButton.Yes</para></remarks>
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

        /// <summary>
        ///   Looks up a localized string similar to Changes to {0} are not protected. {1}.
        ///
        ///Buy Pro version of the app to unlock protection.
        /// </summary>
        /// <remarks><para>{0}: <see cref="T:System.String"/> — file path</para><para>{1}: <see cref="T:System.String"/> — message</para></remarks>
        public static string CannotSaveChanges_Message {
            get {
                return ResourceManager.GetString("CannotSaveChanges_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save changes to {0}.
        ///
        ///{1}.
        /// </summary>
        /// <remarks><para>{0}: <see cref="T:System.String"/> — file path</para><para>{1}: <see cref="T:System.String"/> — message</para></remarks>
        public static string CannotSavePhoto {
            get {
                return ResourceManager.GetString("CannotSavePhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export Key.
        /// </summary>
        public static string Command_ExportKey {
            get {
                return ResourceManager.GetString("Command_ExportKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to E.
        /// </summary>
        public static string Command_ExportKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ExportKeyDisplayString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export Text.
        /// </summary>
        public static string Command_ExportText {
            get {
                return ResourceManager.GetString("Command_ExportText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create Preset.
        /// </summary>
        /// <remarks><para>content: Type of texts used in fields for new presets creation.</para></remarks>
        public static string CreatePreset {
            get {
                return ResourceManager.GetString("CreatePreset", resourceCulture);
            }
        }
        
        public static string DropFileHere {
            get {
                return ResourceManager.GetString("DropFileHere", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Effects.
        /// </summary>
        public static string Effects {
            get {
                return ResourceManager.GetString("Effects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export.
        /// </summary>
        /// <remarks><para>title: Title of the dialog window used to export photo.</para></remarks>
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportPhoto {
            get {
                return ResourceManager.GetString("ExportPhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        public static string FILE {
            get {
                return ResourceManager.GetString("FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export.
        /// </summary>
        public static string FILE_EXPORT {
            get {
                return ResourceManager.GetString("FILE_EXPORT", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        public static string FILE_HOME {
            get {
                return ResourceManager.GetString("FILE_HOME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string FILE_OPEN {
            get {
                return ResourceManager.GetString("FILE_OPEN", resourceCulture);
            }
        }
        
        public static string FILE_PROTECT {
            get {
                return ResourceManager.GetString("FILE_PROTECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string FILE_SAVE {
            get {
                return ResourceManager.GetString("FILE_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share.
        /// </summary>
        public static string FILE_SHARE {
            get {
                return ResourceManager.GetString("FILE_SHARE", resourceCulture);
            }
        }
        
        public static string Homepage {
            get {
                return ResourceManager.GetString("Homepage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        /// <remarks><para>header: Hub tile header that shows info about the app (About page).</para></remarks>
        public static string Hub_About {
            get {
                return ResourceManager.GetString("Hub_About", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        /// <remarks><para>header: Header of the tile in the Hub that shows possibility to open...</para></remarks>
        public static string Hub_Open {
            get {
                return ResourceManager.GetString("Hub_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent Files.
        /// </summary>
        /// <remarks><para>header: Header of the tile in the Hub that shows the list of recent files.</para></remarks>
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

        /// <summary>
        ///   Looks up a localized string similar to Open Tutorials page on the web.
        /// </summary>
        /// <remarks><para>content: Hub tile content that switches to tutorials web page.</para></remarks>
        public static string Hub_Tutorials {
            get {
                return ResourceManager.GetString("Hub_Tutorials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to open new message window. Please make sure your e-mail client is installed and configured correctly..
        /// </summary>
        public static string MAPI_Error {
            get {
                return ResourceManager.GetString("MAPI_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metadata.
        /// </summary>
        public static string Metadata {
            get {
                return ResourceManager.GetString("Metadata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Preset.
        /// </summary>
        /// <remarks><para>content: Type of texts used in fields for two preset labels.</para></remarks>
        public static string NewPreset {
            get {
                return ResourceManager.GetString("NewPreset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo is not protected. Would you like to continue and save changes to files without protection?.
        /// </summary>
        public static string OneSafeBackupExitPrompt {
            get {
                return ResourceManager.GetString("OneSafeBackupExitPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save photo without protection.
        /// </summary>
        /// <remarks><para>button: MessageDialogButton.Yes</para></remarks>
        public static string OneSafeBackupExitPrompt_No {
            get {
                return ResourceManager.GetString("OneSafeBackupExitPrompt_No", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quit without saving.
        /// </summary>
        /// <remarks><para>button: MessageDialogButton.Cancel</para></remarks>
        public static string OneSafeBackupExitPrompt_Yes {
            get {
                return ResourceManager.GetString("OneSafeBackupExitPrompt_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save and Protect.
        /// </summary>
        public static string OneSafeBackupProtectAndSave
        {
            get {
                return ResourceManager.GetString("OneSafeBackupProtectAndSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Photo and add to the library.
        /// </summary>
        public static string OpenPhoto {
            get {
                return ResourceManager.GetString("OpenPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select all.
        /// </summary>
        /// <remarks><para>content: Select all items in the Metadata filter-editor.</para></remarks>
        public static string OptionDialog_SelectAll {
            get {
                return ResourceManager.GetString("OptionDialog_SelectAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select none.
        /// </summary>
        /// <remarks><para>content: Deselect all items in the Metadata filter-editor.</para></remarks>
        public static string OptionDialog_SelectNone {
            get {
                return ResourceManager.GetString("OptionDialog_SelectNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Purchase Premium Version to get access to Frames, Textures and unlimited other features..
        /// </summary>
        public static string PremiumFrameRibbon_Message {
            get {
                return ResourceManager.GetString("PremiumFrameRibbon_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purchase Premium Version to get access to Presets and unlimited other features..
        /// </summary>
        public static string PremiumPresetRibbon_Message {
            get {
                return ResourceManager.GetString("PremiumPresetRibbon_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string PremiumRibbon_Cancel {
            get {
                return ResourceManager.GetString("PremiumRibbon_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Get Premium Version.
        /// </summary>
        public static string PremiumRibbon_MoreInfo {
            get {
                return ResourceManager.GetString("PremiumRibbon_MoreInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purchase.
        /// </summary>
        public static string PremiumRibbon_Purchase
        {
            get {
                return ResourceManager.GetString("PremiumRibbon_Purchase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purchase Premium Version to get access to Textures and Frames..
        /// </summary>
        public static string PremiumTextureRibbon_Message {
            get {
                return ResourceManager.GetString("PremiumTextureRibbon_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Presets.
        /// </summary>
        public static string Presets {
            get {
                return ResourceManager.GetString("Presets", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove from Recent Files.
        /// </summary>
        /// <remarks><para>content: Content of the menu item that removes element from recent items.</para></remarks>
        public static string RemoveFromRecentFiles {
            get {
                return ResourceManager.GetString("RemoveFromRecentFiles", resourceCulture);
            }
        }
        
        public static string Suffix
        {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adjustments.
        /// </summary>
        public static string Tab_Adjustments {
            get {
                return ResourceManager.GetString("Tab_Adjustments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Crop.
        /// </summary>
        public static string Tab_Crop {
            get {
                return ResourceManager.GetString("Tab_Crop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details.
        /// </summary>
        public static string Tab_Details {
            get {
                return ResourceManager.GetString("Tab_Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Effects.
        /// </summary>
        public static string Tab_Effects {
            get {
                return ResourceManager.GetString("Tab_Effects", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Masks.
        /// </summary>
        public static string Tab_Masks {
            get {
                return ResourceManager.GetString("Tab_Masks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Metadata.
        /// </summary>
        public static string Tab_Metadata {
            get {
                return ResourceManager.GetString("Tab_Metadata", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Presets.
        /// </summary>
        public static string Tab_Presets {
            get {
                return ResourceManager.GetString("Tab_Presets", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Red Eyes.
        /// </summary>
        public static string Tab_RedEyes {
            get {
                return ResourceManager.GetString("Tab_RedEyes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spot Removal.
        /// </summary>
        public static string Tab_SpotRemoval {
            get {
                return ResourceManager.GetString("Tab_SpotRemoval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tilt-Shift.
        /// </summary>
        public static string Tab_TiltShift {
            get {
                return ResourceManager.GetString("Tab_TiltShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools.
        /// </summary>
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
    }
}
