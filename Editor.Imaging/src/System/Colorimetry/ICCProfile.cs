/*
 * Reads a color profile from a byte array, file or file Uri, and exposes its header fields,
 * primaries, white and black points, tone curves and text as properties. The constructor picks one
 * of two parsers: binary ICC data goes through ParseHeader and then ParseTagTable, and anything
 * else is deserialized as a ColorDeviceModel XML document. Every later getter branches on whether
 * ColorDeviceModelProfile is null, reading either the tag table or the deserialized measurement
 * data. RGB virtual device measurements are divided by 100 and mapped through a shared Bradford
 * adaptation matrix toward D50, and the tone curves are parsed lazily and cached in fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Xml.Serialization;

namespace System.Colorimetry
{
    /// <summary>
    /// One instance wraps one profile buffer; nothing written after construction goes back into
    /// ProfileBytes, and Tags holds views into that same array rather than copies.
    /// </summary>
    public class ICCProfile
    {
        /// <summary>
        /// The bytes are parsed in the chained constructor before FileName is set, so a parse
        /// failure throws without a FileName ever being recorded.
        /// </summary>
        public ICCProfile(string file) : this(System.IO.File.ReadAllBytes(file))
        {
            FileName = file;
        }

        /// <summary>
        /// Only the Uri's LocalPath is used, both for reading and for FileName, so the Uri has to
        /// resolve to a local file.
        /// </summary>
        public ICCProfile(Uri uri) : this(System.IO.File.ReadAllBytes(uri.LocalPath))
        {
            FileName = uri.LocalPath;
        }

        /// <summary>
        /// Maps each tag signature from the ICC tag table to its offset and size inside
        /// profileBytes; it stays empty for ColorDeviceModel profiles.
        /// </summary>
        readonly Dictionary<ProfileTag, BufferOffsetSize> tags = new Dictionary<ProfileTag, BufferOffsetSize>();

        public ICCProfile(byte[] profileBytes)
        {
            if (profileBytes == null)
            {
                throw new ArgumentNullException("profileBytes");
            }

            // Stored before either parser runs, because ParseHeader, ParseTagTable and the error
            // report in ParseColorDeviceModel all read the field, not the argument.
            this.profileBytes = profileBytes;

            // 0x61637370 = 'acsp'
            if (profileBytes.Length > 40 && BitConverterBE.ToUInt32(profileBytes, 36) != 0x61637370)
            {
                // Only a buffer longer than 40 bytes whose bytes 36 to 39 differ from the
                // signature is treated as XML; a buffer of 40 bytes or fewer always takes the
                // binary ICC path below.
                ParseColorDeviceModel(profileBytes);
                return;
            }

            // The header must be read first; the tag table starts at byte 128, right after it.
            ParseHeader();
            ParseTagTable();
        }

        string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        byte[] profileBytes;
        public byte[] ProfileBytes
        {
            get { return profileBytes; }
        }

        /// <summary>
        /// Bradford matrix from the device's measured white to D50, built only for an RGB virtual
        /// device ColorDeviceModel; it stays null for ICC data, and the primary, white and black
        /// point getters use it only on the ColorDeviceModel branch.
        /// </summary>
        ColorMatrix adaptationMatrix;

        /// <summary>
        /// Builds a WPF ColorContext from FileName when one is set, so FileName must be a string
        /// the Uri constructor accepts, such as an absolute path. Otherwise it copies ProfileBytes
        /// to a temporary file, builds the context from that file and then deletes the file.
        /// </summary>
        public Windows.Media.ColorContext CreateColorContext()
        {
            if (!string.IsNullOrEmpty(FileName))
            {
                return new Windows.Media.ColorContext(new Uri(FileName));
            }

            // ProfileBytes is never null after construction, so this return is reached only if no
            // constructor ran the byte array path.
            if (ProfileBytes == null)
            {
                return null;
            }

            var file = IO.Path.GetTempFileName();
            IO.File.WriteAllBytes(file, ProfileBytes);

            var result = new Windows.Media.ColorContext(new Uri(file));
            try
            {
                // Deletion happens after the ColorContext exists; a failed delete leaves the
                // temporary file on disk instead of failing the call.
                IO.File.Delete(file);
            }
            catch (Exception)
            {
                // Ignore errors deleting the temporary ICC profile.
            }

            return result;
        }

        /// <summary>
        /// Create an ICC Profile from a ColorDeviceModel
        /// <see cref="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/color/rdd_color_analysis.asp"/>
        /// </summary>
        private void ParseColorDeviceModel(byte[] microsoftProfilBytes)
        {
            // success is set only when the item is an RGB virtual device, so any other item kind,
            // like a deserialization failure, falls into the error report below even though some
            // header fields were already set.
            bool success = false;
            MemoryStream stream = new MemoryStream(microsoftProfilBytes);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ColorDeviceModel));
                // A document of another root type yields null through the as cast, and the whole
                // block is skipped.
                colorDeviceModelProfile = serializer.Deserialize(stream) as ColorDeviceModel;
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        ColorDeviceModelRGBVirtualDevice device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        // Measured primaries are stored on a 0 to 100 scale, so dividing by 100
                        // gives unit-scale XYZ; for example a WhitePrimary Y of 100 becomes 1.0.
                        var whiteIlluminant = new XYZ(
                            (float)device.MeasurementData.WhitePrimary.X / 100.0F,
                            (float)device.MeasurementData.WhitePrimary.Y / 100.0F,
                            (float)device.MeasurementData.WhitePrimary.Z / 100.0F);

                        adaptationMatrix = new ColorMatrix();
                        // The matrix adapts from the device white to D50 with Bradford; the
                        // primary, white and black point getters reuse it, so it must be built
                        // before any of them is read.
                        adaptationMatrix.ChromaticAdaptation(whiteIlluminant, XYZ.D50, AdaptationMethod.Bradford);
                        // The illuminant is the measured white after adaptation, so it lands near
                        // D50 rather than on the device's native white.
                        ParseIlluminant(adaptationMatrix.Transform(whiteIlluminant));

                        if (device.MeasurementData != null)
                        {
                            ParseCreateDate(device.MeasurementData.TimeStamp);
                        }
                        success = true;
                    }
                    // These fixed values mark every ColorDeviceModel as an RGB display with an XYZ
                    // connection space, since the XML carries no ICC header.
                    ParseDeviceClassEnum(DeviceClassEnum.DisplayDevice);
                    ParseColorSpace(ColorSpaceSignature.rgbData);
                    ParseProfileConnectionColorSpace(ColorSpaceSignature.XYZData);
                    if (ColorDeviceModelProfile.Author != null && ColorDeviceModelProfile.Author.Text != null && !string.IsNullOrEmpty(ColorDeviceModelProfile.Author.Text.Value))
                    {
                        ParseCreator(ColorDeviceModelProfile.Author.Text.Value);
                    }
                    ParseProfileId(ColorDeviceModelProfile.ID);
                }
            }
            catch (Exception)
            {
                // Not a readable ColorDeviceModel; reported below.
            }
            finally
            {
                // The stream is disposed whether deserialization succeeded, failed or threw.
                stream.Dispose();
            }

            if (!success)
            {
                // A little-endian UTF-16 byte order mark means the data is text, so the whole
                // buffer is decoded and placed in the message to show what was actually read.
                if (microsoftProfilBytes[0] == 0xFF && microsoftProfilBytes[1] == 0xFE)
                {
                    throw new InvalidOperationException("This ICC profile is not supported\r\n" +
                    System.Text.Encoding.Unicode.GetString(microsoftProfilBytes));
                }

                // Same report for a big-endian UTF-16 byte order mark.
                if (microsoftProfilBytes[0] == 0xFE && microsoftProfilBytes[1] == 0xFF)
                {
                    throw new InvalidOperationException("This ICC profile is not supported\r\n" +
                    System.Text.Encoding.BigEndianUnicode.GetString(microsoftProfilBytes));
                }

                string test = null;
                try
                {
                    // ASCII decoding turns any non-ASCII byte into a replacement character rather
                    // than failing, so the message shows the readable parts of the buffer.
                    test = System.Text.Encoding.ASCII.GetString(microsoftProfilBytes);
                }
                catch (Exception)
                {
                }

                if (!string.IsNullOrEmpty(test))
                {
                    throw new NotSupportedException("This ICC profile is not supported\r\n" + test);
                }

                StringBuilder sb = new StringBuilder();
                // Hex dump of the first 40 bytes, two uppercase hex digits per byte, for example a
                // byte 0x0A gives "0A"; the constructor only sends buffers longer than 40 bytes
                // here, so every index is in range.
                for (int offset = 0; offset < 40; offset++)
                {
                    sb.Append(profileBytes[offset].ToString("X2"));
                }
                throw new NotSupportedException("This profile is not recognized. Size is " + profileBytes.Length.ToString() + " bytes.\r\n" + sb.ToString());
            }
        }

        ColorDeviceModel colorDeviceModelProfile;
        public ColorDeviceModel ColorDeviceModelProfile
        {
            get { return colorDeviceModelProfile; }
        }

        private void ParseHeader()
        {
            // Each header field is read big-endian at its fixed offset and stored through its
            // Parse method; the offsets and sizes match the layout tables on the properties below.
            ParseSize((int)BitConverterBE.ToUInt32(profileBytes, 0));
            ParseCMMType(Encoding.ASCII.GetString(profileBytes, 4, 4));
            // The four bytes from 8 to 11 become the four Version components, in the order they
            // appear in the buffer.
            ParseVersion(new Version(profileBytes[8], profileBytes[9], profileBytes[10], profileBytes[11]));
            ParseDeviceClassEnum((DeviceClassEnum)BitConverterBE.ToUInt32(profileBytes, 12));
            ParseColorSpace((ColorSpaceSignature)BitConverterBE.ToUInt32(profileBytes, 16));
            ParseProfileConnectionColorSpace((ColorSpaceSignature)BitConverterBE.ToUInt32(profileBytes, 20));
            ParseCreateDate(BitConverterBE.ToDateTimeNumber(profileBytes, 24));
            ParsePrimaryPlatform(Encoding.ASCII.GetString(profileBytes, 40, 4));
            ParseFlags((ProfileFlags)BitConverterBE.ToUInt32(profileBytes, 44));
            ParseManufacturer(Encoding.ASCII.GetString(profileBytes, 48, 4));
            ParseModel(Encoding.ASCII.GetString(profileBytes, 52, 4));
            // Attributes is the only 8-byte field, so it is read as a UInt64.
            ParseAttributes((ProfileAttributes)BitConverterBE.ToUInt64(profileBytes, 56));
            ParseRenderingIntent((ProfileRenderingIntent)BitConverterBE.ToUInt32(profileBytes, 64));
            ParseIlluminant(new XYZ(BitConverterBE.ToS15Fixed16Number(profileBytes, 68),
                           BitConverterBE.ToS15Fixed16Number(profileBytes, 72),
                           BitConverterBE.ToS15Fixed16Number(profileBytes, 76)));
            ParseCreator(Encoding.ASCII.GetString(profileBytes, 80, 4));
            // The 16 bytes at 84 are turned into the ProfileId string by BitConverterBE.ToString.
            ParseProfileId(BitConverterBE.ToString(profileBytes, 84, 16));
            // 100 thru 128 reserved for future use
        }

        public Dictionary<ProfileTag, BufferOffsetSize> Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// Reads the tag table that follows the 128-byte header: a 4-byte count and then that many
        /// 12-byte entries, each holding a signature, an offset and a size.
        /// </summary>
        private void ParseTagTable()
        {
            int offset = 128;
            int tagTableCount = (int)BitConverterBE.ToUInt32(profileBytes, offset);
            int nextTagOffset = offset + 4;
            // A count above int.MaxValue turns negative in the cast, and any count whose entries
            // would run past the buffer is rejected. For example a 1000-byte buffer leaves 868
            // bytes after byte 132, which allows at most 72 entries.
            if (tagTableCount < 0 || tagTableCount > (profileBytes.Length - nextTagOffset) / 12)
            {
                throw new InvalidDataException("Tag count exceeds profile size.");
            }
            for (int tagIndex = 0; tagIndex < tagTableCount; tagIndex++)
            {
                // Dictionary.Add throws on a repeated signature, so a table that lists the same
                // tag twice fails construction.
                tags.Add((ProfileTag)(int)BitConverterBE.ToUInt32(profileBytes, nextTagOffset),
                    new BufferOffsetSize(profileBytes, (int)BitConverterBE.ToUInt32(profileBytes, nextTagOffset + 4),
                        (int)BitConverterBE.ToUInt32(profileBytes, nextTagOffset + 8), false));
                // Moves to the next 12-byte entry; entries are read strictly in table order.
                nextTagOffset += 12;
            }
        }

        int size;
        /// <summary>
        ///                                                      Bytes        Offset
        ///|-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |            size                                       4           0
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        /// <summary>
        /// The argument is the total size declared in the header; it is stored as read, without
        /// comparing it to ProfileBytes.Length.
        /// </summary>
        private void ParseSize(int offset)
        {
            size = offset;
        }

        string cmmType;
        /// <summary>
        ///                                                      Bytes        Offset
        ///|-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           CMMType                                     4           4
        /// </summary>
        public string CMMType
        {
            get { return cmmType; }
        }

        private void ParseCMMType(string cmmType)
        {
            this.cmmType = cmmType;
        }

        Version version;
        /// <summary>
        ///                                                      Bytes        Offset
        ///|-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Version                                     4           8
        /// </summary>
        public Version Version
        {
            get { return version; }
        }

        private void ParseVersion(Version version)
        {
            this.version = version;
        }

        DeviceClassEnum deviceClass;
        /// <summary>
        ///                                                  Bytes        Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Profile/Device class                        4           12
        /// </summary>
        public DeviceClassEnum DeviceClass
        {
            get { return deviceClass; }
        }

        private void ParseDeviceClassEnum(DeviceClassEnum profileDeviceClass)
        {
            this.deviceClass = profileDeviceClass;
        }

        ColorSpaceSignature colorSpace;
        /// <summary>
        ///                                                  Bytes        Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Color space                                 4           16
        /// </summary>
        public ColorSpaceSignature ColorSpace
        {
            get { return colorSpace; }
        }

        private void ParseColorSpace(ColorSpaceSignature colorSpace)
        {
            this.colorSpace = colorSpace;
        }

        ColorSpaceSignature profileConnectionColorSpace;
        /// <summary>
        ///                                                  Bytes        Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           PCS                                         4           20
        /// </summary>
        public ColorSpaceSignature ProfileConnectionColorSpace
        {
            get { return profileConnectionColorSpace; }
        }

        private void ParseProfileConnectionColorSpace(ColorSpaceSignature profileConnectionColorSpace)
        {
            this.profileConnectionColorSpace = profileConnectionColorSpace;
        }

        DateTime createDate;
        /// <summary>
        ///                                                  Bytes        Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Date & time                                 12          24
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
        }

        private void ParseCreateDate(DateTime createDate)
        {
            this.createDate = createDate;
        }

        string primaryPlatform;
        /// <summary>
        ///                                                  Bytes        Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Platform                                    4           40
        /// </summary>
        public string PrimaryPlatform
        {
            get { return primaryPlatform; }
        }

        private void ParsePrimaryPlatform(string plaform)
        {
            this.primaryPlatform = plaform;
        }

        ProfileFlags flags;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Flags                                     4           44
        /// </summary>
        public ProfileFlags Flags
        {
            get { return flags; }
        }

        private void ParseFlags(ProfileFlags profileflags)
        {
            this.flags = profileflags;
        }

        string manufacturer;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Manufacturer                              4           48
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
        }

        private void ParseManufacturer(string manufacturer)
        {
            this.manufacturer = manufacturer;
        }

        string model;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Model                                     4           52
        /// </summary>
        public string Model
        {
            get { return model; }
        }

        private void ParseModel(string model)
        {
            this.model = model;
        }

        ProfileAttributes attributes;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Attributes                                8           56
        /// </summary>
        public ProfileAttributes Attributes
        {
            get { return attributes; }
        }

        private void ParseAttributes(ProfileAttributes attributes)
        {
            this.attributes = attributes;
        }

        ProfileRenderingIntent renderingIntent;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |            Rendering Intent                         4           64
        /// </summary>
        public ProfileRenderingIntent RenderingIntent
        {
            get { return renderingIntent; }
        }

        private void ParseRenderingIntent(ProfileRenderingIntent renderingIntent)
        {
            this.renderingIntent = renderingIntent;
        }

        XYZ illuminant;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |            Illuminant                                 12           68
        /// </summary>
        public XYZ Illuminant
        {
            get { return illuminant; }
        }

        private void ParseIlluminant(XYZ illuminant)
        {
            this.illuminant = illuminant;
        }

        string creator;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |           Profile cretor                            4           80
        /// </summary>
        public string Creator
        {
            get { return creator; }
        }

        private void ParseCreator(string creator)
        {
            this.creator = creator;
        }

        string profileId;
        /// <summary>
        ///                                                 Bytes      Offset
        /// |-----------------|-------------------|---------------------|------------|
        /// |       byte 0    |    byte 1         |    byte 2           |  byte 3    |
        /// |            Profile ID (MD5)     16                  84
        /// </summary>
        public string ProfileId
        {
            get { return profileId; }
        }

        private void ParseProfileId(string idMd5)
        {
            this.profileId = idMd5;
        }

        /// <summary>
        /// Builds a new matrix on each get from the nine components of the red, green and blue
        /// primaries, in that order; missing primary tags contribute all-zero rows.
        /// </summary>
        public ColorMatrix RGB2XYZ
        {
            get
            {
                return new ColorMatrix(RedPrimary.X, RedPrimary.Y, RedPrimary.Z,
                GreenPrimary.X, GreenPrimary.Y, GreenPrimary.Z,
                BluePrimary.X, BluePrimary.Y, BluePrimary.Z);
            }
        }

        /// <summary>
        /// Inverts a freshly built RGB2XYZ, so the inversion never changes a matrix that another
        /// caller holds; a singular primaries matrix is passed to ColorMatrix.Invert as is.
        /// </summary>
        public ColorMatrix XYZ2RGB
        {
            get
            {
                var rgb2xyz = RGB2XYZ;
                rgb2xyz.Invert();
                return rgb2xyz;
            }
        }

        /// <summary>
        /// Same inversion, taken from the white-adapted RGB2XYZ_Native matrix.
        /// </summary>
        public ColorMatrix XYZ2RGB_Native
        {
            get
            {
                var rgb2xyz = RGB2XYZ_Native;
                rgb2xyz.Invert();
                return rgb2xyz;
            }
        }

        /// <summary>
        /// Starts from the same primaries matrix as RGB2XYZ and then calls Adaptation with D50 as
        /// the source white and WhitePoint as the target, using Bradford.
        /// </summary>
        public ColorMatrix RGB2XYZ_Native
        {
            get
            {
                var rgb2xyz = new ColorMatrix(RedPrimary.X, RedPrimary.Y, RedPrimary.Z,
                GreenPrimary.X, GreenPrimary.Y, GreenPrimary.Z,
                BluePrimary.X, BluePrimary.Y, BluePrimary.Z);
                rgb2xyz.Adaptation(XYZ.D50, WhitePoint, AdaptationMethod.Bradford);
                return rgb2xyz;
            }
        }

        /// <summary>
        /// Produces a matrix from this profile's RGB to the RGB of the xyz2rgb matrix passed in. It
        /// adapts only when Illuminant differs from refWhite by more than 0.001 in any component;
        /// for example an X gap of 0.0005 with equal Y and Z skips adaptation, while a gap of 0.002
        /// triggers it.
        /// </summary>
        public ColorMatrix ConvertTo(XYZ refWhite, ColorMatrix xyz2rgb)
        {
            var orig2rgb = RGB2XYZ;
            if (Math.Abs(Illuminant.X - refWhite.X) > 0.001
                || Math.Abs(Illuminant.Y - refWhite.Y) > 0.001
                || Math.Abs(Illuminant.Z - refWhite.Z) > 0.001)
            {
                // The source white passed here is Illuminant, the white the matrix is relative
                // to, matching the test above.
                orig2rgb.ChromaticAdaptation(Illuminant, refWhite, AdaptationMethod.Bradford);
            }

            // Appending after the optional adaptation keeps the order RGB to XYZ, then white
            // adaptation, then XYZ to the target RGB.
            orig2rgb.Append(xyz2rgb);
            return orig2rgb;
        }

        public string Copyright
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Author != null && !string.IsNullOrEmpty(ColorDeviceModelProfile.Author.Text.Value))
                    {
                        return ColorDeviceModelProfile.Author.Text.Value;
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.Copyright, out tag))
                    {
                        // GetText throws NotSupportedException when the tag's type is none of the
                        // three text types it handles.
                        return GetText(tag.Buffer, tag.Offset, tag.Size);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the profile name for a ColorDeviceModel, replacing two known XML names with
        /// their usual display names, or the decoded description tag for ICC data; null if neither
        /// is present.
        /// </summary>
        public string Description
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.ProfileName != null && !string.IsNullOrEmpty(ColorDeviceModelProfile.ProfileName.Text.Value))
                    {
                        if (ColorDeviceModelProfile.ProfileName.Text.Value == "sRGB Standard Color Space Profile")
                        {
                            return "sRGB IEC61966-2.1";
                        }

                        if (ColorDeviceModelProfile.ProfileName.Text.Value == "AdobeRGB")
                        {
                            return "Adobe RGB (1998)";
                        }
                        return ColorDeviceModelProfile.ProfileName.Text.Value;
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.ProfileDescription, out tag))
                    {
                        return GetText(tag.Buffer, tag.Offset, tag.Size);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Black point as XYZ: the measured black primary, scaled and adapted like the other
        /// primaries, or the media black point tag. A default XYZ is returned when neither is
        /// available.
        /// </summary>
        public XYZ BlackPoint
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        var keyXYZ = new XYZ(
                            (float)device.MeasurementData.BlackPrimary.X / 100.0F,
                            (float)device.MeasurementData.BlackPrimary.Y / 100.0F,
                            (float)device.MeasurementData.BlackPrimary.Z / 100.0F);
                        // This uses the matrix built in ParseColorDeviceModel, so the result is
                        // relative to D50, not to the device white.
                        return adaptationMatrix.Transform(keyXYZ);
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.MediaBlackPoint, out tag))
                    {
                        return GetXYZ(tag.Buffer, tag.Offset);
                    }
                }

                return new XYZ();
            }
        }

        /// <summary>
        /// White point, read the same way as BlackPoint. On the ColorDeviceModel branch it equals
        /// the Illuminant set during parsing, since both apply the same adaptation to the same
        /// white measurement.
        /// </summary>
        public XYZ WhitePoint
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        var keyXYZ = new XYZ(
                            (float)device.MeasurementData.WhitePrimary.X / 100.0F,
                            (float)device.MeasurementData.WhitePrimary.Y / 100.0F,
                            (float)device.MeasurementData.WhitePrimary.Z / 100.0F);
                        return adaptationMatrix.Transform(keyXYZ);
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.MediaWhitePoint, out tag))
                    {
                        return GetXYZ(tag.Buffer, tag.Offset);
                    }
                }

                return new XYZ();
            }
        }

        /// <summary>
        /// The red primary as XYZ, either scaled and adapted from the measurement or read from the
        /// red colorant tag; RGB2XYZ and its inverses are built from this and the two getters
        /// below.
        /// </summary>
        public XYZ RedPrimary
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        var keyXYZ = new XYZ(
                            (float)device.MeasurementData.RedPrimary.X / 100.0F,
                            (float)device.MeasurementData.RedPrimary.Y / 100.0F,
                            (float)device.MeasurementData.RedPrimary.Z / 100.0F);
                        return adaptationMatrix.Transform(keyXYZ);
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.RedMatrixColor, out tag))
                    {
                        return GetXYZ(tag.Buffer, tag.Offset);
                    }
                }

                return new XYZ();
            }
        }

        public XYZ GreenPrimary
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        var keyXYZ = new XYZ(
                            (float)device.MeasurementData.GreenPrimary.X / 100.0F,
                            (float)device.MeasurementData.GreenPrimary.Y / 100.0F,
                            (float)device.MeasurementData.GreenPrimary.Z / 100.0F);
                        return adaptationMatrix.Transform(keyXYZ);
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.GreenMatrixColor, out tag))
                    {
                        return GetXYZ(tag.Buffer, tag.Offset);
                    }
                }

                return new XYZ();
            }
        }

        public XYZ BluePrimary
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        var keyXYZ = new XYZ(
                            (float)device.MeasurementData.BluePrimary.X / 100.0F,
                            (float)device.MeasurementData.BluePrimary.Y / 100.0F,
                            (float)device.MeasurementData.BluePrimary.Z / 100.0F);
                        return adaptationMatrix.Transform(keyXYZ);
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.BlueMatrixColor, out tag))
                    {
                        return GetXYZ(tag.Buffer, tag.Offset);
                    }
                }

                return new XYZ();
            }
        }

        /// <summary>
        /// For a ColorDeviceModel, only the two gain and offset gamma models count as parametric; a
        /// plain gamma or an HDR lookup table does not. For ICC data it checks the tag's type
        /// signature, and it returns false when the tag or the device kind is missing.
        /// </summary>
        public bool IsRedTRCParametricCurve
        {
            get
            {
                if (ColorDeviceModelProfile != null)
                {
                    if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                    {
                        var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                        return device.MeasurementData.Item is GammaOffsetGainLinearGainType || device.MeasurementData.Item is GammaOffsetGainType;
                    }
                }
                else
                {
                    BufferOffsetSize tag;
                    if (tags.TryGetValue(ProfileTag.RedTRC, out tag))
                    {
                        var type = GetProfileType(tag.Buffer, tag.Offset);
                        return type == ProfileType.ParametricCurve;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Cache for RedTRC; it is filled on the first get that finds curve data and is then
        /// returned unchanged.
        /// </summary>
        float[] redTRC;
        /// <summary>
        /// The array length tells which kind of curve it is: one value is a plain gamma, three or
        /// more values come from a parametric form, and a longer table from a sampled curve. A
        /// missing tag, or a measurement model none of the branches knows, leaves the cache null,
        /// so every later get searches again and returns null.
        /// </summary>
        public float[] RedTRC
        {
            get
            {
                if (redTRC == null)
                {
                    if (ColorDeviceModelProfile != null)
                    {
                        if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                            if (device.MeasurementData.Item is GammaType)
                            {
                                redTRC = new float[] { ((GammaType)device.MeasurementData.Item).value };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainType)
                            {
                                var offsetGain = ((GammaOffsetGainType)device.MeasurementData.Item);
                                // Three values like a parametric curve's first form: gamma, gain,
                                // and offset multiplied by gain. For example a gain of 2 and an
                                // offset of 0.25 give a third value of 0.5.
                                redTRC = new float[] { offsetGain.Gamma, offsetGain.Gain, offsetGain.Offset * offsetGain.Gain };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                var gamma = (GammaOffsetGainLinearGainType)device.MeasurementData.Item;
                                // Five values: gamma, gain, offset times gain, the reciprocal of
                                // the linear gain and the transition point. For example a
                                // LinearGain of 4 is stored as 0.25.
                                redTRC = new float[] { gamma.Gamma, gamma.Gain, gamma.Offset * gamma.Gain, 1 / gamma.LinearGain, gamma.TransitionPoint };
                            }
                            else if (device.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                var curve = (HDRToneResponseCurvesType)device.MeasurementData.Item;
                                // Rejects a negative length or one longer than the output table. A
                                // length of 0 never touches the table and gives an empty array,
                                // which is cached as a non-null result.
                                if (curve.TRCLength < 0 || (curve.TRCLength > 0 && curve.TRCLength > curve.RedTRC.Output.Length))
                                {
                                    throw new InvalidDataException("TRC length exceeds curve data.");
                                }
                                redTRC = new float[curve.TRCLength];
                                for (int i = 0; i < curve.TRCLength; i++)
                                {
                                    redTRC[i] = curve.RedTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            // A ColorDeviceModel that is not an RGB virtual device has no tone
                            // curves this class can read, so the getter throws rather than
                            // returning null.
                            throw new NotImplementedException("ColorDeviceModelProfile.Item is not ColorDeviceModelRGBVirtualDevice");
                        }
                    }
                    else
                    {
                        BufferOffsetSize tag;
                        if (tags.TryGetValue(ProfileTag.RedTRC, out tag))
                        {
                            var type = GetProfileType(tag.Buffer, tag.Offset);
                            switch (type)
                            {
                                case ProfileType.Curve:
                                    // A curve tag yields one gamma value or a normalized sample
                                    // table; see GetCurvetype.
                                    redTRC = GetCurvetype(tag.Buffer, tag.Offset);
                                    break;
                                case ProfileType.ParametricCurve:
                                    // A parametric tag yields between one and seven raw
                                    // parameters, depending on its function type.
                                    redTRC = GetParametricCurveType(tag.Buffer, tag.Offset);
                                    break;
                                default:
                                    // Any other tag type throws on every get, because the cache
                                    // stays null.
                                    throw new NotImplementedException("TRC curve not implemented:" + type.ToString());
                            }
                        }
                    }
                }
                return redTRC;
            }
        }

        float[] greenTRC;
        /// <summary>
        /// Same lookup and caching as RedTRC, applied to the green measurement model or the green
        /// tone curve tag.
        /// </summary>
        public float[] GreenTRC
        {
            get
            {
                if (greenTRC == null)
                {
                    if (ColorDeviceModelProfile != null)
                    {
                        if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                            if (device.MeasurementData.Item is GammaType)
                            {
                                greenTRC = new float[] { ((GammaType)device.MeasurementData.Item).value };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainType)
                            {
                                var offsetGain = ((GammaOffsetGainType)device.MeasurementData.Item);
                                greenTRC = new float[] { offsetGain.Gamma, offsetGain.Gain, offsetGain.Offset * offsetGain.Gain };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                var offsetGain = ((GammaOffsetGainLinearGainType)device.MeasurementData.Item);
                                greenTRC = new float[] { offsetGain.Gamma, offsetGain.Gain, offsetGain.Offset * offsetGain.Gain, 1 / offsetGain.LinearGain, offsetGain.TransitionPoint };
                            }
                            else if (device.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                var curve = (HDRToneResponseCurvesType)device.MeasurementData.Item;
                                if (curve.TRCLength < 0 || (curve.TRCLength > 0 && curve.TRCLength > curve.GreenTRC.Output.Length))
                                {
                                    throw new InvalidDataException("TRC length exceeds curve data.");
                                }
                                greenTRC = new float[curve.TRCLength];
                                for (int i = 0; i < curve.TRCLength; i++)
                                {
                                    greenTRC[i] = curve.GreenTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            throw new NotImplementedException("ColorDeviceModelProfile.Item is not ColorDeviceModelRGBVirtualDevice");
                        }
                    }
                    else
                    {
                        BufferOffsetSize tag;
                        if (tags.TryGetValue(ProfileTag.GreenTRC, out tag))
                        {
                            var type = GetProfileType(tag.Buffer, tag.Offset);
                            switch (type)
                            {
                                case ProfileType.Curve:
                                    greenTRC = GetCurvetype(tag.Buffer, tag.Offset);
                                    break;
                                case ProfileType.ParametricCurve:
                                    greenTRC = GetParametricCurveType(tag.Buffer, tag.Offset);
                                    break;
                                default:
                                    throw new NotImplementedException("TRC curve not implemented:" + type.ToString());
                            }
                        }
                    }
                }
                return greenTRC;
            }
        }

        float[] blueTRC;
        /// <summary>
        /// Same lookup and caching as RedTRC, applied to the blue measurement model or the blue
        /// tone curve tag.
        /// </summary>
        public float[] BlueTRC
        {
            get
            {
                if (blueTRC == null)
                {
                    if (ColorDeviceModelProfile != null)
                    {
                        if (ColorDeviceModelProfile.Item is ColorDeviceModelRGBVirtualDevice)
                        {
                            var device = (ColorDeviceModelRGBVirtualDevice)ColorDeviceModelProfile.Item;
                            if (device.MeasurementData.Item is GammaType)
                            {
                                blueTRC = new float[] { ((GammaType)device.MeasurementData.Item).value };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainType)
                            {
                                var offsetGain = ((GammaOffsetGainType)device.MeasurementData.Item);
                                blueTRC = new float[] { offsetGain.Gamma, offsetGain.Gain, offsetGain.Offset * offsetGain.Gain };
                            }
                            else if (device.MeasurementData.Item is GammaOffsetGainLinearGainType)
                            {
                                var offsetGain = ((GammaOffsetGainLinearGainType)device.MeasurementData.Item);
                                blueTRC = new float[] { offsetGain.Gamma, offsetGain.Gain, offsetGain.Offset * offsetGain.Gain, 1 / offsetGain.LinearGain, offsetGain.TransitionPoint };
                            }
                            else if (device.MeasurementData.Item is HDRToneResponseCurvesType)
                            {
                                var curve = (HDRToneResponseCurvesType)device.MeasurementData.Item;
                                if (curve.TRCLength < 0 || (curve.TRCLength > 0 && curve.TRCLength > curve.BlueTRC.Output.Length))
                                {
                                    throw new InvalidDataException("TRC length exceeds curve data.");
                                }
                                blueTRC = new float[curve.TRCLength];
                                for (int i = 0; i < curve.TRCLength; i++)
                                {
                                    blueTRC[i] = curve.BlueTRC.Output[i];
                                }
                            }
                        }
                        else
                        {
                            throw new NotImplementedException("ColorDeviceModelProfile.Item is not ColorDeviceModelRGBVirtualDevice");
                        }
                    }
                    else
                    {
                        BufferOffsetSize tag;
                        if (tags.TryGetValue(ProfileTag.BlueTRC, out tag))
                        {
                            var type = GetProfileType(tag.Buffer, tag.Offset);
                            switch (type)
                            {
                                case ProfileType.Curve:
                                    blueTRC = GetCurvetype(tag.Buffer, tag.Offset);
                                    break;
                                case ProfileType.ParametricCurve:
                                    blueTRC = GetParametricCurveType(tag.Buffer, tag.Offset);
                                    break;
                                default:
                                    throw new NotImplementedException("TRC curve not implemented:" + type.ToString());
                            }
                        }
                    }
                }
                return blueTRC;
            }
        }

        /// <summary>
        /// Decodes a curve tag whose entry count sits at offset 8. A count of 0 gives the
        /// one-element curve {1}, a count of 1 gives a single 8.8 fixed-point gamma read at offset
        /// 12, and a larger count gives that many 16-bit samples, each divided by 65535 into the
        /// range 0 to 1.
        /// </summary>
        float[] GetCurvetype(byte[] buffer, int offset)
        {
            int count = (int)BitConverterBE.ToUInt32(buffer, offset + 8);
            switch (count)
            {
                case 0: return new float[] { 1 };
                case 1: return new float[] { BitConverterBE.ToU8Fixed8Number(buffer, offset + 12) };
                default:
                    {
                        // Ensures every 2-byte sample lies inside the buffer. For example with a
                        // 600-byte buffer and a tag at 500, at most (600 - 500 - 12) / 2 = 44
                        // samples are allowed; a count above int.MaxValue turns negative and is
                        // rejected as well.
                        if (count < 0 || count > (buffer.Length - offset - 12) / 2)
                        {
                            throw new InvalidDataException("Curve entry count exceeds profile size.");
                        }
                        float[] redTRC = new float[count];
                        for (int index = 0; index < count; index++)
                        {
                            // For example a stored sample of 32768 becomes 32768 / 65535, about
                            // 0.500008.
                            redTRC[index] = (float)(BitConverterBE.ToUInt16(buffer, offset + 12 + index * 2)) / UInt16.MaxValue;
                        }
                        return redTRC;
                    }
            }
        }

        /// <summary>
        /// Reads the function type as a 16-bit value at offset 8 and returns its s15.16 parameters,
        /// which are 4 bytes apart starting at offset 12. Function types 0 to 4 return 1, 3, 4, 5
        /// and 7 parameters; any other type throws NotImplementedException.
        /// </summary>
        float[] GetParametricCurveType(byte[] buffer, int offset)
        {
            int functionType = BitConverterBE.ToUInt16(buffer, offset + 8);
            switch (functionType)
            {
                case 0: return new float[] { BitConverterBE.ToS15Fixed16Number(buffer, offset + 12) };
                case 1: return new float[] { BitConverterBE.ToS15Fixed16Number(buffer, offset + 12), BitConverterBE.ToS15Fixed16Number(buffer, offset + 16), BitConverterBE.ToS15Fixed16Number(buffer, offset + 20) };
                case 2: return new float[] { BitConverterBE.ToS15Fixed16Number(buffer, offset + 12), BitConverterBE.ToS15Fixed16Number(buffer, offset + 16), BitConverterBE.ToS15Fixed16Number(buffer, offset + 20), BitConverterBE.ToS15Fixed16Number(buffer, offset + 24) };
                case 3: return new float[] { BitConverterBE.ToS15Fixed16Number(buffer, offset + 12), BitConverterBE.ToS15Fixed16Number(buffer, offset + 16), BitConverterBE.ToS15Fixed16Number(buffer, offset + 20), BitConverterBE.ToS15Fixed16Number(buffer, offset + 24), BitConverterBE.ToS15Fixed16Number(buffer, offset + 28) };
                case 4: return new float[] { BitConverterBE.ToS15Fixed16Number(buffer, offset + 12), BitConverterBE.ToS15Fixed16Number(buffer, offset + 16), BitConverterBE.ToS15Fixed16Number(buffer, offset + 20), BitConverterBE.ToS15Fixed16Number(buffer, offset + 24), BitConverterBE.ToS15Fixed16Number(buffer, offset + 28), BitConverterBE.ToS15Fixed16Number(buffer, offset + 32), BitConverterBE.ToS15Fixed16Number(buffer, offset + 36) };
                default: throw new NotImplementedException("ParametricCurveType number:" + functionType.ToString() + "not implemented ");
            }
        }

        /// <summary>
        /// Picks the decoder from the tag's type signature; the three text layouts store their
        /// characters at different places and in different encodings.
        /// </summary>
        string GetText(byte[] buffer, int offset, int size)
        {
            switch (GetProfileType(buffer, offset))
            {
                case ProfileType.TextDescription:
                    return GetTextDescription(buffer, offset, size);
                case ProfileType.MultiLocalizedUnicode:
                    return GetMultiLocalizedUnicode(buffer, offset, size);
                case ProfileType.Text:
                    return GetTextProfile(buffer, offset, size);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// The first 4 bytes of every tag hold its type signature, read big-endian and cast to
        /// ProfileType.
        /// </summary>
        ProfileType GetProfileType(byte[] buffer, int offset)
        {
            return (ProfileType)(int)BitConverterBE.ToUInt32(buffer, offset);
        }

        /// <summary>
        /// Returns the first XYZ triple of the tag: three s15.16 numbers at offsets 8, 12 and 16
        /// from the tag start.
        /// </summary>
        XYZ GetXYZ(byte[] buffer, int offset)
        {
            offset += 8; // skip the type and the resetved fields.
            return new XYZ(BitConverterBE.ToS15Fixed16Number(buffer, offset), BitConverterBE.ToS15Fixed16Number(buffer, offset + 4), BitConverterBE.ToS15Fixed16Number(buffer, offset + 8));
        }

        /// <summary>
        /// Plain text starts after the 8-byte type and reserved header, and the last byte of the
        /// tag is left out. For example a tag size of 20 gives 11 ASCII characters, read from
        /// offset 8. The check rejects sizes below 9 and text that would run past the buffer.
        /// </summary>
        private string GetTextProfile(byte[] buffer, int offset, int size)
        {
            if (size < 9 || size - 9 > buffer.Length - offset - 8)
            {
                throw new InvalidDataException("Text size exceeds profile size.");
            }
            byte[] textBytes = new byte[size - 9];
            Array.Copy(buffer, offset + 8, textBytes, 0, textBytes.Length);
            return Encoding.ASCII.GetString(textBytes);
        }

        /// <summary>
        /// The ASCII length at offset 8 counts a trailing zero byte, so count - 1 characters are
        /// read from offset 12; for example a count of 12 gives 11 characters.
        /// </summary>
        string GetTextDescription(byte[] buffer, int offset, int size)
        {
            offset += 8; // skip the type and the resetved fields.
            var count = (int)BitConverterBE.ToUInt32(buffer, offset);
            offset += 4;
            // subtracting -1 from the lenghth below to remove trailing zeros.  Just a bit of formatting
            return Encoding.ASCII.GetString(buffer, offset, count - 1);
        }

        /// <summary>
        /// Returns only the first record's string. Relative to the tag start, the record count is
        /// at offset 8 and the first record begins at 16, with its string length at 20 and its
        /// string offset at 24; that string offset is measured from the tag start.
        /// </summary>
        string GetMultiLocalizedUnicode(byte[] buffer, int offset, int size)
        {
            int tagStart = offset;
            offset += 8; // skip the type and the resetved fields.
            var recordCount = (int)BitConverterBE.ToUInt32(buffer, offset);
            offset += 4;
            // A zero record count, or a count above int.MaxValue that turns negative in the cast,
            // gives an empty string.
            if (0 >= recordCount)
            {
                return string.Empty;
            }
            string language = Encoding.ASCII.GetString(buffer, offset + 4, 2);
            string country = Encoding.ASCII.GetString(buffer, offset + 6, 2);
            var length = BitConverterBE.ToUInt32(buffer, offset + 8);
            var position = BitConverterBE.ToUInt32(buffer, offset + 12);
            // The length is in bytes, and the text is big-endian UTF-16, so a length of 22 gives
            // 11 characters.
            return Encoding.BigEndianUnicode.GetString(buffer, tagStart + (int)position, (int)length);
        }

        /// <summary>
        /// Matches the header Illuminant against the known white points using only X and Z, with
        /// the tolerance of IsClose; the first match in the listed order wins, and Unknown is
        /// returned when none matches.
        /// </summary>
        public Illuminant KnownIlluminant
        {
            get
            {
                var x = Illuminant.X;
                var z = Illuminant.Z;
                if (x.IsClose(XYZ.A.X) && z.IsClose(XYZ.A.Z)) return System.Illuminant.A;
                if (x.IsClose(XYZ.B.X) && z.IsClose(XYZ.B.Z)) return System.Illuminant.B;
                if (x.IsClose(XYZ.C.X) && z.IsClose(XYZ.C.Z)) return System.Illuminant.C;
                if (x.IsClose(XYZ.D50.X) && z.IsClose(XYZ.D50.Z)) return System.Illuminant.D50;
                if (x.IsClose(XYZ.D55.X) && z.IsClose(XYZ.D55.Z)) return System.Illuminant.D55;
                if (x.IsClose(XYZ.D65.X) && z.IsClose(XYZ.D65.Z)) return System.Illuminant.D65;
                if (x.IsClose(XYZ.D75.X) && z.IsClose(XYZ.D75.Z)) return System.Illuminant.D75;
                if (x.IsClose(XYZ.E.X) && z.IsClose(XYZ.E.Z)) return System.Illuminant.E;
                if (x.IsClose(XYZ.F2.X) && z.IsClose(XYZ.F2.Z)) return System.Illuminant.F2;
                if (x.IsClose(XYZ.F7.X) && z.IsClose(XYZ.F7.Z)) return System.Illuminant.F7;
                if (x.IsClose(XYZ.F11.X) && z.IsClose(XYZ.F11.Z)) return System.Illuminant.F11;
                return System.Illuminant.Unknown;
            }
        }
    }
}
