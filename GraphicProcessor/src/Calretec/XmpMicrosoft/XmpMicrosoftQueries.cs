using System;

namespace Calretec.XmpMicrosoft
{
    /// <summary>
    /// A WIC metadata query path.
    /// </summary>
    public sealed class XmpQuery
    {
        public XmpQuery(string query) => Query = query;

        public string Query { get; }
    }

    /// <summary>
    /// WIC query paths of the Microsoft Photo region list (People Tags) in the XMP of a JPEG.
    /// Region is a format string taking the region's index; the Region* field paths are relative
    /// to one region.
    /// </summary>
    public static class XmpMicrosoftQueries
    {
        public static readonly XmpQuery RegionInfo = new XmpQuery("/xmp/MP:RegionInfo");
        public static readonly XmpQuery Regions = new XmpQuery("/xmp/MP:RegionInfo/MPRI:Regions");
        public static readonly XmpQuery Region = new XmpQuery("/xmp/MP:RegionInfo/MPRI:Regions/{{ulong={0}}}");
        public static readonly XmpQuery RegionRectangle = new XmpQuery("/MPReg:Rectangle");
        public static readonly XmpQuery RegionPersonDisplayName = new XmpQuery("/MPReg:PersonDisplayName");
        public static readonly XmpQuery RegionPersonEmailDigest = new XmpQuery("/MPReg:PersonEmailDigest");
        public static readonly XmpQuery RegionPersonLiveIdCID = new XmpQuery("/MPReg:PersonLiveIdCID");
    }

    /// <summary>
    /// WIC block formats for creating XMP containers.
    /// </summary>
    public static class XmpCoreQueries
    {
        public const string StructBlock = "xmpstruct";
        public const string BagBlock = "xmpbag";
    }

    /// <summary>
    /// One Microsoft Photo region: "left, top, width, height" normalised to the picture, and the
    /// person shown there.
    /// </summary>
    public class MicrosoftImageRegion : ICloneable
    {
        public string RectangleString { get; set; }

        public string PersonDisplayName { get; set; }

        public string PersonEmailDigest { get; set; }

        public string PersonLiveIdCID { get; set; }

        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj) =>
            obj is MicrosoftImageRegion o && RectangleString == o.RectangleString && PersonDisplayName == o.PersonDisplayName &&
            PersonEmailDigest == o.PersonEmailDigest && PersonLiveIdCID == o.PersonLiveIdCID;

        public override int GetHashCode() => HashCode.Combine(RectangleString, PersonDisplayName, PersonEmailDigest, PersonLiveIdCID);
    }
}
