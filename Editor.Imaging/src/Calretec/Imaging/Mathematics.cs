/*
 * Sequentially laid-out structs whose field order fixes their memory layout when passed by value
 * or pointer. IppiPyramid reaches per-level data through raw pointers, and MaskedValue pairs a
 * value with a mask buffer and stride.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging
{
    [StructLayout(LayoutKind.Sequential)]
    public struct IppiPyramid
    {
        public unsafe byte** pImage;
        public unsafe Int32Size* pRoi;
        public unsafe double* pRate;
        public unsafe int* pStep;
        public unsafe byte* pState;
        public int level;
    }
    
    [StructLayout(LayoutKind.Sequential)]
    public struct MaskedValue
    {
        public float value;
        public nint pMask;
        public int maskStep;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct XMMatrixF
    {
        /// <summary>
        /// Fields run M11, M12, M21, M22, then the offsets, forming a 2x3 affine matrix; reordering
        /// them changes the layout.
        /// </summary>
        public float M11;
        public float M12;
        public float M21;
        public float M22;
        public float OffsetX;
        public float OffsetY;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct XMStroke
    {
        public nint Points;
        public int PointCount;
        public float Radius;
        public float Opacity;
        public float Feather;
        public int Mask;
    }
}
