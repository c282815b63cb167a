using System;
using System.Collections.Generic;
using GraphicProcessor;
using uPhoto;namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class DistanceMeasureValue : BaseValue
    {
        /// <summary>
        /// This field hides BaseValue.Value; IsEqual compares it, not the base string.
        /// </summary>
        [ProtoBuf.ProtoMember(1)] public decimal Value;
        [ProtoBuf.ProtoMember(2)] public DistanceMeasure Measure;
        [ProtoBuf.ProtoMember(3)] public GPSDecimal Point;

        public DistanceMeasureValue()
        {
        }

        /// <summary>
        /// Equal only when both are DistanceMeasureValue with the same radius, unit and point.
        /// </summary>
        public override bool IsEqual(BaseValue x)
        {
            return x is DistanceMeasureValue && (x as DistanceMeasureValue).Value == Value && (x as DistanceMeasureValue).Measure == Measure && (x as DistanceMeasureValue).Point == Point;
        }

        private static Dictionary<DistanceMeasure, string> dict = DictEXCEPTION();

        private static Dictionary<DistanceMeasure, string> DictEXCEPTION()
        {
            return new Dictionary<DistanceMeasure, string>()
            {
                {DistanceMeasure.Miles, TR.SmartAlbums.Miles},
                {DistanceMeasure.Kilometers, TR.SmartAlbums.Kilometers},
            };
        }


        /// <summary>
        /// Only the unit label is shown. A measure missing from the dictionary throws.
        /// </summary>
        public override string ToString()
        {
            return dict[Measure];
        }
    }
}
