using System.Runtime.InteropServices;

namespace Calretec.Imaging
{
    /// <summary>
    /// 3x3 float matrix, row major, passed by value or by ref to the native kernels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct XMMatrix3x3F
    {
        public float M11;
        public float M12;
        public float M13;
        public float M21;
        public float M22;
        public float M23;
        public float M31;
        public float M32;
        public float M33;

        /// <summary>
        /// The upper-left 3x3 part of a colour matrix.
        /// </summary>
        public XMMatrix3x3F(ColorMatrix matrix)
        {
            M11 = matrix.M11; M12 = matrix.M12; M13 = matrix.M13;
            M21 = matrix.M21; M22 = matrix.M22; M23 = matrix.M23;
            M31 = matrix.M31; M32 = matrix.M32; M33 = matrix.M33;
        }

        /// <summary>
        /// Nine values in row-major order.
        /// </summary>
        public XMMatrix3x3F(float[] rowMajor)
        {
            if (rowMajor == null)
                throw new ArgumentNullException(nameof(rowMajor));
            if (rowMajor.Length < 9)
                throw new ArgumentException(nameof(rowMajor));
            M11 = rowMajor[0]; M12 = rowMajor[1]; M13 = rowMajor[2];
            M21 = rowMajor[3]; M22 = rowMajor[4]; M23 = rowMajor[5];
            M31 = rowMajor[6]; M32 = rowMajor[7]; M33 = rowMajor[8];
        }
    }

    /// <summary>
    /// A point in single precision for the native kernels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct XMPointF
    {
        public float X;
        public float Y;

        public XMPointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public XMPointF(Point point)
        {
            X = (float)point.X;
            Y = (float)point.Y;
        }
    }

    /// <summary>
    /// Border widths in pixels (left, top, right, bottom) for the native kernels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct XMThickness
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public XMThickness(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
