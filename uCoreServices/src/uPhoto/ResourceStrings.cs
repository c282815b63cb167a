/*
 * Holds every user-visible text of the program as a static, settable string property with an
 * English default, grouped into nested static classes by screen or area. Because every property
 * has a public setter, assigning a new value changes the text for each later read anywhere in the
 * program, while text already placed on screen keeps what was read before. Nothing here loads,
 * checks or resets values, and CurrentLang and LanguageNames are plain state beside the strings.
 * TR adds no members and derives from ResourceStrings, so the nested classes and static properties
 * also resolve through that shorter name.
 */
namespace uPhoto
{
    /// <summary>
    /// The program's plain-named string resources (English), read as ResourceStrings.Area.Key (or TR.Area.Key).
    /// </summary>
    public class ResourceStrings
    {
        /// <summary>The language of the strings, as the language names of the program spell it.</summary>
        public static string CurrentLang { get; set; } = "english";

        /// <summary>Language code to display name.</summary>
        public static IDictionary<string, string> LanguageNames { get; } = new Dictionary<string, string>
        {
            { "en", "English" },
        };

        /// <summary>
        /// Texts of buttons, read as ResourceStrings.Buttons.Name. Each property is an independent
        /// static string: when the same word appears in another group, a value set here does not
        /// reach that other property, so a full change of language has to assign every group on its
        /// own.
        /// </summary>
        public static class Buttons
        {
            /// <summary>
            /// Static auto-property initializers run when the nested class is first initialized, so
            /// this English default is already in place on the very first read, even if no code has
            /// set a value yet.
            /// </summary>
            public static string Accounts { get; set; } = "Accounts";
            public static string Add { get; set; } = "Add";
            /// <summary>
            /// Same word as Add with three trailing dots; they are separate properties, so a value
            /// assigned to Add leaves this one unchanged.
            /// </summary>
            public static string Add___ { get; set; } = "Add...";
            public static string Appearance { get; set; } = "Appearance";
            public static string Apps { get; set; } = "Apps";
            public static string Authenticate { get; set; } = "Authenticate";
            public static string Cancel { get; set; } = "Cancel";
            public static string Change___ { get; set; } = "Change...";
            public static string Close { get; set; } = "Close";
            public static string Complete { get; set; } = "Complete";
            public static string Edit { get; set; } = "Edit";
            public static string Folders___ { get; set; } = "Folders...";
            public static string General { get; set; } = "General";
            public static string Import { get; set; } = "Import";
            public static string Language { get; set; } = "Language";
            public static string Ok { get; set; } = "Ok";
            public static string Remove { get; set; } = "Remove";
            public static string Save { get; set; } = "Save";
            public static string Search { get; set; } = "Search";
            public static string Viewer { get; set; } = "Viewer";
        }

        /// <summary>
        /// A group with a single member; like every other group it is a static class, so it is
        /// never instantiated and its one property lives for the whole run of the program.
        /// </summary>
        public static class Common
        {
            public static string CopyHere { get; set; } = "Copy here";
        }

        /// <summary>
        /// The Photos text recurs in MultiplePad, Thumbview and Tree as distinct properties. items
        /// is the only property here with a lower-case name and value.
        /// </summary>
        public static class Count
        {
            public static string Photos { get; set; } = "Photos";
            public static string items { get; set; } = "items";
        }

        /// <summary>
        /// Texts of the EXIF panel; the labels of single tags live in Tags below, and one more
        /// heading sits in ExifTagsPad, each group apart.
        /// </summary>
        public static class Exif
        {
            public static string Maker_Notes { get; set; } = "Maker Notes";
            public static string Show_More { get; set; } = "Show more";
        }

        public static class ExifTagsPad
        {
            public static string Exif_Tags { get; set; } = "Exif Tags";
        }

        /// <summary>
        /// Texts of face detection and confirmation. Three values, deleted, removed and unnamed,
        /// begin in lower case, unlike the rest of the group.
        /// </summary>
        public static class Faces
        {
            public static string Confirm_Additional_Faces { get; set; } = "Confirm Additional Faces";
            public static string Face_detection_complete { get; set; } = "Face detection complete";
            public static string Face_detection_pending { get; set; } = "Face detection pending";
            /// <summary>
            /// Contains the placeholder {0}; passed to String.Format with one argument, that
            /// argument replaces it. A replacement text for another language must keep the {0}, or
            /// the inserted value drops out of the result.
            /// </summary>
            public static string Not_0 { get; set; } = "Not {0}?";
            /// <summary>
            /// Resume and Suspend form a pair of action labels, each a separate property, so one
            /// can change without the other.
            /// </summary>
            public static string Resume { get; set; } = "Resume";
            public static string Right_Click_to_Confirm { get; set; } = "Right-click to confirm";
            public static string Suspend { get; set; } = "Suspend";
            public static string deleted { get; set; } = "deleted";
            /// <summary>
            /// Two placeholders: with String.Format, {0} takes the first argument and {1} the
            /// second, whatever their order in the text, so a translation may swap their places. An
            /// index above the number of arguments passed makes String.Format throw a
            /// FormatException.
            /// </summary>
            public static string may_be_in { get; set; } = "{0} may be in {1} photos";
            public static string removed { get; set; } = "removed";
            public static string unnamed { get; set; } = "unnamed";
        }

