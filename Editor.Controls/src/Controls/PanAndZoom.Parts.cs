/*
 * Gives the pan-and-zoom viewer and presenter typed access to state they keep in fields. ViewState
 * hands out a read-only snapshot of the target zoom and offset, and DeltaValues wraps the fields
 * of one manipulation. CommandQueue holds view commands in first-in, first-out order. Each
 * CoreDelegateQueueItem carries its payload in Value, and the accessor matching the item's kind
 * reads it back.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public sealed partial class PanAndZoomContentPresenter
    {
        /// <summary>
        /// The view the presenter is heading for: the requested zoom factor and offset.
        /// </summary>
        internal ViewStateInfo ViewState
        {
            get
            {
                // A fresh snapshot is built on each read. Later scrolling does not change a
                // ViewStateInfo already handed out.
                ScrollState s = this.GetState();
                return new ViewStateInfo(s.zoomTarget, s.scrollOffset);
            }
        }

        internal readonly struct ViewStateInfo
        {
            public ViewStateInfo(double zoomFactor, Vector offset)
            {
                this.ZoomFactor = zoomFactor;
                this.Offset = offset;
            }

            public double ZoomFactor { get; }

            public Vector Offset { get; }
        }
    }

    public partial class PanAndZoomViewer
    {
        /// <summary>
        /// The state of one manipulation: where it started, how content moves per pixel and what
        /// has been reported so far.
        /// </summary>
        private sealed partial class DeltaValues
        {
            /// <summary>
            /// Each property only passes through to the field of the same name, with no checks or
            /// side effects.
            /// </summary>
            internal PanningMode Mode { get => mode; set => mode = value; }

            internal double InitialHorizontalOffset { get => initialHorizontalOffset; set => initialHorizontalOffset = value; }

            internal double InitialVerticalOffset { get => initialVerticalOffset; set => initialVerticalOffset = value; }

            internal double InitialZoomFactor { get => initialZoomFactor; set => initialZoomFactor = value; }

            internal double HorizontalRatio { get => horizontalRatio; set => horizontalRatio = value; }

            internal double VerticalRatio { get => verticalRatio; set => verticalRatio = value; }

            internal bool IsPanning { get => isPanning; set => isPanning = value; }

            internal bool ReportBoundaryFeedback { get => reportBoundaryFeedback; set => reportBoundaryFeedback = value; }

            internal Vector CumulativeMotion { get => cumulativeMotion; set => cumulativeMotion = value; }

            internal bool ReportTranslateXDelta { get => reportTranslateXDelta; set => reportTranslateXDelta = value; }

            internal bool ReportTranslateYDelta { get => reportTranslateYDelta; set => reportTranslateYDelta = value; }

            internal int LastManipulationEventTimestampInTicks { get => lastManipulationEventTimestampInTicks; set => lastManipulationEventTimestampInTicks = value; }
        }

        /// <summary>
        /// The value of a queued command, as the item its code carries.
        /// </summary>
        private partial struct CoreDelegateQueueItem
        {
            /// <summary>
            /// Each accessor is a plain cast of Value. The caller must pick the one that matches
            /// the item's code, because the cast fails for any other payload.
            /// </summary>
            internal SetViewQueueItem SetViewItem => (SetViewQueueItem)Value;

            internal BringIntoViewQueueItem BringIntoViewItem => (BringIntoViewQueueItem)Value;

            internal ZoomToCenterQueueItem ZoomToCenterItem => (ZoomToCenterQueueItem)Value;

            internal ZoomToRectQueueItem ZoomToRectItem => (ZoomToRectQueueItem)Value;
        }

        /// <summary>
        /// A first-in first-out ring of commands that grows as needed. Dequeue on an empty queue
        /// gives an item of code None.
        /// </summary>
        private partial struct CommandQueue
        {
            /// <summary>
            /// Head equal to tail means empty. One slot always stays free so a full ring is never
            /// mistaken for an empty one. A struct copy has its own head and tail but shares the
            /// array, so calls go through the stored field.
            /// </summary>
            internal bool IsEmpty => head == tail;

            internal void Enqueue(CoreDelegateQueueItem item)
            {
                // The array is created on the first enqueue; until then head and tail are both 0
                // and IsEmpty is true.
                if (items == null)
                    items = new CoreDelegateQueueItem[8];
                int next = (tail + 1) % items.Length;
                // The ring is full when it holds items.Length - 1 items. Example: with 8 slots and
                // 7 items, the next enqueue copies those 7 in order into 16 slots. Head becomes 0
                // and tail 7, the new item goes to slot 7, and tail ends at 8.
                if (next == head)
                {
                    CoreDelegateQueueItem[] larger = new CoreDelegateQueueItem[items.Length * 2];
                    int count = 0;
                    for (int i = head; i != tail; i = (i + 1) % items.Length)
                        larger[count++] = items[i];
                    items = larger;
                    head = 0;
                    tail = count;
                    // No wrap is needed, since count is one less than the old length and so well
                    // inside the doubled array.
                    next = tail + 1;
                }
                items[tail] = item;
                tail = next;
            }

            internal CoreDelegateQueueItem Dequeue()
            {
                // This guard also covers a queue whose array has not been created yet.
                if (IsEmpty)
                    return default(CoreDelegateQueueItem);
                CoreDelegateQueueItem item = items[head];
                // Clearing the slot drops the array's hold on the dequeued item.
                items[head] = default(CoreDelegateQueueItem);
                head = (head + 1) % items.Length;
                return item;
            }
        }
    }
}
