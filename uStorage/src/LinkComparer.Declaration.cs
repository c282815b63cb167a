using System.Collections.Generic;
using uStorage;
sealed partial class LinkComparer:System.Collections.Generic.IEqualityComparer<Link_PictureFile_To_Parent>{public LinkComparer(){}}
