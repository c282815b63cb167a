using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Calretec {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public sealed class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources() {
        }

        public static ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("Calretec.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ctrl.
        /// </summary>
        public static string Ctrl => ResourceManager.GetString("Ctrl", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Shift.
        /// </summary>
        public static string Shift => ResourceManager.GetString("Shift", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Alt.
        /// </summary>
        public static string Alt => ResourceManager.GetString("Alt", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Win.
        /// </summary>
        public static string Win => ResourceManager.GetString("Win", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bytes.
        /// </summary>
        public static string Bytes => ResourceManager.GetString("Bytes", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to KB.
        /// </summary>
        public static string KB => ResourceManager.GetString("KB", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        public static string MB => ResourceManager.GetString("MB", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        public static string GB => ResourceManager.GetString("GB", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to TB.
        /// </summary>
        public static string TB => ResourceManager.GetString("TB", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Illegal characters in path..
        /// </summary>
        public static string Argument_InvalidPathChars => ResourceManager.GetString("Argument_InvalidPathChars", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to serialId.
        /// </summary>
        public static string paramSerialId => ResourceManager.GetString("paramSerialId", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to regKey.
        /// </summary>
        public static string paramRegKey => ResourceManager.GetString("paramRegKey", resourceCulture);
            /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset1 => (byte[])ResourceManager.GetObject("Group10Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset2 => (byte[])ResourceManager.GetObject("Group10Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset3 => (byte[])ResourceManager.GetObject("Group10Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset4 => (byte[])ResourceManager.GetObject("Group10Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset5 => (byte[])ResourceManager.GetObject("Group10Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group10Preset6 => (byte[])ResourceManager.GetObject("Group10Preset6", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group1Preset1 => (byte[])ResourceManager.GetObject("Group1Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group1Preset2 => (byte[])ResourceManager.GetObject("Group1Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group1Preset3 => (byte[])ResourceManager.GetObject("Group1Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group1Preset4 => (byte[])ResourceManager.GetObject("Group1Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group1Preset5 => (byte[])ResourceManager.GetObject("Group1Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset1 => (byte[])ResourceManager.GetObject("Group2Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset2 => (byte[])ResourceManager.GetObject("Group2Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset3 => (byte[])ResourceManager.GetObject("Group2Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset4 => (byte[])ResourceManager.GetObject("Group2Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset5 => (byte[])ResourceManager.GetObject("Group2Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset6 => (byte[])ResourceManager.GetObject("Group2Preset6", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group2Preset7 => (byte[])ResourceManager.GetObject("Group2Preset7", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group3Preset1 => (byte[])ResourceManager.GetObject("Group3Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group3Preset2 => (byte[])ResourceManager.GetObject("Group3Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group3Preset3 => (byte[])ResourceManager.GetObject("Group3Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group3Preset4 => (byte[])ResourceManager.GetObject("Group3Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset1 => (byte[])ResourceManager.GetObject("Group4Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset2 => (byte[])ResourceManager.GetObject("Group4Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset3 => (byte[])ResourceManager.GetObject("Group4Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset4 => (byte[])ResourceManager.GetObject("Group4Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset5 => (byte[])ResourceManager.GetObject("Group4Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset6 => (byte[])ResourceManager.GetObject("Group4Preset6", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset7 => (byte[])ResourceManager.GetObject("Group4Preset7", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group4Preset8 => (byte[])ResourceManager.GetObject("Group4Preset8", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group5Preset1 => (byte[])ResourceManager.GetObject("Group5Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group5Preset2 => (byte[])ResourceManager.GetObject("Group5Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group5Preset3 => (byte[])ResourceManager.GetObject("Group5Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group5Preset4 => (byte[])ResourceManager.GetObject("Group5Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group5Preset5 => (byte[])ResourceManager.GetObject("Group5Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset1 => (byte[])ResourceManager.GetObject("Group6Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset2 => (byte[])ResourceManager.GetObject("Group6Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset3 => (byte[])ResourceManager.GetObject("Group6Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset4 => (byte[])ResourceManager.GetObject("Group6Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset5 => (byte[])ResourceManager.GetObject("Group6Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset6 => (byte[])ResourceManager.GetObject("Group6Preset6", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group6Preset7 => (byte[])ResourceManager.GetObject("Group6Preset7", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group7Preset1 => (byte[])ResourceManager.GetObject("Group7Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group7Preset2 => (byte[])ResourceManager.GetObject("Group7Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group7Preset3 => (byte[])ResourceManager.GetObject("Group7Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group7Preset4 => (byte[])ResourceManager.GetObject("Group7Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group7Preset5 => (byte[])ResourceManager.GetObject("Group7Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group8Preset1 => (byte[])ResourceManager.GetObject("Group8Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group8Preset2 => (byte[])ResourceManager.GetObject("Group8Preset2", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group8Preset3 => (byte[])ResourceManager.GetObject("Group8Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group9Preset1 => (byte[])ResourceManager.GetObject("Group9Preset1", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group9Preset3 => (byte[])ResourceManager.GetObject("Group9Preset3", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group9Preset4 => (byte[])ResourceManager.GetObject("Group9Preset4", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group9Preset5 => (byte[])ResourceManager.GetObject("Group9Preset5", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Group9Preset6 => (byte[])ResourceManager.GetObject("Group9Preset6", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] PresetGroupData => (byte[])ResourceManager.GetObject("PresetGroupData", resourceCulture);

        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] SharedPreset => (byte[])ResourceManager.GetObject("SharedPreset", resourceCulture);
    }
}
