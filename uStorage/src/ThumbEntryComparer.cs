/*
 * Equates thumb entries whose Items compare equal with ==, and hashes by Item so that hash-based
 * collections agree with Equals.
 */
using System.Collections.Generic;
sealed class ThumbEntryComparer:System.Collections.Generic.IEqualityComparer<ThumbEntry>{public ThumbEntryComparer(){}
  public bool Equals(ThumbEntry x, ThumbEntry y) {
if (x==y) {
return true; 
}
if (x==null||y==null) {
return false;
}

return x.Item==y.Item;
} public int GetHashCode(ThumbEntry entry) {
if (entry==null) {
return 0;
} else {
// A null Item hashes to 0, the same as a null entry.
if (entry.Item!=null) { return entry.Item.GetHashCode(); } else { return 0; }
}
}
}
