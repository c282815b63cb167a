/*
 * Wraps picture decoding, resizing and metadata reads and writes as command objects. The
 * CommandBase subclasses each hold their parameters, do their work in ExecuteCore, and report
 * through Result and Exception. The plain classes only carry arguments and results. Most commands
 * that take a file path first check that the file exists and that FAL.GetFileFormat gives a format
 * listed in BasicConstant.SupportedFormats, and answer FailedToRead otherwise. Several then choose
 * the writer by format: ImageLoadSettings for files written in place, XmlNodeCache for sidecars.
 * Rotation, dates, keywords and metadata reads hand the command object itself to a fresh
 * FaceFilterCache or to PredicateCache, which reads its fields.
 */
namespace GraphicProcessor {
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    
    /// <summary>
    /// Command whose decode is done entirely by ExcludedNames.Decode, which receives the whole
    /// command, Input and Output included, so everything it needs and produces travels through
    /// those two objects.
    /// </summary>
    public class GraphicCmd_PyramidDecode : CommandBase {
        /// <summary>
        /// The constructor does not create it: Input must be assigned, directly or through
        /// ForViewing, before the command runs or Abort is called, because Abort dereferences it
        /// and Decode gets the command that holds it.
        /// </summary>
        private GraphicCmd_PyramidDecode.InputParams input;
        
        private GraphicCmd_PyramidDecode.OutputObject output;
        
        public GraphicCmd_PyramidDecode() {
            // Output exists from construction, so the decode step has an object to fill and
            // callers can read its fields without a null check unless they replace it.
            this.Output = new GraphicCmd_PyramidDecode.OutputObject();
        }
        
        public GraphicCmd_PyramidDecode.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        public GraphicCmd_PyramidDecode.OutputObject Output {
            get {
                return this.output;
            }
            set {
                this.output = value;
            }
        }
        
        internal override void ExecuteCore() {
            // Result is whatever code Decode returns, so success or failure is decided there, not
            // here.
            this.Result = ExcludedNames.Decode(this);
        }
        
        /// <summary>
        /// A decode of the whole picture for viewing: the picture's own size, Bgra32.
        /// </summary>
        public static GraphicCmd_PyramidDecode ForViewing(FileInfoExt file, System.Drawing.Size size, bool rawFullDecode) {
            // The larger side of the requested size becomes ThumbnailSize; for example 6000 by
            // 4000 gives 6000. Squared, OutputToStream, SkipColorConversion and Quality stay at
            // their defaults and TargetFormat stays Bgra32.
            GraphicCmd_PyramidDecode cmd = new GraphicCmd_PyramidDecode();
            cmd.Input = new GraphicCmd_PyramidDecode.InputParams() {
                FilePath = file,
                ThumbnailSize = Math.Max(size.Width, size.Height),
                RawFullDecode = rawFullDecode
            };
            return cmd;
        }
        
        /// <summary>
        /// Asks a running decode to stop at its next step.
        /// </summary>
        public void Abort() {
            // Only raises a flag on the shared Input; nothing here waits for the decode to stop,
            // and it throws if Input was never set.
            this.Input.Abort = true;
        }
        
        public class InputParams {
            
            public FileInfoExt FilePath;
            
            /// <summary>
            /// A single length in pixels; ForViewing fills it with the larger of the requested
            /// width and height.
            /// </summary>
            public int ThumbnailSize;
            
            public bool Squared;
            
            public bool OutputToStream;
            
            /// <summary>
            /// Bgra32 unless the caller overrides it after creating the parameters.
            /// </summary>
            public System.Windows.Media.PixelFormat TargetFormat = PixelFormats.Bgra32;
            
            public QualityLevel Quality;
            
            /// <summary>
            /// Written by Abort and passed to Decode with the rest of Input.
            /// </summary>
            public bool Abort;
            
            public MetaData_GeneralItem Metadata;
            
            /// <summary>Keeps the decoded colours; the caller colour-manages with Output.IccProfile.</summary>
            public bool SkipColorConversion;
            
            /// <summary>For RAW files: decode the sensor data instead of the embedded preview.</summary>
            public bool RawFullDecode;
        }
        
        public class OutputObject {
            
            public Stream ThumbnailStream;
            
            public BitmapSource Bitmap;
            
