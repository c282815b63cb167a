/*
 * Holds the EXIF metadata of an image, including camera settings, capture dates and GPS position,
 * as one typed slot per property behind plain get/set pairs with no logic. Values keep their EXIF
 * shapes: rationals for measured quantities such as exposure time and focal length, and
 * closed-choice integers or text for coded settings. Ordered Seq arrays are used where position
 * matters, and GPS coordinates have their own type. The class attribute binds the type to the
 * "exif" prefix, and only UserComment carries a property-level attribute. Namespace returns
 * LNS.exif, and no member depends on another or on call order.
 */
using Calretec.Imaging.LinguaStore;

namespace Calretec.Imaging.Xmp.Schemas
{
    /// <summary>
    /// Unlike the Iptc4xmpCore class, this attribute sets no Category. The "exif" literal is kept
    /// apart from the LNS.exif value that Namespace returns.
    /// </summary>
    [XmpAttribute(Namespace = "exif")]
    public class EXIFQueries : IXmpSchema
    {
        /// <summary>
        /// Holds one value from a fixed list of text choices rather than a number. As with every
        /// field here, default(T) leaves it null if the type is a class, and the empty constructor
        /// never assigns it, so readers must allow for an unset value.
        /// </summary>
        private XmpClosedChoiceOfText exifVersion = default(XmpClosedChoiceOfText);

        private XmpClosedChoiceOfText flashpixVersion = default(XmpClosedChoiceOfText);

        /// <summary>
        /// A coded setting held as one integer from a fixed list. The other
        /// XmpClosedChoiceOfInteger fields follow the same pattern.
        /// </summary>
        private XmpClosedChoiceOfInteger colorSpace = default(XmpClosedChoiceOfInteger);
        /// <summary>
        /// An ordered Seq of coded integers, so each entry's position tells which component it
        /// describes. Reordering the entries changes their meaning.
        /// </summary>
        private XmpSeq<XmpClosedChoiceOfInteger> componentsConfiguration = default(XmpSeq<XmpClosedChoiceOfInteger>);

        /// <summary>
        /// XMP writes a Rational as numerator over denominator, so a value such as 4/1 keeps its
        /// exact fraction. Every XmpRational field here shares this form.
        /// </summary>
        private XmpRational compressedBitsPerPixel = default(XmpRational);

        /// <summary>
        /// Width and height are separate whole-number fields. Nothing ties them to each other or to
        /// the image's real size.
        /// </summary>
        private XmpInteger pixelXDimension = default(XmpInteger);

        private XmpInteger pixelYDimension = default(XmpInteger);

        /// <summary>
        /// The only language alternative in this class, holding one comment per language.
        /// </summary>
        private XmpLangAlt userComment = default(XmpLangAlt);

        private XmpText relatedSoundFile = default(XmpText);

        /// <summary>
        /// These are two separate dates, one for when the image was taken and one for when it was
        /// digitized. Nothing keeps them in order relative to each other.
        /// </summary>
        private XmpDate dateTimeOriginal = default(XmpDate);

        private XmpDate dateTimeDigitized = default(XmpDate);

        /// <summary>
        /// Held as a fraction, for example 1/250 for a 1/250 s exposure, rather than the rounded
        /// decimal 0.004.
        /// </summary>
        private XmpRational exposureTime = default(XmpRational);

        /// <summary>
        /// An f-number such as f/2.8 is held as the fraction 28/10.
        /// </summary>
        private XmpRational fNumber = default(XmpRational);

        private XmpClosedChoiceOfInteger exposureProgram = default(XmpClosedChoiceOfInteger);

        private XmpText spectralSensitivity = default(XmpText);

        /// <summary>
        /// A Seq, so more than one ISO value can be kept in a set order.
        /// </summary>
        private XmpSeq<XmpInteger> isoSpeedRatings = default(XmpSeq<XmpInteger>);

        /// <summary>
        /// The same OECF_SFR type also holds spatialFrequencyResponse, so both tables share one
        /// structure.
        /// </summary>
        private OECF_SFR oecf = default(OECF_SFR);

