using System;
namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Represents XMP TIFF Schema (TiffQueries).
/// </summary>
[XmpAttribute(Namespace = "tiff")]
public class TiffQueries : IXmpSchema
{
    private XmpInteger _imageWidth;
    private XmpInteger _imageLength;
    /// <summary>
    /// Holds one entry per sample; e.g. 8-bit RGB is 8, 8, 8 with SamplesPerPixel set to 3.
    /// </summary>
    private XmpSeq<XmpInteger> _bitsPerSample;
    private XmpClosedChoiceOfInteger _compression;
    private XmpClosedChoiceOfInteger _photometricInterpretation;
    private XmpClosedChoiceOfInteger _orientation;
    private XmpInteger _samplesPerPixel;
    private XmpClosedChoiceOfInteger _planarConfiguration;
    /// <summary>
    /// A sequence of two factors, horizontal then vertical; e.g. 2, 2 halves chroma resolution in
    /// both directions.
    /// </summary>
    private XmpClosedChoiceOfSeqInteger _yCbCrSubSampling;
    private XmpClosedChoiceOfInteger _yCbCrPositioning;
    /// <summary>
    /// XResolution and YResolution are pixels per ResolutionUnit; e.g. 300/1 with a unit of inches
    /// gives 300 dpi.
    /// </summary>
    private XmpRational _xResolution;
    private XmpRational _yResolution;
    private XmpClosedChoiceOfInteger _resolutionUnit;
    /// <summary>
    /// With 8 bits per sample, each of the three tables has 256 entries, which makes 768 values in
    /// the sequence.
    /// </summary>
    private XmpSeq<XmpInteger> _transferFunction;
    private XmpSeq<XmpRational> _whitePoint;
    /// <summary>
    /// Six rationals: an x, y chromaticity pair for each of red, green and blue. WhitePoint holds a
    /// single pair.
    /// </summary>
    private XmpSeq<XmpRational> _primaryChromaticities;
    private XmpSeq<XmpRational> _yCbCrCoefficients;
    private XmpSeq<XmpRational> _referenceBlackWhite;
    /// <summary>
    /// Inside this class the simple name DateTime refers to this property, so System.DateTime has
    /// to be written fully qualified here.
    /// </summary>
    private XmpDate _dateTime;
    private XmpLangAlt _imageDescription;
    private XmpProperName _make;
    private XmpProperName _model;
    private XmpAgentName _software;
    private XmpProperName _artist;
    private XmpLangAlt _copyright;

    /// <summary>
    /// Initializes a new instance of the <see cref="TiffQueries"/> class.
    /// </summary>
    public TiffQueries()
    {
    }

    /// <summary>
    /// Width of the image.
    /// </summary>
    public XmpInteger ImageWidth { get => _imageWidth; set => _imageWidth = value; }

    /// <summary>
    /// Length of the image.
    /// </summary>
    public XmpInteger ImageLength { get => _imageLength; set => _imageLength = value; }

    /// <summary>
    /// Requires ascending order. In YCbCr images the first value represents Y and others represent Cb and Cr. Number of components may be inferred from <see cref="Calretec.Imaging.Xmp.Schemas.TiffQueries.SamplesPerPixel"/> query.
    /// </summary>
    public XmpSeq<XmpInteger> BitsPerSample { get => _bitsPerSample; set => _bitsPerSample = value; }

    /// <summary>
    /// Closed-choice integers accept only the codes the TIFF schema lists; nothing in this class
    /// checks an assigned value.
    /// </summary>
    public XmpClosedChoiceOfInteger Compression { get => _compression; set => _compression = value; }

    public XmpClosedChoiceOfInteger PhotometricInterpretation { get => _photometricInterpretation; set => _photometricInterpretation = value; }

    public XmpClosedChoiceOfInteger Orientation { get => _orientation; set => _orientation = value; }

    public XmpInteger SamplesPerPixel { get => _samplesPerPixel; set => _samplesPerPixel = value; }

    public XmpClosedChoiceOfInteger PlanarConfiguration { get => _planarConfiguration; set => _planarConfiguration = value; }

    public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get => _yCbCrSubSampling; set => _yCbCrSubSampling = value; }

    public XmpClosedChoiceOfInteger YCbCrPositioning { get => _yCbCrPositioning; set => _yCbCrPositioning = value; }

    public XmpRational XResolution { get => _xResolution; set => _xResolution = value; }

    public XmpRational YResolution { get => _yResolution; set => _yResolution = value; }

    public XmpClosedChoiceOfInteger ResolutionUnit { get => _resolutionUnit; set => _resolutionUnit = value; }

    /// <summary>
    /// Describes a transfer function for the image in tabular method. The function is represented as a table of linear RGB values \(0-&gt; max value of Sample\) with an entry for every possible sample value. Includes three tables that are appropriate for RED, GREEN, and BLUE.
    /// </summary>
    public XmpSeq<XmpInteger> TransferFunction { get => _transferFunction; set => _transferFunction = value; }

    public XmpSeq<XmpRational> WhitePoint { get => _whitePoint; set => _whitePoint = value; }

    public XmpSeq<XmpRational> PrimaryChromaticities { get => _primaryChromaticities; set => _primaryChromaticities = value; }

    public XmpSeq<XmpRational> YCbCrCoefficients { get => _yCbCrCoefficients; set => _yCbCrCoefficients = value; }

    public XmpSeq<XmpRational> ReferenceBlackWhite { get => _referenceBlackWhite; set => _referenceBlackWhite = value; }

    public XmpDate DateTime { get => _dateTime; set => _dateTime = value; }

    public XmpLangAlt ImageDescription { get => _imageDescription; set => _imageDescription = value; }

    public XmpProperName Make { get => _make; set => _make = value; }

    public XmpProperName Model { get => _model; set => _model = value; }

    public XmpAgentName Software { get => _software; set => _software = value; }

    public XmpProperName Artist { get => _artist; set => _artist = value; }

    /// <summary>
    /// Copyright notice of the person or organisation claiming rights to the image.
    /// </summary>
    public XmpLangAlt Copyright { get => _copyright; set => _copyright = value; }

    /// <summary>
    /// Gets the XML namespace of the schema.
    /// </summary>
    /// <value>The XML namespace of the schema.</value>
    public string Namespace => @"http\://ns.adobe.com/tiff/1.0/";
}
