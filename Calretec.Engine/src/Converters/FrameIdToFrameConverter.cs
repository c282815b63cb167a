/*
 * Builds the static list of frames by scanning the assets frames folder, and converts between a
 * frame id string and its Frame for WPF bindings. Refresh walks every frame folder. It reads flags
 * from marker text in the folder name, picks up to four side images from file-name suffixes,
 * derives the opaque border width and reads a tier from image metadata. GeneratePreviews then
 * draws each loaded frame around a white-dot image, measures each side's opaque rows, and writes a
 * JPEG thumbnail plus renamed side copies under the theme assets folder. The placeholder at index
 * 0 of Frames is what Convert returns for null or unknown ids.
 */
namespace Calretec.Engine.Converters
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using Calretec.Core;
	using Calretec.Imaging;
	using Calretec.Imaging.BitmapSources;
	using Calretec.Imaging.Helpers;
	using Calretec.Engine.Properties;

	public class FrameIdToFrameConverter : IValueConverter
	{
		#region Constructors

		public FrameIdToFrameConverter()
		{
		}

		/// <summary>
		/// Runs before the first use of the class, so the first binding or static access scans the
		/// frames folder.
		/// </summary>
		static FrameIdToFrameConverter()
		{
			FrameIdToFrameConverter.Frames = new FrameCollection();
			FrameIdToFrameConverter.Refresh();
		}

#endregion// Constructors

#region Public Methods

		/// <summary>
		/// Rebuilds Frames from disk. With recreatePreviews set, thumbnail and mask files are
		/// dropped from each folder's list before side files are picked. An exception while
		/// building one frame is shown with the folder path, and that frame is left out.
		/// </summary>
		public static void Refresh(bool recreatePreviews = false)
		{			
			string assetsPath = Path.Combine(AppUtil.AppDirectory, EngineContants.AssetsFolder);
			string framesPath = Path.Combine(assetsPath, EngineContants.FramesFolder);

			string previewFolder = Path.Combine(framesPath, EngineContants.PreviewFolder);
			
			// A new collection is assigned rather than the old one cleared, so anything holding
			// the previous instance keeps the old list.
			FrameIdToFrameConverter.Frames = new FrameCollection();

			// Index 0 is always the no-frame placeholder that Convert and ConvertBack depend on.
			FrameIdToFrameConverter.Frames.Add(new Frame()
			{
				Name = StringTable.Frame_NoFrame
			});

			// Every folder at any depth is a candidate frame; the prefix test drops the preview
			// folder and all its subfolders.
			foreach (string categoryPath in DirectoryUtil.GetDirectories(framesPath, EngineContants.WildCard, SearchOption.AllDirectories))
			{
				if (categoryPath.StartsWith(previewFolder))
					continue;

				List<string> files = new List<string>(Directory.GetFiles(categoryPath));

				if (recreatePreviews)
				{
					files.RemoveAll(file => file.EndsWith(EngineContants.ThumbExtension));

					files.RemoveAll(file => file.EndsWith(EngineContants.MaskExtension));
				}

				// Folders that hold only subfolders, such as category folders, end here.
				if (files.Count < 1)
					continue;

				string directoryName = System.IO.Path.GetFileName(categoryPath);
				
				// Each marker found anywhere in the folder name sets one flag below, and all
				// markers are stripped to form the Id.
				int dotColor = directoryName.IndexOf(EngineContants.Colorizable);
				int dotClipped = directoryName.IndexOf(EngineContants.Clipped);
				int dotStar = directoryName.IndexOf(EngineContants.FeaturedFrame);
				int dotCanRotate = directoryName.IndexOf(EngineContants.OneDir);

				string preview = files.FirstOrDefault(file => file.EndsWith(EngineContants.WildcardFramePreview));

				if (!String.IsNullOrEmpty(preview))
					files.Remove(preview);

				try
				{
					// Paths stored on the frame are relative to the assets folder; Substring drops
					// that path plus its separator.
					Frame frame = new Frame()
					{
						Id = directoryName.Replace(EngineContants.Colorizable, String.Empty)
						                  .Replace(EngineContants.Clipped, String.Empty)
						                  .Replace(EngineContants.FeaturedFrame, String.Empty)
						                  .Replace(EngineContants.OneDir, String.Empty),						                 
						
                        Colorizable = (dotColor != -1),
                        Clipped = (dotClipped != -1),
                        IsFeatured = (dotStar != -1),
						CanRotate = (dotCanRotate != -1),
						
						OriginalCategory = Path.GetFileName(Path.GetDirectoryName(categoryPath)),
						OpaqueWidth = 0,
						Preview = Path.Combine(categoryPath, EngineContants.WhiteDotPng).Substring(assetsPath.Length + 1),
					};
				
					string category = frame.OriginalCategory;					        
					category = category?.Replace(EngineContants.Prefix0, String.Empty).Replace(EngineContants.Prefix1, String.Empty).Replace(EngineContants.Prefix2, String.Empty).Replace(EngineContants.Prefix3, String.Empty);
					                        
					if (!String.IsNullOrEmpty(category))
					{
						// A category like 3_Classic gives Priority 3 and the name Classic; a
						// non-numeric first part makes Int32.Parse throw, and the folder is
						// reported and skipped.
						if (category.Contains(EngineContants.Underline))
						{
							string[] parts = category.Split('_');
								
							category = parts[1];
							frame.Priority = Int32.Parse(parts[0]);
						}
						
						// Falls back to the raw category name when no localized resource exists
						// for the built key.
						category = StringTable.ResourceManager.GetString(EngineContants.Category + category.Replace(' ', '_').Replace(EngineContants.DotChar, EngineContants.UnderlineChar), StringTable.Culture) ?? category;
					}

					frame.DisplayCategory = category;	
					
					// Keeps PNGs whose name ends in side digit 1 to 4, optionally followed by -100
					// or _100, and optionally by a trailing !.
					string[] sideFileNames = files.Where(file => ((file.EndsWith("1.png") || file.EndsWith("1-100.png") || file.EndsWith("1_100.png"))  || (file.EndsWith("1!.png") || file.EndsWith("1-100!.png") || file.EndsWith("1_100!.png")) ||
					                                              (file.EndsWith("2.png") || file.EndsWith("2-100.png") || file.EndsWith("2_100.png"))  || (file.EndsWith("2!.png") || file.EndsWith("2-100!.png") || file.EndsWith("2_100!.png")) ||
					                                              (file.EndsWith("3.png") || file.EndsWith("3-100.png") || file.EndsWith("3_100.png"))  || (file.EndsWith("3!.png") || file.EndsWith("3-100!.png") || file.EndsWith("3_100!.png")) ||
					                                              ((file.EndsWith("4.png") && !Path.GetFileName(file).StartsWith("Docs_Alex_Moor_2015-05-01_Corrections_Framelines_XR_Alignment-Test-2_B4")) || file.EndsWith("4-100.png") || file.EndsWith("4_100.png")) || (file.EndsWith("4!.png") || file.EndsWith("4-100!.png") || file.EndsWith("4_100!.png")))).ToArray();
					
					string path1 = null, path2 = null, path3 = null, path4 = null;
					
					foreach (string file in sideFileNames)
					{
						string name = Path.GetFileName(file);
						// The side token runs from character 4 up to the first dot or underscore,
						// with -100 removed: abcd1-100.png gives 1 and abcd2_100!.png gives 2.
						// Later files overwrite earlier ones for the same side.
						var index = name.IndexOfAny(new char[] { '.', '_' });
						var temp = name.Substring(4, index -4).Replace("-100", String.Empty);

						if (temp.Contains('1'))
							path1 = file.Substring(assetsPath.Length + 1);

						if (temp.Contains('2'))
							path2 = file.Substring(assetsPath.Length + 1);

						if (temp.Contains('3'))
							path3 = file.Substring(assetsPath.Length + 1);

						if (temp.Contains('4'))
							path4 = file.Substring(assetsPath.Length + 1);

						// A token with no side digit makes that one file serve all four sides.
						if (!temp.Contains('1') && !temp.Contains('2') && !temp.Contains('3') && !temp.Contains('4'))
						{
							 path1 = file.Substring(assetsPath.Length + 1);
							 path2 = file.Substring(assetsPath.Length + 1);
							 path3 = file.Substring(assetsPath.Length + 1);
							 path4 = file.Substring(assetsPath.Length + 1);
						}
					}
					
					// SidePaths always gets four entries in side order 1 to 4, with null where a
					// side has no file.
					frame.SidePaths.Add(path1);
					frame.SidePaths.Add(path2);
					frame.SidePaths.Add(path3);
					frame.SidePaths.Add(path4);
					
					// OpaqueWidth is the smallest number after the last - or _ in the side names,
					// with ! trimmed: x1-100, x2_80!, x3-100 and x4-100 give 80. A missing side,
					// or a name without a separator, forces 0.
					int topLeftEdge = Int32.MaxValue;

					foreach (string file in frame.SidePaths)
					{
						if (!String.IsNullOrEmpty(file))
						{
							var name = Path.GetFileNameWithoutExtension(file);
							int index = name.LastIndexOfAny(new char[] { '-', '_' });
							
							if (index != -1)
							{
								int border = Int32.Parse(name.Substring(index + 1).TrimEnd('!'));

								if (border < topLeftEdge)
									topLeftEdge = border;
							}
							else
							{
								topLeftEdge = 0;
							}

						}
						else
						{
							topLeftEdge = 0;
						}

					}
					if (topLeftEdge == Int32.MaxValue)
						topLeftEdge = 0;

					frame.OpaqueWidth = topLeftEdge;
					
					// The first non-null side, made absolute, supplies the tier metadata; with no
					// side at all, First throws and the folder is skipped.
					string previewPath = frame.SidePaths.First(file => !String.IsNullOrEmpty(file)).Replace(EngineContants.FramesFolder, framesPath);
					
					frame.IsPro = true;

					// DelayCreation with no caching reads the metadata without decoding pixels.
					BitmapMetadata metadata = (((ImageSource)BitmapDecoder.Create(new Uri(previewPath, UriKind.Absolute), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0]).Metadata as BitmapMetadata);
						
					if (metadata != null)
					{
						try
						{
							// Free clears both flags, Plus sets only IsPlus and Pro only IsPro;
							// any other value keeps the Pro default, and a failing query also
							// falls back to Pro.
							string level = metadata.GetQuery(EngineContants.LightroomFilter) as string;
					
							if (level == EngineContants.FreeMode)
							{
								frame.IsPlus = false;
								frame.IsPro = false;
							}
							else if (level == EngineContants.PlusMode)
							{
								frame.IsPlus = true;
								frame.IsPro = false;
							}
							else if (level == EngineContants.ProMode)
							{
								frame.IsPlus = false;
								frame.IsPro = true;
							}
						}
						catch (Exception)
						{
							frame.IsPlus = false;
							frame.IsPro = true;
						}
					}
					
					FrameIdToFrameConverter.Frames.Add(frame);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message + EngineContants.Colon + categoryPath);
				}
			}
		}
		
		/// <summary>
		/// Writes a thumbnail and renamed side copies for each frame, so Refresh must have run
		/// first. Each frame has its own try block: a failure shows a message and the loop moves
		/// on.
		/// </summary>
		public static unsafe void GeneratePreviews()
		{
			string path = Path.Combine(AppUtil.AppDirectory, EngineContants.AssetsFolder);
			string framesPath = Path.Combine(path, EngineContants.FramesFolder);

			StringBuilder sb = new StringBuilder();
			var thumbWidth = 150;
				
			// Skip(1) leaves out the placeholder, which has no side images.
			foreach (var frame in FrameIdToFrameConverter.Frames.Skip(1))
			{
				try
				{						
                    // The frame's white-dot image, converted from sRGB into ProPhotoRGB float
                    // RGBA, is the picture the frame is drawn around.
                    var pixelRect90 = new MemoryBitmap(new ColorTransformedBitmap(new BitmapImage(new Uri(Path.Combine(Path.GetDirectoryName(frame.SidePaths.FirstOrDefault(p => !String.IsNullOrEmpty(p))), EngineContants.WhiteDotPng).Replace(EngineContants.FramesFolder, framesPath))), 
                                                                                  new System.Colorimetry.ICCProfile(ColorContextHelper.sRgbColorContext.GetProfileBytes()), 
                                                                                  ColorSpaces.ProPhotoRGB, 
                                                                                  System.Windows.Media.PixelFormats.Rgba128Float), 16, new Int32Size(16, 2));
    
					GC.Collect();
					GC.WaitForPendingFinalizers();
					
					FrameCore frameBitmap = FrameCore.Create(frame.Id, frame.SidePaths.ToArray(), frame.OpaqueWidth, 0);
					StringBuilder sizes = new StringBuilder();
					
					int minimum = 10000000;

                    var sizesArray = new int[4];
                    var sizesStrict = new bool[4];

                    for (var i = 0; i < 4; i++)
					{
						if (sizes.Length > 0)
						    sizes.Append(EngineContants.Comma);

						var side = frameBitmap.GetSideByIndex(i, 0);

						int size = 0;

						// A ! in the name gives a strict size, read from the number after the last
						// - or _; without a separator the size stays 0 and is not strict.
						if (frame.SidePaths[i] != null && frame.SidePaths[i].Contains(EngineContants.ExclamationChar))
						{
							var name = Path.GetFileNameWithoutExtension(frame.SidePaths[i]);
							int index = name.LastIndexOfAny(new char[] { '-', '_' });
							
							if (index != -1)
							{
								size = Int32.Parse(name.Substring(index + 1).TrimEnd('!'));
								sizesStrict[i] = true;
							}
						}
						else
						{
							// Counts leading rows in which every pixel's fourth component W is at
							// least 0.99999. If rows 0 to 11 pass and row 12 has one pixel at 0.5,
							// size is 12. Each row starts at Buffer plus y times Stride.
							for (var y = 0; y < side.PixelHeight; y++)
							{
								var line = false;

								var pixel = (float4*)(side.Buffer + (y * side.Stride));

								for (var x = 0; x < side.PixelWidth; x++)
								{
									if (pixel->W < 0.999990f)
									{
										line = true;
										break;
									}

									pixel++;
								}

								if (line)
									break;
									
								size++;
							}
						}
						sizesArray[i] = size;
						minimum = Math.Min(size, minimum);

						sizes.Append(size);
					}
					// Adds one line per frame: the id, the four sizes comma-separated in side
					// order, and their minimum.
					sb.AppendLine("{ \"" + frame.Id + "\", \"" + sizes + "\", " + minimum + " },");

                    var fThk = (Thickness)new ThicknessConverter().ConvertFromInvariantString(sizes.ToString());

					// Scale is 2 except for a fixed set of categories and ids, where it is 1.
					// Because && binds tighter than ||, the id exclusion narrows only the
					// individual-category test.
					double opacity = 2;

                    if (frame.OriginalCategory == "050 - Multi grid by category" || frame.OriginalCategory == "EXTRA - Acrylics_Transparent-Slides_by-_Kim_" ||
                        ((frame.OriginalCategory == "100 - Individual" && frame.Id != "frame_1.66" ||
                        frame.Id == "XMP_1.7_1x1-aligned" || frame.Id == "XMP_1.85_1x1-aligned" || frame.Id == "XMP_2x3_1x1-aligned" ||
                        frame.Id == "XMP_4x3_1x1-aligned" || frame.Id == "XMP_16x9_1x1-aligned" || frame.Id == "XMP_16x9_1x1-inset"    || frame.Id == "XMP_16x10_1x1-inset" ||
                        frame.Id == "XMP_16x10_1x1-aligned"))) opacity = 1;
                        
                    var framedBitmap = new FramedBitmap3(pixelRect90, frame, scale: opacity, angle: 0, 
                                                         outside: true,
                                                         color: frame.Colorizable ? Colors.White : Colors.Transparent);
                    MemoryBitmap pixelRect = new MemoryBitmap(framedBitmap, 16);
					
					// A framed width of 1500 gives scale 0.1, so the thumbnail is 150 pixels wide
					// with its height scaled by the same factor.
					var scale = (double)thumbWidth / framedBitmap.PixelWidth;
					var scaleTransform = new ScaleTransform(scale, scale);
					var transformed = new TransformedBitmap(pixelRect, scaleTransform);
					
					// Maps ProPhotoRGB under D50 to sRGB under D65 with no adaptation, before the
					// Bgr24 conversion that the JPEG is written from.
					var colorMatrixTransform = ColorMatrix.Identity;	
					colorMatrixTransform.ColorConvertion(ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, ColorSpaceEnum.SRGB, Illuminant.D65, AdaptationMethod.None);

                    var newBitmap = new BetterFormatConvertedBitmapTest(new RGBToSRGBBitmap2(new ColorMatrixBitmap2(transformed, colorMatrixTransform, CodePath.SSE4, true)), System.Windows.Media.PixelFormats.Bgr24);
			        newBitmap.CodePath = CodePath.SSE4;
                    
                            
					Directory.CreateDirectory(EngineContants.ThemeAssets + frame.Category);
					
					// The output folder name re-appends the markers Refresh stripped, in the fixed
					// order Colorizable, Clipped, FeaturedFrame, OneDir.
					string previewPath = frame.Id;
					
					if (frame.Colorizable)
						previewPath += EngineContants.Colorizable;

					if (frame.Clipped)
						previewPath += EngineContants.Clipped;
						
					if (frame.IsFeatured)
						previewPath += EngineContants.FeaturedFrame;

					if (frame.CanRotate)
						previewPath += EngineContants.OneDir;
						
					string dir = EngineContants.ThemeAssets + frame.Category + EngineContants.Slash + previewPath;
					
					Directory.CreateDirectory(dir);
					
					newBitmap.SaveJpeg(dir + "/_original.jpg", 75);

                    // Each side is copied under its name before the last - or _, then Underline
                    // and the size when above 0, a ! if strict, and -strict.png. For example,
                    // abcd1-100.png measured at 96 becomes abcd1, Underline, 96, -strict.png.
                    // Existing copies are overwritten.
                    for (var i = 0; i < 4; i++)
					{
						if (!String.IsNullOrEmpty(frame.SidePaths[i]))
						{
							string newName = Path.GetFileNameWithoutExtension(frame.SidePaths[i]);
							var index = newName.LastIndexOfAny(new char[] { '-', '_' });
							if (index != -1)
								newName = newName.Substring(0, index);
                            
							if (sizesArray[i] > 0)
							{
								newName = newName + EngineContants.Underline + sizesArray[i].ToString();
								if (sizesStrict[i])
									newName += "!";
							}

							string extension = newName + "-strict.png";

							File.Copy(Path.Combine(path, frame.SidePaths[i]), (dir + EngineContants.Slash + extension), true);
						}
					}
					frameBitmap.Clean();
				}

				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}
		
		#endregion// Public Methods
		#region Implementation of IValueConverter
		
		/// <summary>
		/// A null value or an unknown id yields the placeholder; a non-string value makes id null,
		/// so the lookup compares Ids with null.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{			
			if (FrameIdToFrameConverter.Frames.Count == 0)
				return null;
				
			var id = value as string;

			if (value == null)
				return FrameIdToFrameConverter.Frames[0];
			
			return FrameIdToFrameConverter.Frames.FirstOrDefault(frame => frame.Id == id) ?? FrameIdToFrameConverter.Frames[0]; 
		}

		/// <summary>
		/// The placeholder maps back to a null id, and so does any value that isn't a Frame.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (FrameIdToFrameConverter.Frames.Count == 0)
				return null;
				
			var frame = value as Frame;

			if (frame != null)
			{
				if (frame != FrameIdToFrameConverter.Frames[0])
				{
					return frame.Id;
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
		
		/// <summary>
		/// Replaced as a whole by each Refresh.
		/// </summary>
		public static FrameCollection Frames { get; private set;}
		#endregion// Properties
	}
}