        /// <summary>
        /// In EXIF this is an APEX value, not seconds: a value of 8 means 2 to the power -8, about
        /// 1/256 s. ExposureTime holds the time directly, and because the two setters are
        /// independent, the values can disagree.
        /// </summary>
        private XmpRational shutterSpeedValue = default(XmpRational);

        /// <summary>
        /// Also an APEX value: the f-number is the square root of 2 raised to this value, so 4
        /// gives f/4. The setters do not keep it in step with FNumber.
        /// </summary>
        private XmpRational apertureValue = default(XmpRational);

        private XmpRational brightnessValue = default(XmpRational);

        /// <summary>
        /// A signed fraction in EXIF, so a negative bias such as -2/3 is allowed.
        /// </summary>
        private XmpRational exposureBiasValue = default(XmpRational);

        /// <summary>
        /// Uses the same APEX units as apertureValue, so the same square-root-of-2 rule turns it
        /// into an f-number.
        /// </summary>
        private XmpRational maxApertureValue = default(XmpRational);

        private XmpRational subjectDistance = default(XmpRational);

        private XmpClosedChoiceOfInteger meteringMode = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger lightSource = default(XmpClosedChoiceOfInteger);

        /// <summary>
        /// A structured flash value in its own type rather than a single coded integer like the
        /// fields around it.
        /// </summary>
        private XmpFlash flash = default(XmpFlash);

        private XmpRational focalLength = default(XmpRational);

        /// <summary>
        /// In EXIF the number of entries sets the shape: two for a point, three for a circle and
        /// four for a rectangle. Nothing here checks the count.
        /// </summary>
        private XmpSeq<XmpInteger> subjectArea = default(XmpSeq<XmpInteger>);

        private XmpRational flashEnergy = default(XmpRational);

        private OECF_SFR spatialFrequencyResponse = default(OECF_SFR);

        /// <summary>
        /// The X and Y focal-plane resolutions are read in the unit held by
        /// focalPlaneResolutionUnit, so the three fields belong together. Each is set on its own.
        /// </summary>
        private XmpRational focalPlaneXResolution = default(XmpRational);

        private XmpRational focalPlaneYResolution = default(XmpRational);

        private XmpClosedChoiceOfInteger focalPlaneResolutionUnit = default(XmpClosedChoiceOfInteger);

        /// <summary>
        /// In EXIF this is the X and then the Y coordinate, but the Seq type does not limit it to
        /// two entries.
        /// </summary>
        private XmpSeq<XmpInteger> subjectLocation = default(XmpSeq<XmpInteger>);

        private XmpClosedChoiceOfInteger sensingMethod = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger fileSource = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger sceneType = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger customRendered = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger exposureMode = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger whiteBalance = default(XmpClosedChoiceOfInteger);

        /// <summary>
        /// The color filter array pattern has its own structured type, and the property that
        /// exposes it shares that type's name, which C# allows.
        /// </summary>
        private CFAPattern cfaPattern = default(CFAPattern);

        private XmpRational digitalZoomRatio = default(XmpRational);

        private XmpInteger focalLengthIn35mmFilm = default(XmpInteger);

        private XmpClosedChoiceOfInteger sceneCaptureType = default(XmpClosedChoiceOfInteger);

        private XmpClosedChoiceOfInteger gainControl = default(XmpClosedChoiceOfInteger);

        private XmpRational contrast = default(XmpRational);

        private XmpRational saturation = default(XmpRational);

        private XmpRational sharpness = default(XmpRational);

        /// <summary>
        /// An ordered Seq of DeviceSettings entries rather than a single structured value.
        /// </summary>
        private XmpSeq<DeviceSettings> deviceSettingDescription = default(XmpSeq<DeviceSettings>);

        private XmpClosedChoiceOfInteger subjectDistanceRange = default(XmpClosedChoiceOfInteger);

        private XmpText imageUniqueId = default(XmpText);

        /// <summary>
        /// The GPS fields start here and run to the end of the field list.
        /// </summary>
        private XmpText gpsVersionId = default(XmpText);

        /// <summary>
        /// In XMP a GPS coordinate carries its own hemisphere letter, as in 48,51.4N. That is why
        /// there is no latitude or longitude ref field beside it.
        /// </summary>
        private XmpGPSCoordinate gpsLatitude = default(XmpGPSCoordinate);

