using System.Runtime.Serialization;

namespace GraphicProcessor
{
    /// <summary>
    /// The IPTC place of a picture. Two items are equal when all their fields are.
    /// </summary>
    [DataContract]
    public class MetaData_IPTC
    {
        [DataMember(Order = 1)] public string City;

        [DataMember(Order = 2)] public string Country;

        [DataMember(Order = 3)] public string ProvinceState;

        [DataMember(Order = 4)] public string SubLocation;

        [DataMember(Order = 5)] public string LangCode;

        [DataMember(Order = 6)] public string CountryCode;

        /// <summary>True when no place field (city, country, province/state, sublocation) is set.</summary>
        public bool IsEmpty() =>
            string.IsNullOrEmpty(City) && string.IsNullOrEmpty(Country) &&
            string.IsNullOrEmpty(ProvinceState) && string.IsNullOrEmpty(SubLocation);

        public override bool Equals(object obj) =>
            obj is MetaData_IPTC o && City == o.City && Country == o.Country && ProvinceState == o.ProvinceState &&
            SubLocation == o.SubLocation && LangCode == o.LangCode && CountryCode == o.CountryCode;

        public override int GetHashCode() => HashCode.Combine(City, Country, ProvinceState, SubLocation, LangCode, CountryCode);

        public static bool operator ==(MetaData_IPTC a, MetaData_IPTC b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(MetaData_IPTC a, MetaData_IPTC b) => !(a == b);
    }
}