            /// <summary>The colour profile embedded in the picture, if any.</summary>
            public byte[] IccProfile;
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using GraphicProcessor.Commands;
    using GraphicProcessor.Exif;
    using uCoreServices.FAL;
    using Directory = MetadataExtractor.Directory;
    
    /// <summary>
    /// Command that reads a file's embedded metadata through an inner GraphicCmd_ReadMetadata
    /// handed to PredicateCache.Read, then wraps the tags and maker notes it holds into Output.
    /// </summary>
    public class GraphicCmd_ReadMetadaFull : CommandBase {
        private GraphicCmd_ReadMetadaFull.InputParams input;
        
        private GraphicCmd_ReadMetadaFull.OutputObject output;
        
        public GraphicCmd_ReadMetadaFull() {
            this.Output = new GraphicCmd_ReadMetadaFull.OutputObject();
        }
        
        public GraphicCmd_ReadMetadaFull.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        public GraphicCmd_ReadMetadaFull.OutputObject Output {
            get {
                return this.output;
            }
            set {
                this.output = value;
            }
        }
        
        internal override void ExecuteCore() {
            // A missing file ends at once with FailedToRead; Exception stays unset and Output
            // keeps null fields.
            FileInfoExt fileInfoExt = new FileInfoExt(this.Input.Filename);
            if (fileInfoExt.Exists == false) {
                this.Result = ResultCode.FailedToRead;
                return;
            }
            // Success is assumed first; later steps can only lower it to FailedToRead.
            this.Result = ResultCode.Succesfull;
            Stream stream = null;
            try {
                // The stream is opened here and lent to the inner command, so this method owns it
                // and closes it in the finally block whether the read succeeds, fails or throws.
                stream = File.OpenRead(this.Input.Filename);
                GraphicCmd_ReadMetadata readCommand = new GraphicCmd_ReadMetadata() {
                    FilePath = fileInfoExt,
                    FileStream = stream
                };
                // Read works on readCommand and leaves Result, Tags and MakerNotes on it for the
                // lines below.
                PredicateCache.Read(readCommand);
                // A failed inner read does not stop the copying below, so Output can hold partial
                // or null data while Result says FailedToRead; anything that throws there is
                // caught below.
                if ((readCommand.Result != ResultCode.Succesfull)) {
                    this.Result = ResultCode.FailedToRead;
                }
                this.Output.MakerNotes = readCommand.MakerNotes;
                this.Output.Metadata = new ExifTagCollection(readCommand.Tags);
            }
            catch (Exception ex) {
                this.Exception = ex;
                this.Result = ResultCode.FailedToRead;
            }
            finally {
                if ((stream != null)) {
                    stream.Close();
                }
            }
        }
        
        public class InputParams {
            
            public string Filename;
        }
        
        public class OutputObject {
            
            public ExifTagCollection Metadata;
            
            public MetaData_VideoItem VideoMetadata;
            
            public IEnumerable<Directory> MakerNotes;
        }
    }
}
namespace GraphicProcessor {
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    
    /// <summary>
    /// Command that reads the sidecar of a file through PredicateCache.ReadSidecar and copies part
    /// of what it finds into Output.Metadata.
    /// </summary>
    public class GraphicCmd_ReadMetadaSidecar : CommandBase {
        private GraphicCmd_ReadMetadaSidecar.InputParams input;
        
        private GraphicCmd_ReadMetadaSidecar.OutputObject output;
        
        public GraphicCmd_ReadMetadaSidecar() {
            this.Output = new GraphicCmd_ReadMetadaSidecar.OutputObject();
        }
        
        public GraphicCmd_ReadMetadaSidecar.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        public GraphicCmd_ReadMetadaSidecar.OutputObject Output {
            get {
                return this.output;
            }
            set {
                this.output = value;
            }
        }
        
        internal override void ExecuteCore() {
            // Failure is the starting value; only a non-null item from ReadSidecar turns it into
            // success.
            this.Result = ResultCode.FailedToRead;
            // A new empty item replaces Output.Metadata on every run, so a missing sidecar leaves
            // an empty item rather than null and nothing from an earlier run survives.
            this.Output.Metadata = new MetaData_GeneralItem();
            MetaData_GeneralItem tmpItem = PredicateCache.ReadSidecar(new FileInfoExt(this.Input.FilePath));
            if ((tmpItem != null)) {
                // Only rating, keywords, description and caption are copied; any other fields on
                // the sidecar item are dropped.
                this.Output.Metadata.Rating = tmpItem.Rating;
                this.Output.Metadata.IPTC_Keywords = tmpItem.IPTC_Keywords;
                this.Output.Metadata.Description = tmpItem.Description;
                this.Output.Metadata.Caption = tmpItem.Caption;
                this.Result = ResultCode.Succesfull;
            }
        }
        
