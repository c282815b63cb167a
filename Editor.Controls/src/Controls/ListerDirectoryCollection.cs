namespace Calretec.Controls
{
    /// <summary>
    /// ListerDirectoryで使用されるコレクション。
    /// </summary>
    public class ListerDirectoryCollection : System.Collections.ObjectModel.ObservableCollection<IListerDirectory>
    {
    }
}