        /// <summary>
        /// Six labels for filtering by file type; nothing in this class lists or orders them, so
        /// any menu built from them sets its own order.
        /// </summary>
        public static class Filter
        {
            public static string All { get; set; } = "All";
            public static string Basic_formats { get; set; } = "Basic formats";
            public static string File_types { get; set; } = "File types";
            public static string Filter_By { get; set; } = "Filter By";
            public static string HEIC_formats { get; set; } = "HEIC formats";
            public static string RAW_formats { get; set; } = "RAW formats";
        }

        /// <summary>
        /// Assorted texts. Search and Remove here repeat Buttons.Search and Buttons.Remove word for
        /// word, yet each is its own property, so a new value set on one member of a pair does not
        /// reach the other.
        /// </summary>
        public static class General
        {
            public static string Search { get; set; } = "Search";
            public static string Add_Change_applications_list { get; set; } = "Add Change applications list";
            public static string Applications { get; set; } = "Applications";
            public static string Empty_Trash { get; set; } = "Empty Trash";
            public static string Folder { get; set; } = "Folder";
            public static string Help { get; set; } = "Help";
            public static string Hide_default_Windows_programs { get; set; } = "Hide default Windows programs";
            public static string Remove { get; set; } = "Remove";
            public static string untitled_event { get; set; } = "untitled event";
        }

        /// <summary>
        /// Names of holiday groups plus one Show label; the values are display texts only, and
        /// nothing in this class ties them to any date.
        /// </summary>
        public static class Holidays
        {
            public static string Christian { get; set; } = "Christian";
            public static string Halloween { get; set; } = "Halloween";
            public static string Hebrew { get; set; } = "Hebrew";
            public static string Miscelanous { get; set; } = "Miscelanous";
            public static string Show { get; set; } = "Show";
            public static string US_National { get; set; } = "US National";
            public static string Valentine { get; set; } = "Valentine";
        }

        /// <summary>
        /// Texts of the start page. Connect_a_camera_or_memory_card has the same value as
        /// frmMain.Connect_a_camera_or_memory; the two are stored apart and can differ if only one
        /// is set.
        /// </summary>
        public static class Home
        {
            public static string Connect_a_camera_or_memory_card { get; set; } = "Connect a camera or memory card";
            public static string Drag_photos_here { get; set; } = "Drag photos here";
            public static string Found_on_this_computer { get; set; } = "Found on this computer";
            /// <summary>
            /// The menu path is fixed text inside the value; it does not follow Menu.File or any
            /// other property if those change.
            /// </summary>
            public static string Go_to_File_Import_to_Library { get; set; } = "Go to File > Import to Library";
            public static string Import_Library { get; set; } = "Import Library";
            public static string Import_from_Calretec { get; set; } = "Import from Calretec";
            public static string Import_from_Picasa { get; set; } = "Import from Picasa";
            public static string Loading { get; set; } = "Loading";
            public static string Welcome { get; set; } = "Welcome";
            public static string Windows_Live_Photo_Gallery { get; set; } = "Windows Live Photo Gallery";
        }

        public static class ImageView
        {
            public static string File_is_corrupted { get; set; } = "File is corrupted";
            public static string No_File { get; set; } = "No File";
            /// <summary>
            /// Ends with a colon and no space, so any value written after it has to bring its own
            /// separator.
            /// </summary>
            public static string Video_duration { get; set; } = "Video duration:";
        }

        /// <summary>
        /// Texts of the import browser. Import_Selected repeats MCBrowser.Import_Selected as a
        /// separate property.
        /// </summary>
        public static class Import
        {
            /// <summary>
            /// A long sentence stored whole; a language change replaces the entire sentence, since
            /// nothing here builds it from parts.
            /// </summary>
            public static string Calretec_does_not_copy_photos { get; set; } = "Calretec does not copy photos from this location";
            public static string Desktop { get; set; } = "Desktop";
            public static string GoUp { get; set; } = "Go up";
            public static string Import_Selected { get; set; } = "Import Selected";
            public static string Stop_Import { get; set; } = "Stop Import";
            public static string There_are_no_files { get; set; } = "There are no files to import";
            public static string This_PC { get; set; } = "This PC";
            /// <summary>
            /// Lower case, unlike the other texts of this group.
            /// </summary>
            public static string no_images { get; set; } = "no images";
        }

        public static class ImportOptions
        {
            /// <summary>
            /// Differs from the next property only by the word not; the two are separate, so a
            /// translation has to set both to keep them consistent.
            /// </summary>
            public static string Files_will_be_copied_to_this_PC { get; set; } = "Files will be copied to this PC";
            public static string Files_will_not_be_copied_to_this_PC { get; set; } = "Files will not be copied to this PC";
            public static string Start_Import { get; set; } = "Start Import";
        }

        /// <summary>
        /// Two properties here share the words Date taken but differ in name and capitalisation; C#
        /// names are case-sensitive, so each is read by its exact spelling.
        /// </summary>
        public static class InfoPanel
        {
            public static string Add_a_caption { get; set; } = "Add a caption";
            public static string Add_a_description { get; set; } = "Add a description";
            public static string Date_taken { get; set; } = "Date taken";
            public static string Date_Taken_Format { get; set; } = "Date Taken Format";
        }

        /// <summary>
        /// Four texts: two name jobs and two are single-word state labels, each independent of the
        /// others.
        /// </summary>
        public static class Jobs
        {
            public static string Import_photos { get; set; } = "Import photos";
            public static string Next { get; set; } = "Next";
            public static string Rotate_photos { get; set; } = "Rotate photos";
            public static string Running { get; set; } = "Running";
        }