        public class InputParams {
            
            public string FilePath;
        }
        
        public class OutputObject {
            
            public MetaData_GeneralItem Metadata;
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using GraphicProcessor.Commands;
    using GraphicProcessor.Exif;
    using uCoreServices.FAL;
    
    /// <summary>
    /// Plain argument and result holder for a metadata read. The caller sets FilePath and
    /// FileStream; ReadMetadaFull reads back Result, Tags and MakerNotes once PredicateCache.Read
    /// has run on it.
    /// </summary>
    public class GraphicCmd_ReadMetadata {
        
        public Exception Exception;
        
        public ResultCode Result;
        
        public FileInfoExt FilePath;
        
        /// <summary>
        /// The holder does not open or close this stream; in ReadMetadaFull the creator closes it
        /// after the read.
        /// </summary>
        public Stream FileStream;
        
        public MetaData_GeneralItem Metadata;
        
        public MetaData_VideoItem MetadataVideo;
        
        public ExifTag[] Tags;
        
        public IEnumerable<MetadataExtractor.Directory> MakerNotes;
        
        public void Execute() {
            // A new FaceFilterCache is made for each call, so no handler state is kept between
            // executions through this class.
            FaceFilterCache handler = new FaceFilterCache();
            handler.Read(this);
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.Windows.Media.Imaging;
    using GraphicProcessor.Commands;
    
    /// <summary>
    /// Data-only holder with source raster, rotation and slots for target, Result and Exception; it
    /// runs nothing itself.
    /// </summary>
    public class GraphicCmd_Rotate {
        
        public Exception Exception;
        
        public ResultCode Result;
        
        public Raster SourceImage;
        
        public Raster TargetImage;
        
        public Rotation Rotation;
    }
}
namespace GraphicProcessor {
    using System.Windows.Media.Imaging;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that rotates a file on disk after the common existence and format checks, with the
    /// rotation done by FaceFilterCache.RotateFile.
    /// </summary>
    public class GraphicCmd_RotateFile : CommandBase {
        private GraphicCmd_RotateFile.InputParams input;
        public GraphicCmd_RotateFile() {
        }
        
        public GraphicCmd_RotateFile.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        internal override void ExecuteCore() {
            GraphicCmd_RotateFile.ExecuteRotation(this);
        }
        
