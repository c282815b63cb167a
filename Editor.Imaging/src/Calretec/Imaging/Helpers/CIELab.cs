/*
 * Converts planar CIE L*a*b* float channels into packed 8-bit BGRA. Each pixel goes through XYZ
 * ratios scaled by a reference white, then through a 3×3 matrix to linear RGB. Alpha is always
 * 255, and nbPixels values are read from each plane.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Calretec.Imaging.Helpers
{
	public class CIELab
	{
		public unsafe static void ToBGRA(IntPtr pL, IntPtr pA, IntPtr pB, int nbPixels, IntPtr bgraOutput)
		{	
			byte* pFinal = (byte*)bgraOutput.ToPointer();
			
			unsafe {
				float* pTempL = (float*)pL.ToPointer();
				float* pTempA = (float*)pA.ToPointer();
				float* pTempB = (float*)pB.ToPointer();
				
				// Reference white multipliers for X, Y and Z.
				float yr = 0.95047f;
				float yg = 1.0f;
				float yb = 1.08883f;
				
				float rr = 3.240479f;
				float gr = -1.537150f;
				float br = -0.498535f;
				
				float rg = -0.969256f;
				float gg = 1.875992f;
				float bg = 0.041556f;
				
				float rb =  0.055648f;
				float gb = -0.204043f;
				float bb =  1.057311f;
				
				int tempPos = 0;
				
				for (int i = 0; i < nbPixels; ++i) {
					float L = pTempL[i];
					float a = pTempA[i];
					float b = pTempB[i];
					
					float var_Y = (float)((L + 16f) / 116f);
					float var_X = (float)(var_Y + a / 500f);
					float var_Z = (float)(var_Y - b / 200f);
					
					// Only X uses the 0.207 threshold with the linear fallback; Y and Z are always
					// cubed. For L 100, a 0, b 0 all three ratios are 1, so the values are just
					// the white multipliers.
					float var_R = yr*(float)(var_X > 0.207f ? Math.Pow(var_X, 3) : (116*var_X - 16) / 903.3);
					float var_G = yg * (float)(Math.Pow(var_Y, 3));
					float var_B = yb * (float)(Math.Pow(var_Z, 3));
					
					// Matrix rows are written blue, green, red to match BGRA order. Results are
					// scaled by 255 and cast to byte with no gamma encoding.
					pFinal[tempPos++] = (byte)(255f * (rb*var_R + gb*var_G + bb*var_B));
					pFinal[tempPos++] = (byte)(255f * (rg*var_R + gg*var_G + bg*var_B));
					pFinal[tempPos++] = (byte)(255f * (rr*var_R + gr*var_G + br*var_B));
					
					pFinal[tempPos++] = 255;
				}
			}
		}
	}
}
