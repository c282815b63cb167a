/*
 * A bitmap in the chain that copies pixels from its source through the base class and then
 * rewrites every copied pixel in place. The Clone methods only narrow the return type.
 */
using Calretec.Engine.Models;
using Calretec.Imaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Models
{
	public class TestBitmap : ChainedBitmap
	{
		public TestBitmap(BitmapSource source) : base(source)
		{
		}


		#region CustomBitmap Members

		public new TestBitmap Clone()
		{
			return (TestBitmap)base.Clone();
		}

		public new TestBitmap CloneCurrentValue()
		{
			return (TestBitmap)base.CloneCurrentValue();
		}

		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // The base copy must fill the buffer first, because the loop below reads and
            // overwrites those same pixels.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            var ancestors = this.GetAncestors(false).ToList();

            for (int y = 0; y < sourceRect.Height; y++)
            {
                // Each row starts at buffer + y * stride and is read as 16-byte float4 pixels, so
                // the buffer must hold four floats per pixel.
                var pDst = (float4*)(buffer + y * stride);
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    // Each output pixel is rebuilt from the source pixel's W component alone.
                    var o = *pDst;
                    o.XYZ.Dot(new float3(0.28804F, 0.711874F, 0.000086F));
                    *pDst = new float4(o.W);
                    pDst++;
                }
            }
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		}


		#endregion


	}
}