        private XmpGPSCoordinate gpsLongitude = default(XmpGPSCoordinate);

        /// <summary>
        /// Paired with gpsAltitude, which alone gives only the distance. In EXIF, this code says
        /// whether that distance lies above or below sea level.
        /// </summary>
        private XmpClosedChoiceOfInteger gpsAltitudeRef = default(XmpClosedChoiceOfInteger);

        private XmpRational gpsAltitude = default(XmpRational);

        /// <summary>
        /// Held as a full XMP date rather than a bare time of day.
        /// </summary>
        private XmpDate gpsTimeStamp = default(XmpDate);

        private XmpText gpsSatellites = default(XmpText);

        private XmpClosedChoiceOfText gpsStatus = default(XmpClosedChoiceOfText);

        private XmpText gpsMeasureMode = default(XmpText);

        private XmpRational gpsDop = default(XmpRational);

        /// <summary>
        /// Each of these text refs names the unit or reference for the rational that follows it,
        /// for example the speed unit for gpsSpeed. The setters are independent, so keeping a ref
        /// and its value consistent is up to the caller.
        /// </summary>
        private XmpClosedChoiceOfText gpsSpeedRef = default(XmpClosedChoiceOfText);

        private XmpRational gpsSpeed = default(XmpRational);

        private XmpClosedChoiceOfText gpsTrackRef = default(XmpClosedChoiceOfText);

        private XmpRational gpsTrack = default(XmpRational);

        private XmpClosedChoiceOfText gpsImgDirectionRef = default(XmpClosedChoiceOfText);

        private XmpRational gpsImgDirection = default(XmpRational);

        /// <summary>
        /// The geodetic datum, held as free text.
        /// </summary>
        private XmpText gpsMapDatum = default(XmpText);

        /// <summary>
        /// Destination coordinates use the same self-contained coordinate type as the image
        /// position, so they also need no ref field.
        /// </summary>
        private XmpGPSCoordinate gpsDestLatitude = default(XmpGPSCoordinate);

        private XmpGPSCoordinate gpsDestLongitude = default(XmpGPSCoordinate);

        private XmpClosedChoiceOfText gpsDestBearingRef = default(XmpClosedChoiceOfText);

        private XmpRational gpsDestBearing = default(XmpRational);

        private XmpClosedChoiceOfText gpsDestDistanceRef = default(XmpClosedChoiceOfText);

        private XmpRational gpsDestDistance = default(XmpRational);

        private XmpText gpsProcessingMethod = default(XmpText);

        private XmpText gpsAreaInformation = default(XmpText);

        /// <summary>
        /// A coded integer telling whether differential correction was applied.
        /// </summary>
        private XmpClosedChoiceOfInteger gpsDifferential = default(XmpClosedChoiceOfInteger);

        /// <summary>
        /// Assigns nothing, so every property is unset until its setter runs.
        /// </summary>
        public EXIFQueries()
        {
        }

        /// <summary>
        /// Like every property here except UserComment, this one has no XmpAttribute, so it
        /// declares no PropertyId or Category of its own.
        /// </summary>
        public XmpClosedChoiceOfText ExifVersion
        {
            get
            {
                return exifVersion;
            }
            set
            {
                // Stores the value as given with no check. Every setter in this class works the
                // same way.
                exifVersion = value;
            }
        }

        public XmpClosedChoiceOfText FlashpixVersion
        {
            get
            {
                return flashpixVersion;
            }
            set
            {
                flashpixVersion = value;
            }
        }

