/*
 * Holds editable descriptive metadata for an image alongside the values first read from it.
 * SetDefaults parses EXIF and XMP from a BitmapMetadata and stores the read values in the
 * capitalized underscore fields, raising no change notifications for them. Each public string
 * property has its own lowercase backing field. OnResetCore copies the read values into the
 * properties by reflection, and IsDefault compares the two the same way. The pairing is by name
 * alone: a property takes part in reset and comparison only when a non-public field named "_" plus
 * its exact name exists.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

using Newtonsoft.Json;

using Calretec.Imaging;
using Calretec.Imaging.Xmp;
using Calretec.Imaging.Xmp.Schemas;

namespace Calretec.Engine.Models
{
    public class MetadataSettings : SettingsBase
    {
        // Values read from the image; looked up by name as "_" + property name.
        private string? _Creator;
        private string? _CreatorJobTitle;
        private string? _CreatorAddress;
        private string? _CreatorCity;
        private string? _CreatorRegion;
        private string? _CreatorPostalCode;
        private string? _CreatorCountry;
        private string? _CreatorPhone;
        private string? _CreatorEmail;
        private string? _CreatorWebsite;
        private string? _Headline;
        private string? _Description;
        private string? _Keywords;
        private string? _LocationCreatedWorldRegion;
        private string? _LocationCreatedCountry;
        private string? _LocationCreatedCountryCode;
        private string? _LocationCreatedRegion;
        private string? _LocationCreatedCity;
        private string? _LocationCreatedSublocation;
        private string? _Title;
        private string? _JobIdentifier;
        private string? _Instructions;
        private string? _Credit;
        private string? _Source;
        private string? _CopyrightNotice;
        private string? _RightsUsageTerms;

        private Calretec.Imaging.EXIF? _exif;

        /// <summary>
        /// Current, editable values behind the public properties. GetField without IgnoreCase
        /// matches case-sensitively, so "_" + "Creator" finds _Creator and never these lowercase
        /// fields.
        /// </summary>
        private string? _creator;
        private string? _creatorJobTitle;
        private string? _creatorAddress;
        private string? _creatorCity;
        private string? _creatorRegion;
        private string? _creatorPostalCode;
        private string? _creatorCountry;
        private string? _creatorPhone;
        private string? _creatorEmail;
        private string? _creatorWebsite;

        private string? _headline;
        private string? _description;
        private string? _keywords;

        private string? _locationCreatedWorldRegion;
        private string? _locationCreatedCountry;
        private string? _locationCreatedCountryCode;
        private string? _locationCreatedRegion;
        private string? _locationCreatedCity;
        private string? _locationCreatedSublocation;

        private string? _title;
        private string? _jobIdentifier;
        private string? _instructions;
        private string? _credit;
        private string? _source;
        private string? _copyrightNotice;
        private string? _rightsUsageTerms;

        public MetadataSettings() { }


        /// <summary>
        /// Not written by the JSON serializer; SetDefaults rebuilds it from the image. Its name
        /// maps to "_EXIF", and no field has that name (the backing field is _exif), so reset and
        /// IsDefault skip it.
        /// </summary>
        [JsonIgnore]
        public Calretec.Imaging.EXIF? EXIF
        {
            get => _exif;
            set => SetAndRaisePropertyChanged(ref _exif, value);
        }

        /// <summary>
        /// Fills only the read-value fields; the public properties keep their current values until
        /// OnResetCore copies these across, so the image's values become visible only after a reset
        /// following this call.
        /// </summary>
        public void SetDefaults(BitmapMetadata metadata)
        {
            // Goes through the property setter and SetAndRaisePropertyChanged, unlike the plain
            // field assignments below.
            EXIF = new(metadata);

            XMP xmp = new();
            Calretec.Imaging.Xmp.EXIF xmpEXIF = new();
            Calretec.Imaging.Xmp.IPTC xmpIPTC = new();

            xmp.Read(metadata);
            xmpEXIF.Read(metadata);
            xmpIPTC.Read(metadata);

            // Only the first creator is kept; an absent or empty creator list gives null.
            _Creator = xmp.dc.Creator?.Count > 0 ? xmp.dc.Creator[0].Value : null;
            // The contact fields are set only when contact info is present as
            // XmpContactInfoDetails; otherwise they keep whatever an earlier call stored.
            if (xmp.Iptc4xmpCore.CreatorContactInfo is XmpContactInfoDetails ccid)
            {
                _CreatorAddress = ccid.Address?.Value;
                _CreatorCity = ccid.City?.Value;
                _CreatorRegion = ccid.StateProvince?.Value;
                _CreatorPostalCode = ccid.PostalCode?.Value;
                _CreatorCountry = ccid.Country?.Value;
                _CreatorPhone = ccid.Phones?.Value;
                _CreatorEmail = ccid.Emails?.Value;
                _CreatorWebsite = ccid.WebURLs?.Value;
            }

            // All subjects are joined into one string with a single space between them; a missing
            // subject list gives null.
            _Keywords = xmp.dc.Subject != null ? string.Join(" ", xmp.dc.Subject) : null;
            _Headline = xmp.photoshop.Headline?.Value;
            // Localized texts are read for the x-default language entry only.
            _Description = xmp.dc.Description?[AlternativeLocalizedText.x_default];
            _CreatorJobTitle = xmp.photoshop.AuthorsPosition?.Value;
            _Title = xmp.dc.Title?.GetValueOrDefault(AlternativeLocalizedText.x_default);
            _JobIdentifier = xmp.photoshop.TransmissionReference?.Value;
            _Instructions = xmp.photoshop.Instructions?.Value;
            _Credit = xmp.photoshop.Credit?.Value;
            _Source = xmp.photoshop.Source?.Value;
            _CopyrightNotice = xmp.dc.Rights?.GetValueOrDefault(AlternativeLocalizedText.x_default);
            _RightsUsageTerms = xmp.xmpRights.UsageTerms?.GetValueOrDefault(AlternativeLocalizedText.x_default);
            // The first LocationCreated entry wins; when there is none, the values come from the
            // older single-value location fields instead.
            if (xmp.Iptc4xmpExt.LocationCreated is not null && xmp.Iptc4xmpExt.LocationCreated.Count > 0)
            {
                XmpLocationDetails ld = xmp.Iptc4xmpExt.LocationCreated.First();
                _LocationCreatedSublocation = ld.Sublocation?.Value;
                _LocationCreatedCity = ld.City?.Value;
                _LocationCreatedRegion = ld.ProvinceState?.Value;
                _LocationCreatedCountry = ld.CountryName?.Value;
                _LocationCreatedCountryCode = ld.CountryCode?.Value;
                _LocationCreatedWorldRegion = ld.WorldRegion?.Value;
            }
            else
            {
                // The fallback has no source for the world region, so _LocationCreatedWorldRegion
                // keeps its earlier value in this branch.
                _LocationCreatedSublocation = xmp.Iptc4xmpCore.LegacyLocation?.Value;
                _LocationCreatedCity = xmp.photoshop.City?.Value;
                _LocationCreatedRegion = xmp.photoshop.State?.Value;
                _LocationCreatedCountry = xmp.photoshop.Country?.Value;
                _LocationCreatedCountryCode = xmp.Iptc4xmpCore.LegacyCountryCode?.Value!;
            }
        }

        /// <summary>
        /// Restores the image's values: after the base reset, each public property with a matching
        /// "_" field is set to that field's value through its setter, so the usual setter logic and
        /// notifications apply.
        /// </summary>
        protected override void OnResetCore()
        {
            base.OnResetCore();

            var allProperties = GetType().GetProperties();
            foreach (var p in allProperties)
            {
                // Looks only for a non-public instance field; properties without one, such as EXIF
                // and IsDefault, are left alone.
                var field = GetType().GetField("_" + p.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field != null)
                {
                    p.SetValue(this, field.GetValue(this));
                }
            }
        }

        /// <summary>
        /// True when every property paired with a "_" field equals the value read from the image.
        /// The comparison is string equality, so null and an empty string count as different.
        /// </summary>
        public override bool IsDefault
        {
            get
            {
                var allProperties = GetType().GetProperties();
                foreach (var p in allProperties)
                {
                    var @field = GetType().GetField("_" + p.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (@field != null)
                    {
                        // Both sides are cast to string, which holds for every paired field here
                        // because all the capitalized fields are strings.
                        if ((string?)p.GetValue(this, null) != (string?)@field.GetValue(this))
                            return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Each property below pairs with a capitalized field of the same name; renaming one side
        /// alone drops that property from reset and from IsDefault without any error.
        /// </summary>
        public string? Creator
        {
            get => _creator;
            set => SetAndRaisePropertyChanged(ref _creator, value);
        }
        public string? CreatorJobTitle
        {
            get => _creatorJobTitle;
            set => SetAndRaisePropertyChanged(ref _creatorJobTitle, value);
        }
        public string? CreatorAddress
        {
            get => _creatorAddress;
            set => SetAndRaisePropertyChanged(ref _creatorAddress, value);
        }
        public string? CreatorCity
        {
            get => _creatorCity;
            set => SetAndRaisePropertyChanged(ref _creatorCity, value);
        }
        public string? CreatorRegion
        {
            get => _creatorRegion;
            set => SetAndRaisePropertyChanged(ref _creatorRegion, value);
        }
        public string? CreatorPostalCode
        {
            get => _creatorPostalCode;
            set => SetAndRaisePropertyChanged(ref _creatorPostalCode, value);
        }
        public string? CreatorCountry
        {
            get => _creatorCountry;
            set => SetAndRaisePropertyChanged(ref _creatorCountry, value);
        }
        public string? CreatorPhone
        {
            get => _creatorPhone;
            set => SetAndRaisePropertyChanged(ref _creatorPhone, value);
        }
        public string? CreatorEmail
        {
            get => _creatorEmail;
            set => SetAndRaisePropertyChanged(ref _creatorEmail, value);
        }
        public string? CreatorWebsite
        {
            get => _creatorWebsite;
            set => SetAndRaisePropertyChanged(ref _creatorWebsite, value);
        }
        public string? Headline
        {
            get => _headline;
            set => SetAndRaisePropertyChanged(ref _headline, value);
        }
        public string? Description
        {
            get => _description;
            set => SetAndRaisePropertyChanged(ref _description, value);
        }
        public string? Keywords
        {
            get => _keywords;
            set => SetAndRaisePropertyChanged(ref _keywords, value);
        }
        public string? LocationCreatedWorldRegion
        {
            get => _locationCreatedWorldRegion;
            set => SetAndRaisePropertyChanged(ref _locationCreatedWorldRegion, value);
        }
        public string? LocationCreatedCountry
        {
            get => _locationCreatedCountry;
            set => SetAndRaisePropertyChanged(ref _locationCreatedCountry, value);
        }
        public string? LocationCreatedCountryCode
        {
            get => _locationCreatedCountryCode;
            set => SetAndRaisePropertyChanged(ref _locationCreatedCountryCode, value);
        }
        public string? LocationCreatedRegion
        {
            get => _locationCreatedRegion;
            set => SetAndRaisePropertyChanged(ref _locationCreatedRegion, value);
        }
        public string? LocationCreatedCity
        {
            get => _locationCreatedCity;
            set => SetAndRaisePropertyChanged(ref _locationCreatedCity, value);
        }
        public string? LocationCreatedSublocation
        {
            get => _locationCreatedSublocation;
            set => SetAndRaisePropertyChanged(ref _locationCreatedSublocation, value);
        }
        public string? Title
        {
            get => _title;
            set => SetAndRaisePropertyChanged(ref _title, value);
        }
        public string? JobIdentifier
        {
            get => _jobIdentifier;
            set => SetAndRaisePropertyChanged(ref _jobIdentifier, value);
        }
        public string? Instructions
        {
            get => _instructions;
            set => SetAndRaisePropertyChanged(ref _instructions, value);
        }
        public string? Credit
        {
            get => _credit;
            set => SetAndRaisePropertyChanged(ref _credit, value);
        }
        public string? Source
        {
            get => _source;
            set => SetAndRaisePropertyChanged(ref _source, value);
        }
        public string? CopyrightNotice
        {
            get => _copyrightNotice;
            set => SetAndRaisePropertyChanged(ref _copyrightNotice, value);
        }
        public string? RightsUsageTerms
        {
            get => _rightsUsageTerms;
            set => SetAndRaisePropertyChanged(ref _rightsUsageTerms, value);
        }
    }
}
