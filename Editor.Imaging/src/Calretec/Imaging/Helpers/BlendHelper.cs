/*
 * Supplies 256×256 byte lookup tables for blend modes. Each table is built once per mode on first
 * request and cached in a static array indexed by the BlendMode value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Helpers
{
	public static class BlendHelper
	{
		private static byte[][] m_luts = new byte[19][];
		
        private static byte[] CreateLut(string name)
        {
			// Maps this enum name to the embedded resource name, whose casing differs.
			if (name == "Superimpose") name = "SuperImpose";
			
			byte[] lut = new byte[256*256];
			
			BitmapFrame frame = BitmapDecoder.Create(
				ResourceHelper.GetResourceStream(string.Format("Calretec.Resources.Blend.{0}.png", name), typeof(BlendHelper).Assembly), 
				BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0];
			// Copies the decoded image with a 256-byte stride, so the resource must be a 256×256
			// one-byte-per-pixel image to fill the table exactly.
			frame.CopyPixels(lut,  256, 0);
				
			return lut;
        }

        public static byte[] GetLut(BlendMode mode)
        {
            if (m_luts[(int)mode] == null) {
           
            	if (mode == BlendMode.Normal) {
					m_luts[(int)BlendMode.Normal] = new byte[256 * 256];
					for (int i = 0; i < 256; ++i) {
						for (int k = 0; k < 256; ++k) {
							// Entry k + i*256 is i for every k, so the Normal table returns its
							// row index and ignores the column. For example, index (200<<8)+30
							// yields 200.
							m_luts[(int)BlendMode.Normal][k + (i<<8)] = (byte)i;
						}
					}
            	} else {
            		m_luts[(int)mode] = CreateLut(Enum.GetName(typeof(BlendMode), mode));
            	}
            }
			return m_luts[(int)mode];
        }
	}
}
