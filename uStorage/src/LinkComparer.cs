using uStorage;

/// <summary>
/// Two picture-to-parent links are equal when they join the same picture to the same parent.
/// </summary>
sealed partial class LinkComparer
{
    public bool Equals(Link_PictureFile_To_Parent x, Link_PictureFile_To_Parent y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x is null || y is null) return false;
        return x.A == y.A && x.B == y.B;
    }

    public int GetHashCode(Link_PictureFile_To_Parent obj) => HashCode.Combine(obj.A, obj.B);
}
