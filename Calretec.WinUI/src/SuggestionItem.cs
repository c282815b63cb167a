/*
 * Wraps a search result as a suggestion, copying its id, type and name and choosing an icon glyph
 * from the object type; the string form is its Text.
 */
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

    public SuggestionItem()
    {
    }

    /// <summary>A suggestion for a library object the search found.</summary>
    public SuggestionItem(SearchObject obj)
    {
      this.Id = obj.Id;
      this.Type = obj.Type;
      this.Text = obj.Name;
      this.Obj = obj;
      // Person, Location, Folder and PictureParent each get their own glyph, and every other type
      // shares the fallback glyph.
      this.Glyph = obj.Type switch
      {
        MatchedObject.Person => "\uE77B",
        MatchedObject.Location => "\uE707",
        MatchedObject.Folder => "\uE8B7",
        MatchedObject.PictureParent => "\uE8F1",
        _ => "\uE721",
      };
    }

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

    public override string ToString()
    {
      return this.Text;
    }
  }
}
