/*
 * Lays out children relative to one another and to the panel edges through attached properties:
 * ten links that each name another element, and six flags that tie an element to a panel edge or
 * to the panel's centre. Measure and arrange both start with TreeWalk, which orders the elements
 * so each one comes after every element it links to. Measure then merges LeftOf/RightOf chains
 * into rows and Above/Below chains into columns, and asks for the widest row and the tallest
 * column. Arrange gives each element its desired size and places it by its links, reading the
 * targets' rectangles from a dictionary filled in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calretec.Controls;

public class RelativePanel : Panel
{
    /// <summary>
    /// Link properties hold the target UIElement and are null when unset. GetTargets gathers the
    /// non-null ones for the walk, and ArrangeOverride reads each target's arranged rect.
    /// </summary>
    public static readonly DependencyProperty AboveProperty = DependencyProperty.RegisterAttached("Above",
        typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Panel flags default to false. ArrangeOverride applies them after every link, so a set flag
    /// overrides any link on the same axis.
    /// </summary>
    public static readonly DependencyProperty AlignBottomWithPanelProperty = DependencyProperty.RegisterAttached(
        "AlignBottomWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignBottomWithProperty = DependencyProperty.RegisterAttached(
        "AlignBottomWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// ArrangeOverride applies centring on the panel first, so any side link or alignment on the
    /// same axis replaces it.
    /// </summary>
    public static readonly DependencyProperty AlignHorizontalCenterWithPanelProperty = DependencyProperty.RegisterAttached("AlignHorizontalCenterWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignHorizontalCenterWithProperty = DependencyProperty.RegisterAttached("AlignHorizontalCenterWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignLeftWithPanelProperty = DependencyProperty.RegisterAttached("AlignLeftWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignLeftWithProperty = DependencyProperty.RegisterAttached("AlignLeftWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignRightWithPanelProperty = DependencyProperty.RegisterAttached("AlignRightWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignRightWithProperty = DependencyProperty.RegisterAttached("AlignRightWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignTopWithPanelProperty = DependencyProperty.RegisterAttached("AlignTopWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignTopWithProperty = DependencyProperty.RegisterAttached("AlignTopWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignVerticalCenterWithPanelProperty = DependencyProperty.RegisterAttached("AlignVerticalCenterWithPanel", typeof(bool), typeof(RelativePanel),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty AlignVerticalCenterWithProperty = DependencyProperty.RegisterAttached("AlignVerticalCenterWith", typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty BelowProperty = DependencyProperty.RegisterAttached("Below",
        typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty LeftOfProperty = DependencyProperty.RegisterAttached("LeftOf",
        typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty RightOfProperty = DependencyProperty.RegisterAttached("RightOf",
        typeof(UIElement), typeof(RelativePanel),
        new FrameworkPropertyMetadata(default(UIElement),
            FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// NameReferenceConverter lets XAML give the target as an element's name, which is resolved to
    /// the element itself.
    /// </summary>
    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAbove(DependencyObject obj) {
        return (UIElement)obj.GetValue(AboveProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAbove(DependencyObject obj, UIElement value) {
        obj.SetValue(AboveProperty, value);
    }

    public static bool GetAlignBottomWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignBottomWithPanelProperty);
    }

    public static void SetAlignBottomWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignBottomWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignBottomWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignBottomWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignBottomWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignBottomWithProperty, value);
    }

    public static bool GetAlignHorizontalCenterWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignHorizontalCenterWithPanelProperty);
    }

    public static void SetAlignHorizontalCenterWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignHorizontalCenterWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignHorizontalCenterWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignHorizontalCenterWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignHorizontalCenterWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignHorizontalCenterWithProperty, value);
    }

    public static bool GetAlignLeftWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignLeftWithPanelProperty);
    }

    public static void SetAlignLeftWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignLeftWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignLeftWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignLeftWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignLeftWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignLeftWithProperty, value);
    }

    public static bool GetAlignRightWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignRightWithPanelProperty);
    }

    public static void SetAlignRightWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignRightWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignRightWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignRightWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignRightWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignRightWithProperty, value);
    }

    public static bool GetAlignTopWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignTopWithPanelProperty);
    }

    public static void SetAlignTopWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignTopWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignTopWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignTopWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignTopWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignTopWithProperty, value);
    }

    public static bool GetAlignVerticalCenterWithPanel(DependencyObject obj) {
        return (bool)obj.GetValue(AlignVerticalCenterWithPanelProperty);
    }

    public static void SetAlignVerticalCenterWithPanel(DependencyObject obj, bool value) {
        obj.SetValue(AlignVerticalCenterWithPanelProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetAlignVerticalCenterWith(DependencyObject obj) {
        return (UIElement)obj.GetValue(AlignVerticalCenterWithProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetAlignVerticalCenterWith(DependencyObject obj, UIElement value) {
        obj.SetValue(AlignVerticalCenterWithProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetBelow(DependencyObject obj) {
        return (UIElement)obj.GetValue(BelowProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetBelow(DependencyObject obj, UIElement value) {
        obj.SetValue(BelowProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetLeftOf(DependencyObject obj) {
        return (UIElement)obj.GetValue(LeftOfProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetLeftOf(DependencyObject obj, UIElement value) {
        obj.SetValue(LeftOfProperty, value);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static UIElement GetRightOf(DependencyObject obj) {
        return (UIElement)obj.GetValue(RightOfProperty);
    }

    [TypeConverter(typeof(NameReferenceConverter))]
    public static void SetRightOf(DependencyObject obj, UIElement value) {
        obj.SetValue(RightOfProperty, value);
    }

    /// <summary>
    /// Each child is measured with the full constraint, not with the space its neighbours leave.
    /// The result sums desired sizes along the longest linked chain in each direction.
    /// </summary>
    protected override Size MeasureOverride(Size constraint) {
        // Rows and columns are groups of elements. Every walked element starts one of each, and a
        // link merges the target's group into it.
        var treeWalkedElements = new List<UIElement>();
        var treeWalkedRows     = new List<List<UIElement>>();
        var treeWalkedCols     = new List<List<UIElement>>();

        foreach (UIElement element in Children)
            TreeWalk(element, treeWalkedElements);
        
        // Because of the walk order, a link target already sits in some row and column by the time
        // the element that links to it is reached.
        foreach (UIElement element in treeWalkedElements) {
            var rowNode = new List<UIElement>();
            var colNode = new List<UIElement>();

            UIElement? leftOf = GetLeftOf(element);

            if (leftOf is not null) {
                // First throws if the target is not in any row. That happens when the target is
                // not a child of this panel, because the walk still adds it. A cycle of links has
                // already thrown in TreeWalk.
                List<UIElement> existingRow = treeWalkedRows.First(row => row.Contains(leftOf));
                // The old group is removed before the merged one is added, so each element sits in
                // one row at a time and its width is counted once.
                treeWalkedRows.Remove(existingRow);
                rowNode.AddRange(existingRow);
            }
            // Example: A has no links, so rows are [[A]]. B with LeftOf A takes [A] out and makes
            // [A, B]. With widths 50 and 30, that row sums to 80.
            rowNode.Add(element);

            UIElement? rightOf = GetRightOf(element);

            // If LeftOf and RightOf point into the same row, the first merge has already taken
            // that row into rowNode, so it is not looked up again (Above and Below likewise).
            if (rightOf is not null && !rowNode.Contains(rightOf)) {
                List<UIElement> existingRow = treeWalkedRows.First(row => row.Contains(rightOf));
                treeWalkedRows.Remove(existingRow);
                rowNode.AddRange(existingRow);
            }

            // Above and Below build columns the same way, independently of rows, so one element
            // can belong to a multi-element row and a multi-element column at once.
            UIElement? above = GetAbove(element);

            if (above is not null) {
                List<UIElement> existingCol = treeWalkedCols.First(col => col.Contains(above));
                treeWalkedCols.Remove(existingCol);
                colNode.AddRange(existingCol);
            }
            colNode.Add(element);

            UIElement? below = GetBelow(element);

            if (below is not null && !colNode.Contains(below)) {
                List<UIElement> existingCol = treeWalkedCols.First(col => col.Contains(below));
                treeWalkedCols.Remove(existingCol);
                colNode.AddRange(existingCol);
            }

            treeWalkedRows.Add(rowNode);
            treeWalkedCols.Add(colNode);

            // Measured here, before the sums below read DesiredSize. A target is measured before
            // the elements that link to it, since the loop follows walk order.
            element.Measure(constraint);
        }

        double desiredWidth = 0;
        double desiredHeight = 0;

        // Only LeftOf, RightOf, Above and Below join groups. Alignment links and panel flags add
        // nothing, so two elements aligned left with each other still count as separate rows.
        foreach (List<UIElement> row in treeWalkedRows) {
            var rowWidth = row.Sum(value => value.DesiredSize.Width);
            // Example: rows [A, B] at 50 + 30 and [C] at 60 give a desired width of 80. A panel
            // with no children returns 0 by 0.
            desiredWidth = Math.Max(desiredWidth, rowWidth);
        }

        foreach (List<UIElement> col in treeWalkedCols) {
            var colHeight = col.Sum(value => value.DesiredSize.Height);
            desiredHeight = Math.Max(desiredHeight, colHeight);
        }

        return new Size(desiredWidth, desiredHeight);
    }

    /// <summary>
    /// Depth-first post-order walk: an element's targets are added before the element itself. The
    /// Contains check keeps duplicates out. path holds the elements being walked, so a cycle of
    /// links, which gives its elements no order, throws instead of recursing without end.
    /// </summary>
    private void TreeWalk(UIElement element, List<UIElement> treeWalkedElements, List<UIElement>? path = null) {
        // One path list is shared by the whole recursion, and each element is removed on the way
        // back, so the list holds only the current chain. A diamond, where B and C both link to A,
        // is therefore not reported as a cycle.
        path ??= new List<UIElement>();
        if (path.Contains(element))
            throw new InvalidOperationException("RelativePanel: the links of its children form a cycle.");
        path.Add(element);
        foreach (UIElement target in GetTargets(element))
            TreeWalk(target, treeWalkedElements, path);
        path.Remove(element);
        // Example: B and C both AlignLeftWith A gives [A, B, C]; the second visit to A stops here.
        if (treeWalkedElements.Contains(element))
            return;
        treeWalkedElements.Add(element);
    }

    /// <summary>
    /// Repeats the same row and column grouping as measure, but the groups are not used afterwards.
    /// Each element is arranged with its desired size, placed by its links and panel flags; an
    /// element with neither stays at the origin.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize) {
        var treeWalkedElements = new List<UIElement>();
        var treeWalkedRows     = new List<List<UIElement>>();
        var treeWalkedCols     = new List<List<UIElement>>();
        // Holds the rects placed so far in this pass, keyed by element. The target lookups below
        // read a target's final rect, including any panel flags applied to it.
        var arranged           = new Dictionary<UIElement, Rect>();

        foreach (UIElement element in Children)
            TreeWalk(element, treeWalkedElements);

        foreach (UIElement element in treeWalkedElements) {
            // The Rect starts at (0,0), the panel's top-left corner, and is moved below.
            var rect = new Rect(element.DesiredSize);

            var    rowNode = new List<UIElement>();
            UIElement? leftOf  = GetLeftOf(element);

            if (leftOf is not null) {
                List<UIElement> existingRow = treeWalkedRows.First(row => row.Contains(leftOf));
                treeWalkedRows.Remove(existingRow);
                rowNode.AddRange(existingRow);
            }

            rowNode.Add(element);

            UIElement? rightOf = GetRightOf(element);

            if (rightOf is not null && !rowNode.Contains(rightOf)) {
                List<UIElement> existingRow = treeWalkedRows.First(row => row.Contains(rightOf));
                treeWalkedRows.Remove(existingRow);
                rowNode.AddRange(existingRow);
            }

            var    colNode = new List<UIElement>();
            UIElement? above   = GetAbove(element);

            if (above is not null) {
                List<UIElement> existingCol = treeWalkedCols.First(col => col.Contains(above));
                treeWalkedCols.Remove(existingCol);
                colNode.AddRange(existingCol);
            }

            colNode.Add(element);

            UIElement? below = GetBelow(element);

            if (below is not null && !colNode.Contains(below)) {
                List<UIElement> existingCol = treeWalkedCols.First(col => col.Contains(below));
                treeWalkedCols.Remove(existingCol);
                colNode.AddRange(existingCol);
            }

            treeWalkedRows.Add(rowNode);
            treeWalkedCols.Add(colNode);

            // Link targets come earlier in the walk, so their places are known. Later lines win a
            // conflict: centring, then the sides (left over right, top over bottom), then sibling
            // alignment, then panel alignment.
            if (GetAlignHorizontalCenterWithPanel(element)) rect.X = (finalSize.Width - rect.Width) / 2;
            if (GetAlignVerticalCenterWithPanel(element)) rect.Y = (finalSize.Height - rect.Height) / 2;
            // Example: a target at Left 100 with Width 80 and an element 40 wide give X = 100 +
            // (80 − 40) / 2 = 120, centre on centre.
            if (GetAlignHorizontalCenterWith(element) is UIElement centerWith) rect.X = arranged[centerWith].Left + (arranged[centerWith].Width - rect.Width) / 2;
            if (GetAlignVerticalCenterWith(element) is UIElement middleWith) rect.Y = arranged[middleWith].Top + (arranged[middleWith].Height - rect.Height) / 2;
            // The edges touch with no gap. A target with Left 100 and Width 80 puts this element
            // at X 180, while LeftOf the same target puts a 40-wide element at X 60.
            if (rightOf is not null) rect.X = arranged[rightOf].Right;
            if (leftOf is not null) rect.X = arranged[leftOf].Left - rect.Width;
            // Vertical links leave X alone, so an element with only Below keeps X 0, the panel's
            // left edge.
            if (below is not null) rect.Y = arranged[below].Bottom;
            if (above is not null) rect.Y = arranged[above].Top - rect.Height;
            // Alignments share an edge rather than abut: AlignRightWith a target ending at 180
            // puts a 40-wide element at X 140.
            if (GetAlignRightWith(element) is UIElement rightWith) rect.X = arranged[rightWith].Right - rect.Width;
            if (GetAlignLeftWith(element) is UIElement leftWith) rect.X = arranged[leftWith].Left;
            if (GetAlignBottomWith(element) is UIElement bottomWith) rect.Y = arranged[bottomWith].Bottom - rect.Height;
            if (GetAlignTopWith(element) is UIElement topWith) rect.Y = arranged[topWith].Top;
            // Example: a 300-wide panel and a 40-wide element give X 260.
            if (GetAlignRightWithPanel(element)) rect.X = finalSize.Width - rect.Width;
            if (GetAlignLeftWithPanel(element)) rect.X = 0;
            if (GetAlignBottomWithPanel(element)) rect.Y = finalSize.Height - rect.Height;
            if (GetAlignTopWithPanel(element)) rect.Y = 0;
            // Stored before later elements read it, so elements that link here are placed against
            // this final rect.
            arranged[element] = rect;

            // Nothing keeps the rect inside finalSize: LeftOf a target at X 0 gives a negative X.
            element.Arrange(rect);
        }

        // Returns the offered size, whatever area the children cover.
        return finalSize;
    }

    /// <summary>
    /// Public, so other code can list an element's link targets. The order is fixed, and it sets
    /// the order in which TreeWalk visits targets, and so the relative order of elements that do
    /// not link to each other.
    /// </summary>
    public List<UIElement> GetTargets(UIElement element) {
        var result = new List<UIElement>() {
            GetAbove(element), GetAlignBottomWith(element), GetAlignHorizontalCenterWith(element),
            GetAlignLeftWith(element), GetAlignRightWith(element), GetAlignTopWith(element),
            GetAlignVerticalCenterWith(element), GetBelow(element), GetLeftOf(element), GetRightOf(element)
        };
        // Removes unset links. A target named by two links stays in the list twice; TreeWalk
        // visits it again but adds it only once.
        result.RemoveAll(uiElement => uiElement == null);
        return result;
    }
}
