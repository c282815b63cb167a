/*
 * Flash criterion: TagValue is compared with a picture's flash number, where -1 and -2 stand for
 * "any listed value" and "any unlisted value".
 */
using System;
using System.Text.RegularExpressions;

using ProtoBuf;

using System.Linq;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class FlashValue : BaseValue
    {
        [ProtoMember(1)]
        public int TagValue;
        static int[] onIndexs = new int[] { 1, 5, 7, 9, 13, 15, 25, 29, 31, 65, 69, 71, 73, 77, 79, 89, 93, 95 };
        public override bool IsEqual(BaseValue x)
        {
            if (!(x is FlashValue))
            {
                return false;
            }
            return ((x as FlashValue).TagValue == this.TagValue);
        }
        public bool Match(int flash)
        {
            // With -1, flash must be in onIndexs, so 5 gives true and 0 gives false; -2 inverts
            // that test. Any other TagValue needs exact equality, so 16 matches only 16.
            if (TagValue == -1)
            {
                return onIndexs.Contains(flash);
            }
            else
                if (TagValue == -2)
            {
                return (!onIndexs.Contains(flash));
            }
            else
            {
                return TagValue == flash;
            }
        }
    }
}