        /// <summary>
        /// A missing file and an unsupported format both give FailedToRead, so Result alone does
        /// not tell the two apart.
        /// </summary>
        internal static void ExecuteRotation(GraphicCmd_RotateFile c) {
            if ((FileSystem.IsFileExists(c.Input.FilePath) == false)) {
                c.Result = ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat tmpFileFormat = FAL.GetFileFormat(new FileInfoExt(c.Input.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(tmpFileFormat) == false)) {
                c.Result = ResultCode.FailedToRead;
                return;
            }
            // The handler gets the whole command, including Input.RotationDirection; any result on
            // success is left to it.
            FaceFilterCache handler = new FaceFilterCache();
            handler.RotateFile(c);
        }
        
        public class InputParams {
            
            public string FilePath;
            
            public Rotation RotationDirection;
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Drawing;
    using Calretec.Platform.Memory;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    
    /// <summary>
    /// Plain command that decodes an image with WPF, scales it by Scale and re-encodes it in the
    /// source's own format into a memory stream, reporting through Result.
    /// </summary>
    public class GraphicCmd_WICResize {
        
        public Exception Exception;
        
        public ResultCode Result;
        
        public string SourceFilePath;
        
        public MemoryStream TargetStream;
        
        public Size TargetSize;
        
        /// <summary>
        /// Factor applied to both axes; for example 0.25 on a 4000 by 3000 picture gives 1000 by
        /// 750.
        /// </summary>
        public double Scale;
        
        public void Execute() {
            GraphicCmd_WICResize.ResizeIntoStream(this);
        }
        
        internal static void ResizeIntoStream(GraphicCmd_WICResize c) {
            // Success is assumed first; each failure below overwrites it and returns.
            c.Result = ResultCode.Succesfull;
            BitmapEncoder tmpEncoder;
            BitmapMetadata BitmapMetadataItem = null;
            FileInfoExt sourceFile = new FileInfoExt(c.SourceFilePath);
            if ((sourceFile.Exists == false)) {
                c.Result = ResultCode.FileNotFound;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(sourceFile);
            Stream tmpReadStream;
            try {
                // Any failure to open the stream ends with FailedToRead; the exception is
                // discarded rather than kept in Exception.
                tmpReadStream = FAL.GetFileStream(sourceFile, false);
            }
            catch {
                c.Result = ResultCode.FailedToRead;
                return;
            }
            BitmapDecoder tmpDecoder = null;
            try {
                // OnLoad makes WPF read all pixel data now and PreservePixelFormat keeps the
                // source's format. If decoding throws, the read stream is closed before returning
                // FileFormatIsNotSupported.
                tmpDecoder = BitmapDecoder.Create(tmpReadStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            catch {
                c.Result = ResultCode.FileFormatIsNotSupported;
                tmpReadStream.Close();
                return;
            }
            try {
                // Any exception while fetching or casting the first frame's metadata is swallowed,
                // leaving null, so the resize goes on without metadata.
                BitmapMetadataItem = ((BitmapMetadata)(tmpDecoder.Frames[0].Metadata));
            }
            catch {
            }
            // Only the first frame is used; its thumbnail, metadata and colour contexts are
            // carried over, so later frames of a multi-frame GIF or TIFF are not written.
            BitmapFrame tmpFrame = BitmapFrame.Create(new TransformedBitmap(tmpDecoder.Frames[0], new ScaleTransform(c.Scale, c.Scale)), tmpDecoder.Frames[0].Thumbnail, BitmapMetadataItem, tmpDecoder.Frames[0].ColorContexts);
            // BMP, GIF, PNG and TIFF get an encoder of their own format; JPEG and every other
            // format fall through to a JPEG encoder at quality 90 on WPF's 1 to 100 scale.
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.BMP)) {
                tmpEncoder = new BmpBitmapEncoder();
            }
            else {
                if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.GIF)) {
                    tmpEncoder = new GifBitmapEncoder();
                }
                else {
                    if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.PNG)) {
                        tmpEncoder = new PngBitmapEncoder();
                    }
                    else {
                        if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.TIFF)) {
                            tmpEncoder = new TiffBitmapEncoder();
                        }
                        else {
                            tmpEncoder = new JpegBitmapEncoder();
                            ((JpegBitmapEncoder)(tmpEncoder)).QualityLevel = 90;
                        }
                    }
                }
            }
            // TargetStream is set before encoding, so after a failed save c.TargetStream still
            // points at the closed stream.
            c.TargetStream = Manager.Instance.GetStream();
            try {
                tmpEncoder.Frames.Add(tmpFrame);
                tmpEncoder.Save(c.TargetStream);
            }
            catch {
                c.TargetStream.Close();
                c.Result = ResultCode.FailedToWriteInStream;
                tmpReadStream.Close();
                return;
            }
            // After a successful Save the target stream's position is at its end, so a reader must
            // seek back to the start first.
            tmpReadStream.Close();
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.Drawing;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes description and caption into JPEG and TIFF files in place, or into the
    /// sidecar for other supported formats; Result is set here only on failure.
    /// </summary>
    public class GraphicCmd_WriteCaption : CommandBase {
        
        public string FilePath;
        
        /// <summary>
        /// On the JPEG and TIFF path Description and Caption are read from it, so a null item
        /// throws and ends as FailedToWrite.
        /// </summary>
        public MetaData_GeneralItem Metadata;
        
