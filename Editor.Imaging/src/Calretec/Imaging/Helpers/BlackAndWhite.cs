/*
 * Thresholds 32-bit pixels, read in blue, green, red, unused byte order, into one output byte per
 * pixel that is either 0 or 255, using weighted luminance.
 */
using System;
using System.Windows.Interop;
using System.Windows;

namespace Calretec.Imaging.Helpers
{
	public class BlackAndWhite
	{
		public unsafe static void To8bits(byte threshold, IntPtr pixels, int nbPixels, IntPtr outputBW8)
		{
			unsafe {
				byte* pFinal = (byte*)outputBW8.ToPointer();
				byte* pTemp = (byte*)pixels.ToPointer();
					
				for (int i = 0; i < nbPixels; ++i) {
					float blue = *pTemp++;
					float green = *pTemp++;
					float red = *pTemp++;
					pTemp++;
					
					// The weights are 0.299, 0.587 and 0.114. Pure red (255) gives 76, so with
					// threshold 128 the pixel becomes 0.
					byte gray = (byte)(red*0.299f + green*0.587f + blue*0.114);
					
					pFinal[i] = (gray < threshold) ? (byte)0 : (byte)255;
				}
			}
		}
	}
}
