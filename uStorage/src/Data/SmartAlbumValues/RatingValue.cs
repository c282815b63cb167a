/*
 * Rating criterion holding an integer rating, persisted as protobuf field 1, with localized names
 * for 0 through 4 and "5+" for 5.
 */
using System;

using ProtoBuf;

using System.Collections.Generic;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class RatingValue : BaseValue
    {
        [ProtoMember(1)]
        public int rating;
        static Dictionary<int, string> ratingNames = GetNames();

        public static Dictionary<int, string> GetNames()
        {
            return new Dictionary<int, string>()
            {
                {0,uPhoto.TR.SmartAlbums.No_rating },
                {1,uPhoto.TR.SmartAlbums.Rating_1 },
                {2,uPhoto.TR.SmartAlbums.Rating_2 },
                {3,uPhoto.TR.SmartAlbums.Rating_3 },
                {4,uPhoto.TR.SmartAlbums.Rating_4 },
                {5,"5+" },
            };
        }

        public override string ToString()
        {
            // Only ratings 0 through 5 have names; any other value makes this lookup throw
            // KeyNotFoundException.
            return ratingNames[rating];
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is RatingValue) && ((x as RatingValue).rating == this.rating);
        }
        public static string GetName(int rating)
        {
            // Unlike ToString, this returns an empty string for 0 and negatives and collapses
            // anything above 5 to "5+". For example, 7 gives "5+" and 3 gives the Rating_3 text.
            if(rating<=0)
                return string.Empty;
            if (rating > 5)
                return "5+";
            else
                return ratingNames[rating];
        }
    }
}