        /// <summary>
        /// Texts of the keyword panel, including two context-menu templates that each carry one {0}
        /// placeholder.
        /// </summary>
        public static class Keyword
        {
            public static string Add_a_keyword { get; set; } = "Add a keyword";
            /// <summary>
            /// The \" escapes put literal double quotes around {0}, so the inserted keyword appears
            /// quoted in the finished text.
            /// </summary>
            public static string ContextMenu_ChangeKeyword { get; set; } = "Change keyword \"{0}\"";
            public static string ContextMenu_DeleteKeyword { get; set; } = "Delete keyword \"{0}\"";
            public static string Keywords__Edit { get; set; } = "Keywords: Edit";
            public static string Keywords__Search { get; set; } = "Keywords: Search";
            public static string New_keywords { get; set; } = "New keywords";
            public static string Select_photos_to_apply { get; set; } = "Select photos to apply";
            /// <summary>
            /// This hint and the next differ only by the Up/Down part; they are separate, so either
            /// can change alone.
            /// </summary>
            public static string Shift_click { get; set; } = "Shift+click to select several keywords";
            public static string Shift_click_Up_Down { get; set; } = "Shift+click, Up/Down to select several keywords";
            public static string TypeNewKeywordsHere___ { get; set; } = "TypeNewKeywordsHere...";
        }

        /// <summary>
        /// Texts of library loading; three of them carry placeholders for values filled in where
        /// they are read.
        /// </summary>
        public static class Library
        {
            public static string DatabaseUnavailableMessage { get; set; } = "The library database at {0} is unavailable.";
            public static string DatabaseUnavailableTitle { get; set; } = "Library database unavailable";
            /// <summary>
            /// Two placeholders, {0} then {1}; their indices map to arguments as described for
            /// Faces.may_be_in.
            /// </summary>
            public static string LoadFailedMessage { get; set; } = "The library at {0} could not be loaded: {1}";
            public static string LoadFailedTitle { get; set; } = "Library load failed";
            /// <summary>
            /// Ends with three dots after the {0} placeholder, so the filled-in value sits just
            /// before them.
            /// </summary>
            public static string LoadingLibrary { get; set; } = "Loading library from {0}...";
            public static string Retry { get; set; } = "Retry";
        }

        /// <summary>
        /// Import_0_Photos carries a {0} placeholder, and is_imported_already and
        /// are_imported_already are a singular and plural pair that start in lower case, leaving
        /// the choice of form to the code that reads them.
        /// </summary>
        public static class MCBrowser
        {
            public static string Add_event_name { get; set; } = "Add event name";
            public static string All_Photos { get; set; } = "All Photos";
            public static string Hide_already_imported { get; set; } = "Hide already imported";
            public static string Import_0_Photos { get; set; } = "Import {0} photos";
            public static string Import_Selected { get; set; } = "Import Selected";
            public static string New_Photos { get; set; } = "New Photos";
            public static string Searching_photos { get; set; } = "Searching photos...";
            public static string There_are_no_new_photos { get; set; } = "There are no new photos";
            public static string are_imported_already { get; set; } = "are imported already";
            public static string is_imported_already { get; set; } = "is imported already";
        }

        /// <summary>
        /// Menu captions; Edit and Help repeat texts of Buttons, General and Toolbar as separate
        /// properties.
        /// </summary>
        public static class Menu
        {
            public static string Edit { get; set; } = "Edit";
            public static string File { get; set; } = "File";
            public static string Help { get; set; } = "Help";
            public static string Report_a_problem { get; set; } = "Report a problem";
            public static string Select_all { get; set; } = "Select all";
            public static string Select_none { get; set; } = "Select none";
            public static string Settings { get; set; } = "Settings";
            public static string View { get; set; } = "View";
        }

        /// <summary>
        /// Five plural headings; Albums and Events also appear in Tree, as separate properties, in
        /// the same or a different casing.
        /// </summary>
        public static class MultiplePad
        {
            public static string Albums { get; set; } = "Albums";
            public static string Events { get; set; } = "Events";
            public static string Movies { get; set; } = "Movies";
            public static string Persons { get; set; } = "Persons";
            public static string Photos { get; set; } = "Photos";
        }

        /// <summary>
        /// Two title and message pairs; each message is a full sentence ending with a full stop,
        /// unlike the titles.
        /// </summary>
        public static class NavigationBar
        {
            public static string High_CPU_Usage { get; set; } = "High CPU Usage";
            public static string High_CPU_Usage_Message { get; set; } = "Background jobs are paused while the CPU usage is high.";
            public static string Insiders_build { get; set; } = "Insiders build";
            public static string Insiders_build_Message { get; set; } = "This is a preview build for insiders.";
        }

        /// <summary>
        /// Texts of the places view; four of them come as with and without pairs for GPS tags and
        /// IPTC data, each half a separate property.
        /// </summary>
        public static class Places
        {
            public static string Add_a_Location { get; set; } = "Add a Location";
            public static string Map_services_unavailable { get; set; } = "Map services unavailable";
            public static string Multiple_locations { get; set; } = "Multiple locations";
            public static string Photos_in_the_Library { get; set; } = "Photos in the Library";
            public static string Photos_with_GPS_tag { get; set; } = "Photos with GPS tag";
            public static string Photos_with_IPTC_data { get; set; } = "Photos with IPTC data";
            public static string Photos_without_GPS_tag { get; set; } = "Photos without GPS tag";
            public static string Photos_without_IPTC_data { get; set; } = "Photos without IPTC data";
            public static string View_All { get; set; } = "View All";
        }