        public XmpClosedChoiceOfInteger ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
            }
        }

        public XmpSeq<XmpClosedChoiceOfInteger> ComponentsConfiguration
        {
            get
            {
                return componentsConfiguration;
            }
            set
            {
                componentsConfiguration = value;
            }
        }

        public XmpRational CompressedBitsPerPixel
        {
            get
            {
                return compressedBitsPerPixel;
            }
            set
            {
                compressedBitsPerPixel = value;
            }
        }

        public XmpInteger PixelXDimension
        {
            get
            {
                return pixelXDimension;
            }
            set
            {
                pixelXDimension = value;
            }
        }

        public XmpInteger PixelYDimension
        {
            get
            {
                return pixelYDimension;
            }
            set
            {
                pixelYDimension = value;
            }
        }

        /// <summary>
        /// The only property in the class with an attribute. It sets Category to External but names
        /// no PropertyId.
        /// </summary>
        [XmpAttribute(Category = XmpCategory.External)]
        public XmpLangAlt UserComment
        {
            get
            {
                return userComment;
            }
            set
            {
                userComment = value;
            }
        }

        public XmpText RelatedSoundFile
        {
            get
            {
                return relatedSoundFile;
            }
            set
            {
                relatedSoundFile = value;
            }
        }

        public XmpDate DateTimeOriginal
        {
            get
            {
                return dateTimeOriginal;
            }
            set
            {
                dateTimeOriginal = value;
            }
        }

        public XmpDate DateTimeDigitized
        {
            get
            {
                return dateTimeDigitized;
            }
            set
            {
                dateTimeDigitized = value;
            }
        }

        public XmpRational ExposureTime
        {
            get
            {
                return exposureTime;
            }
            set
            {
                exposureTime = value;
            }
        }

        public XmpRational FNumber
        {
            get
            {
                return fNumber;
            }
            set
            {
                fNumber = value;
            }
        }

        public XmpClosedChoiceOfInteger ExposureProgram
        {
            get
            {
                return exposureProgram;
            }
            set
            {
                exposureProgram = value;
            }
        }

        public XmpText SpectralSensitivity
        {
            get
            {
                return spectralSensitivity;
            }
            set
            {
                spectralSensitivity = value;
            }
        }

        /// <summary>
        /// The property spells ISO in capitals while the field does not, and only the property is
        /// visible outside the class. ImageUniqueID and GPSDOP differ from their fields in the same
        /// way.
        /// </summary>
        public XmpSeq<XmpInteger> ISOSpeedRatings
        {
            get
            {
                return isoSpeedRatings;
            }
            set
            {
                isoSpeedRatings = value;
            }
        }

        public OECF_SFR OECF
        {
            get
            {
                return oecf;
            }
            set
            {
                oecf = value;
            }
        }

        public XmpRational ShutterSpeedValue
        {
            get
            {
                return shutterSpeedValue;
            }
            set
            {
                shutterSpeedValue = value;
            }
        }

        public XmpRational ApertureValue
        {
            get
            {
                return apertureValue;
            }
            set
            {
                apertureValue = value;
            }
        }

        public XmpRational BrightnessValue
        {
            get
            {
                return brightnessValue;
            }
            set
            {
                brightnessValue = value;
            }
        }

        public XmpRational ExposureBiasValue
        {
            get
            {
                return exposureBiasValue;
            }
            set
            {
                exposureBiasValue = value;
            }
        }

        public XmpRational MaxApertureValue
        {
            get
            {
                return maxApertureValue;
            }
            set
            {
                maxApertureValue = value;
            }
        }

        public XmpRational SubjectDistance
        {
            get
            {
                return subjectDistance;
            }
            set
            {
                subjectDistance = value;
            }
        }

        public XmpClosedChoiceOfInteger MeteringMode
        {
            get
            {
                return meteringMode;
            }
            set
            {
                meteringMode = value;
            }
        }

        public XmpClosedChoiceOfInteger LightSource
        {
            get
            {
                return lightSource;
            }
            set
            {
                lightSource = value;
            }
        }

        public XmpFlash Flash
        {
            get
            {
                return flash;
            }
            set
            {
                flash = value;
            }
        }

        public XmpRational FocalLength
        {
            get
            {
                return focalLength;
            }
            set
            {
                focalLength = value;
            }
        }

        public XmpSeq<XmpInteger> SubjectArea
        {
            get
            {
                return subjectArea;
            }
            set
            {
                subjectArea = value;
            }
        }

        public XmpRational FlashEnergy
        {
            get
            {
                return flashEnergy;
            }
            set
            {
                flashEnergy = value;
            }
        }

        public OECF_SFR SpatialFrequencyResponse
        {
            get
            {
                return spatialFrequencyResponse;
            }
            set
            {
                spatialFrequencyResponse = value;
            }
        }

        public XmpRational FocalPlaneXResolution
        {
            get
            {
                return focalPlaneXResolution;
            }
            set
            {
                focalPlaneXResolution = value;
            }
        }

        public XmpRational FocalPlaneYResolution
        {
            get
            {
                return focalPlaneYResolution;
            }
            set
            {
                focalPlaneYResolution = value;
            }
        }

        public XmpClosedChoiceOfInteger FocalPlaneResolutionUnit
        {
            get
            {
                return focalPlaneResolutionUnit;
            }
            set
            {
                focalPlaneResolutionUnit = value;
            }
        }

        public XmpSeq<XmpInteger> SubjectLocation
        {
            get
            {
                return subjectLocation;
            }
            set
            {
                subjectLocation = value;
            }
        }

        public XmpClosedChoiceOfInteger SensingMethod
        {
            get
            {
                return sensingMethod;
            }
            set
            {
                sensingMethod = value;
            }
        }

        public XmpClosedChoiceOfInteger FileSource
        {
            get
            {
                return fileSource;
            }
            set
            {
                fileSource = value;
            }
        }

        public XmpClosedChoiceOfInteger SceneType
        {
            get
            {
                return sceneType;
            }
            set
            {
                sceneType = value;
            }
        }

        public XmpClosedChoiceOfInteger CustomRendered
        {
            get
            {
                return customRendered;
            }
            set
            {
                customRendered = value;
            }
        }

        public XmpClosedChoiceOfInteger ExposureMode
        {
            get
            {
                return exposureMode;
            }
            set
            {
                exposureMode = value;
            }
        }

        public XmpClosedChoiceOfInteger WhiteBalance
        {
            get
            {
                return whiteBalance;
            }
            set
            {
                whiteBalance = value;
            }
        }

        public CFAPattern CFAPattern
        {
            get
            {
                return cfaPattern;
            }
            set
            {
                cfaPattern = value;
            }
        }

        public XmpRational DigitalZoomRatio
        {
            get
            {
                return digitalZoomRatio;
            }
            set
            {
                digitalZoomRatio = value;
            }
        }

        public XmpInteger FocalLengthIn35mmFilm
        {
            get
            {
                return focalLengthIn35mmFilm;
            }
            set
            {
                focalLengthIn35mmFilm = value;
            }
        }

        public XmpClosedChoiceOfInteger SceneCaptureType
        {
            get
            {
                return sceneCaptureType;
            }
            set
            {
                sceneCaptureType = value;
            }
        }

        public XmpClosedChoiceOfInteger GainControl
        {
            get
            {
                return gainControl;
            }
            set
            {
                gainControl = value;
            }
        }

        public XmpRational Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                contrast = value;
            }
        }

        public XmpRational Saturation
        {
            get
            {
                return saturation;
            }
            set
            {
                saturation = value;
            }
        }

        public XmpRational Sharpness
        {
            get
            {
                return sharpness;
            }
            set
            {
                sharpness = value;
            }
        }

        public XmpSeq<DeviceSettings> DeviceSettingDescription
        {
            get
            {
                return deviceSettingDescription;
            }
            set
            {
                deviceSettingDescription = value;
            }
        }

        public XmpClosedChoiceOfInteger SubjectDistanceRange
        {
            get
            {
                return subjectDistanceRange;
            }
            set
            {
                subjectDistanceRange = value;
            }
        }

        public XmpText ImageUniqueID
        {
            get
            {
                return imageUniqueId;
            }
            set
            {
                imageUniqueId = value;
            }
        }

        public XmpText GPSVersionID
        {
            get
            {
                return gpsVersionId;
            }
            set
            {
                gpsVersionId = value;
            }
        }

        /// <summary>
        /// Returns the coordinate as stored. With no ref field, the hemisphere has to be read from
        /// the value itself.
        /// </summary>
        public XmpGPSCoordinate GPSLatitude
        {
            get
            {
                return gpsLatitude;
            }
            set
            {
                gpsLatitude = value;
            }
        }

        public XmpGPSCoordinate GPSLongitude
        {
            get
            {
                return gpsLongitude;
            }
            set
            {
                gpsLongitude = value;
            }
        }

        public XmpClosedChoiceOfInteger GPSAltitudeRef
        {
            get
            {
                return gpsAltitudeRef;
            }
            set
            {
                gpsAltitudeRef = value;
            }
        }

        public XmpRational GPSAltitude
        {
            get
            {
                return gpsAltitude;
            }
            set
            {
                gpsAltitude = value;
            }
        }

        public XmpDate GPSTimeStamp
        {
            get
            {
                return gpsTimeStamp;
            }
            set
            {
                gpsTimeStamp = value;
            }
        }

        public XmpText GPSSatellites
        {
            get
            {
                return gpsSatellites;
            }
            set
            {
                gpsSatellites = value;
            }
        }

        public XmpClosedChoiceOfText GPSStatus
        {
            get
            {
                return gpsStatus;
            }
            set
            {
                gpsStatus = value;
            }
        }

        public XmpText GPSMeasureMode
        {
            get
            {
                return gpsMeasureMode;
            }
            set
            {
                gpsMeasureMode = value;
            }
        }

        public XmpRational GPSDOP
        {
            get
            {
                return gpsDop;
            }
            set
            {
                gpsDop = value;
            }
        }

        public XmpClosedChoiceOfText GPSSpeedRef
        {
            get
            {
                return gpsSpeedRef;
            }
            set
            {
                gpsSpeedRef = value;
            }
        }

        public XmpRational GPSSpeed
        {
            get
            {
                return gpsSpeed;
            }
            set
            {
                gpsSpeed = value;
            }
        }

        public XmpClosedChoiceOfText GPSTrackRef
        {
            get
            {
                return gpsTrackRef;
            }
            set
            {
                gpsTrackRef = value;
            }
        }

        public XmpRational GPSTrack
        {
            get
            {
                return gpsTrack;
            }
            set
            {
                gpsTrack = value;
            }
        }

        public XmpClosedChoiceOfText GPSImgDirectionRef
        {
            get
            {
                return gpsImgDirectionRef;
            }
            set
            {
                gpsImgDirectionRef = value;
            }
        }

        public XmpRational GPSImgDirection
        {
            get
            {
                return gpsImgDirection;
            }
            set
            {
                gpsImgDirection = value;
            }
        }

        public XmpText GPSMapDatum
        {
            get
            {
                return gpsMapDatum;
            }
            set
            {
                gpsMapDatum = value;
            }
        }

        public XmpGPSCoordinate GPSDestLatitude
        {
            get
            {
                return gpsDestLatitude;
            }
            set
            {
                gpsDestLatitude = value;
            }
        }

        public XmpGPSCoordinate GPSDestLongitude
        {
            get
            {
                return gpsDestLongitude;
            }
            set
            {
                gpsDestLongitude = value;
            }
        }

        public XmpClosedChoiceOfText GPSDestBearingRef
        {
            get
            {
                return gpsDestBearingRef;
            }
            set
            {
                gpsDestBearingRef = value;
            }
        }

        public XmpRational GPSDestBearing
        {
            get
            {
                return gpsDestBearing;
            }
            set
            {
                gpsDestBearing = value;
            }
        }

        public XmpClosedChoiceOfText GPSDestDistanceRef
        {
            get
            {
                return gpsDestDistanceRef;
            }
            set
            {
                gpsDestDistanceRef = value;
            }
        }

        public XmpRational GPSDestDistance
        {
            get
            {
                return gpsDestDistance;
            }
            set
            {
                gpsDestDistance = value;
            }
        }

        public XmpText GPSProcessingMethod
        {
            get
            {
                return gpsProcessingMethod;
            }
            set
            {
                gpsProcessingMethod = value;
            }
        }

        public XmpText GPSAreaInformation
        {
            get
            {
                return gpsAreaInformation;
            }
            set
            {
                gpsAreaInformation = value;
            }
        }

        public XmpClosedChoiceOfInteger GPSDifferential
        {
            get
            {
                return gpsDifferential;
            }
            set
            {
                gpsDifferential = value;
            }
        }

        /// <summary>
        /// Read-only; the namespace comes from LNS.exif and cannot be changed per instance.
        /// </summary>
        public string Namespace
        {
            get
            {
                return LNS.exif;
            }
        }
    }
}
