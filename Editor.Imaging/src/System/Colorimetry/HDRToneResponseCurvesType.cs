namespace System.Colorimetry
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel")]
    public class HDRToneResponseCurvesType
    {

        private OneDimensionLutType redTRCField;

        private OneDimensionLutType greenTRCField;

        private OneDimensionLutType blueTRCField;

        private int tRCLengthField;

        /// <remarks/>
        public OneDimensionLutType RedTRC
        {
            get
            {
                return this.redTRCField;
            }
            set
            {
                this.redTRCField = value;
            }
        }

        /// <remarks/>
        public OneDimensionLutType GreenTRC
        {
            get
            {
                return this.greenTRCField;
            }
            set
            {
                this.greenTRCField = value;
            }
        }

        /// <remarks/>
        public OneDimensionLutType BlueTRC
        {
            get
            {
                return this.blueTRCField;
            }
            set
            {
                this.blueTRCField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TRCLength
        {
            get
            {
                return this.tRCLengthField;
            }
            set
            {
                this.tRCLengthField = value;
            }
        }
    }
}