        public static class Protected
        {
            public static string Add_safe { get; set; } = "Add safe";
            /// <summary>
            /// Close_safe and Open_safe are opposite commands stored apart, so one can change
            /// without the other.
            /// </summary>
            public static string Close_safe { get; set; } = "Close safe";
            public static string Open_safe { get; set; } = "Open safe";
            /// <summary>
            /// A label text only; it holds no password value.
            /// </summary>
            public static string Password { get; set; } = "Password";
            public static string Safe_name { get; set; } = "Safe name";
            public static string Wrong_password { get; set; } = "Wrong password: the safe stays closed.";
        }

        /// <summary>
        /// Texts of the settings window, the longest group. Accounts and Faces repeat values found
        /// in Buttons and Tree as separate properties.
        /// </summary>
        public static class Settings
        {
            public static string Accounts { get; set; } = "Accounts";
            public static string Animation_effect { get; set; } = "Animation effect";
            public static string Backdrop_Acrylic { get; set; } = "Backdrop Acrylic";
            public static string Backdrop_Mica { get; set; } = "Backdrop Mica";
            public static string Backdrop_Solid { get; set; } = "Backdrop Solid";
            public static string Check_for_new_photos_in_known_folders { get; set; } = "Check for new photos in known folders";
            public static string Copy_already_copied_files { get; set; } = "Copy already copied files";
            public static string Copy_photos_from_network_shares { get; set; } = "Copy photos from network shares";
            public static string Do_full_decode { get; set; } = "Do a full decode of RAW files";
            public static string Faces { get; set; } = "Faces";
            public static string HDR_and_Portrait_badges { get; set; } = "HDR and Portrait badges";
            /// <summary>
            /// The number 100 is part of the fixed text; nothing in this class ties it to any
            /// numeric limit, so the text does not follow a change of such a limit.
            /// </summary>
            public static string Height_or_width_is_less_than_100px { get; set; } = "Height or width is less than 100px";
            public static string Import__ { get; set; } = "Import:";
            public static string Languages { get; set; } = "Languages";
            /// <summary>
            /// A heading followed by two option texts; the three are independent properties.
            /// </summary>
            public static string Mouse_wheel_in_single_photo_view { get; set; } = "Mouse wheel in single photo view";
            public static string Mouse_wheel_navigates_photos { get; set; } = "Mouse wheel navigates photos";
            public static string Mouse_wheel_zooms_photo { get; set; } = "Mouse wheel zooms photo";
            public static string Restart_Calretec_to_changes { get; set; } = "Restart Calretec to apply the changes";
            public static string Select_Calretec_Language { get; set; } = "Select Calretec Language";
            public static string Select_an_account_on_the_left_to_manage { get; set; } = "Select an account on the left to manage";
            public static string Show_WEB_section { get; set; } = "Show WEB section";
            public static string Show_badges_over_thumbnails { get; set; } = "Show badges over thumbnails";
            public static string Show_duplicates_if_exists { get; set; } = "Show duplicates if exists";
            public static string Show_item_counts { get; set; } = "Show item counts";
            public static string Skip_small_images_during_import { get; set; } = "Skip small images during import";
            public static string Sources { get; set; } = "Sources";
            public static string Start_facial { get; set; } = "Start facial recognition automatically";
            public static string Tracking__ { get; set; } = "Tracking:";
            /// <summary>
            /// This option and the heading When_displaying_a_RAW are separate properties; the
            /// heading's colon is part of its value.
            /// </summary>
            public static string Use_embedded_preview_if { get; set; } = "Use the embedded preview if the RAW file has one";
            public static string When_displaying_a_RAW { get; set; } = "When displaying a RAW file:";
            public static string Window_backdrop { get; set; } = "Window backdrop";
            public static string Write_a_person_name { get; set; } = "Write a person name to the keywords of the photo";
            public static string You_must_paste_the_verifier_code { get; set; } = "You must paste the verifier code shown after sign-in";
            /// <summary>
            /// C# does not allow a member to share the name of its enclosing type, so this property
            /// inside class Settings cannot be called Settings.
            /// </summary>
            public static string _Settings { get; set; } = "Settings";
        }

        /// <summary>
        /// Texts of sharing and upload. Pending and Pending_upload are separate values, the second
        /// being the longer form.
        /// </summary>
        public static class SharePhotos
        {
            public static string Cancel_Upload { get; set; } = "Cancel Upload";
            public static string Open_Photos { get; set; } = "Open Photos";
            public static string Open_Photostream { get; set; } = "Open Photostream";
            public static string Pending { get; set; } = "Pending";
            public static string Pending_upload { get; set; } = "Pending upload";
            public static string Print { get; set; } = "Print";
            public static string Retry_Upload { get; set; } = "Retry Upload";
            public static string Select_share_target { get; set; } = "Select share target";
            /// <summary>
            /// A whole sentence, including its outcome after the colon, so a translation replaces
            /// it as one unit.
            /// </summary>
            public static string Not_connected { get; set; } = "No account of this web album service is connected: nothing was sent.";
            public static string Send_by_email { get; set; } = "Send by email";
            public static string Set_as_wallpaper { get; set; } = "Set as wallpaper";
            /// <summary>
            /// Pending, Uploading and Uploaded form a set of state words; each is a separate
            /// property, so changing one leaves the others as they are.
            /// </summary>
            public static string Uploaded { get; set; } = "Uploaded";
            public static string Uploading { get; set; } = "Uploading";
        }

