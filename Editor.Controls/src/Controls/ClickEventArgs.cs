/*
 * Event data carrying one double, set at construction and exposed read-only through Value.
 */
using System;

namespace Calretec.Controls
{
    public class ClickEventArgs : EventArgs
    {
        private double value;

        public ClickEventArgs(double value)
        {
            this.value = value;
        }

        public double Value { get { return value; } }
    }
}
