/*
 * Relates the RichTextBox selection to text ranges and turns selected top-level blocks into or out
 * of lists. SelectionContainsWithDetail reuses the IntersectionDetail values to classify a range
 * against the selection, and SelectionContains treats any result but Empty as overlap; the
 * marker-style methods rely on it to decide which top-level blocks are selected. Only blocks
 * directly in Document.Blocks are examined, so nested blocks, such as paragraphs inside a table,
 * are never touched.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// RichTextBoxHelper
    /// </summary>
    public static class RichTextBoxHelper
    {
        /// <summary>
        /// Containses With Detail
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static IntersectionDetail SelectionContainsWithDetail(this RichTextBox rtb, TextPointer start, TextPointer end)
        {
            // A range that only touches the selection at an end is not Empty, and an empty caret
            // selection inside a range still overlaps it.
            if (end.CompareTo(rtb.Selection.Start) < 0 || start.CompareTo(rtb.Selection.End) > 0)
            {
                return IntersectionDetail.Empty;
            }
            else if (start.CompareTo(rtb.Selection.Start) >= 0 && end.CompareTo(rtb.Selection.End) <= 0)
            {
                // FullyInside means the given range lies within the selection.
                return IntersectionDetail.FullyInside;
            }
            else if (rtb.Selection.Start.CompareTo(start) < 0 || rtb.Selection.End.CompareTo(end) > 0)
            {
                // Past the first two tests the range overlaps but is not inside, so a selection
                // edge outside the range means partial overlap: selection 5 to 10 against range 3
                // to 7 gives Intersects.
                return IntersectionDetail.Intersects;
            }
            else
            {
                // Otherwise the range covers the whole selection, as with selection 5 to 10
                // against range 3 to 12.
                return IntersectionDetail.FullyContains;
            }
        }

        /// <summary>
        /// Containses With Detail
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IntersectionDetail SelectionContainsWithDetail(this RichTextBox rtb, TextElement element)
        {
            return SelectionContainsWithDetail(rtb, element.ElementStart, element.ElementEnd);
        }

        /// <summary>
        /// Contains
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static bool SelectionContains(this RichTextBox rtb, TextPointer start, TextPointer end)
        {
            return rtb.SelectionContainsWithDetail(start, end) != IntersectionDetail.Empty;
        }

        /// <summary>
        /// Containses
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool SelectionContains(this RichTextBox rtb, TextElement element)
        {
            return rtb.SelectionContainsWithDetail(element.ElementStart, element.ElementEnd) != IntersectionDetail.Empty;
        }

        /// <summary>
        /// Gets the hyperlinks.
        /// </summary>
        /// <param name="rtb">The RTB.</param>
        /// <returns></returns>
        public static List<Hyperlink> GetHyperlinks(this RichTextBox rtb)
        {
            // Only hyperlinks sitting directly in a top-level paragraph's inlines are found; ones
            // inside spans, lists or tables are not.
            List<Hyperlink> links = new List<Hyperlink>() { };
            foreach (Block block in rtb.Document.Blocks)
            {
                if (block is Paragraph paragraph)
                {
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Hyperlink link)
                        {
                            links.Add(link);
                        }
                    }
                }
            }

            return links;
        }

        public static void SelectionSetMarkerStyle(this RichTextBox rtb, TextMarkerStyle style)
        {
            //Get all Blocks in selection
            List<Block> blocks = new List<Block>();
            // Selected blocks are gathered before any edit, since the loop below removes and
            // inserts blocks in this same collection.
            rtb.Document.Blocks.ForEach(x =>
            {
                if (rtb.SelectionContains((Block)x))
                    blocks.Add((Block)x);
            });

            foreach (Block _block in blocks)
            {
                //Block should be Paragraph or List
                if (_block is List list)
                {
                    if (style == TextMarkerStyle.None)
                    {
                        List<Block> _blocks = new List<Block>();
                        // Items are copied into a new list so the list's own collection is not
                        // enumerated while its items are emptied.
                        var items = new List<ListItem>(list.ListItems);
                        try
                        {
                            foreach (ListItem _item in items)
                            {
                                _blocks.AddRange(_item.Blocks);
                                // Clearing detaches the blocks from their item, since a block can
                                // belong to only one parent before it is inserted into the
                                // document.
                                _item.Blocks.Clear();
                            }
                        }
                        catch (Exception) { }

                        foreach (Block _blockAdd in _blocks)
                            rtb.Document.Blocks.InsertBefore(list, _blockAdd);

                        rtb.Document.Blocks.Remove(list);
                    }
                    else
                    {
                        list.MarkerStyle = style;
                    }
                }
                else if (_block is Paragraph _paragraph)
                {
                    if (_paragraph != null)
                    {
                        if (style != TextMarkerStyle.None)
                        {
                            Block? txtBlockListAfter = _block.NextBlock;
                            Block? txtBlockListBefore = _block.PreviousBlock;
                            // Neighbours are captured first, then the paragraph is detached so it
                            // can become the child of the new ListItem, and the list is put back
                            // in the same place.
                            rtb.Document.Blocks.Remove(_paragraph);
                            // Each selected paragraph gets its own single-item list, so two
                            // selected paragraphs become two adjacent lists.
                            List _list = new List(new ListItem(_paragraph));
                            _list.MarkerStyle = style;
                            if (txtBlockListBefore != null)
                                rtb.Document.Blocks.InsertAfter(txtBlockListBefore, _list);
                            else if (txtBlockListAfter != null)
                                rtb.Document.Blocks.InsertBefore(txtBlockListAfter, _list);
                            else
                                rtb.Document.Blocks.Add(_list);
                        }
                    }
                }
            }
        }

        public static object SelectionGetMarkerStyle(this RichTextBox rtb)
        {
            // UnsetValue is returned when the selected blocks disagree, such as a Disc list next
            // to a plain paragraph; with no selected block the result is None.
            object? returnValue = DependencyProperty.UnsetValue;
            bool initialized = false;
            foreach (Block _block in rtb.Document.Blocks)
            {
                if (rtb.SelectionContains(_block))
                {
                    TextMarkerStyle _style = (_block is List list) ? list.MarkerStyle : TextMarkerStyle.None;
                    if (initialized == false)
                    {
                        returnValue = _style;
                        initialized = true;
                    }
                    else if ((TextMarkerStyle)returnValue != _style)
                        return DependencyProperty.UnsetValue;
                }
            }
            if (initialized == false)
                return TextMarkerStyle.None;
            else
                return returnValue;
        }
    }
}
