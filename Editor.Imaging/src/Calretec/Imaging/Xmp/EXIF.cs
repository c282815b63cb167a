using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp
{
    /// <summary>
    /// Represents image metadata for Tiff/IFD.
    /// </summary>
    public class EXIF
    {
        /// <summary>
        /// Raw values for entries that could not be mapped to a typed property, or whose conversion
        /// failed, keyed by query string.
        /// </summary>
        private Dictionary<string, object> exifDictionary = new Dictionary<string, object>();

		/// <summary>
		/// Every raw value read, keyed by query string. Save writes back exactly this set.
		/// </summary>
		private Dictionary<string, object> extractedDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public EXIF()
        {
        }

		private object _ExifVersion;
		/// <summary>
		/// Indicates the version of &lt;a href="http://www.exif.org/Exif2-2.PDF"&gt;Exif-related IFD&lt;/a&gt;..
		/// </summary>
        [Exif(PropertyId = "{ushort=36864}")]
        public object ExifVersion
        {
            get { return _ExifVersion; }
            set { _ExifVersion = value; }
        }

		private string _FlashpixVersion;
		/// <summary>
		/// Indicates the Flashpix format version supported by a FPXR file.
		/// </summary>
        [Exif(PropertyId = "{ushort=40960}")]
        public string FlashpixVersion
        {
            get { return _FlashpixVersion; }
            set { _FlashpixVersion = value; }
        }

		private ushort? _ColorSpace;
		/// <summary>
		/// Defines the color space value
		/// </summary>
        [Exif(PropertyId = "{ushort=40961}")]
        public ushort? ColorSpace
        {
            get { return _ColorSpace; }
            set { _ColorSpace = value; }
        }

		private object _ComponentsConfiguration;
		/// <summary>
		/// Specific to compressed data; specifies the channels and complements PhotometricInterpretation
		/// </summary>
        [Exif(PropertyId = "{ushort=37121}")]
        public object ComponentsConfiguration
        {
            get { return _ComponentsConfiguration; }
            set { _ComponentsConfiguration = value; }
        }

		private System.Rational? _CompressedBitsPerPixel;
		/// <summary>
		/// Specific to compressed data; states the compressed bits per pixel.
		/// </summary>
        [Exif(PropertyId = "{ushort=37122}")]
        public System.Rational? CompressedBitsPerPixel
        {
            get { return _CompressedBitsPerPixel; }
            set { _CompressedBitsPerPixel = value; }
        }

		private XmpInteger _PixelXDimension;
		/// <summary>
		/// Specific to compressed data; specifies the pixel xdimension.
		/// </summary>
        [Exif(PropertyId = "{ushort=40962}")]
        public XmpInteger PixelXDimension
        {
            get { return _PixelXDimension; }
            set { _PixelXDimension = value; }
        }

		private XmpInteger _PixelYDimension;
		/// <summary>
		/// Specific to compressed data; specifies the pixel ydimension.
		/// </summary>
        [Exif(PropertyId = "{ushort=40963}")]
        public XmpInteger PixelYDimension
        {
            get { return _PixelYDimension; }
            set { _PixelYDimension = value; }
        }


		private XmpLangAlt _UserComment;
		/// <summary>
		/// Keywords or comments on the image; complements other text tags
		/// </summary>
        [Exif(PropertyId = "{ushort=37510}")]
        public XmpLangAlt UserComment
        {
            get { return _UserComment; }
            set { _UserComment = value; }
        }

		private XmpText _RelatedSoundFile;
		/// <summary>
		/// Used by DCF as a custom Exif tag.
		/// </summary>
        [Exif(PropertyId = "{ushort=40964}")]
        public XmpText RelatedSoundFile
        {
            get { return _RelatedSoundFile; }
            set { _RelatedSoundFile = value; }
        }

		private XmpDate _DateTimeOriginal;
		/// <summary>
		/// The date/time when original image data was generated
		/// </summary>
        [Exif(PropertyId = "{ushort=36867}")]
        public XmpDate DateTimeOriginal
        {
            get { return _DateTimeOriginal; }
            set { _DateTimeOriginal = value; }
        }

		private XmpDate _DateTimeDigitized;
		/// <summary>
		/// the date/time when image is stored as digital data
		/// </summary>
        [Exif(PropertyId = "{ushort=36868}")]
        public XmpDate DateTimeDigitized
        {
            get { return _DateTimeDigitized; }
            set { _DateTimeDigitized = value; }
        }

		private System.Rational? _ExposureTime;
		/// <summary>
		/// Exposure time, given in seconds.
		/// </summary>
        [Exif(PropertyId = "{ushort=33434}")]
        public System.Rational? ExposureTime
        {
            get { return _ExposureTime; }
            set { _ExposureTime = value; }
        }

		private System.Rational? _FNumber;
		/// <summary>
		/// The F number.
		/// </summary>
        [Exif(PropertyId = "{ushort=33437}")]
        public System.Rational? FNumber
        {
            get { return _FNumber; }
            set { _FNumber = value; }
        }

		private ushort? _ExposureProgram;
		/// <summary>
		/// The class of the program used by the camera to set exposure when the picture is taken.
		/// </summary>
        [Exif(PropertyId = "{ushort=34850}")]
        public ushort? ExposureProgram
        {
            get { return _ExposureProgram; }
            set { _ExposureProgram = value; }
        }

		private XmpText _SpectralSensitivity;
		/// <summary>
		/// Indicates the spectral sensitivity of each channel of the camera used.
		/// </summary>
        [Exif(PropertyId = "{ushort=34852}")]
        public XmpText SpectralSensitivity
        {
            get { return _SpectralSensitivity; }
            set { _SpectralSensitivity = value; }
        }

		private ushort? _ISOSpeed;
		/// <summary>
		/// Indicates the ISO Speed and ISO Latitude of the camera or input device as specified in ISO 12232.
		/// </summary>
        [Exif(PropertyId = "{ushort=34855}")]
        public ushort? ISOSpeed
        {
            get { return _ISOSpeed; }
            set { _ISOSpeed = value; }
        }

		private System.Rational? _ShutterSpeedValue;
		/// <summary>
		/// Shutter speed.
		/// </summary>
        [Exif(PropertyId = "{ushort=37377}")]
        public System.Rational? ShutterSpeedValue
        {
            get { return _ShutterSpeedValue; }
            set { _ShutterSpeedValue = value; }
        }

		private System.Rational? _ApertureValue;
		/// <summary>
		/// The lens aperture.
		/// </summary>
        [Exif(PropertyId = "{ushort=37378}")]
        public System.Rational? ApertureValue
        {
            get { return _ApertureValue; }
            set { _ApertureValue = value; }
        }

		private System.Rational? _BrightnessValue;
		/// <summary>
		/// The value of brightness.
		/// </summary>
        [Exif(PropertyId = "{ushort=37379}")]
        public System.Rational? BrightnessValue
        {
            get { return _BrightnessValue; }
            set { _BrightnessValue = value; }
        }

		private System.Rational? _ExposureBiasValue;
		/// <summary>
		/// The exposure bias.
		/// </summary>
        [Exif(PropertyId = "{ushort=37380}")]
        public System.Rational? ExposureBiasValue
        {
            get { return _ExposureBiasValue; }
            set { _ExposureBiasValue = value; }
        }

		private System.Rational? _MaxApertureValue;
		/// <summary>
		/// The smallest F number of the lens.
		/// </summary>
        [Exif(PropertyId = "{ushort=37381}")]
        public System.Rational? MaxApertureValue
        {
            get { return _MaxApertureValue; }
            set { _MaxApertureValue = value; }
        }

		private System.Rational? _SubjectDistance;
		/// <summary>
		/// The distance to the subject, given in meters.
		/// </summary>
        [Exif(PropertyId = "{ushort=37382}")]
        public System.Rational? SubjectDistance
        {
            get { return _SubjectDistance; }
            set { _SubjectDistance = value; }
        }

		private ushort? _MeteringMode;
		/// <summary>
		/// The metering mode.
		/// </summary>
        [Exif(PropertyId = "{ushort=37383}")]
        public ushort? MeteringMode
        {
            get { return _MeteringMode; }
            set { _MeteringMode = value; }
        }

		private short? _LightSource;
		/// <summary>
		/// The kind of light source.
		/// </summary>
        [Exif(PropertyId = "{ushort=37384}")]
        public short? LightSource
        {
            get { return _LightSource; }
            set { _LightSource = value; }
        }

		private object _Flash;
		/// <summary>
		/// Indicates the status of flash when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=37385}")]
        public object Flash
        {
            get { return _Flash; }
            set { _Flash = value; }
        }

		private System.Rational? _FocalLength;
		/// <summary>
		/// The actual focal length of the lens, in mm.
		/// </summary>
        [Exif(PropertyId = "{ushort=37386}")]
        public System.Rational? FocalLength
        {
            get { return _FocalLength; }
            set { _FocalLength = value; }
        }

		private XmpSeq<XmpInteger> _SubjectArea;
		/// <summary>
		/// Indicates the location and area of the main subject in the overall scene.
		/// </summary>
        [Exif(PropertyId = "{ushort=37396}")]
        public XmpSeq<XmpInteger> SubjectArea
        {
            get { return _SubjectArea; }
            set { _SubjectArea = value; }
        }

		private System.Rational? _FlashEnergy;
		/// <summary>
		/// Indicates the strobe energy at the time the image is captured, as measured in Beam Candle Power Seconds (BCPS).
		/// </summary>
        [Exif(PropertyId = "{ushort=41483}")]
        public System.Rational? FlashEnergy
        {
            get { return _FlashEnergy; }
            set { _FlashEnergy = value; }
        }

		private object _SpatialFrequencyResponse;
		/// <summary>
		/// This tag records the camera or input device spatial frequency table and SFR values in the direction of image.
		/// </summary>
        [Exif(PropertyId = "{ushort=41484}")]
        public object SpatialFrequencyResponse
        {
            get { return _SpatialFrequencyResponse; }
            set { _SpatialFrequencyResponse = value; }
        }

		private System.Rational? _FocalPlaneXResolution;
		/// <summary>
		/// Indicates the number of pixels in the image width (X) direction per FocalPlaneResolutionUnit on the camera focal plane.
		/// </summary>
        [Exif(PropertyId = "{ushort=41486}")]
        public System.Rational? FocalPlaneXResolution
        {
            get { return _FocalPlaneXResolution; }
            set { _FocalPlaneXResolution = value; }
        }

		private System.Rational? _FocalPlaneYResolution;
		/// <summary>
		/// Indicates the number of pixels in the image height (V) direction per FocalPlaneResolutionUnit on the camera focal plane.
		/// </summary>
        [Exif(PropertyId = "{ushort=41487}")]
        public System.Rational? FocalPlaneYResolution
        {
            get { return _FocalPlaneYResolution; }
            set { _FocalPlaneYResolution = value; }
        }

		private short? _FocalPlaneResolutionUnit;
		/// <summary>
		/// Indicates the unit for measuring FocalPlaneXResolution and FocalPlaneYResolution. This value is the same as the ResolutionUnit.
		/// </summary>
        [Exif(PropertyId = "{ushort=41488}")]
        public short? FocalPlaneResolutionUnit
        {
            get { return _FocalPlaneResolutionUnit; }
            set { _FocalPlaneResolutionUnit = value; }
        }

		private XmpSeq<XmpInteger> _SubjectLocation;
		/// <summary>
		/// Indicates the location of the main subject in the scene.
		/// </summary>
        [Exif(PropertyId = "{ushort=41492}")]
        public XmpSeq<XmpInteger> SubjectLocation
        {
            get { return _SubjectLocation; }
            set { _SubjectLocation = value; }
        }

		private short? _SensingMethod;
		/// <summary>
		/// Indicates the image sensor type on the camera or input device.
		/// </summary>
        [Exif(PropertyId = "{ushort=41495}")]
        public short? SensingMethod
        {
            get { return _SensingMethod; }
            set { _SensingMethod = value; }
        }

		private short? _FileSource;
		/// <summary>
		/// Indicates the image source.
		/// </summary>
        [Exif(PropertyId = "{ushort=41728}")]
        public short? FileSource
        {
            get { return _FileSource; }
            set { _FileSource = value; }
        }

		private short? _SceneType;
		/// <summary>
		/// Indicates the type of scene.
		/// </summary>
        [Exif(PropertyId = "{ushort=41729}")]
        public short? SceneType
        {
            get { return _SceneType; }
            set { _SceneType = value; }
        }

		private short? _CustomRendered;
		/// <summary>
		/// Indicates the use of special processing on image data, such as rendering geared to output.
		/// </summary>
        [Exif(PropertyId = "{ushort=41985}")]
        public short? CustomRendered
        {
            get { return _CustomRendered; }
            set { _CustomRendered = value; }
        }

		private ushort? _ExposureMode;
		/// <summary>
		/// Indicates the exposure mode set when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41986}")]
        public ushort? ExposureMode
        {
            get { return _ExposureMode; }
            set { _ExposureMode = value; }
        }

		private short? _WhiteBalance;
		/// <summary>
		/// Indicates the white balance mode set when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41987}")]
        public short? WhiteBalance
        {
            get { return _WhiteBalance; }
            set { _WhiteBalance = value; }
        }

		private object _CFAPattern;
		/// <summary>
		/// Indicates the color filter array (CFA) geometric pattern of the image sensor when a one-chip color area sensor is used.
		/// </summary>
        [Exif(PropertyId = "{ushort=41730}")]
        public object CFAPattern
        {
            get { return _CFAPattern; }
            set { _CFAPattern = value; }
        }

		private System.Rational? _DigitalZoomRatio;
		/// <summary>
		/// Indicates the digital zoom ratio when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41988}")]
        public System.Rational? DigitalZoomRatio
        {
            get { return _DigitalZoomRatio; }
            set { _DigitalZoomRatio = value; }
        }

		private XmpInteger _FocalLengthIn35mmFilm;
		/// <summary>
		/// Indicates the equivalent focal length assuming a 35mm film camera, in mm.
		/// </summary>
        [Exif(PropertyId = "{ushort=41989}")]
        public XmpInteger FocalLengthIn35mmFilm
        {
            get { return _FocalLengthIn35mmFilm; }
            set { _FocalLengthIn35mmFilm = value; }
        }

		private short? _SceneCaptureType;
		/// <summary>
		/// Indicates the type of scene that was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41990}")]
        public short? SceneCaptureType
        {
            get { return _SceneCaptureType; }
            set { _SceneCaptureType = value; }
        }

		private short? _GainControl;
		/// <summary>
		/// Indicates the degree of overall image gain adjustment.
		/// </summary>
        [Exif(PropertyId = "{ushort=41991}")]
        public short? GainControl
        {
            get { return _GainControl; }
            set { _GainControl = value; }
        }

		private System.Rational? _Contrast;
		/// <summary>
		/// Indicates the direction of contrast processing applied by the camera when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41992}")]
        public System.Rational? Contrast
        {
            get { return _Contrast; }
            set { _Contrast = value; }
        }

		private System.Rational? _Saturation;
		/// <summary>
		/// Indicates the direction of saturation processing applied by the camera when the image was shot.
		/// The saturation tag shows the saturation setting of the captured image.
		/// </summary>
        [Exif(PropertyId = "{ushort=41993}")]
        public System.Rational? Saturation
        {
            get { return _Saturation; }
            set { _Saturation = value; }
        }

		private System.Rational? _Sharpness;
		/// <summary>
		/// Indicates the direction of sharpness processing applied by the camera when the image was shot.
		/// </summary>
        [Exif(PropertyId = "{ushort=41994}")]
        public System.Rational? Sharpness
        {
            get { return _Sharpness; }
            set { _Sharpness = value; }
        }

		private object _DeviceSettingDescription;
		/// <summary>
		/// This tag indicates information on the picture-taking conditions of a particular camera model.
		/// </summary>
        [Exif(PropertyId = "{ushort=41995}")]
        public object DeviceSettingDescription
        {
            get { return _DeviceSettingDescription; }
            set { _DeviceSettingDescription = value; }
        }

		private short? _SubjectDistanceRange;
		/// <summary>
		/// Indicates the distance to the subject.
		/// </summary>
        [Exif(PropertyId = "{ushort=41996}")]
        public short? SubjectDistanceRange
        {
            get { return _SubjectDistanceRange; }
            set { _SubjectDistanceRange = value; }
        }

		private XmpText _ImageUniqueID;
		/// <summary>
		/// This tag indicates an identifier assigned uniquely to each image.
		/// </summary>
        [Exif(PropertyId = "{ushort=42016}")]
        public XmpText ImageUniqueID
        {
            get { return _ImageUniqueID; }
            set { _ImageUniqueID = value; }
        }


		private ushort? _Orientation;
		/// <summary>
		/// Gets the number of top-to-bottom, left-to-right
		/// Orientation.
		/// </summary>
        [Exif(PropertyId = "{ushort=274}")]
        public ushort? Orientation
        {
            get { return _Orientation; }
            set { _Orientation = value; }
        }


		/// <summary>
		/// Holds only a single Rational, so one 64-bit packed value ends up here. A multi-value
		/// array from the source is assigned directly and fails the type check, which sends it to
		/// the conversion fallback.
		/// </summary>
		private System.Rational? _LensSpecification;
		/// <summary>
		/// Gets the LensSpecification tag.
		/// This tag notes minimum focal length, maximum focal length, minimum F number
		/// in the minimum focal length, and minimum F number in the maximum focal length,
		/// which are specification information for the lens that was used in photography.
		/// When the minimum F number is unknown, the notation is 0/0.
		/// </summary>
        [Exif(PropertyId = "{ushort=42034}")]
        public System.Rational? LensSpecification
        {
            get { return _LensSpecification; }
            set { _LensSpecification = value; }
        }


		private string _LensModel;
		/// <summary>
		/// Gets the LensModel tag.
		/// This tag records the name of the lens with which the model name and
		/// metadata item of the lens was able to be acquired.  If all metadata
		/// items of the lens cannot be acquired, this metadata item will be
		/// recorded. If the model name and metadata item of interchangeable lens
		/// was able to be acquired this metadata item will not be recorded.
		/// </summary>
        [Exif(PropertyId = "{ushort=42036}")]
        public string LensModel
        {
            get { return _LensModel; }
            set { _LensModel = value; }
        }

		/// <summary>
		/// Resolves a query to a property. A name match takes priority; otherwise the first
		/// property whose ExifAttribute.PropertyId equals the query is used. It returns null when
		/// nothing matches.
		/// </summary>
		private System.Reflection.PropertyInfo FlrPropertyInfo(string query)
		{
			var pi = GetType().GetProperty(query);

			if (pi == null)
			{
				// Search for a property with the Exif.
				foreach (var mpi in GetType().GetProperties())
				{
					// Attributes are read without inheritance, so an ExifAttribute on a base
					// property is only found through that base's own reflected declaration.
					var ca = mpi.GetCustomAttributes(false);
					var attribute = ca.OfType<ExifAttribute>().FirstOrDefault();
					if (attribute != null && attribute.PropertyId == query)
					{
						pi = mpi;
						break;
					}
				}
			}

			return pi;
		}

        /// <summary>
        /// Read from BitmapMetadata and write it to the instance.
        /// </summary>
        /// <param name="metadata">The BitmapMetadata.</param>
        public void Read(BitmapMetadata metadata)
        {
            // Only a non-IFD block that holds entries is redirected. An empty block, or one
            // already in "ifd" format, passes through unchanged to the format check below.
            if (metadata.Extract(false).Keys.Count > 0 && metadata.Format != "ifd")
            {
                //suppose wmp tiff format but fact jpeg format
                //instead wmphoto's ifd used as jpeg exif,for compatibility
                if (metadata.Format == "tiff")
                {
                    // A "tiff" block keeps its Exif entries in its "/ifd" sub-block, so reading
                    // continues from there. If the query yields no BitmapMetadata, metadata
                    // becomes null and Read returns without reading anything.
                    metadata = metadata.GetQuery("/ifd") as BitmapMetadata;
                }
            }

            // Anything that is not an IFD block, including a null one, leaves the instance
            // untouched. Properties and both dictionaries keep whatever they held before.
            if (metadata == null || metadata.Format != "ifd") return;
                // Enumerating a BitmapMetadata yields query strings such as "/{ushort=274}", one
                // per entry at this level.
                foreach (string query in metadata)
				{
					// The leading "/" is dropped so the rest matches either a property name or an
					// ExifAttribute.PropertyId such as "{ushort=274}".
					var mi = FlrPropertyInfo(query.Substring(1));
					object keys = null;
					try
					{
						// A query that throws leaves keys null. The entry is then skipped entirely
						// and ends up in neither dictionary.
						keys = metadata.GetQuery(query);
					}
					catch (Exception) { }


					// A null keys is treated as absent, so a matching property keeps its previous
					// value rather than being cleared.
					if (mi != null && keys != null) // query is available in the model.
					{
						// Known category.
						try
						{
							// A rational can arrive as one 64-bit integer, with the numerator in
							// the low 32 bits and the denominator in the high 32 bits. For
							// example, 0x0000000A_00000001 reads as 1/10.
							if (keys.GetType() == typeof(ulong) && mi.PropertyType == typeof(System.Rational?))
							{
								// Special code for Rational type.
								var value = (long)(ulong)keys;
								// A zero denominator is replaced by 1 so that Rational never gets
								// a zero divisor. The stored fraction 5/0 therefore becomes 5/1.
								var denominator = (int)(value >> 32);
								var rational = new System.Rational((int)(value & 0xFFFFFFFF), denominator == 0 ? 1 : denominator);

								mi.SetValue(this, rational, null);
								// continue skips the extractedDictionary step below, so the raw
								// value is recorded here first. The raw value is
								// therefore kept for Save.
								extractedDictionary.Add(query, keys);
								continue;
							}
							else
								if (keys.GetType() == typeof(long) && mi.PropertyType == typeof(System.Rational?))
							{
								// Special code for Rational type.
								var value = (long)keys;
								// This is the signed counterpart of the ulong case above, using
								// the same bit split and the same zero-denominator rule.
								var denominator = (int)(value >> 32);
								var rational = new System.Rational((int)(value & 0xFFFFFFFF), denominator == 0 ? 1 : denominator);

								mi.SetValue(this, rational, null);
								extractedDictionary.Add(query, keys);
								continue;
							}
							else
							{
								// A direct assignment throws when the raw type does not match the
								// property type. That exception sends the value into the
								// conversion fallback below.
								mi.SetValue(this, keys, null);
							}
						}
						catch (Exception) // known category mismatch type.
						{
							try
							{
								// The fallback looks for a constructor on the property type that
								// takes the raw value's exact runtime type, such as an Xmp wrapper
								// built from a string or an array.
								var ctor = mi.PropertyType.GetConstructor(new Type[] { keys.GetType() });
								if (ctor != null)
								{
									var createValue = ctor.Invoke(new object[] { keys }); // create type define in Xmp namespace form BitmapMetadata values.
									if (createValue != null)
									{
										mi.SetValue(this, createValue, null); // Set value
									}
									else
									{
										// It is a known category which was able to be extracted, but the content is corrupted.
										exifDictionary.Add(query, keys);
									}
								}
								else
								{
									// It is a known category which was able to be extracted, but the content is corrupted.
									exifDictionary.Add(query, keys);
								}
							}
							catch (Exception) // It is a known category which was able to be extracted, but the content is corrupted.
							{
								// keys cannot be null at this point, so this branch always records
								// the raw value.
								if (keys!=null)
									exifDictionary.Add(query, keys);
							}
						}
					}
					else
						if (keys != null) // unknown category.
					{
						// Entries with no matching property are kept raw, keyed by the full query
						// string including the leading "/". Dictionary.Add throws if the same
						// query is added twice, so calling Read twice on one instance fails on a
						// repeated key.
						exifDictionary.Add(query, keys);
					}

					// Every entry that could be read is recorded here, whether it was mapped,
					// converted or left unmapped. This is the only collection Save writes out.
					if (keys != null)
					extractedDictionary.Add(query, keys);
			}
		}

		/// <summary>
		/// Save the instance to BitmapMetadata.
		/// </summary>
		/// <param name="containerName">BitmapMetadata container name.</param>
		/// <returns>An instance of BitmapMetadata.</returns>
		public BitmapMetadata Save(string containerName = "exif")
        {
            // The new block contains only the raw values captured by Read. Changes made later to
            // the typed properties are never written out.
            var metadata = new BitmapMetadata(containerName);

            foreach (var keyValue in extractedDictionary)
            {
                // The entries are written under the same query paths they were read from, so they
                // are relative to the container created above.
                metadata.SetQueryIfNotNull(keyValue.Key, keyValue.Value);
            }

            return metadata;
        }
    }
}
