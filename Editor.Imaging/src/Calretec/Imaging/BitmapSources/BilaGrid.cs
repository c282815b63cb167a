/*
 * Holds a 3D bilateral grid: two float volumes, one of summed values and one of weights, indexed
 * by downsampled x, y and a normalized range coordinate. The expected order of calls is Insert for
 * every pixel, then Normalize to turn sums into averages, then Blur with the 5-tap kernel, then
 * Trilinear to read back a smoothed value per pixel. The constructor derives the spatial and range
 * cell sizes from the image and grid sizes, and allocates both volumes as 16-byte aligned
 * unmanaged memory. Values and Weights are raw pointers into that memory, and all indexing goes
 * through Pitch and SlicePitch with no bounds checks.
 */
using System;
using System.Text;
using System.Windows;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    // BilaGrid is based on Sylvain Paris & Frédo Durand,
    // "A Fast Approximation of the Bilateral Filter using a Signal Processing Approach"
    // "The Bilateral Grid"

    public class BilaGrid
    {
        /// <summary>
        /// These own the aligned blocks; the _phantom*Data pointers below point into them at
        /// StartOffset.
        /// </summary>
        private AlignedMemory _phantomValueHolder;
        private AlignedMemory _phantomWeightHolder;
        private IntPtr _phantomValueData;
        private IntPtr _phantomWeightData;
        private int m_grid_SizeX;
        private int m_grid_SizeY;
        private int m_grid_SizeZ;
        private int m_grid_Width;
        private int m_grid_Height;
        private float m_grid_SigmaR;
        private float m_grid_SigmaS;
        private int m_grid_Pitch;
        private int m_grid_SlicePitch;
        private int m_grid_BorderSize;
        private float[] m_grid_Kernel;
        private int m_grid_KernelRadius;
        private int m_grid_PaddingXY;
        private int m_grid_PaddingZ;
        private int m_grid_BufferSize;

        public BilaGrid(int width, int height, int sizeX, int sizeY, int sizeZ, int borderSize = 2)
        {
            Width = width;
            Height = height;
            SizeX = sizeX;
            SizeY = sizeY;
            SizeZ = sizeZ;

            // The spatial cell size is the larger of the two pixels-per-cell ratios, so the whole
            // image fits on both axes. For example, a 1000×800 image with a 63×50 grid gives
            // max(799/50, 999/63) = 15.98.
            SigmaS = Math.Max((Height - 1) / (float)SizeY, (Width - 1) / (float)SizeX);
            // Range values are expected in [0,1], so SizeZ 20 gives cells 0.05 wide.
            SigmaR = 1.0f / SizeZ; // we use normalized range [0, 1]

            // Binomial 1-4-6-4-1 taps. Blur divides by the sum of the taps actually used, so they
            // need not sum to 1.
            Kernel = new float[] { 1.0f, 4.0f, 6.0f, 4.0f, 1.0f };
            KernelRadius = 2;
            
            // With padding zero, Pitch equals SizeX, SlicePitch equals SizeX·SizeY and StartOffset
            // is 0.
            PaddingXY = 0;
            PaddingZ = 0;

            Pitch = SizeX + PaddingXY * 2;
            SlicePitch = Pitch * (SizeY + PaddingXY * 2);

            // Size in bytes, at one 4-byte float per cell. For example, 63×50×20 cells give 252000
            // bytes per volume.
            BufferSize = SlicePitch * (SizeZ + PaddingZ * 2) * 4;
            _phantomValueHolder = new AlignedMemory(BufferSize, 16);
            _phantomWeightHolder = new AlignedMemory(BufferSize, 16);
            _phantomValueData = _phantomValueHolder.DangerousGetHandle() + StartOffset;
            _phantomWeightData = _phantomWeightHolder.DangerousGetHandle() + StartOffset;
        }

        public int SizeX
        {
            get { return m_grid_SizeX; }
            set { m_grid_SizeX = value; }
        }

        public int SizeY
        {
            get { return m_grid_SizeY; }
            set { m_grid_SizeY = value; }
        }

        public int SizeZ
        {
            get { return m_grid_SizeZ; }
            set { m_grid_SizeZ = value; }
        }

        public int Width
        {
            get { return m_grid_Width; }
            set { m_grid_Width = value; }
        }

        public int Height
        {
            get { return m_grid_Height; }
            set { m_grid_Height = value; }
        }

        public float SigmaR
        {
            get { return m_grid_SigmaR; }
            set { m_grid_SigmaR = value; }
        }

        public float SigmaS
        {
            get { return m_grid_SigmaS; }
            set { m_grid_SigmaS = value; }
        }

        public int Pitch
        {
            get { return m_grid_Pitch; }
            set { m_grid_Pitch = value; }
        }

        public int SlicePitch
        {
            get { return m_grid_SlicePitch; }
            set { m_grid_SlicePitch = value; }
        }

        public int BorderSize
        {
            get { return m_grid_BorderSize; }
            set { m_grid_BorderSize = value; }
        }

        public float[] Kernel
        {
            get { return m_grid_Kernel; }
            set { m_grid_Kernel = value; }
        }

        public int KernelRadius
        {
            get { return m_grid_KernelRadius; }
            set { m_grid_KernelRadius = value; }
        }

        public int PaddingXY
        {
            get { return m_grid_PaddingXY; }
            set { m_grid_PaddingXY = value; }
        }

        public int PaddingZ
        {
            get { return m_grid_PaddingZ; }
            set { m_grid_PaddingZ = value; }
        }

        public int BufferSize
        {
            get { return m_grid_BufferSize; }
            set { m_grid_BufferSize = value; }
        }

        /// <summary>
        /// Byte offset of the first unpadded cell, which is why the cell offset is multiplied by 4.
        /// </summary>
        public int StartOffset
        {
            get { return (PaddingXY + PaddingXY * Pitch + PaddingZ * SlicePitch) * 4; }
        }

        /// <summary>
        /// Pointer to cell (0,0,0) of the value volume, addressed with GetIndex.
        /// </summary>
        public unsafe float* Values
        {
            get { return (float*)_phantomValueData; }
        }

        public unsafe float* Weights
        {
            get { return (float*)_phantomWeightData; }
        }

        /// <summary>
        /// Lists every cell as "value, weight" on its own line, in memory order.
        /// </summary>
        public override unsafe string ToString()
        {
            StringBuilder sb = new StringBuilder();

            int width = SizeX + PaddingXY * 2;
            int height = SizeY + PaddingXY * 2;
            int depth = SizeZ + PaddingZ * 2;

            int i;
            int k = width * height * depth;
            for (i = 0; i < k; i++)
            {
                sb.AppendFormat("{0}, {1}\r\n", Values[i], Weights[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Turns accumulated sums into averages. Each cell with positive weight gets value/weight
        /// and weight 1. Cells with no samples keep their value and weight 0, and Blur then skips
        /// them.
        /// </summary>
        public unsafe void Normalize()
        {
            int width = SizeX + PaddingXY * 2;
            int height = SizeY + PaddingXY * 2;
            int depth = SizeZ + PaddingZ * 2;

            int k = width * height * depth;

            while (k-- > 0)
            {
                if (Weights[k] > 0)
                {
                    Values[k] /= Weights[k];
                    Weights[k] = 1.0f;
                }
            }
        }

        /// <summary>
        /// Linear cell index with x varying fastest, then y, then z. With Pitch 63 and SlicePitch
        /// 3150, cell (2,1,3) is 2 + 63 + 9450 = 9515.
        /// </summary>
        public int GetIndex(int x, int y, int z)
        {
            return x + Pitch * y + SlicePitch * z;
        }

        public unsafe float GetValue(int x, int y, int z)
        {
            return Values[GetIndex(x, y, z)];
        }

        public unsafe float GetWeight(int x, int y, int z)
        {
            return Weights[GetIndex(x, y, z)];
        }

        public unsafe void Get(int x, int y, int z, out float value, out float weight)
        {
            int index = GetIndex(x, y, z);
            value = Values[index];
            weight = Weights[index];
        }

        /// <summary>
        /// Adds one sample at grid coordinates given directly, with no scaling or clamping.
        /// </summary>
        public unsafe void Insert(int x, int y, int z, float value)
        {
            int index = GetIndex(x, y, z);
            Values[index] += value;
            Weights[index] += 1;
        }

        public unsafe float GetValue(int index)
        {
            return Values[index];
        }

        public unsafe void SetValue(int index, float value)
        {
            Values[index] = value;
        }

        public unsafe float GetWeight(int index)
        {
            return Weights[index];
        }

        public unsafe void Get(int index, out float value, out float weight)
        {
            value = Values[index];
            weight = Weights[index];
        }

        public unsafe void SetWeight(int index, float weight)
        {
            Weights[index] = weight;
        }

        public unsafe void SetWeight(int index, float value, float weight)
        {
            Values[index] = value;
            Weights[index] = weight;
        }

        /// <summary>
        /// Smooths the value volume with the separable 5×5×5 kernel and leaves weights unchanged.
        /// It reads from snapshots of both volumes, so values written here never feed into
        /// neighbors computed later.
        /// </summary>
        public unsafe void Blur()
        {
            int z, y, x;

            float value, weight;
            int i;

            // Full-size copies of both volumes, including any padding.
            AlignedMemory bak1 = new AlignedMemory(BufferSize, 16);
            AlignedMemory bak2 = new AlignedMemory(BufferSize, 16);

            MemoryUtil.CopyUnmanagedMemory(
                _phantomValueHolder.DangerousGetHandle(),
                bak1.DangerousGetHandle(),
                _phantomValueHolder.ByteLength);

            MemoryUtil.CopyUnmanagedMemory(
                _phantomWeightHolder.DangerousGetHandle(),
                bak2.DangerousGetHandle(),
                _phantomWeightHolder.ByteLength);

            int iXY;
            float divXYZ;
            // The backup pointers are offset by the padding in floats, so GetIndex addresses the
            // same cell in a snapshot as in Values.
            float* valBak = (float*)bak1.DangerousGetHandle() + m_grid_PaddingXY +
                m_grid_PaddingXY * m_grid_Pitch + m_grid_PaddingZ * m_grid_SlicePitch;
            float* wgtBak = (float*)bak2.DangerousGetHandle() + m_grid_PaddingXY +
                m_grid_PaddingXY * m_grid_Pitch + m_grid_PaddingZ * m_grid_SlicePitch;
            for (z = 0; z < m_grid_SizeZ; z++)
            {
                for (y = 0; y < m_grid_SizeY; y++)
                {
                    for (x = 0; x < m_grid_SizeX; x++)
                    {
                        value = 0;
                        weight = 0;
                        for (int kz = -m_grid_KernelRadius; kz <= m_grid_KernelRadius; kz++)
                        {
                            // Neighbors outside the grid are skipped. Because the offsets
                            // increase, the first one past the upper edge ends the loop.
                            if (kz + z < 0)
                                continue;

                            if (kz + z > m_grid_SizeZ - 1)
                                break;

                            for (int ky = -m_grid_KernelRadius; ky <= m_grid_KernelRadius; ky++)
                            {
                                if (ky + y < 0)
                                    continue;

                                if (ky + y > m_grid_SizeY - 1)
                                    break;

                                for (int kx = -m_grid_KernelRadius; kx <= m_grid_KernelRadius; kx++)
                                {
                                    if (kx + x < 0)
                                        continue;

                                    if (kx + x > m_grid_SizeX - 1)
                                        break;

                                    
                                    i = GetIndex(x + kx, y + ky, z + kz);

                                    // Empty cells add neither value nor kernel weight, so they do
                                    // not pull the average toward zero.
                                    if (wgtBak[i] == 0)
                                        continue;

                                    // Product of three 1D taps. The center cell gets 6·6·6 = 216,
                                    // a corner of the cube gets 1·1·1 = 1, and a full interior
                                    // neighborhood sums to 16³ = 4096.
                                    divXYZ = m_grid_Kernel[m_grid_KernelRadius + kx]
                                        * m_grid_Kernel[m_grid_KernelRadius + ky]
                                        * m_grid_Kernel[m_grid_KernelRadius + kz];

                                    value += valBak[i] * divXYZ;
                                    weight += divXYZ;

                                }
                            }
                        }

                        iXY = GetIndex(x, y, z);

                        // Dividing by the weight actually gathered keeps edge and sparse cells at
                        // a true weighted average. If no neighbor had weight, this is 0/0, which
                        // gives NaN.
                        Values[iXY] = value / weight;
                    }

                }

            }

            return;
        }

        /// <summary>
        /// Strides are counted in floats, not bytes.
        /// </summary>
        public int StrideX
        {
            get { return 1; }
        }

        public int StrideY
        {
            get { return Pitch; }
        }

        public int StrideZ
        {
            get { return SlicePitch; }
        }

        /// <summary>
        /// Adds a pixel sample. (i, j) are pixel coordinates divided by SigmaS and L is a range
        /// value divided by SigmaR; each is truncated and clamped to the last cell, and l is the
        /// value summed. With SigmaS 16, SigmaR 0.05 and SizeZ 20, i=100, j=40, L=1 map to cell (6,
        /// 2, 19).
        /// </summary>
        public unsafe void Insert(int i, int j, float L, float l)
        {
            int index = GetIndex(
                        Math.Min((int)((double)i / SigmaS), SizeX - 1),
                        Math.Min((int)(j / SigmaS), SizeY - 1),
                        Math.Min((int)(L / SigmaR), SizeZ - 1));
            Values[index] += l;
            Weights[index] += 1;
        }

        /// <summary>
        /// Reads the grid at a pixel position and range value using the same scaling as Insert,
        /// blending the eight surrounding cells.
        /// </summary>
        public float Trilinear(int i, int j, float L)
        {
            return Trilinear(i / SigmaS, j / SigmaS, L / SigmaR);
        }

        private unsafe float Trilinear(float b, float c, float d)
        {
            float interpX, interpY, interpZ;
            int index;

            // The base cell is clamped to Size-2 so its +1 neighbors stay inside, which means each
            // Size must be at least 2. Beyond the last cell the fraction exceeds 1 and the blend
            // extrapolates: d = 19.5 with SizeZ 20 gives di = 18 and interpZ = 1.5.
            int bi = Math.Min((int)b, SizeX - 2);
            int ci = Math.Min((int)c, SizeY - 2);
            int di = Math.Min((int)d, SizeZ - 2);

            interpX = b - bi;
            interpY = c - ci;
            interpZ = d - di;

            index = GetIndex(bi, ci, di);
            // Each axis is weighted (1-t) and t. index+1, +Pitch and +SlicePitch are the neighbors
            // along x, y and z.
            return (float)
                (Values[index] * (1.0 - interpX) * (1.0 - interpY) * (1.0 - interpZ)
                + Values[index + 1] * (double)(interpX) * (1.0 - interpY) * (1.0 - interpZ)
                + Values[index + Pitch] * (1.0 - interpX) * (interpY) * (1.0 - interpZ)
                + Values[index + 1 + Pitch] * (double)(interpX) * (interpY) * (1.0 - interpZ)
                + Values[index + SlicePitch] * (1.0 - interpX) * (1.0 - interpY) * (interpZ)
                + Values[index + 1 + SlicePitch] * (double)(interpX) * (1.0 - interpY) * (interpZ)
                + Values[index + Pitch + SlicePitch] * (1.0 - interpX) * (interpY) * (interpZ)
                + Values[index + 1 + Pitch + SlicePitch] * (double)(interpX) * (interpY) * (interpZ));
        }
    }
}
