using System;

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents the class for grayscaling image pixels.
    /// </summary>
    public class Grayscale
    {
        /// <summary>
        /// Converts pixels into the BGRA format.
        /// </summary>
        public static unsafe void ToBGRA(IntPtr grayPixels, int nbPixels, IntPtr outputBgra)
        {
            byte* input = (byte*)grayPixels.ToPointer();
            byte* output = (byte*)outputBgra.ToPointer();
            if (output == null)
                throw new Exception("Output is NULL!! Out of memory probably.");

            for (int i = 0; i < nbPixels; i++)
            {
                byte gray = input[i];
                *output++ = gray;
                *output++ = gray;
                *output++ = gray;
                *output++ = byte.MaxValue;
            }
        }
    }
}