        /// <summary>
        /// Texts of smart album rules: flags and sources, rating choices, the condition attributes
        /// and operations, and the units of time and distance.
        /// </summary>
        public static class SmartAlbums
        {
            public static string Any { get; set; } = "Any";
            public static string Duplicated { get; set; } = "Duplicated";
            public static string Edited { get; set; } = "Edited";
            public static string Favorite { get; set; } = "Favorite";
            public static string Flagged { get; set; } = "Flagged";
            public static string Flickr { get; set; } = "Flickr";
            public static string GPS_tagged { get; set; } = "GPS tagged";
            public static string Google { get; set; } = "Google";
            public static string HDR { get; set; } = "HDR";
            /// <summary>
            /// Distance units as plain words; no conversion factor or abbreviation is attached to
            /// them.
            /// </summary>
            public static string Kilometers { get; set; } = "Kilometers";
            public static string Miles { get; set; } = "Miles";
            public static string Movie { get; set; } = "Movie";
            public static string No_rating { get; set; } = "No rating";
            public static string None { get; set; } = "None";
            public static string Panorama { get; set; } = "Panorama";
            public static string Portrait { get; set; } = "Portrait";
            /// <summary>
            /// Rating_1 has its own singular wording and the others up to Rating_4 use the plural,
            /// each as fixed text rather than a formatted count.
            /// </summary>
            public static string Rating_1 { get; set; } = "1 star";
            public static string Rating_2 { get; set; } = "2 stars";
            public static string Rating_3 { get; set; } = "3 stars";
            public static string Rating_4 { get; set; } = "4 stars";
            /// <summary>
            /// Movie and Video are two distinct texts in this group, each read by its own name.
            /// </summary>
            public static string Video { get; set; } = "Video";
            // The attributes and operations of a condition, named as SAAttribute and SAOperation name them.
            public static string Album { get; set; } = "Album";
            public static string AnyText { get; set; } = "Any text";
            public static string Description { get; set; } = "Description";
            public static string Date { get; set; } = "Date";
            public static string DateAdded { get; set; } = "Date added";
            public static string Event { get; set; } = "Event";
            public static string Filename { get; set; } = "File name";
            public static string Face { get; set; } = "Face";
            public static string Keyword { get; set; } = "Keyword";
            public static string Rating { get; set; } = "Rating";
            public static string Photo { get; set; } = "Photo";
            public static string Title { get; set; } = "Title";
            public static string CameraModel { get; set; } = "Camera model";
            public static string FileFormat { get; set; } = "File format";
            public static string MediaType { get; set; } = "Media type";
            public static string SharedIn { get; set; } = "Shared in";
            public static string FilePath { get; set; } = "File path";
            public static string Aperture { get; set; } = "Aperture";
            public static string Flash { get; set; } = "Flash";
            public static string FocalLength { get; set; } = "Focal length";
            public static string ISO { get; set; } = "ISO";
            public static string Lens { get; set; } = "Lens";
            public static string ShutterSpeed { get; set; } = "Shutter speed";
            public static string Place { get; set; } = "Place";
            /// <summary>
            /// The operations are plain texts; nothing here makes each one pair with a particular
            /// attribute, so that pairing lies with the code that reads them.
            /// </summary>
            public static string Is { get; set; } = "is";
            public static string IsNot { get; set; } = "is not";
            public static string Contains { get; set; } = "contains";
            public static string DoesNotContain { get; set; } = "does not contain";
            public static string StartsWith { get; set; } = "starts with";
            public static string EndsWith { get; set; } = "ends with";
            public static string GreaterThan { get; set; } = "is greater than";
            public static string LessThan { get; set; } = "is less than";
            public static string IsEmpty { get; set; } = "is empty";
            /// <summary>
            /// IsAfter and IsBefore are worded apart from GreaterThan and LessThan; each is its own
            /// property.
            /// </summary>
            public static string IsAfter { get; set; } = "is after";
            public static string IsBefore { get; set; } = "is before";
            public static string IsInTheLast { get; set; } = "is in the last";
            public static string IsInTheRange { get; set; } = "is in the range";
            /// <summary>
            /// Fired and Not_fired are a pair of opposite values, each its own property.
            /// </summary>
            public static string Fired { get; set; } = "Fired";
            public static string Not_fired { get; set; } = "Not fired";
            public static string Match_all_conditions { get; set; } = "Match all conditions";
            /// <summary>
            /// Singular and plural units are separate properties, so code that shows a count picks
            /// the form; a language with more than two plural forms has no further slot here.
            /// </summary>
            public static string day { get; set; } = "day";
            public static string days { get; set; } = "days";
            public static string month { get; set; } = "month";
            public static string months { get; set; } = "months";
            public static string week { get; set; } = "week";
            public static string weeks { get; set; } = "weeks";
            public static string year { get; set; } = "year";
            public static string years { get; set; } = "years";
        }

        /// <summary>
        /// Texts of the thumbnail view.
        /// </summary>
        public static class Thumbview
        {
            public static string All_items { get; set; } = "All items";
            public static string Edited { get; set; } = "Edited";
            /// <summary>
            /// Flat and Flat_short hold the same value, as do Nested and Nested_short; because they
            /// are separate, each short form can take a shorter translation without touching the
            /// long one.
            /// </summary>
            public static string Flat { get; set; } = "Flat";
            public static string Flat_short { get; set; } = "Flat";
            public static string Nested { get; set; } = "Nested";
            public static string Nested_short { get; set; } = "Nested";
            public static string Photos { get; set; } = "Photos";
            public static string Videos { get; set; } = "Videos";
            /// <summary>
            /// Lower-case unit abbreviations for durations.
            /// </summary>
            public static string min { get; set; } = "min";
            public static string sec { get; set; } = "sec";
        }

