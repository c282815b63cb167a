/*
 * Stores the start and end points of one keystone guide line, each raising a property change when
 * set.
 */
using System.Windows;

namespace Calretec.Engine.Models
{
    public class KeystoneLine : LayerInfo
    {
        private Point start;
        private Point end;

        public KeystoneLine()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so constructing a line raises no property change
        /// notifications.
        /// </summary>
        public KeystoneLine(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public Point Start
        {
            get { return start; }
            set { SetAndRaisePropertyChanged(ref start, value); }
        }

        public Point End
        {
            get { return end; }
            set { SetAndRaisePropertyChanged(ref end, value); }
        }
    }
}
