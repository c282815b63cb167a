/*
 * Holds one process-wide registration helper created through the native WS_Register.dll and
 * exposes the current product's registration actions and status by delegating each call to it. The
 * static constructor creates the helper for the field's default product, and Invalidate rebuilds
 * it, switching product first if one is given.
 */
using System.Runtime.InteropServices;

namespace Calretec.Controls
{
	public class WSRegister
	{
		static W regHelper;
		static RegProduct currentProduct;

		[DllImport("WS_Register.dll", EntryPoint = "CreateRegHelper")]
		static extern void CreateRegHelper(RegProduct product, int version, out W helper);

		static WSRegister()
		{
			// Runs before any member is used, so regHelper is set before the properties below read
			// it; currentProduct still holds its default value at this point.
			CreateRegHelper(currentProduct, 7, out regHelper);
		}

		public static string AppName
		{
			get
			{
				if (currentProduct == RegProduct.Focus)
					return ap.mb(411695857);
				else if (currentProduct == RegProduct.Maximizer)
					return ap.mb(411695843);
				else
					return ap.mb(411685738);
			}
		}

		public static RegProduct CurrentProduct => currentProduct;

		/// <summary>
		/// RegProduct.Last means "keep the current product": it rebuilds the helper without
		/// touching currentProduct, while any other value becomes the new current product before
		/// the helper is rebuilt.
		/// </summary>
		public static void Invalidate(RegProduct regProduct = RegProduct.Last)
		{
			if (regProduct == RegProduct.Last)
				regProduct = currentProduct;
			else
				currentProduct = regProduct;
			
			CreateRegHelper(regProduct, 7, out regHelper);
		}

		public static bool DoRegistration(string eMail, string regCode)
		{
			return regHelper.__n512c594d1d75ae31cb4bbcee(eMail, regCode);
		}

		public static void DoUnregistered()
		{
			regHelper.__n512c594d1d75ae31cb4bbcee();
		}

		public static bool Registered => regHelper.__n39936ab4019856bc0951a1f6();

		public static string Email => regHelper.__n4487eccd9aee4d5181bfce63();

		public static string RegCode => regHelper.__n15beffe4dfa517883ae16beb();

		public static int DaysLeft => regHelper.__ndfc420ccdc69f3a254ae28a6();
	}
}
