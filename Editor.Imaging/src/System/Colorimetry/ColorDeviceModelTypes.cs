/*
 * Plain data classes that XmlSerializer maps to and from elements of the ColorDeviceModel
 * namespace. Properties marked XmlAttribute become attributes of their element, and unmarked ones
 * become child elements. The measurement types share one pattern: an optional TimeStamp attribute
 * guarded by a TimeStampSpecified flag. The classes hold values only and check no ranges.
 */
namespace System.Colorimetry;

// The rest of the WCS ColorDeviceModel schema types (XML serialization classes for the
// Windows colour device model profile), in the form of ColorDeviceModel.xsd.cs.

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class NonNegativeCIEXYZType {

    /// <summary>
    /// X, Y and Z are attributes on the element itself, so a white point is written as a single
    /// empty element carrying three attributes.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float X { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Y { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Z { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class NonNegativeRGBSampleType {

    /// <summary>
    /// CIEXYZ has no attribute marker, so it becomes a child element with its own X/Y/Z attributes,
    /// while R, G and B sit on the sample element.
    /// </summary>
    public NonNegativeCIEXYZType CIEXYZ { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float R { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float G { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float B { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class NonNegativeCMYKSampleType {

    /// <summary>
    /// The measured XYZ is a child element here too, beside the four ink attributes on the sample
    /// element.
    /// </summary>
    public NonNegativeCIEXYZType CIEXYZ { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float C { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float M { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Y { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float K { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class MultiLocalizedTextType {

    /// <summary>
    /// Text holds one element only, so a single language and string are carried.
    /// </summary>
    public MultiLocalizedTextTypeText Text { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class MultiLocalizedTextTypeText {

    /// <summary>
    /// Qualified in the XML namespace, this is written and read as the standard xml:lang attribute,
    /// not as a plain lang attribute.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.w3.org/XML/1998/namespace")]
    public string lang { get; set; }

    /// <summary>
    /// XmlText makes Value the text content of the element instead of a child element.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class MeasurementConditionsType {

    /// <summary>
    /// These five string and XYZ values are child elements, and XmlSerializer leaves out any that
    /// are null when writing.
    /// </summary>
    public string ColorSpace { get; set; }

    public NonNegativeCIEXYZType WhitePointXYZ { get; set; }

    public string WhitePointName { get; set; }

    public string Geometry { get; set; }

    public string ApertureSize { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class OneDimensionLutType {

    /// <summary>
    /// XmlElement on an array writes each float as its own repeated Input element directly under
    /// the LUT, with no wrapping array element; Output follows the same rule.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Input")]
    public float[] Input { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("Output")]
    public float[] Output { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class RGBCaptureMeasurementType {

    public NonNegativeCIEXYZType WhitePrimary { get; set; }

    public NonNegativeCIEXYZType BlackPrimary { get; set; }

    /// <summary>
    /// The array becomes one wrapper element with a Sample child per entry; IsNullable = false
    /// means null entries are not written as xsi:nil elements.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] CaptureTargets { get; set; }

    /// <summary>
    /// XmlSerializer writes this attribute only when TimeStampSpecified is true, and sets that flag
    /// when it reads the attribute.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp { get; set; }

    /// <summary>
    /// XmlIgnore keeps the flag itself out of the XML; it only decides whether TimeStamp is
    /// present.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class RGBPrinterMeasurementType {

    /// <summary>
    /// The printer's samples are nested as Sample elements inside a ColorCube wrapper, the same
    /// layout as CaptureTargets.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] ColorCube { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class RGBProjectorMeasurementType {

    /// <summary>
    /// Same ColorCube wrapper with Sample children as the printer measurement.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] ColorCube { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class RGBVirtualMeasurementType {

    /// <summary>
    /// Each primary is a child element carrying XYZ attributes.
    /// </summary>
    public NonNegativeCIEXYZType WhitePrimary { get; set; }

    public NonNegativeCIEXYZType RedPrimary { get; set; }

    public NonNegativeCIEXYZType GreenPrimary { get; set; }

    public NonNegativeCIEXYZType BluePrimary { get; set; }

    public NonNegativeCIEXYZType BlackPrimary { get; set; }

    /// <summary>
    /// The tone response: one of the gamma forms or explicit curves.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("GammaOffsetGainLinearGain", typeof(GammaOffsetGainLinearGainType))]
    [System.Xml.Serialization.XmlElementAttribute("GammaOffsetGain", typeof(GammaOffsetGainType))]
    [System.Xml.Serialization.XmlElementAttribute("Gamma", typeof(GammaType))]
    [System.Xml.Serialization.XmlElementAttribute("ToneResponseCurves", typeof(HDRToneResponseCurvesType))]
    public object Item { get; set; }

    /// <summary>
    /// Written only when TimeStampSpecified is set, like the other measurement types.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified { get; set; }
}
