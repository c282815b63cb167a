namespace System.Colorimetry;

public struct BufferOffsetSize
{
    public byte[] Buffer;
    public int Offset;
    public int Size;

    public BufferOffsetSize(byte[] buffer, bool copyBuffer)
        : this(buffer, 0, buffer.Length, copyBuffer) { }

    public BufferOffsetSize(byte[] buffer, int offset, int size, bool copyBuffer)
        : this()
    {
        if (copyBuffer) {
            var newBuffer = new byte[size];
            System.Buffer.BlockCopy(buffer, offset, newBuffer, 0, size);
            offset = 0;
            buffer = newBuffer;
        }

        this.Buffer = buffer;
        this.Offset = offset;
        this.Size = size;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class CMYKPrinterMeasurementType {

    private NonNegativeCMYKSampleType[] colorCubeField;

    private System.DateTime timeStampField;

    private bool timeStampFieldSpecified;

    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeCMYKSampleType[] ColorCube
    {
        get => colorCubeField;
        set => colorCubeField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp
    {
        get => timeStampField;
        set => timeStampField = value;
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified
    {
        get => timeStampFieldSpecified;
        set => timeStampFieldSpecified = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel", IsNullable = false)]
public class ColorDeviceModel {

    private MultiLocalizedTextType profileNameField;

    private MultiLocalizedTextType descriptionField;

    private MultiLocalizedTextType authorField;

    private MeasurementConditionsType measurementConditionsField;

    private bool selfLuminousField;

    private float maxColorantField;

    private float minColorantField;

    private object itemField;

    private ColorDeviceModelPlugInDevice plugInDeviceField;

    private string idField;

    public MultiLocalizedTextType ProfileName
    {
        get => profileNameField;
        set => profileNameField = value;
    }

    public MultiLocalizedTextType Description
    {
        get => descriptionField;
        set => descriptionField = value;
    }

    public MultiLocalizedTextType Author
    {
        get => authorField;
        set => authorField = value;
    }

    public MeasurementConditionsType MeasurementConditions
    {
        get => measurementConditionsField;
        set => measurementConditionsField = value;
    }

    public bool SelfLuminous
    {
        get => selfLuminousField;
        set => selfLuminousField = value;
    }

    public float MaxColorant
    {
        get => maxColorantField;
        set => maxColorantField = value;
    }

    public float MinColorant {
        get => minColorantField;
        set => minColorantField = value;
    }

    [System.Xml.Serialization.XmlElementAttribute("CMYKPrinterDevice", typeof(ColorDeviceModelCMYKPrinterDevice))]
    [System.Xml.Serialization.XmlElementAttribute("CRTDevice", typeof(ColorDeviceModelCRTDevice))]
    [System.Xml.Serialization.XmlElementAttribute("CameraDevice", typeof(ColorDeviceModelCameraDevice))]
    [System.Xml.Serialization.XmlElementAttribute("LCDDevice", typeof(ColorDeviceModelLCDDevice))]
    [System.Xml.Serialization.XmlElementAttribute("RGBPrinterDevice", typeof(ColorDeviceModelRGBPrinterDevice))]
    [System.Xml.Serialization.XmlElementAttribute("RGBProjectorDevice", typeof(ColorDeviceModelRGBProjectorDevice))]
    [System.Xml.Serialization.XmlElementAttribute("RGBVirtualDevice", typeof(ColorDeviceModelRGBVirtualDevice))]
    [System.Xml.Serialization.XmlElementAttribute("ScannerDevice", typeof(ColorDeviceModelScannerDevice))]
    public object Item
    {
        get => itemField;
        set => itemField = value;
    }

    public ColorDeviceModelPlugInDevice PlugInDevice
    {
        get => plugInDeviceField;
        set => plugInDeviceField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID
    {
        get => idField;
        set => idField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelCMYKPrinterDevice {

    private CMYKPrinterMeasurementType measurementDataField;

    public CMYKPrinterMeasurementType MeasurementData
    {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelCRTDevice {

    private DisplayMeasurementType measurementDataField;

    public DisplayMeasurementType MeasurementData
    {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelCameraDevice {

    private RGBCaptureMeasurementType measurementDataField;

    public RGBCaptureMeasurementType MeasurementData
    {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelLCDDevice {

    private DisplayMeasurementType measurementDataField;

    public DisplayMeasurementType MeasurementData {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelPlugInDevice {

    private System.Xml.XmlElement[] anyField;

    private string gUIDField;

    [System.Xml.Serialization.XmlAnyElementAttribute()]
    public System.Xml.XmlElement[] Any
    {
        get => anyField;
        set => anyField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string GUID {
        get => gUIDField;
        set => gUIDField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelRGBPrinterDevice {

    private RGBPrinterMeasurementType measurementDataField;

    public RGBPrinterMeasurementType MeasurementData {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelRGBProjectorDevice {

    private RGBProjectorMeasurementType measurementDataField;

    public RGBProjectorMeasurementType MeasurementData {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelRGBVirtualDevice {

    private RGBVirtualMeasurementType measurementDataField;

    public RGBVirtualMeasurementType MeasurementData {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class ColorDeviceModelScannerDevice {

    private RGBCaptureMeasurementType measurementDataField;

    public RGBCaptureMeasurementType MeasurementData {
        get => measurementDataField;
        set => measurementDataField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class DisplayMeasurementType {

    private NonNegativeCIEXYZType whitePrimaryField;

    private NonNegativeCIEXYZType redPrimaryField;

    private NonNegativeCIEXYZType greenPrimaryField;

    private NonNegativeCIEXYZType bluePrimaryField;

    private NonNegativeCIEXYZType blackPrimaryField;

    private NonNegativeRGBSampleType[] grayRampField;

    private NonNegativeRGBSampleType[] redRampField;

    private NonNegativeRGBSampleType[] greenRampField;

    private NonNegativeRGBSampleType[] blueRampField;

    private System.DateTime timeStampField;

    private bool timeStampFieldSpecified;

    public NonNegativeCIEXYZType WhitePrimary
    {
        get => whitePrimaryField;
        set => whitePrimaryField = value;
    }

    public NonNegativeCIEXYZType RedPrimary
    {
        get => redPrimaryField;
        set => redPrimaryField = value;
    }

    public NonNegativeCIEXYZType GreenPrimary
    {
        get => greenPrimaryField;
        set => greenPrimaryField = value;
    }

    public NonNegativeCIEXYZType BluePrimary
    {
        get => bluePrimaryField;
        set => bluePrimaryField = value;
    }

    public NonNegativeCIEXYZType BlackPrimary
    {
        get => blackPrimaryField;
        set => blackPrimaryField = value;
    }

    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] GrayRamp
    {
        get => grayRampField;
        set => grayRampField = value;
    }

    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] RedRamp
    {
        get => redRampField;
        set => redRampField = value;
    }

    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] GreenRamp
    {
        get => greenRampField;
        set => greenRampField = value;
    }

    [System.Xml.Serialization.XmlArrayItemAttribute("Sample", IsNullable = false)]
    public NonNegativeRGBSampleType[] BlueRamp
    {
        get => blueRampField;
        set => blueRampField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime TimeStamp
    {
        get => timeStampField;
        set => timeStampField = value;
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TimeStampSpecified
    {
        get => timeStampFieldSpecified;
        set => timeStampFieldSpecified = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class GammaOffsetGainLinearGainType {

    private float gammaField;

    private float offsetField;

    private float gainField;

    private float linearGainField;

    private float transitionPointField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Gamma
    {
        get => gammaField;
        set => gammaField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Offset
    {
        get => offsetField;
        set => offsetField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Gain
    {
        get => gainField;
        set => gainField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float LinearGain
    {
        get => linearGainField;
        set => linearGainField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float TransitionPoint
    {
        get => transitionPointField;
        set => transitionPointField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class GammaOffsetGainType {

    private float gammaField;

    private float offsetField;

    private float gainField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Gamma
    {
        get => gammaField;
        set => gammaField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Offset
    {
        get => offsetField;
        set => offsetField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Gain
    {
        get => gainField;
        set => gainField = value;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
public class GammaType {

    private float valueField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float value {
        get => valueField;
        set => valueField = value;
    }
}
