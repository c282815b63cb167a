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

        /// <summary>The place as shown: sublocation, city, province/state and country, the set ones.</summary>
        public override string ToString() =>
            string.Join(", ", new[] { SubLocation, City, ProvinceState, Country }.Where(n => !string.IsNullOrEmpty(n)));

        /// <summary>
        /// The place from its text as <see cref="ToString"/> writes it, read from the end: the
        /// last part is the country, then the city ("City, Country"), then "City, State, Country",
        /// then "Sublocation, City, State, Country".
        /// </summary>
        public static MetaData_IPTC Parse(string text)
        {
            string[] parts = (text ?? string.Empty).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            string Part(int fromEnd) => parts.Length >= fromEnd ? parts[parts.Length - fromEnd] : null;
            return parts.Length switch
            {
                0 => new MetaData_IPTC(),
                1 => new MetaData_IPTC { City = parts[0] },
                2 => new MetaData_IPTC { City = Part(2), Country = Part(1) },
                _ => new MetaData_IPTC { SubLocation = parts.Length > 3 ? string.Join(", ", parts.Take(parts.Length - 3)) : null, City = Part(3), ProvinceState = Part(2), Country = Part(1) },
            };
        }

        public override bool Equals(object obj) =>
            obj is MetaData_IPTC o && City == o.City && Country == o.Country && ProvinceState == o.ProvinceState &&
            SubLocation == o.SubLocation && LangCode == o.LangCode && CountryCode == o.CountryCode;

        public override int GetHashCode() => HashCode.Combine(City, Country, ProvinceState, SubLocation, LangCode, CountryCode);

        public static bool operator ==(MetaData_IPTC a, MetaData_IPTC b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(MetaData_IPTC a, MetaData_IPTC b) => !(a == b);
    }
}
