/*
 * Implements mouse-driven drag and drop over WPF elements marked with the attached AllowDrag and
 * AllowDrop properties, keeping all state in static fields. When the pointer enters an AllowDrag
 * element, its move, leave and button handlers are hooked. After a press and a move of more than
 * two pixels, the source is asked whether it may drag; if so, a cue is placed in a dedicated grid
 * that captures the mouse. While dragging, each move hit-tests the root visual, asks candidate
 * targets and then the source for permission, and reports the outcome through events and the
 * IDragSource and IDropTarget interfaces. Releasing the button either completes or cancels the
 * drag and unhooks the per-drag handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    public static class DragAndDropManager
    {
        /// <summary>
        /// Setting AllowDrag to true on an element hooks its MouseEnter, which is where a drag can
        /// begin; setting it back to false unhooks that handler.
        /// </summary>
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached("AllowDrag",
                                                                                typeof(bool),
                                                                                typeof(DragAndDropManager),
                                                                                new PropertyMetadata(false, OnAllowDragPropertyChanged));
        /// <summary>
        /// Marks an element as a candidate for getDropTargets; an element implementing IDropTarget
        /// counts as a candidate even without this property.
        /// </summary>
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached("AllowDrop",
                                                                  typeof(bool),
                                                                  typeof(DragAndDropManager),
                                                                  new PropertyMetadata(false, OnAllowDropPropertyChanged));
        
        /// <summary>
        /// Buffer reused by every getDropTargets hit test: MyHitTestResult fills it, and it is
        /// cleared at the start of each test.
        /// </summary>
        static List<DependencyObject> s_hitResultsList = new List<DependencyObject>();
        /// <summary>
        /// s_dragSource is the AllowDrag element the pointer is over; s_lastMouseDown is the
        /// element, taken from a mouse event's original source, whose button handlers are currently
        /// hooked.
        /// </summary>
        static FrameworkElement s_dragSource, s_lastMouseDown;
        /// <summary>
        /// s_clickPoint is the press position relative to RootVisual, compared with later positions
        /// to decide when a drag starts.
        /// </summary>
        static Point s_origPoint, s_clickPoint;
        public static bool s_isDragging;
        /// <summary>
        /// The grid named ADM_DragScope, found by setupRootVisualHandler; it hosts the cue,
        /// captures the mouse and receives moves and button-up for the whole drag.
        /// </summary>
        static Grid dragScope = null;
        /// <summary>
        /// Set once a drag starts so the following button-up does not apply ListBox selection; the
        /// next press clears it.
        /// </summary>
        static bool s_wasInAfterStage;
        public static event EventHandler<DragDropEventArgs> DragInfoEvent;
        public static event EventHandler<DragDropEventArgs> DropInfoEvent;
        public static event EventHandler<DragDropQueryEventArgs> DragQueryEvent;
        public static event EventHandler<DragDropQueryEventArgs> DropQueryEvent;
        public static event EventHandler ControlKeyChanged;
        /// <summary>
        /// Shared state passed to every event and interface call; OnDragSourceMouseLeftButtonDown
        /// replaces it with a fresh instance on each press.
        /// </summary>
        static DragDropOptions s_dragOptions = new DragDropOptions();
        public static DragDropOptions Options
        {
            get { return s_dragOptions; }
            set { s_dragOptions = value; }
        }
        static bool s_autoBringIntoView = true;
        public static bool AutoBringIntoView
        {
            get { return s_autoBringIntoView; }
            set { s_autoBringIntoView = value; }
        }
        public static bool IsDragging
        {
            get { return s_isDragging; }
            // A transparent brush makes the whole drag scope grid hit-testable so it receives
            // mouse input during a drag, while a null background lets clicks pass through to
            // elements beneath it. The setter dereferences dragScope, so setupRootVisualHandler
            // must have found the grid first.
            set { s_isDragging = value;
                if (value)
                    dragScope.Background = new SolidColorBrush(Colors.Transparent);
                else
                    dragScope.Background = null;
        
            }
        }

        static bool s_isMouseDown;
        public static bool IsMouseDown
        {
            get { return s_isMouseDown; }
            set { s_isMouseDown = value; }
        }

        #region AllowDrag
        public static bool GetAllowDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragProperty);
        }

        public static void SetAllowDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragProperty, value);
        }

        private static void OnAllowDragPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = o as UIElement;
            if ((bool)e.NewValue == true)
                element.MouseEnter += OnDragSourceMouseEnter;
            else
                element.MouseEnter -= OnDragSourceMouseEnter;
        }

        #endregion AllowDrag

        #region AllowDrop
        public static bool GetAllowDrop(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDropProperty, value);
        }

        private static void OnAllowDropPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion AllowDrop

        /// <summary>
        /// Taken from the application's main window when the class is first initialized;
        /// SetRootVisual replaces it.
        /// </summary>
        static UIElement s_rootVisual = Application.Current.MainWindow;
        public static UIElement RootVisual
        {
            get { return s_rootVisual; }
            set { s_rootVisual = value; }
        }
               
        public static void SetRootVisual(UIElement rootVisual)
        {
            DragAndDropManager.RootVisual = rootVisual;
            // Clearing the flag makes the next startDrag call setupRootVisualHandler again for the
            // new root.
            s_isHandlerSet= false;
        }
     
        // Window & Root Handlers
        static void root_KeyDownHandler(object sender, KeyEventArgs e)     
        {
            // During a drag every key press is marked handled, and Escape cancels by the same path
            // as releasing the mouse over no valid target.
            if (IsDragging)
            {
                if (e.Key == Key.Escape)
                    rootVisual_LostMouseCaptureHandler();
                e.Handled = true;
            }
            // Left Ctrl presses and releases raise ControlKeyChanged whether or not a drag is
            // running.
            if (e.Key == Key.LeftCtrl)
                if (ControlKeyChanged != null)
                    ControlKeyChanged(sender, EventArgs.Empty);

        }
          
        static void rootVisual_KeyUpHandler(object sender, KeyEventArgs e)      
        {
            if (IsDragging)
            {
                e.Handled = true;
            }
            if (e.Key == Key.LeftCtrl)
                if (ControlKeyChanged != null)
                    ControlKeyChanged(sender, EventArgs.Empty);
        }
#region Drag-Drop support
        /// <summary>
        /// Cancels the drag. IsDragging goes false first so the scope stops catching input, then
        /// the last accepted target gets its DropImpossible notice, and the source gets DragCancel
        /// with DataObject cleared. Finally capture is released, and the per-drag handlers and the
        /// cue are removed.
        /// </summary>
        static void rootVisual_LostMouseCaptureHandler()
        {
            IsDragging = false;
            restoreOldState();
            Options.DataObject = null;
            Options.Status = DragStatus.DragCancel;
            showDragCue();  // fire  drag-Info-Events
            Options.Status = DragStatus.None;
            dragScope.ReleaseMouseCapture();
            unregisterMouseHandler();
        }

        /// <summary>
        /// Completes the drop: the source is told DragComplete before the destination is told
        /// DropComplete, with Destination still the target accepted on the last move. Capture and
        /// state are then reset as in a cancel.
        /// </summary>
        static void doDrop()
        {
            Options.Status = DragStatus.DragComplete;
            showDragCue();
            Options.Status = DragStatus.DropComplete;
            showDropCue();
            IsDragging = false;
            dragScope.ReleaseMouseCapture();
            Options.Status = DragStatus.None;
            unregisterMouseHandler();
        }
        #endregion

        static bool s_isHandlerSet;
        /// <summary>
        /// RootVisual must be a UserControl or Window whose Content is a Grid. That Grid's last
        /// child, which a Grid draws above the others, is used as the drag scope only if it is
        /// named ADM_DragScope; the keyboard handlers go on the root itself.
        /// </summary>
        static void setupRootVisualHandler()
        {
            s_isHandlerSet=true;
            UIElement rootVisual = RootVisual as FrameworkElement;
            Grid root = null;
            if (RootVisual is UserControl)
                root = (RootVisual as UserControl).Content as Grid;
            else if (RootVisual is Window)
                root = (RootVisual as Window).Content as Grid;
            Grid dragScope = root.Children[root.Children.Count - 1] as Grid;
            if (dragScope.Name  == "ADM_DragScope")
              {
                DragAndDropManager.dragScope = dragScope;
                DragAndDropManager.dragScope.MouseMove += s_OnDragScopeMouseMove;
                DragAndDropManager.dragScope.MouseLeftButtonUp += s_OnDragScopeMouseLeftButtonUp;
            }
            
            rootVisual.KeyDown += new KeyEventHandler(root_KeyDownHandler);
            rootVisual.KeyUp += new KeyEventHandler(rootVisual_KeyUpHandler);
        }
        //*** Step 1: get Information ***
        public static HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            // Returning Continue makes the hit test report every visual under the point, not only
            // the topmost, so targets covered by other elements can still be found.
            s_hitResultsList.Add(result.VisualHit);
            return HitTestResultBehavior.Continue;
        }
        // allow to find shadowed DragTargets
        public static T FindParent<T>(DependencyObject from) where T : class
        {
            T t;
            t = null;
            // Searches ancestors only, never the starting element, recursing until a T is found or
            // the tree's root yields null.
            DependencyObject parent = VisualTreeHelper.GetParent(from);
            if (parent is T)
                t = parent as T;
            else if (parent != null)
                t = FindParent<T>(parent);
            return t;
        }
        
        static void getDropTargets(out IList<FrameworkElement> lstDropTarget, out IList<ScrollViewer> listScrollHost)
        {
            List<Visual> visualList = new List<Visual>();
            s_hitResultsList.Clear();
            
            // Hit-tests RootVisual at the current drag point with no filter, so the list holds
            // every visual at that point in hit-test order.
            VisualTreeHelper.HitTest(RootVisual, null, MyHitTestResult, new PointHitTestParameters(
                Options.CurrentDragPoint));
                    if (s_hitResultsList.Count > 0)
                        foreach (object obj in s_hitResultsList)
                        {
                            Visual item = obj as Visual;
                            if (item != null)
                                if (item is UIElement)
                                    visualList.Add(item);
                        }
            FrameworkElement fe;
            List<FrameworkElement> lstDropTargets = new List<FrameworkElement>(4);
            listScrollHost = new List<ScrollViewer>(3);
            foreach (Visual item in visualList)
            {
                // Each hit is walked up through TemplatedParent to the control whose template
                // produced it, so a hit on a part inside a ListBoxItem's template counts as the
                // ListBoxItem. Several hits can resolve to the same control, which then appears
                // more than once.
                fe = item as UIElement as FrameworkElement;
                if (fe != null)
                    while (fe.TemplatedParent != null)
                        fe = fe.TemplatedParent as FrameworkElement;
                if (fe != null)
                {
                    if (GetAllowDrop(fe) || fe is IDropTarget)     //  get drop targets
                        lstDropTargets.Add(fe);
                    ScrollViewer sv = fe as ScrollViewer;
                    if (AutoBringIntoView && sv != null)
                        listScrollHost.Add(sv);
                }
            }
            lstDropTarget = lstDropTargets;
        }
        
       
        /// <summary>
        /// If any DragQuery handler sets QueryResult, that answer wins; otherwise a source
        /// implementing IDragSource decides through CanDrag. Null means nobody answered, and
        /// callers, which test for true, treat it as not allowed.
        /// </summary>
        static bool? queryDragAllowed()        // is drag allowed ?
        {
            if (Options.Source != null)
            {
                DragDropQueryEventArgs args = new DragDropQueryEventArgs(Options);
                if (DragQueryEvent != null)
                    DragQueryEvent(Options.Source, args);
                if (args.QueryResult.HasValue)
                    return args.QueryResult;
                if (Options.Source is IDragSource)
                    return (Options.Source as IDragSource).CanDrag(Options);
            }
            return null;
        }
        
        /// <summary>
        /// Same precedence as queryDragAllowed, applied to Destination: DropQuery handlers first,
        /// then IDropTarget.CanDrop.
        /// </summary>
        static bool? queryDropAllowed()
        {
            if (Options.Destination != null)
            {
                DragDropQueryEventArgs args = new DragDropQueryEventArgs(Options);
                if (DropQueryEvent != null)
                    DropQueryEvent(Options.Destination, args);
                if (args.QueryResult.HasValue)
                    return args.QueryResult;
                if (Options.Destination is IDropTarget)
                    return (Options.Destination as IDropTarget).CanDrop(Options);
            }
            return null;
        }
        
        /// <summary>
        /// Raises the event first, then IDragSource.OnDragInfo; nothing is raised without a source.
        /// Options.Status tells the listener which phase is being reported.
        /// </summary>
        static void showDragCue()               // fire drag evaluation event (DragInfo)
        {
            if (Options.Source != null)
            {
                if (DragInfoEvent != null)
                    DragInfoEvent(Options.Source, new DragDropEventArgs(Options));
                if (Options.Source is IDragSource)
                    (Options.Source as IDragSource).OnDragInfo(Options);
            }
        }
        
        /// <summary>
        /// Mirrors showDragCue for Destination, through DropInfo and IDropTarget.OnDropInfo.
        /// </summary>
        static void showDropCue()               // fire drop evaluation event (DropInfo)
        {
            if (Options.Destination != null)
            {
                if (DropInfoEvent != null)
                    DropInfoEvent(Options.Destination, new DragDropEventArgs(Options));
                if (Options.Destination is IDropTarget)
                    (Options.Destination as IDropTarget).OnDropInfo(Options);
            }
        }
      
        // *** Step 2: handle Information ***
        static void cueAllowDrop()    // positions the drag cue and shows whether a drop is possible
        {

            if (Options.DragCue != null)
            {
                // The cue is fully opaque only for DropPossible. The translation centres it on the
                // pointer: a 40 by 20 cue at point (100, 50) moves to (80, 40).
                Options.DragCue.Opacity = Options.Status == DragStatus.DropPossible ? 1.0 : 0.35;
                Options.DragCue.RenderTransform = new TranslateTransform() { X = Options.CurrentDragPoint.X - Options.DragCue.Width * 0.5, Y = Options.CurrentDragPoint.Y - Options.DragCue.Height * 0.5 };
            }
        }

        // *** Mouse move handler is set during drag: keeps track with dragging information, displays valid drop targets  ***
        static void rootVisual_HandleMouseMoveHandler(MouseEventArgs e)    // responsible during drag operation
        {
            // Status left by the previous move, used below to avoid repeating DragInfo for a
            // rejected target.
            DragStatus preQuery = Options.Status;
            // Tracking happens only after startDrag; a drop or a cancel sets None, which stops it.
            if (Options.Status != DragStatus.None)
            {
                Options.CurrentDragPoint = e.GetPosition(RootVisual);
                // The cue is placed before this move's queries, so its opacity reflects the status
                // left by the previous move.
                cueAllowDrop();

                // look for Drop-Taget
                bool? isDropOk;
                bool? isDragAllowed;
                IList<FrameworkElement> lstDropTagets;  IList<ScrollViewer> lstScrollHosts;
                getDropTargets(out lstDropTagets, out lstScrollHosts);
                bool dropWasPossible = false;
                // Candidates are tried in hit-test order. Each gets DropDestinationQuery, and only
                // a target that accepts leads to a DropSourceQuery of the source. The first pair
                // where both answer true becomes DropPossible, both sides are notified, and the
                // loop stops.
                foreach (FrameworkElement dropTarget in lstDropTagets)      // all FrameworkElements: drop target or not
                {
                    Options.Status = DragStatus.DropDestinationQuery;
                    Options.Destination = dropTarget;
                    isDragAllowed = false;
                    isDropOk = queryDropAllowed();                // is something to drop here
                    if (isDropOk == true)
                    {
                        Options.Status = DragStatus.DropSourceQuery;
                        isDragAllowed = queryDragAllowed();       // is drag source able to drag
                    }
                    if (isDropOk == true && isDragAllowed == true)             // drop source, destination allowed
                    {
                        Options.Status = DragStatus.DropPossible;
                        showDropCue(); showDragCue();
                        handleDropTarget();

                        dropWasPossible = true;
                        break; //one drop OK no more queries
                    }
                    // A rejected candidate leaves DropImpossible. DragInfo is raised for it unless
                    // the previous move already ended in DropImpossible, so repeated moves over a
                    // refusing target stay quiet.
                    Options.Status = DragStatus.DropImpossible;
                    if (preQuery != DragStatus.DropImpossible)
                        showDragCue();
                }
                if (dropWasPossible) return;
                // Reached when no candidate accepted, including when the point has no candidates
                // at all; a previously accepted target is then told it is no longer the
                // destination.
                handleNoDropTarget();

            }
        }

        /// <summary>
        /// Last destination that reached DropPossible, kept so it can be notified when the pointer
        /// leaves it.
        /// </summary>
        static FrameworkElement s_lastDestination;
        static void handleDropTarget()
        {
            // On a change of target, the old target is notified after the new one has already
            // received DropPossible. Status is then set back to DropPossible because
            // restoreOldState leaves DropImpossible.
            if (s_lastDestination != Options.Destination)
            {
                if (s_lastDestination != null)
                {
                    restoreOldState();
                    Options.Status = DragStatus.DropPossible;
                }
                s_lastDestination = Options.Destination;
            }
        }

        static void restoreOldState()
        {
            // Points Destination at the remembered target for a moment so that its DropInfo and
            // the source's DragInfo report DropImpossible for it. It then restores the current
            // Destination and forgets the old one.
            if (s_lastDestination == null) return;
            Options.Status = DragStatus.DropImpossible;
            var destination = Options.Destination;
            Options.Destination = s_lastDestination;
            showDropCue();
            showDragCue();
            Options.Destination = destination;
            s_lastDestination = null;
        }

        static void handleNoDropTarget()
        {
            restoreOldState();
        }

        static void s_OnDragScopeMouseMove(object sender, MouseEventArgs e)
        {
            rootVisual_HandleMouseMoveHandler(e);
        }

        /// <summary>
        /// Button-up on the drag scope is a drop only if the last move left DropPossible; otherwise
        /// it cancels.
        /// </summary>
        static void s_OnDragScopeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Options.Status != DragStatus.DropPossible)
                rootVisual_LostMouseCaptureHandler();
            else
                doDrop();
        }

       /// <summary>
       /// Unhooks move and leave from the source and the button handlers from the last pressed
       /// element, removes the cue from the drag scope, and clears the source, the pressed element,
       /// the last destination and IsMouseDown.
       /// </summary>
       static  void unregisterMouseHandler()
        {
            if (s_dragSource != null)
            {
                s_dragSource.MouseMove -= OnDragSourceMouseMove;
                s_dragSource.MouseLeave -= OnDragSourceMouseLeave;
            }
            s_dragSource = null;
            if (s_lastMouseDown != null)
            {
                s_lastMouseDown.MouseLeftButtonDown -= OnDragSourceMouseLeftButtonDown;
                s_lastMouseDown.MouseLeftButtonUp -= OnDragSourceMouseLeftButtonUp;
            }
            if (Options.DragCue != null)
            {
                dragScope.Children.Remove(Options.DragCue);
                if (Options.ToolTip != null)
                    dragScope.Children.Remove(Options.ToolTip);
            }
            s_lastMouseDown = null;
            s_lastDestination = null;
            IsMouseDown = false;
        }

        /// <summary>
        /// Leftover handlers from a previous source are removed first; then move and leave are
        /// hooked, and the element under the pointer gets button handlers.
        /// </summary>
        static void OnDragSourceMouseEnter(object dragSource, MouseEventArgs e)
        {
            if (s_dragSource != null)                   // if there is a drag source -> release events
                unregisterMouseHandler();

            if (s_dragSource != null)     //  not resolved by releasing events 
                return;
            s_dragSource = dragSource as FrameworkElement;      // set evnts for new drag opeation
            s_dragSource.MouseMove += OnDragSourceMouseMove;
            s_dragSource.MouseLeave += OnDragSourceMouseLeave;
            registerMouseDownHandler(e);
        }

        static void OnDragSourceMouseLeave(object dragSource, MouseEventArgs e)
        {
            // During a drag, capture on the drag scope carries the operation, so leaving the
            // source only discards handlers when no drag is running.
            if (IsDragging) return;
            unregisterMouseHandler();
        }

        static void OnDragSourceMouseMove(object dragSource, MouseEventArgs e)
        {
          // While dragging, the drag scope handles moves. Otherwise the button handlers follow the
          // element under the pointer, and with the button down the movement is tested against the
          // drag threshold.
          if (IsDragging) return;
            registerMouseDownHandler(e);
          if (IsMouseDown && !IsDragging)
            startDragHandler(e);
        }

        static void startDragHandler(MouseEventArgs e)
        {
            bool? canDrag;
            Point p = e.GetPosition(RootVisual);
            // A move greater than two pixels on either axis qualifies: from a press at (100, 100),
            // a move to (103, 100) qualifies, but (102, 101) does not.
            if (Math.Abs(s_clickPoint.X - p.X) > 2 || Math.Abs(s_clickPoint.Y - p.Y) > 2)
            {
                if (!IsDragging)
                {
                    Options.CurrentDragPoint = e.GetPosition(RootVisual);
                    Options.MouseClickPoint = s_clickPoint;
                    // Source, click point and current point are set before DragQuery so handlers
                    // and CanDrag can inspect them. A false or null answer leaves the press a
                    // plain click, and the test repeats on the next move.
                    Options.Source = s_dragSource;
              
                    Options.Status = DragStatus.DragQuery;
                    canDrag = queryDragAllowed();
                    if (canDrag == true)
                        startDrag();
                }
            }
        }

        static void startDrag()    // check: really a start drag operation ?
        {
            if (!s_isHandlerSet)                               // in case SetRootVisualHandler was not used
                setupRootVisualHandler();
            // Tells OnDragSourceMouseLeftButtonUp that a drag happened.
            s_wasInAfterStage = true;
            IsDragging = true;
            if (!dragScope.CaptureMouse())
            {
                s_dragSource.ReleaseMouseCapture();               // release mouse capture (issued in sleep mode) and try it again
                dragScope.CaptureMouse();
            }
            // drag started : set cue (default or user defined)

            Options.Status = DragStatus.DragVisualQuery;
            // With DragVisualQuery, the source's DragInfo handler may supply Options.DragCue and
            // Options.ToolTip.
            showDragCue();
 
            // The wrapper ignores hit testing, so the hit test at the pointer finds elements under
            // the cue. It is sized to the cue and enlarged for the tooltip: a 40 by 20 cue with a
            // 100 by 16 tooltip whose margin is 10 left and 24 top gives 110 by 40.
            Grid shield = new Grid();
            shield.IsHitTestVisible = false;
            shield.HorizontalAlignment = HorizontalAlignment.Left;
            shield.VerticalAlignment = VerticalAlignment.Top;
            if (Options.DragCue != null)
            {
                shield.Width = Options.DragCue.Width;
                shield.Height = Options.DragCue.Height;
                shield.Children.Add(Options.DragCue);
                if (Options.ToolTip != null)
                { shield.Children.Add(Options.ToolTip);
                  shield.Width = Math.Max(shield.Width, Options.ToolTip.Width + Options.ToolTip.Margin.Left);
                  shield.Height = Math.Max(shield.Height, Options.ToolTip.Height + Options.ToolTip.Margin.Top);
                }
            }
            // From here DragCue is the wrapper, which cueAllowDrop moves and fades and
            // unregisterMouseHandler removes.
            Options.DragCue = shield;
            dragScope.Children.Add(shield);
            cueAllowDrop();
            Options.Status = DragStatus.DragInProgress;
        }

        /// <summary>
        /// Repeating the call for the same element does nothing. When a different element was
        /// hooked, this call only unhooks it and returns, and the new element is hooked on the next
        /// event.
        /// </summary>
        static void registerMouseDownHandler(MouseEventArgs e)
        {
            if (s_lastMouseDown == e.OriginalSource)            // avoid registering up to 50 mouse-down
                return;
            if (s_lastMouseDown != null)
            {
                s_lastMouseDown.MouseLeftButtonDown -= OnDragSourceMouseLeftButtonDown;
                s_lastMouseDown.MouseLeftButtonUp -= OnDragSourceMouseLeftButtonUp;
                s_lastMouseDown = null;
                return;
            }
            s_lastMouseDown = e.OriginalSource as FrameworkElement;
            if (s_lastMouseDown == null)
                return;
            s_lastMouseDown.MouseLeftButtonUp += OnDragSourceMouseLeftButtonUp;
            s_lastMouseDown.MouseLeftButtonDown += OnDragSourceMouseLeftButtonDown;
   
        }
        static DragDropOptions newDragDropOptions()
        {
            return new DragDropOptions();
        }
                
        /// <summary>
        /// A press whose sender has a Button as logical parent is ignored, leaving the button its
        /// click. Any other press records the click point, clears the after-drag flag and starts
        /// fresh Options, so nothing carries over from an earlier drag.
        /// </summary>
        static void OnDragSourceMouseLeftButtonDown(object dragSource, MouseButtonEventArgs e)
        {
            var button = dragSource as FrameworkElement;
            if (dragSource is FrameworkElement && button.Parent is Button)
               return;
            IsMouseDown = true;
            s_wasInAfterStage = false;
            s_clickPoint = e.GetPosition(RootVisual);
            s_origPoint = e.GetPosition(s_lastMouseDown);
            Options = newDragDropOptions();
            Options.CurrentDragPoint = s_clickPoint;
            if (e.Handled)
                return;
            // Pressing an already selected ListBoxItem source marks the event handled, so the
            // press does not change selection; selection is applied on button-up if no drag took
            // place.
            var listBoxItem = s_dragSource as ListBoxItem;
            if (listBoxItem == null)
                return;
            e.Handled = listBoxItem.IsSelected;

        }

        static void OnDragSourceMouseLeftButtonUp(object dragSource, MouseButtonEventArgs e)
        {
            // After a drag, button-up only clears the flag. Otherwise, with no modifier keys held,
            // releasing over a ListBoxItem source selects its content in the nearest ancestor
            // ListBox.
            if (s_wasInAfterStage)
                s_wasInAfterStage = false;
            else if (Keyboard.Modifiers == ModifierKeys.None)
            {
                ListBoxItem lbi = s_dragSource as ListBoxItem;
                if (lbi != null)
                {
                    ListBox lb = FindParent<ListBox>(s_dragSource);
                    if (lb != null)
                        lb.SelectedItem = lbi.Content;
                }
            }
            IsMouseDown = false;
        }
    }
}
