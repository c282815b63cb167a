/*
 * Mask allocates one aligned two-dimensional buffer from the given width and height, and records
 * its stride and byte length once, at construction, so callers can reach the memory through
 * Buffer. MaskEvaluator separately maps a point given as doubles to a float.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using Calretec.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class Mask
    {
        public Mask(Int32 width, Int32 height)
        {
            Width = width;
            Height = height;

            this._buffer = new AlignedBuffer2D(width, height, 1, 16, 4, 1, false);

            // Stride and BufferSize come from the buffer itself, not from width and height, so
            // they match the buffer's real layout.
            int stride = _buffer.Stride;
            SetStride(stride);

            int byteLength = _buffer.ByteLength;
            SetBufferSize(byteLength);
        }

        public Int32 Width
        {
            get { return _width; }
            // A later assignment changes only this value; the buffer, Stride and BufferSize keep
            // what the constructor set.
            set { _width = value; }
        }

        public Int32 Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public IntPtr Buffer
        {
            // The handle addresses BufferSize bytes, with rows Stride bytes apart.
            get { return _buffer.DangerousGetHandle(); }
        }

        public Int32 Stride
        {
            get { return _stride; }
        }

        private // Private setter 
        void
        SetStride(
            Int32 value
            )
        {
            _stride = value;
        }

        public Int32 BufferSize
        {
            get { return _bufferSize; }
        }

        private // Private setter 
        void
        SetBufferSize(
            Int32 value
            )
        {
            _bufferSize = value;
        }

        private Int32 _width;
        private Int32 _height;
        private AlignedBuffer2D _buffer;
        private Int32 _stride;
        private Int32 _bufferSize;

    }

    public abstract class MaskEvaluator
    {
        public abstract float Evaluate(double x, double y);
    }
}
