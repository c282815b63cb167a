/*
 * Loads every 3D LUT file under the assets ReproLab folder once, converting each to linear
 * ProPhotoRGB, and converts between a LUT title and its Lut3D for bindings. Index 0 is an empty
 * Lut3D placeholder, returned for null or unknown titles and mapped back to null.
 */
namespace Calretec.Engine.Converters
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows.Data;
	using Calretec.Core;
	using Calretec.Imaging;
	using Calretec.Imaging.BitmapSources;

	public class LutIdToLutConverter : IValueConverter
	{
		#region Constructors

		/// <summary>
		/// Runs once before the first use of the class, and Luts is set only here.
		/// </summary>
		static LutIdToLutConverter()
		{
			Luts = new Lut3DCollection();
			
			string reproLabLutsDirectory = Path.Combine(Path.Combine(AppUtil.AppDirectory, EngineContants.AssetsFolder), EngineContants.ReproLabFolder);
			
			Luts = new Lut3DCollection();
			
			Luts.Add(new Lut3D());

			// Without the folder, only the placeholder is present.
			if (!Directory.Exists(reproLabLutsDirectory))
				return;

			List<string> files = new List<string>(Directory.GetFiles(reproLabLutsDirectory, EngineContants.WildCard, SearchOption.AllDirectories));

			// File names starting with a dot are skipped.
			files.RemoveAll(file => Path.GetFileName(file).StartsWith(EngineContants.DotChar.ToString()));
			
			foreach (string file in files)
			{
				// A file that fails to load or convert is dropped without notice.
				try
				{
					Lut3D lut = new Lut3D(file);
					
					lut.ConvertToLinearProPhotoRGB();
					
					Luts.Add(lut);
				}
				catch (Exception)
				{
				}
			}
		} 

		public LutIdToLutConverter()
		{
		}

		#endregion// Constructors
		#region Implementation of IValueConverter
		
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (LutIdToLutConverter.Luts.Count == 0)
				return null;
				
			var id = value as string;
			
			if (value == null)
				return LutIdToLutConverter.Luts[0];
			
			// Matched by Title; the first match wins when titles repeat.
			return LutIdToLutConverter.Luts.FirstOrDefault(lut => lut.Title == id) ?? LutIdToLutConverter.Luts[0]; 
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (LutIdToLutConverter.Luts.Count == 0)
				return null;
				
			var lut = value as Lut3D;
			if (lut != null)
			{
				if (lut != LutIdToLutConverter.Luts[0])
				{
					return lut.Title;
				}
				else
				{
					return null;
				}
			}

			return null;
		}
		#endregion// Implementation of IValueConverter

		#region Properties

		public static Lut3DCollection Luts { get; private set;}
		#endregion// Properties
	}
}