        /// <summary>
        /// Four toolbar captions; the Toolbar_ texts in Tooltips are separate properties even where
        /// words match, such as Edit.
        /// </summary>
        public static class Toolbar
        {
            public static string Delete { get; set; } = "Delete";
            public static string Edit { get; set; } = "Edit";
            public static string Restore { get; set; } = "Restore";
            public static string Slideshow { get; set; } = "Slideshow";
        }

        /// <summary>
        /// Tooltip texts, the Toolbar_ entries among them; Toolbar_Edit repeats Toolbar.Edit and
        /// Menu.Edit in value but not in storage.
        /// </summary>
        public static class Tooltips
        {
            public static string Add_new_item_to_the_Library { get; set; } = "Add new item to the Library";
            public static string Filmstrip { get; set; } = "Filmstrip";
            public static string Fullscreen_DualScreenOn { get; set; } = "Full screen on the second display";
            public static string Next_Photo { get; set; } = "Next Photo";
            public static string Play_Slideshow { get; set; } = "Play Slideshow";
            public static string Prev_Photo { get; set; } = "Prev Photo";
            public static string Show_Hide_Collection { get; set; } = "Show/Hide Collection";
            public static string Show_Hide_Keywords_Panel { get; set; } = "Show/Hide Keywords Panel";
            public static string Show_Hide_Properties_Panel { get; set; } = "Show/Hide Properties Panel";
            public static string Toolbar_Adjust { get; set; } = "Adjust";
            public static string Toolbar_Cover { get; set; } = "Cover";
            public static string Toolbar_Edit { get; set; } = "Edit";
            public static string Toolbar_Email { get; set; } = "Email";
            public static string Toolbar_Favorite { get; set; } = "Favorite";
            public static string Toolbar_FavoriteDrop { get; set; } = "Favorite Drop";
            public static string Toolbar_Find { get; set; } = "Find";
            public static string Toolbar_Flag { get; set; } = "Flag";
            public static string Toolbar_FlagDrop { get; set; } = "Flag Drop";
            public static string Toolbar_Flickr { get; set; } = "Flickr";
            public static string Toolbar_FlickrSync { get; set; } = "Flickr Sync";
            public static string Toolbar_Google { get; set; } = "Google";
            public static string Toolbar_GoogleSync { get; set; } = "Google Sync";
            public static string Toolbar_Merge { get; set; } = "Merge";
            public static string Toolbar_MergeAlbums { get; set; } = "Merge Albums";
            public static string Toolbar_Print { get; set; } = "Print";
            public static string Toolbar_Protect { get; set; } = "Protect";
            public static string Toolbar_Share { get; set; } = "Share";
            public static string Toolbar_Trash { get; set; } = "Trash";
            public static string Toolbar_TrashRemove { get; set; } = "Trash Remove";
            public static string Toolbar_TrashRestore { get; set; } = "Trash Restore";
            public static string Toolbar_Unprotect { get; set; } = "Unprotect";
            public static string Toolbar_Wallpaper { get; set; } = "Wallpaper";
            /// <summary>
            /// Zoom_Actual and Zoom_ToFit carry plain labels; nothing here ties them to zoom
            /// levels.
            /// </summary>
            public static string Zoom_Actual { get; set; } = "Actual size";
            public static string Zoom_ToFit { get; set; } = "Zoom to fit";
        }

        /// <summary>
        /// Texts of the sidebar tree. ALBUMS, FOLDERS and LIBRARY are stored in capitals, so they
        /// read that way, with no case change applied in this class.
        /// </summary>
        public static class Tree
        {
            public static string Months { get; set; } = "Months";
            public static string Years { get; set; } = "Years";
            public static string SmugMug { get; set; } = "SmugMug";
            public static string ALBUMS { get; set; } = "ALBUMS";
            public static string ByName { get; set; } = "By name";
            public static string DragAddToAlbum { get; set; } = "Add to album";
            public static string DragCreateAlbum { get; set; } = "Create album";
            public static string FOLDERS { get; set; } = "FOLDERS";
            public static string Faces { get; set; } = "Faces";
            public static string Favorites { get; set; } = "Favorites";
            public static string Flat_list { get; set; } = "Flat list";
            public static string Flickr { get; set; } = "Flickr";
            public static string Folder_covers { get; set; } = "Folder covers";
            public static string Folders_layout { get; set; } = "Folders layout";
            public static string Google { get; set; } = "Google";
            public static string Holidays { get; set; } = "Holidays";
            public static string LIBRARY { get; set; } = "LIBRARY";
            /// <summary>
            /// The three cover sizes and No_covers are four independent option labels next to the
            /// Folder_covers heading.
            /// </summary>
            public static string Large_covers { get; set; } = "Large covers";
            public static string My_albums { get; set; } = "My albums";
            public static string Nested_folders { get; set; } = "Nested folders";
            public static string Newest { get; set; } = "Newest";
            public static string No_covers { get; set; } = "No covers";
            public static string Oldest { get; set; } = "Oldest";
            public static string People { get; set; } = "People";
            public static string Photos { get; set; } = "Photos";
            public static string RecentChanged { get; set; } = "Recently changed";
            public static string Show_Media_Types { get; set; } = "Show Media Types";
            public static string Show_Timeline { get; set; } = "Show Timeline";
            public static string Small_covers { get; set; } = "Small covers";
            public static string Sort { get; set; } = "Sort";
            public static string Events { get; set; } = "Events";
            public static string Places { get; set; } = "Places";
            public static string Duplicates { get; set; } = "Duplicates";
            /// <summary>
            /// Tree.Trash and Tooltips.Toolbar_Trash hold the same word in separate properties.
            /// </summary>
            public static string Trash { get; set; } = "Trash";
            public static string Protected { get; set; } = "Protected";
            /// <summary>
            /// New_album, New_folder, New_smart_album and New_live_album begin alike but share no
            /// stored part; each is a whole string.
            /// </summary>
            public static string New_album { get; set; } = "New album";
            public static string New_folder { get; set; } = "New folder";
            public static string New_smart_album { get; set; } = "New smart album";
            public static string New_live_album { get; set; } = "New live album";
            public static string Add_photos { get; set; } = "Add photos";
            public static string Edit_smart_album { get; set; } = "Edit smart album";
            public static string Refresh_album { get; set; } = "Refresh album";
            public static string Rename { get; set; } = "Rename";
            public static string Open_in_Explorer { get; set; } = "Open in Explorer";
            public static string Import_folder { get; set; } = "Import folder";
        }

