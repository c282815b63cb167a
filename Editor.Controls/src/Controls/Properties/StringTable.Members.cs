/*
 * Exposes localized strings as static read-only properties, each fetching its text from the
 * class's ResourceManager under resourceCulture every time it is read. ResourceManager and
 * resourceCulture belong to the other part of this partial class, so these getters share its
 * lookup and its culture. Nothing is cached here, so a change of culture shows up on the next
 * read.
 */
namespace Calretec.Controls.Properties {

    // The keys of this table that its generated half lacks, looked up by their plain names.
    public partial class StringTable {

        /// <summary>
        /// Every key passed to GetString is spelled the same as its property. Renaming a property
        /// leaves the key as it is, so a rename here needs the resource entry renamed too, or the
        /// lookup stops finding it.
        /// </summary>
        public static string MessageExitNoBuy {
            get {
                return ResourceManager.GetString("MessageExitNoBuy", resourceCulture);
            }
        }

        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }

        /// <summary>
        /// ResourceManager.GetString returns null when the key has no entry for the culture or its
        /// fallbacks, so a caller can get null rather than an exception.
        /// </summary>
        public static string LicenseException_AlreadyInit {
            get {
                return ResourceManager.GetString("LicenseException_AlreadyInit", resourceCulture);
            }
        }

        public static string LicenseException_NotInitialize {
            get {
                return ResourceManager.GetString("LicenseException_NotInitialize", resourceCulture);
            }
        }

        public static string LicenseException_LoadLibraryFailed {
            get {
                return ResourceManager.GetString("LicenseException_LoadLibraryFailed", resourceCulture);
            }
        }

        public static string LicenseException_Something {
            get {
                return ResourceManager.GetString("LicenseException_Something", resourceCulture);
            }
        }

        /// <summary>
        /// LicenseException_Something1 is a separate key from LicenseException_Something, and each
        /// is looked up exactly as written.
        /// </summary>
        public static string LicenseException_Something1 {
            get {
                return ResourceManager.GetString("LicenseException_Something1", resourceCulture);
            }
        }

        /// <summary>
        /// When resourceCulture is null, ResourceManager resolves these keys against the current UI
        /// culture of the calling thread.
        /// </summary>
        public static string PropertyExpirationDate {
            get {
                return ResourceManager.GetString("PropertyExpirationDate", resourceCulture);
            }
        }

        public static string PropertyIsActive {
            get {
                return ResourceManager.GetString("PropertyIsActive", resourceCulture);
            }
        }

        public static string PropertyIsTrial {
            get {
                return ResourceManager.GetString("PropertyIsTrial", resourceCulture);
            }
        }

        public static string PropertyHasNoData {
            get {
                return ResourceManager.GetString("PropertyHasNoData", resourceCulture);
            }
        }

        public static string PropertyFlags {
            get {
                return ResourceManager.GetString("PropertyFlags", resourceCulture);
            }
        }

        public static string PropertyIsTimeLimited {
            get {
                return ResourceManager.GetString("PropertyIsTimeLimited", resourceCulture);
            }
        }

        public static string PropertyDaysLeft {
            get {
                return ResourceManager.GetString("PropertyDaysLeft", resourceCulture);
            }
        }

        public static string PropertyEmail {
            get {
                return ResourceManager.GetString("PropertyEmail", resourceCulture);
            }
        }

        public static string PropertyProductKey {
            get {
                return ResourceManager.GetString("PropertyProductKey", resourceCulture);
            }
        }

        public static string PropertyDaysExpire {
            get {
                return ResourceManager.GetString("PropertyDaysExpire", resourceCulture);
            }
        }

        public static string PropertyIsPro {
            get {
                return ResourceManager.GetString("PropertyIsPro", resourceCulture);
            }
        }

        public static string PropertyIsWIP {
            get {
                return ResourceManager.GetString("PropertyIsWIP", resourceCulture);
            }
        }

        public static string Activated {
            get {
                return ResourceManager.GetString("Activated", resourceCulture);
            }
        }

        /// <summary>
        /// Like every other getter here, this one resolves its key against the culture in effect
        /// when the property is read.
        /// </summary>
        public static string Multithreading_Error_C {
            get {
                return ResourceManager.GetString("Multithreading_Error_C", resourceCulture);
            }
        }
    }
}
