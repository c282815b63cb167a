/*
 * Locates ICC profiles for sRGB, Adobe RGB and ProPhoto RGB and hands out lazily created, cached
 * ColorContext objects. The static constructor looks in the system colour directory and clears any
 * path whose file is missing. The path properties then fall back: sRGB to the same system path,
 * and the other two to the entry assembly's directory. The sRGB context is built from the Bgr24
 * pixel format, not from a file.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.Helpers
{
	public static class ColorContextHelper
	{
		static readonly string ProfileRoot;
		static readonly string EntryAssemblyRoot;
		static string AdobeRgbProfilePath_ = null;
		static string sRgbProfilePath_ = null;
		static string ProPhotoRgbProfilePath_ = null;
		private static ColorContext m_SrgbContext;
		private static ColorContext m_AdobeContext;
		private static ColorContext m_ProPhotoContext;

		// Static constructor
		static ColorContextHelper()
		{
			// Get the color profile directory
			ProfileRoot = Calretec.Imaging.ColorProfiles.OS.ColorDirectory;
			// Directory of the running executable, used as the fallback location for the Adobe RGB
			// and ProPhoto profiles.
			EntryAssemblyRoot = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
			
			// Generate the color profile file path
			AdobeRgbProfilePath_ = System.IO.Path.Combine(ProfileRoot, "AdobeRGB1998.icc");
			sRgbProfilePath_ = System.IO.Path.Combine(ProfileRoot, "sRGB Color Space Profile.icm");
			ProPhotoRgbProfilePath_ = System.IO.Path.Combine(ProfileRoot, "ProPhoto.icm");

			// Check to see if the file exists
			if (!System.IO.File.Exists(AdobeRgbProfilePath_))
				AdobeRgbProfilePath_ = null;
			if (!System.IO.File.Exists(sRgbProfilePath_))
				sRgbProfilePath_ = null;
			if (!System.IO.File.Exists(ProPhotoRgbProfilePath_))
				ProPhotoRgbProfilePath_ = null;
		}

		public static string sRgbProfilePath
		{
			get { 
				// Falls back to the same system-directory path, so the result may name a file that
				// does not exist.
				if (sRgbProfilePath_ == null)
					sRgbProfilePath_ = System.IO.Path.Combine(ProfileRoot, "sRGB Color Space Profile.icm");
				return sRgbProfilePath_; 
			}
		}

		public static string AdobeRgbProfilePath
		{
			get { 
				// A missing system profile is replaced by a path beside the entry assembly; that
				// path is not checked for existence.
				if (AdobeRgbProfilePath_ == null)
					AdobeRgbProfilePath_ = System.IO.Path.Combine(EntryAssemblyRoot, "AdobeRGB1998.icc");
				return AdobeRgbProfilePath_; 
			}
		}
		
		public static string ProPhotoRgbProfilePath
		{
			get { 
				if (ProPhotoRgbProfilePath_ == null)
					ProPhotoRgbProfilePath_ = System.IO.Path.Combine(EntryAssemblyRoot, "ProPhoto.icm");
				return ProPhotoRgbProfilePath_; 
			}
		}

		public static ColorContext sRgbColorContext
		{

			get	{
				// Uses the colour context WPF associates with Bgr24 rather than the sRGB profile
				// path.
				return m_SrgbContext ?? (m_SrgbContext = new ColorContext(PixelFormats.Bgr24)); 
			}
		}
		
		public static ColorContext AdobeRgbColorContext
		{
			get	{
				// Created once on first access from AdobeRgbProfilePath and reused afterwards;
				// ProPhoto below works the same way.
				return m_AdobeContext ?? (m_AdobeContext = new ColorContext(new Uri(AdobeRgbProfilePath))); 
			}
		}
		
		public static ColorContext ProPhotoRgbColorContext
		{
			get	{
				return m_ProPhotoContext ?? (m_ProPhotoContext = new ColorContext(new Uri(ProPhotoRgbProfilePath))); 
			}
		}
	}
}