        /// <summary>
        /// The title of the export form, in a group of its own.
        /// </summary>
        public static class frmExportPhotos
        {
            public static string Export_photos { get; set; } = "Export photos";
        }

        /// <summary>
        /// Texts of the library management form; its ten properties cover location, size and
        /// clean-up commands.
        /// </summary>
        public static class frmLibraryManage
        {
            public static string Clear_library { get; set; } = "Clear library";
            public static string Copy_library___ { get; set; } = "Copy library...";
            public static string Forget_not_existing_thumbnails { get; set; } = "Forget not existing thumbnails";
            public static string Library_location { get; set; } = "Library location";
            public static string Library_size { get; set; } = "Library size";
            public static string Local_photos_store { get; set; } = "Local photos store";
            public static string Manage_library { get; set; } = "Manage library";
            public static string Registered_account { get; set; } = "Registered account";
            public static string Remove_all_empty_Events_and_Albums { get; set; } = "Remove all empty Events and Albums";
            public static string Scan_all_images_for_changes { get; set; } = "Scan all images for changes";
        }

        /// <summary>
        /// Texts of the main form, among them rotation, flip, wallpaper and trash choices.
        /// </summary>
        public static class frmMain
        {
            public static string Back { get; set; } = "Back";
            public static string Connect_a_camera_or_memory { get; set; } = "Connect a camera or memory card";
            /// <summary>
            /// Only a horizontal flip has a text here, next to the two rotation directions.
            /// </summary>
            public static string Flip_Horizontal { get; set; } = "Flip Horizontal";
            public static string Rotate_Clockwise { get; set; } = "Rotate Clockwise";
            public static string Rotate_Counterclockwise { get; set; } = "Rotate Counterclockwise";
            public static string To_get_started_with_Calretec { get; set; } = "To get started with Calretec, import your photos";
            /// <summary>
            /// Trash_1 to Trash_4 are four independent texts; the numbers in their names set no
            /// order that this class enforces, and Trash_2 has the same value as Buttons.Cancel.
            /// </summary>
            public static string Trash_1 { get; set; } = "Move to trash";
            public static string Trash_2 { get; set; } = "Cancel";
            public static string Trash_3 { get; set; } = "Remove from albums only";
            public static string Trash_4 { get; set; } = "Move files to the trash too";
            /// <summary>
            /// Fill In and Fill Out are the two wallpaper labels; each is complete on its own.
            /// </summary>
            public static string Wallpaper_Fill_In { get; set; } = "Wallpaper Fill In";
            public static string Wallpaper_Fill_Out { get; set; } = "Wallpaper Fill Out";
        }

        public static class frmMigration
        {
            public static string Learn_more { get; set; } = "Learn more";
        }

        public static class Duplicates
        {
            /// <summary>
            /// Each \n escape is a newline, so the value spans four lines that break where the
            /// escapes stand, with no newline at the end.
            /// </summary>
            public static string Banner { get; set; } = "These photos are duplicates.\nThey have the same content.\nKeep one copy\nand move the others to the trash.";
        }

