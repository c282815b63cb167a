namespace Calretec.Controls
{
    /// <summary>
    /// IListerEntryで使用されるコレクション。
    /// </summary>
    public class ListerEntryCollection : System.Collections.ObjectModel.ObservableCollection<IListerEntry>
    {
    }
}
