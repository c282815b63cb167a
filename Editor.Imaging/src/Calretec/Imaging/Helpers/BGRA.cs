/*
 * Static helpers that turn packed four-byte pixels into per-pixel planes: ToGrayscale writes one
 * byte per pixel, and ToCIELab writes three float planes. Both step through nbPixels pixels of
 * exactly four bytes each with no stride, and skip the fourth byte.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging.Helpers
{
	public class BGRA
	{
		public BGRA()
		{

		}

		public static unsafe void ToGrayscale(nint pixels, int nbPixels, nint outputGrayscale)
		{
			byte* grayscaleRow = (byte*)outputGrayscale.ToPointer();
			byte* currentPixel = (byte*)pixels.ToPointer();

			for (int i = 0; i < nbPixels; i++)
			{
				float R = *currentPixel++;
				float G = *currentPixel++;
				float B = *currentPixel++;
				currentPixel++;

				// The weights follow byte position: byte 2 gets 0.299, byte 1 gets 0.587 and byte
				// 0 gets 0.114, and the result is truncated; for example, bytes (0,0,255) give 76.
				grayscaleRow[i] = (byte)((B * 0.298999994993210 +
										   G * 0.587000012397766 +
										   R * 0.114));
			}
		}

		public static unsafe void ToCIELab(nint pixels, int nbPixels, nint outputL, nint outputA, nint outputB)
		{
			int i;
			float Z;
			byte* sourceBGRA;
			float R;
			float G;
			float B;
			float X;
			float Y;
			float Z_Xn;
			float X_Xn;
			float Y_Xn;
			float fX;
			float fY;
			float fZ;
			float Epsilon;
			float Kappa;
			float k6d29;

			float* L = (float*)outputL.ToPointer();
			float* A = (float*)outputA.ToPointer();
			float* B2 = (float*)outputB.ToPointer();

			Epsilon = 0.008856f;      /* CIE standard */
			Kappa = 0.3333333f;
			k6d29 = 0.137931f;      /* 0.137931f = 4.0/29.0 */

			sourceBGRA = (byte*)pixels.ToPointer();

			for (i = 0; i < nbPixels; ++i)
			{
				B = *sourceBGRA++;
				G = *sourceBGRA++;
				R = *sourceBGRA++;
				_ = *sourceBGRA++;

				// The linear matrix is applied to raw 0..255 values with no gamma step.
				X = 0.412453f * R + 0.357580f * G + 0.180423f * B;
				Y = 0.212671f * R + 0.715160f * G + 0.072169f * B;
				Z = 0.019334f * R + 0.119193f * G + 0.950227f * B;

				X_Xn = X / 0.3127f;
				Y_Xn = Y / 0.3290f;
				Z_Xn = Z / 0.3583f;

				// For a black pixel, X, Y and Z are 0, so L is 0 and fX = fY = fZ = 4/29, giving a
				// = b = 0.
				L[i] = Y_Xn <= 0.008856f ? 903.3f * Y_Xn : (float)(116.0d * System.Math.Pow(Y_Xn, Kappa) - 16.0d);

				if (X_Xn > Epsilon)
					fX = (float)System.Math.Pow(X_Xn, Kappa);
				else
					fX = 7.787f * X_Xn + k6d29;

				if (Y_Xn > Epsilon)
					fY = (float)System.Math.Pow(Y_Xn, Kappa);
				else
					fY = 7.787f * Y_Xn + k6d29;

				if (Z_Xn > Epsilon)
					fZ = (float)System.Math.Pow(Z_Xn, Kappa);
				else
					fZ = 7.787f * Z_Xn + k6d29;

				A[i] = (float)(500.0d * ((double)fX - fY));
				B2[i] = (float)(200.0d * ((double)fY - fZ));
			}
		}
	}
}
