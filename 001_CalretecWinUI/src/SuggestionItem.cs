using uStorage;

namespace Calretec.WinUI
{
  public class SuggestionItem
  {
    public int Id;
    public MatchedObject Type;
    public string? Text { get; set; }
    public string? Glyph { get; set; }
    public SearchObject? Obj;

    /// <summary>
    /// Every case currently maps to an empty label.
    /// </summary>
    internal static string GetMatchedObjectLabel(MatchedObject mType) =>
        mType switch
        {
          MatchedObject.Faces => "",
          MatchedObject.Comments => "",
          MatchedObject.Titles => "",
          MatchedObject.DateTaken => "",
          MatchedObject.DateAdded => "",
          _ => "",
        };

    /// <summary>
    /// Returns the display text and is null when Text is unset.
    /// </summary>
    public override string ToString()
    {
      return this.Text;
    }
  }
}