        internal override void ExecuteCore() {
            if ((FileSystem.IsFileExists(this.FilePath) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(new FileInfoExt(this.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(fileFormat) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // Only JPEG and TIFF take the image path; every other format keeps it in its XMP sidecar.
            bool isJpegOrTiff;
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.JPG)) {
                isJpegOrTiff = true;
            }
            else {
                isJpegOrTiff = (fileFormat == uCoreServices.Enumerations.BinaryFormat.TIFF);
            }
            if (isJpegOrTiff) {
                try {
                    // Description and caption are written together, so changing the caption also
                    // rewrites the description from the same item.
                    ImageLoadSettings.WriteDescriptionAndCaption(this.FilePath, this.Metadata.Description, this.Metadata.Caption);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
            else {
                try {
                    // Faces are null and Size is Empty, so only the general item is passed on the
                    // sidecar path.
                    XmlNodeCache.WriteSidecar(new FileInfoExt(this.FilePath), this.Metadata, null, Size.Empty);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
        }
    }
}
namespace GraphicProcessor {
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes a date after the common existence and format checks, with the writing
    /// done by FaceFilterCache.WriteDate.
    /// </summary>
    public class GraphicCmd_WriteDate : CommandBase {
        private GraphicCmd_WriteDate.InputParams input;
        public GraphicCmd_WriteDate() {
        }
        
        public GraphicCmd_WriteDate.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        internal override void ExecuteCore() {
            GraphicCmd_WriteDate.ApplyDate(this);
        }
        
        internal static void ApplyDate(GraphicCmd_WriteDate c) {
            if ((FileSystem.IsFileExists(c.Input.FilePath) == false)) {
                c.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat tmpFileFormat = FAL.GetFileFormat(new FileInfoExt(c.Input.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(tmpFileFormat) == false)) {
                c.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // The handler gets the command with its Input.Metadata; any result on success is left
            // to it.
            FaceFilterCache handler = new FaceFilterCache();
            handler.WriteDate(c);
        }
        
        public class InputParams {
            
            public string FilePath;
            
            public MetaData_GeneralItem Metadata;
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.Drawing;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes description and caption by the same route as GraphicCmd_WriteCaption;
    /// Result is set here only when a check or a write fails.
    /// </summary>
    public class GraphicCmd_WriteDescription : CommandBase {
        
        public string FilePath;
        
        public MetaData_GeneralItem Metadata;
        
        internal override void ExecuteCore() {
            if ((FileSystem.IsFileExists(this.FilePath) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(new FileInfoExt(this.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(fileFormat) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // Only JPEG and TIFF take the image path; every other format keeps it in its XMP sidecar.
            bool isJpegOrTiff;
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.JPG)) {
                isJpegOrTiff = true;
            }
            else {
                isJpegOrTiff = (fileFormat == uCoreServices.Enumerations.BinaryFormat.TIFF);
            }
            if (isJpegOrTiff) {
                try {
                    // The whole Metadata item is read for both values, so Caption is written as
                    // well as Description.
                    ImageLoadSettings.WriteDescriptionAndCaption(this.FilePath, this.Metadata.Description, this.Metadata.Caption);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
            else {
                try {
                    XmlNodeCache.WriteSidecar(new FileInfoExt(this.FilePath), this.Metadata, null, Size.Empty);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes face regions: as people tags into JPEG files and into the sidecar for
    /// M4V files.
    /// </summary>
    public class GraphicCmd_WriteFaces : CommandBase {
        
        public string FilePath;
        
        public List<MetaData_Face> Faces;
        
        /// <summary>
        /// Passed to WriteSidecar with the faces on the M4V path only.
        /// </summary>
        public Size Size;
        
        public MetaData_GeneralItem Metadata;
        
        internal override void ExecuteCore() {
            if ((FileSystem.IsFileExists(this.FilePath) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            FileInfoExt fileInfoExt = new FileInfoExt(this.FilePath);
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(fileInfoExt);
            if ((BasicConstant.SupportedFormats.ContainsKey(fileFormat) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // For supported formats other than JPG and M4V nothing is written and Result is left
            // as it was.
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.JPG)) {
                try {
                    XmlNodeCache.WritePeopleTags(this.FilePath, this.Faces);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
            // A separate if rather than else if, but the two formats exclude each other, so at
            // most one write runs.
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.M4V)) {
                try {
                    // Metadata is null here, so the sidecar write gets only the faces and Size.
                    XmlNodeCache.WriteSidecar(fileInfoExt, null, this.Faces, this.Size);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
        }
    }
}
namespace GraphicProcessor {
    using System;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Writes IPTC and GPS data into JPEG or TIFF files, or into the XMP sidecar of other formats.
    /// </summary>
    public class GraphicCmd_WriteGpsIptc : CommandBase {
        
        public string FilePath;
        
        public MetaData_IPTC Metadata;
        
        public MetaData_GPS GPS;
        
        /// <summary>
        /// After the common checks one call covers every supported format; Metadata and GPS are
        /// passed through as given, null included.
        /// </summary>
        internal override void ExecuteCore() {
            if ((FileSystem.IsFileExists(this.FilePath) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(new FileInfoExt(this.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(fileFormat) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // GPS and IPTC go into the file for JPEG and TIFF, into the XMP sidecar for the other
            // supported formats.
            try {
                ImageLoadSettings.WriteIptcAndGps(this.FilePath, this.Metadata, this.GPS);
            }
            catch (Exception ex) {
                // A write failure is recorded as FailedToWrite with the exception kept; on success
                // Result is not changed here.
                this.Exception = ex;
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
            }
        }
    }
}
namespace GraphicProcessor {
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes keywords after the common existence and format checks, with the writing
    /// done by FaceFilterCache.WriteKeywords.
    /// </summary>
    public class GraphicCmd_WriteKeywords : CommandBase {
        private GraphicCmd_WriteKeywords.InputParams input;
        public GraphicCmd_WriteKeywords() {
        }
        
        public GraphicCmd_WriteKeywords.InputParams Input {
            get {
                return this.input;
            }
            set {
                this.input = value;
            }
        }
        
        internal override void ExecuteCore() {
            GraphicCmd_WriteKeywords.ApplyKeywords(this);
        }
        
        internal static void ApplyKeywords(GraphicCmd_WriteKeywords c) {
            if ((FileSystem.IsFileExists(c.Input.FilePath) == false)) {
                c.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat tmpFileFormat = FAL.GetFileFormat(new FileInfoExt(c.Input.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(tmpFileFormat) == false)) {
                c.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // The handler gets the whole command, so Input.WriteFaces and Input.Metadata are read
            // there, not here.
            FaceFilterCache handler = new FaceFilterCache();
            handler.WriteKeywords(c);
        }
        
        public class InputParams {
            
            public string FilePath;
            
            public MetaData_GeneralItem Metadata;
            
            /// <summary>
            /// Not read in this class; it reaches the handler only as part of Input.
            /// </summary>
            public bool WriteFaces;
        }
    }
}
namespace GraphicProcessor {
    using System;
    using System.Drawing;
    using GraphicProcessor.Commands;
    using uCoreServices.FAL;
    using uCoreServices.IO;
    using uPhoto;
    
    /// <summary>
    /// Command that writes a rating into JPEG and TIFF files in place, or through the sidecar for
    /// other supported formats; Result is set here only on failure.
    /// </summary>
    public class GraphicCmd_WriteRatings : CommandBase {
        
        public string FilePath;
        
        public MetaData_GeneralItem Metadata;
        
        internal override void ExecuteCore() {
            if ((FileSystem.IsFileExists(this.FilePath) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            uCoreServices.Enumerations.BinaryFormat fileFormat = FAL.GetFileFormat(new FileInfoExt(this.FilePath));
            if ((BasicConstant.SupportedFormats.ContainsKey(fileFormat) == false)) {
                this.Result = GraphicProcessor.Commands.ResultCode.FailedToRead;
                return;
            }
            // Only JPEG and TIFF take the image path, where only the rating is passed. Every other
            // format takes the XMP sidecar, where the whole Metadata item is passed.
            bool isJpegOrTiff;
            if ((fileFormat == uCoreServices.Enumerations.BinaryFormat.JPG)) {
                isJpegOrTiff = true;
            }
            else {
                isJpegOrTiff = (fileFormat == uCoreServices.Enumerations.BinaryFormat.TIFF);
            }
            if (isJpegOrTiff) {
                try {
                    // The rating is read from Metadata before the call, so a null Metadata throws
                    // here and ends as FailedToWrite with the exception kept.
                    ImageLoadSettings.WriteRating(this.FilePath, this.Metadata.Rating);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
            else {
                try {
                    // The full item goes to the sidecar, so any other values it holds are passed
                    // along with the rating.
                    XmlNodeCache.WriteSidecar(new FileInfoExt(this.FilePath), this.Metadata, null, Size.Empty);
                }
                catch (Exception ex) {
                    this.Exception = ex;
                    this.Result = GraphicProcessor.Commands.ResultCode.FailedToWrite;
                }
            }
        }
    }
}
