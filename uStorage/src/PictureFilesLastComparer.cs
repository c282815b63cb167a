/*
 * Sorts thumb entries so that entries whose Item is not a PictureFile come before those whose Item
 * is.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using uStorage.Data;
internal sealed class PictureFilesLastComparer:IComparer<ThumbEntry>{public PictureFilesLastComparer(){}
  public int Compare(ThumbEntry x, ThumbEntry y) {if (!(x.Item is PictureFile)&&y.Item is PictureFile) {
return-1;
}

if (x.Item is PictureFile&&(!(y.Item is PictureFile))) {
return 1; 
}

// Both or neither being PictureFiles counts as equal.
return 0;
}
}
