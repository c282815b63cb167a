/*
 * Extends RichTextBox so its selection stays drawn while the box is in editing mode but focus is
 * elsewhere. It does this by painting the selection rectangles as a filled path on a template
 * overlay canvas. Changes to text, selection, focus, size, padding, border thickness, vertical
 * alignment and IsEditing all feed UpdateSelectionNeededAsync, which sets a dirty flag and queues
 * OnRender on the dispatcher; RenderSelection clears the flag, so a burst of changes redraws once.
 * Drawing walks the selection's insertion positions into one rectangle per visual line, then joins
 * horizontally overlapping neighbouring lines into one outline. A weak event manager relays
 * SelectionChanged of any RichTextBox without keeping its listeners alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Calretec.Controls
{
    public class RichTextBoxEx : RichTextBox
    {
  public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(RichTextBoxEx), new UIPropertyMetadata(1.0));

  /// <summary>
  /// Bound to Padding in the constructor, so a Padding change reaches OnPaddingInternalChanged and
  /// queues a selection redraw.
  /// </summary>
  public static readonly DependencyProperty PaddingInternalProperty = DependencyProperty.Register("PaddingInternal", typeof(Thickness), typeof(RichTextBoxEx), new PropertyMetadata(default(Thickness), OnPaddingInternalChangedStatic));

  /// <summary>
  /// Bound to BorderThickness in the constructor for the same reason: a border change shifts the
  /// text, so the overlay must be redrawn.
  /// </summary>
  public static readonly DependencyProperty BorderThicknessInternalProperty = DependencyProperty.Register("BorderThicknessInternal", typeof(Thickness), typeof(RichTextBoxEx), new PropertyMetadata(default(Thickness), OnBorderThicknessInternalChangedStatic));

  public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(RichTextBoxEx), new PropertyMetadata(VerticalAlignment.Top, OnVerticalTextAlignmentChangedStatic));

  /// <summary>
  /// Stored only; OnPlaceholderTextChanged is an overridable hook that does no work in this class.
  /// </summary>
  public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register("PlaceholderText", typeof(String), typeof(RichTextBoxEx), new PropertyMetadata(null, OnPlaceholderTextChangedStatic));

  /// <summary>
  /// Computed by InvalidateInfoVisible: true while the document holds nothing but line breaks and
  /// IsEditing is false.
  /// </summary>
  public static readonly DependencyProperty IsInfoVisibleProperty = DependencyProperty.Register("IsInfoVisible", typeof(Boolean), typeof(RichTextBoxEx), new FrameworkPropertyMetadata(false, OnIsInfoVisibleChangedStatic));

  /// <summary>
  /// Changing it recomputes IsInfoVisible and queues a redraw; RenderSelection draws only while
  /// this is true and the box lacks focus.
  /// </summary>
  public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(Boolean), typeof(RichTextBoxEx), new FrameworkPropertyMetadata(false, OnIsEditingChangedStatic));

  private UIElement parent;

  private AdornerLayer scrollView;

  private UIElement scrollContent;

  private ScaleTransform zoomTransform;

  /// <summary>
  /// Dirty flag set by UpdateSelectionNeededAsync and cleared by RenderSelection, so several queued
  /// OnRender calls after a burst of changes draw only once.
  /// </summary>
  private Boolean selectionUpdateNeeded;

  /// <summary>
  /// Overlay taken from the PART_OverlayHost template part; null until a template supplying it is
  /// applied, and while null nothing is drawn.
  /// </summary>
  private Canvas? canvas;

  /// <summary>
  /// Last size seen by OnSizeChanged, used to ignore notifications that leave the size unchanged.
  /// </summary>
  private Size size;

  static RichTextBoxEx()
        {
            // Points default style lookup at this type, so its own themed template is used instead
            // of RichTextBox's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextBoxEx), new FrameworkPropertyMetadata(typeof(RichTextBoxEx)));
        }

        public RichTextBoxEx() : base()
        {
            TextChanged += OnTextChanged;
            SizeChanged += OnSizeChanged;
            SelectionChanged += OnSelectionChanged;
            GotFocus  += OnGotFocus;
            LostFocus += OnLostFocus;
            SetBinding(VerticalTextAlignmentProperty, new Binding(nameof(VerticalTextAlignment)) { Source = this, Mode = BindingMode.TwoWay });

              AllowDrop = false;

            // Feeds Padding into PaddingInternal so padding changes, which move the text, trigger
            // a redraw of the overlay.
            SetBinding(PaddingInternalProperty, new Binding(nameof(Padding)) { Source = this });

            SetBinding(BorderThicknessInternalProperty, new Binding(nameof(BorderThickness)) { Source = this });
        }

        public Double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null when the part is missing or is not a Canvas; RenderSelection
            // then only resets the dirty flag.
            canvas = GetTemplateChild("PART_OverlayHost") as Canvas;
        }

        public Thickness PaddingInternal
        {
            get { return (Thickness)GetValue(PaddingInternalProperty); }
            set { SetValue(PaddingInternalProperty, value); }
        }

        private static void OnPaddingInternalChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnPaddingInternalChanged((Thickness)e.OldValue, (Thickness)e.NewValue);
        }

        protected virtual void OnPaddingInternalChanged(Thickness oldValue, Thickness newValue)
        {
            UpdateSelectionNeededAsync();
        }

        public Thickness BorderThicknessInternal
        {
            get { return (Thickness)GetValue(BorderThicknessInternalProperty); }
            set { SetValue(BorderThicknessInternalProperty, value); }
        }

        private static void OnBorderThicknessInternalChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnBorderThicknessInternalChanged((Thickness)e.OldValue, (Thickness)e.NewValue);
        }

        protected virtual void OnBorderThicknessInternalChanged(Thickness oldValue, Thickness newValue)
        {
            UpdateSelectionNeededAsync();
        }

        public VerticalAlignment VerticalTextAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        private static void OnVerticalTextAlignmentChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnVerticalTextAlignmentChanged((VerticalAlignment)e.OldValue, (VerticalAlignment)e.NewValue);
        }

        protected virtual void OnVerticalTextAlignmentChanged(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            UpdateSelectionNeededAsync();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            UpdateSelectionNeededAsync();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateSelectionNeededAsync();
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateSelectionNeededAsync();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (size == e.NewSize)
            {
                return;
            }

            size = e.NewSize;

            _ = Document;

            UpdateSelectionNeededAsync();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit can empty or fill the document, so IsInfoVisible is recomputed here as
            // well as queuing a redraw of the moved selection.
            InvalidateInfoVisible();
            UpdateSelectionNeededAsync();
        }

        public String PlaceholderText
        {
            get { return (String)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        private static void OnPlaceholderTextChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnPlaceholderTextChanged((String)e.OldValue, (String)e.NewValue);
        }

        protected virtual void OnPlaceholderTextChanged(String oldValue, String newValue)
        {
        }

        private void InvalidateInfoVisible()
        {
            // Line breaks are removed before the emptiness test, so text made only of
            // Environment.NewLine sequences counts as empty and IsInfoVisible becomes true unless
            // IsEditing.
            IsInfoVisible = String.IsNullOrEmpty(new TextRange(Document.ContentStart, Document.ContentEnd).Text.Replace(Environment.NewLine, String.Empty)) && (!IsEditing);
        }

        public Boolean IsInfoVisible
        {
            get { return (Boolean)GetValue(IsInfoVisibleProperty); }
            set { SetValue(IsInfoVisibleProperty, value); }
        }

        private static void OnIsInfoVisibleChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnIsInfoVisibleChanged((Boolean)e.OldValue, (Boolean)e.NewValue);
        }

        protected virtual void OnIsInfoVisibleChanged(Boolean oldValue, Boolean newValue)
        {
        }

        public Boolean IsEditing
        {
            get { return (Boolean)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        private static void OnIsEditingChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxEx)d).OnIsEditingChanged((Boolean)e.OldValue, (Boolean)e.NewValue);
        }

        protected virtual void OnIsEditingChanged(Boolean oldValue, Boolean newValue)
        {
            InvalidateInfoVisible();
            UpdateSelectionNeededAsync();
        }

        /// <summary>
        /// Sets the dirty flag and queues OnRender at Input priority, which is below Render and
        /// Loaded. Layout work already queued therefore runs first, and the character rectangles
        /// read later match the current layout. Each call queues another OnRender, but only the
        /// first to run after the flag is set does any drawing.
        /// </summary>
        public void UpdateSelectionNeededAsync()
        {
            selectionUpdateNeeded = true;

            Dispatcher.BeginInvoke(
                new Action(OnRender),
                System.Windows.Threading.DispatcherPriority.Input);
        }

        private void RenderSelection()
        {
            if (!selectionUpdateNeeded)
            {
                return;
            }

            // Clearing the flag before drawing makes the remaining queued OnRender calls from the
            // same burst return at once.
            selectionUpdateNeeded = false;

            if (canvas == null)
            {
                return;
            }

            // The old highlight is removed on every pass, so when focus returns or editing ends
            // the overlay is left empty.
            canvas.Children.Clear();

            // Drawn only in editing mode while unfocused; with focus the RichTextBox shows its own
            // selection.
            if (!IsEditing || IsFocused)
            {
                return;
            }

            var rects = GetRectanglesInsideRange(Selection.Start, Selection.End);
            // Nothing visible to fill; returning here also guards GetPolyRegion, which reads
            // rects[0].
            if (rects.Count <= 0)
            {
                return;
            }
            var rangePath = new Path();
            var polyRegion = new GeometryGroup();
            // Offset 0 keeps rectangles at their measured size; a positive offset would shrink
            // each one on all sides.
            rangePath.Data = GetPolyRegion(rects, 0);
      rangePath.Fill = SelectionBrush;
            canvas!.Children.Add(rangePath);
        }

        /// <summary>
        /// Returns one rectangle per visual line covered by start..end, by stepping through
        /// insertion positions and comparing each character rectangle with the previous one. A
        /// rectangle whose top is at or below the previous bottom, with 0.01 tolerance for
        /// rounding, starts a new line. Otherwise it is unioned into the line being built. Example:
        /// a rect at y 0..16 followed by one at y 16..32 gives 16 &gt;= 15.99, so the first line is
        /// stored and a new one begins.
        /// </summary>
        private List<Rect> GetRectanglesInsideRange(TextPointer start, TextPointer end)
        {
            var pointer = start;
            // The rectangle at start seeds both the comparison rect and the line accumulator, so a
            // collapsed selection (start equal to end) skips the loop and returns just this one
            // unless it is Rect.Empty.
            var last = pointer.GetCharacterRect(LogicalDirection.Forward);
            _ = Rect.Empty;
            var lastRect = last;

            var ret = new List<Rect>();

            while (pointer.CompareTo(end) < 0)
            {
                var next = pointer.GetNextInsertionPosition(LogicalDirection.Forward);
                // Null means the end of the document came before end.
                if (next == null)
                {
                    break;
                }

                var current = next.GetCharacterRect(LogicalDirection.Forward);
                if (current.Top >= last.Bottom - 0.01)
                {
                    // This is another line. Add the lastRect before we continue unioning
                    ret.Add(lastRect);
                    lastRect = current;
                }
                else if (current != Rect.Empty)
                {
                    if (last != Rect.Empty)
                    {
                        lastRect.Union(current);
                    }
                    else
                    {
                        lastRect = current;
                    }
                }

                pointer = next;
                last = current;
            }

            // Stores the line still being built when the loop ends.
            if (lastRect != Rect.Empty)
            {
                ret.Add(lastRect);
            }

            return ret;
        }

        /// <summary>
        /// Turns the per-line rectangles into closed PathFigures; needs at least one rectangle.
        /// Each rectangle is listed as bottom-left, top-left, top-right, bottom-right. When a line
        /// overlaps the previous one horizontally, its corners are placed around the existing point
        /// list so both lines form one outline. Otherwise the current outline is closed and a new
        /// one begins.
        /// </summary>
        private PathGeometry GetPolyRegion(List<Rect> rects, Double offset)
        {
            var count = rects.Count;
            var segment = new PolyLineSegment();
            var g = new PathGeometry();
            var prev = rects[0];

            if (prev != Rect.Empty)
            {
                prev.Inflate(-offset, -offset);
            }

            segment.Points.Add(prev.BottomLeft);
            segment.Points.Add(prev.TopLeft);
            segment.Points.Add(prev.TopRight);
            segment.Points.Add(prev.BottomRight);

            for (var i = 1; i < count; i++)
            {
                var rect = rects[i];
                if (rect != Rect.Empty)
                {
                    rect.Inflate(-offset, -offset);
                }

                if (rects[i].Right >= rects[i - 1].Left && rects[i].Left <= rects[i - 1].Right)
                {
                    // Overlapping horizontal, we then connect these polygons
                    segment.Points[0] = new Point(prev.Left, rects[i - 1].Bottom);
                    segment.Points[segment.Points.Count - 1] = new Point(prev.Right, rects[i - 1].Bottom);
                    segment.Points.Insert(0, new Point(rect.Left, rects[i].Top));
                    segment.Points.Insert(0, rect.BottomLeft);
                    segment.Points.Add(new Point(rect.Right, rects[i].Top));
                    segment.Points.Add(rect.BottomRight);
                }
                else
                {
                    // This is another polygon that we need to union
                    var topFigure = new PathFigure();
                    {
                        topFigure.IsClosed = true;
                    }

                    g.Figures.Add(topFigure);

                    // Starting at the last point lets the polyline pass through every point while
                    // IsClosed draws the final edge back.
                    topFigure.StartPoint = segment.Points[segment.Points.Count - 1];

                    topFigure.Segments.Add(segment);

                    segment = new PolyLineSegment();
                    segment.Points.Add(rect.BottomLeft);
                    segment.Points.Add(rect.TopLeft);
                    segment.Points.Add(rect.TopRight);
                    segment.Points.Add(rect.BottomRight);
                }

                prev = rect;
            }

            {
                // Closes the outline still open after the loop; one is always open, since the
                // segment is never left without points.
                var topFigure = new PathFigure();
                {
                    topFigure.IsClosed = true;
                }

                g.Figures.Add(topFigure);

                topFigure.StartPoint = segment.Points[segment.Points.Count - 1];

                topFigure.Segments.Add(segment);
            }

            return g;
        }

        /// <summary>
        /// Dispatcher callback queued by UpdateSelectionNeededAsync.
        /// </summary>
        private void OnRender()
        {
            RenderSelection();
        }
    }

    /// <summary>
    /// Weak event manager for RichTextBox.SelectionChanged: sources hold only weak references to
    /// listeners, so a listener such as RichTextCollection can be collected without unsubscribing.
    /// </summary>
    public class RichTextBoxSelectionChangedEventManager : WeakEventManager
    {
        public RichTextBoxSelectionChangedEventManager()
        {
        }

        public static RichTextBoxSelectionChangedEventManager Current
        {
            get
            {
                // One manager per thread through the base registry, created and registered on
                // first use.
                var manager = GetCurrentManager(typeof(RichTextBoxSelectionChangedEventManager)) as RichTextBoxSelectionChangedEventManager;
                if (manager == null)
                {
                    manager = new RichTextBoxSelectionChangedEventManager();
                    SetCurrentManager(typeof(RichTextBoxSelectionChangedEventManager), manager);
                }
                return manager;
            }
        }

        public static void AddListener(RichTextBox source, IWeakEventListener listener)
        {
            Current.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(RichTextBox source, IWeakEventListener listener)
        {
            Current.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Called by the base class when the first listener for a source is added; DeliverEvent
        /// forwards each event to the live listeners' ReceiveWeakEvent.
        /// </summary>
        protected override void StartListening(object source)
        {
            (source as RichTextBox)!.SelectionChanged += DeliverEvent;
        }

        protected override Boolean Purge(object source, object? data, Boolean purgeAll)
        {
            return base.Purge(source, data, purgeAll);
        }

        /// <summary>
        /// Called by the base class once no listeners remain for the source.
        /// </summary>
        protected override void StopListening(object source)
        {
            (source as RichTextBox)!.SelectionChanged -= DeliverEvent;
        }
    }
}