        /// <summary>Labels of the EXIF tags (ExifTagTable of GraphicProcessor).</summary>
        public static class Tags
        {
            /// <summary>
            /// Labels of EXIF tags, one property per tag; most values are the property names split
            /// into words, with exceptions such as FNumber, DateTime and FlashpixVersion.
            /// </summary>
            public static string ImageWidth { get; set; } = "Image width";
            public static string ImageHeight { get; set; } = "Image height";
            public static string StripOffsets { get; set; } = "Strip offsets";
            public static string RowsPerStrip { get; set; } = "Rows per strip";
            public static string StripByteCounts { get; set; } = "Strip byte counts";
            public static string PixelXDimension { get; set; } = "Pixel X dimension";
            public static string PixelYDimension { get; set; } = "Pixel Y dimension";
            public static string BitsPerSample { get; set; } = "Bits per sample";
            public static string Compression { get; set; } = "Compression";
            public static string PhotometricInterpretation { get; set; } = "Photometric interpretation";
            public static string Orientation { get; set; } = "Orientation";
            public static string SamplesPerPixel { get; set; } = "Samples per pixel";
            public static string PlanarConfiguration { get; set; } = "Planar configuration";
            public static string YCbCrSubSampling { get; set; } = "YCbCr subsampling";
            public static string YCbCrPositioning { get; set; } = "YCbCr positioning";
            public static string ResolutionUnit { get; set; } = "Resolution unit";
            public static string TransferFunction { get; set; } = "Transfer function";
            public static string ColorSpace { get; set; } = "Color space";
            public static string ExposureProgram { get; set; } = "Exposure program";
            public static string ISOSpeedRatings { get; set; } = "ISO speed ratings";
            public static string MeteringMode { get; set; } = "Metering mode";
            public static string LightSource { get; set; } = "Light source";
            public static string Flash { get; set; } = "Flash";
            public static string SubjectArea { get; set; } = "Subject area";
            public static string FocalPlaneResolutionUnit { get; set; } = "Focal plane resolution unit";
            public static string SubjectLocation { get; set; } = "Subject location";
            public static string SensingMethod { get; set; } = "Sensing method";
            public static string CustomRendered { get; set; } = "Custom rendered";
            public static string ExposureMode { get; set; } = "Exposure mode";
            public static string WhiteBalance { get; set; } = "White balance";
            public static string FocalLengthIn35mmFilm { get; set; } = "Focal length in 35 mm film";
            public static string SceneCaptureType { get; set; } = "Scene capture type";
            public static string Contrast { get; set; } = "Contrast";
            public static string Saturation { get; set; } = "Saturation";
            public static string Sharpness { get; set; } = "Sharpness";
            public static string SubjectDistanceRange { get; set; } = "Subject distance range";
            public static string ShutterSpeedValue { get; set; } = "Shutter speed value";
            public static string BrightnessValue { get; set; } = "Brightness value";
            public static string ExposureBiasValue { get; set; } = "Exposure bias value";
            public static string JPEGInterchangeFormat { get; set; } = "JPEG interchange format";
            public static string JPEGInterchangeFormatLength { get; set; } = "JPEG interchange format length";
            public static string XResolution { get; set; } = "X resolution";
            public static string YResolution { get; set; } = "Y resolution";
            public static string WhitePoint { get; set; } = "White point";
            public static string PrimaryChromaticities { get; set; } = "Primary chromaticities";
            public static string YCbCrCoefficients { get; set; } = "YCbCr coefficients";
            public static string ReferenceBlackWhite { get; set; } = "Reference black white";
            public static string CompressedBitsPerPixel { get; set; } = "Compressed bits per pixel";
            public static string ExposureTime { get; set; } = "Exposure time";
            public static string FNumber { get; set; } = "F-number";
            public static string ApertureValue { get; set; } = "Aperture value";
            public static string MaxApertureValue { get; set; } = "Max aperture value";
            public static string SubjectDistance { get; set; } = "Subject distance";
            public static string FocalLength { get; set; } = "Focal length";
            public static string FlashEnergy { get; set; } = "Flash energy";
            public static string FocalPlaneXResolution { get; set; } = "Focal plane X resolution";
            public static string FocalPlaneYResolution { get; set; } = "Focal plane Y resolution";
            public static string ExposureIndex { get; set; } = "Exposure index";
            public static string DigitalZoomRatio { get; set; } = "Digital zoom ratio";
            public static string GainControl { get; set; } = "Gain control";
            /// <summary>
            /// Inside Tags, the unqualified name DateTime now means this string property, not
            /// System.DateTime; any code added to this class that needs the date type must write
            /// System.DateTime.
            /// </summary>
            public static string DateTime { get; set; } = "Date and time";
            public static string ImageDescription { get; set; } = "Image description";
            public static string Make { get; set; } = "Make";
            public static string Model { get; set; } = "Model";
            public static string Software { get; set; } = "Software";
            public static string Artist { get; set; } = "Artist";
            public static string Copyright { get; set; } = "Copyright";
            public static string RelatedSoundFile { get; set; } = "Related sound file";
            /// <summary>
            /// The original and digitized variants differ only by the text in parentheses.
            /// </summary>
            public static string DateTimeOriginal { get; set; } = "Date and time (original)";
            public static string DateTimeDigitized { get; set; } = "Date and time (digitized)";
            public static string SubSecTime { get; set; } = "Subseconds";
            public static string SubSecTimeOriginal { get; set; } = "Subseconds (original)";
            public static string SubSecTimeDigitized { get; set; } = "Subseconds (digitized)";
            public static string ImageUniqueID { get; set; } = "Image unique ID";
            public static string SpectralSensitivity { get; set; } = "Spectral sensitivity";
            /// <summary>
            /// Abbreviated tags such as OECF and CFA pattern keep their capitals in the value.
            /// </summary>
            public static string OECF { get; set; } = "OECF";
            public static string SpatialFrequencyResponse { get; set; } = "Spatial frequency response";
            public static string FileSource { get; set; } = "File source";
            public static string SceneType { get; set; } = "Scene type";
            public static string CFAPattern { get; set; } = "CFA pattern";
            public static string DeviceSettingDescription { get; set; } = "Device setting description";
            /// <summary>
            /// Version labels hold only the words; the version number itself is not part of these
            /// texts.
            /// </summary>
            public static string ExifVersion { get; set; } = "Exif version";
            public static string FlashpixVersion { get; set; } = "FlashPix version";
            public static string ComponentsConfiguration { get; set; } = "Components configuration";
            public static string MakerNote { get; set; } = "Maker note";
            public static string UserComment { get; set; } = "User comment";
            public static string LensManufactor { get; set; } = "Lens manufacturer";
            public static string LensModel { get; set; } = "Lens model";
            /// <summary>
            /// Same text as SmartAlbums.Rating, yet a separate property.
            /// </summary>
            public static string Rating { get; set; } = "Rating";
        }
    }

    /// <summary>The same strings under their short name.</summary>
    public sealed class TR : ResourceStrings
    {
    }
}
