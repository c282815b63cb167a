/*
 * Builds the static list of textures from every image under the assets textures folder, and
 * converts between a texture id and its Texture for bindings. Refresh takes the category, priority
 * and default blend mode from the parent folder name, and the tier from the image's rating
 * metadata. Index 0 is a no-texture placeholder, returned for null or unknown ids and mapped back
 * to null.
 */
namespace Calretec.Engine.Converters
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using Calretec.Core;
	using Calretec.Imaging;
	using Calretec.Imaging.BitmapSources;
	using Calretec.Engine.Properties;

	public class TextureIdToTextureConverter : IValueConverter
	{
		#region Constructors
		
		/// <summary>
		/// Runs once before first use, so the first access scans the textures folder.
		/// </summary>
		static TextureIdToTextureConverter()
		{
			Textures = new TextureCollection();
			TextureIdToTextureConverter.Refresh();
		}

		public TextureIdToTextureConverter()
		{
		}

		#endregion// Constructors
		#region Public Methods

		/// <summary>
		/// Unlike frames, each file is a texture of its own. Decoding isn't inside a try, so an
		/// unreadable image stops Refresh with an exception.
		/// </summary>
		public static void Refresh(bool recreatePreviews = false)
		{
			string assetsDir 		= Path.Combine(Path.Combine(AppUtil.AppDirectory, EngineContants.AssetsFolder), EngineContants.TexturesFolder);
			string previewFolder 	= Path.Combine(assetsDir      , EngineContants.PreviewFolder);
			
			Texture texture; string title;
			List<string> files;
			
			Textures = new TextureCollection();
			
			Textures.Add(new Texture()
			{
				Id = null,
				OriginalCategory = null,
				Path = null,
				Name = StringTable.Texture_NoTexture
			});
			
			files = new List<string>(Directory.GetFiles(assetsDir, EngineContants.WildCard, SearchOption.AllDirectories));

			if (recreatePreviews)
			{
				files.RemoveAll(file => file.EndsWith(EngineContants.ThumbExtension));
				
				files.RemoveAll(file => file.EndsWith(EngineContants.MaskExtension));
			}
			
			var blendMode = TextureBlendMode.MultiplyAndSubtractHalf;
			
			foreach (string file in files)
			{
				// Preview-folder files and thumbnails are always skipped; mask files are skipped
				// only when recreatePreviews is set.
				if (!file.StartsWith(previewFolder) && !file.EndsWith(EngineContants.ThumbExtension))
				{
					// Reset for each file so that one folder's mode doesn't carry over to the
					// next.
					blendMode = TextureBlendMode.MultiplyAndSubtractHalf;
					var directory = Path.GetFileName(Path.GetDirectoryName(file));

					// A folder named name#Mode yields category name and parses Mode as the blend
					// mode; if parsing fails, TryParse sets blendMode to the enum's zero value.
					if (directory.Contains('#'))
					{
						var parts = directory.Split('#');
						directory = parts[0];
						
						Enum.TryParse(parts[1], out blendMode);
					}
						
					// Id is the file name without extension, so same-named files in different
					// folders share an Id and Convert finds the first one.
					texture = new Texture()
					{
						Id = Path.GetFileNameWithoutExtension(file),
						OriginalCategory = directory,
						DefaultBlendMode = blendMode,
						Path = file
					};

					title = texture.OriginalCategory?.Replace(EngineContants.Prefix0, String.Empty).Replace(EngineContants.Prefix1, String.Empty).Replace(EngineContants.Prefix2, String.Empty).Replace(EngineContants.Prefix3, String.Empty);
					          
					if (!String.IsNullOrEmpty(title))
					{
						// Splits as for frames, so 2_Paper gives Priority 2 and title Paper; a
						// non-numeric priority throws out of Refresh.
						if (title.Contains(EngineContants.Underline))
						{
							string[] parts = title.Split('_');

							title = parts[1];
							texture.Priority = Int32.Parse(parts[0]);
						}
						 
						title = StringTable.ResourceManager.GetString(EngineContants.Category + title.Replace(' ', '_').Replace(EngineContants.DotChar, EngineContants.UnderlineChar), StringTable.Culture) ?? title;
					}
						 
					texture.DisplayCategory = title;
				
					texture.IsPro = true;
					
					BitmapMetadata metadata = (((ImageSource)BitmapDecoder.Create(new Uri(file, UriKind.Absolute), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0]).Metadata as BitmapMetadata);
					
					if (metadata != null)
					{
						try
						{
							// A rating of 48 clears both flags, 49 sets only IsPlus, and anything
							// else is Pro. A missing or non-ushort rating throws on the unboxing
							// cast and also falls back to Pro.
							switch ((ushort) metadata.GetQuery(EngineContants.LightroomPropertyRating))
							{
								case 48: 
									texture.IsPlus = false;
									texture.IsPro = false;
									break;
								case 49: 
									texture.IsPlus = true;
									texture.IsPro = false;
									break;
								default: 
									texture.IsPlus = false;
									texture.IsPro = true;
									break;							
							}
						}
						catch (Exception)
						{
							texture.IsPlus = false;
							texture.IsPro = true;
						}
					}
					
					Textures.Add(texture);
				}
			}
		}
		#endregion// Public Methods
		#region Implementation of IValueConverter
		
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (TextureIdToTextureConverter.Textures.Count == 0)
				return null;
				
			var id = value as string;
			
			if (value == null)
				return TextureIdToTextureConverter.Textures[0];
			
			return TextureIdToTextureConverter.Textures.FirstOrDefault(texture => texture.Id == id) ?? TextureIdToTextureConverter.Textures[0]; 
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (TextureIdToTextureConverter.Textures.Count == 0)
				return null;
				
			var texture = value as Texture;
			if (texture != null)
			{
				if (texture != TextureIdToTextureConverter.Textures[0])
				{
					return texture.Id;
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
		
		public static TextureCollection Textures { get; private set;}
		#endregion// Properties
	}
}
