using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Engine.Properties
{
    /// <summary>
    /// The editor's user settings (user.config), read and written by the main window, the edit
    /// pane, the film strip and the options dialog.
    /// </summary>
    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public StringCollection CollapsedTextureGroups
        {
            get { return (StringCollection)this["CollapsedTextureGroups"]; }
            set { this["CollapsedTextureGroups"] = value; }
        }

        [UserScopedSetting]
        public StringCollection CollapsedFrameGroups
        {
            get { return (StringCollection)this["CollapsedFrameGroups"]; }
            set { this["CollapsedFrameGroups"] = value; }
        }

        [UserScopedSetting]
        public StringCollection CollapsedPresetGroups
        {
            get { return (StringCollection)this["CollapsedPresetGroups"]; }
            set { this["CollapsedPresetGroups"] = value; }
        }

        [UserScopedSetting]
        public StringCollection FavoriteTextures
        {
            get { return (StringCollection)this["FavoriteTextures"]; }
            set { this["FavoriteTextures"] = value; }
        }

        [UserScopedSetting]
        public StringCollection FavoritePresets
        {
            get { return (StringCollection)this["FavoritePresets"]; }
            set { this["FavoritePresets"] = value; }
        }

        [UserScopedSetting]
        public StringCollection FavoriteFrames
        {
            get { return (StringCollection)this["FavoriteFrames"]; }
            set { this["FavoriteFrames"] = value; }
        }

        [UserScopedSetting]
        public StringCollection FavoritesFolders
        {
            get { return (StringCollection)this["FavoritesFolders"]; }
            set { this["FavoritesFolders"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecentDocuments
        {
            get { return (StringCollection)this["RecentDocuments"]; }
            set { this["RecentDocuments"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("All presets")]
        public string FrameFilter
        {
            get { return (string)this["FrameFilter"]; }
            set { this["FrameFilter"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("All presets")]
        public string PresetFilter
        {
            get { return (string)this["PresetFilter"]; }
            set { this["PresetFilter"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTelemetryEnabled
        {
            get { return (bool)this["IsTelemetryEnabled"]; }
            set { this["IsTelemetryEnabled"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsProblemReportsEnabled
        {
            get { return (bool)this["IsProblemReportsEnabled"]; }
            set { this["IsProblemReportsEnabled"] = value; }
        }

        // The application's keys for the sharing services and the store; none is shipped, so the
        // commands that need one stay disabled.

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string TwitterConsumerKey
        {
            get { return (string)this["TwitterConsumerKey"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string TwitterConsumerSecret
        {
            get { return (string)this["TwitterConsumerSecret"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string FlickrAppKey
        {
            get { return (string)this["FlickrAppKey"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string FlickrAppSecret
        {
            get { return (string)this["FlickrAppSecret"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string FacebookAppId
        {
            get { return (string)this["FacebookAppId"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string ProductId
        {
            get { return (string)this["ProductId"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string OneSafeBackupUrl
        {
            get { return (string)this["OneSafeBackupUrl"]; }
        }
    }
}
