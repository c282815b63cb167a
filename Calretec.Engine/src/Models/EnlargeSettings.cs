/*
 * Computes the output pixel size of an enlarge/resize step from four inputs: the source size after
 * the host's rotation and crop, a sizing mode, a unit with a dots-per-inch resolution, and a
 * fit-or-fill choice. Each user-facing setter stores its value and then calls SetSize, unless a
 * recompute is already under way. SetSize derives Scale, the original and final sizes in the
 * current unit, and IsClamped, then raises the text properties. The _settingsSynchronized flag is
 * state shared by all setters: it keeps nested setters (unit and resolution conversions, preset
 * application) from recomputing more than once. GetFinalSize turns the final size back into whole
 * pixels for IsIdentity and FinalSizeText.
 */
using System;
using System.Runtime.CompilerServices;
using Calretec.Imaging.BitmapSources;
using Calretec.Controls;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Calretec.Engine.Properties;

namespace Calretec.Engine.Models
{
	public class EnlargeSettings : SettingsBase
	{
		// The settings this group belongs to: crop and orientation decide the size being enlarged.
		private Settings _rootTransform => Host;

		/// <summary>
		/// Every instance subscribes to the current ResizePresetManager's ApplyEvent, so applying a
		/// preset updates it through OnResizePreset.
		/// </summary>
		public EnlargeSettings()
		{
			ResizePresetManager.Current.ApplyEvent += new EventHandler(this.OnResizePreset);
		}
		
		//Private Members Region Start
		internal int _width;

		/// <summary>
		/// Together with _width, this is the source pixel size before the host's rotation and crop.
		/// SetSize does nothing while either one is zero.
		/// </summary>
		internal int _height;

		private EnlargeMode _mode;

		private EnlargeUnit _unit;

		private bool _enlargeToFill;

		private EnlargeResolutionUnit _resolutionUnit = EnlargeResolutionUnit.Inches;

		/// <summary>
		/// Target sizes in the current Unit. Which of them is used, and how, depends on
		/// EnlargeMode.
		/// </summary>
		private double _desiredWidth = 2000.0;

		private double _desiredHeight = 2000.0;

		private double _originalWidth;

		private double _originalHeight;

		private double _finalWidth;

		private double _finalHeight;

		/// <summary>
		/// A scale factor, where 1.0 means 100%.
		/// </summary>
		private double _percentage = 1.0;

		private double _scale = 1.0;

		/// <summary>
		/// Target size in millions of pixels, used only in Megapixels mode.
		/// </summary>
		private double _megapixels = 5.0;

		/// <summary>
		/// Re-entrancy guard. While it is true, setters only store their value and skip SetSize, so
		/// a batch of changes ends with a single recompute.
		/// </summary>
		private bool _settingsSynchronized;

		/// <summary>
		/// Dots per inch, used to convert between pixels and inches or centimeters.
		/// </summary>
		private double _resolution = 72.0;

		private bool _isClamped;

		private ResizeMethod _resizeMethod;

		private double _sharpness = 1.0;

		/// <summary>
		/// Hard bounds on Scale, applied whatever the image size.
		/// </summary>
		private static double _minFraction = 1E-04;

		private static double _maxFraction = 100000.0;

		/// <summary>
		/// Edge limits in pixels: scaling is bounded so that each edge stays between 50 and 65000
		/// px.
		/// </summary>
		private static double _minDesiredEdge = 50.0;

		private static double _maxDesiredEdge = 65000.0;
		//Private Members Region End


		public override bool IsIdentity
		{
			get
			{
				// Identity means GetFinalSize matches the stored source size. Any exception thrown
				// while computing it is treated as identity.
				try
				{
					var finalSize = GetFinalSize();
					return finalSize.Width == _width && finalSize.Height == _height;
				}
				catch (Exception)
				{
					return true;
				}
			}
		}

		private void OnResizePreset(object sender, EventArgs e)
		{
			ResizePreset resizePreset = sender as ResizePreset;
			// Ignores senders that aren't a ResizePreset, and presets that arrive while a
			// recompute is already running.
			if (resizePreset == null || _settingsSynchronized)
			{
				return;
			}
			// Holding the flag makes every setter below just store its value. Unit and Resolution
			// therefore skip converting the desired sizes, so the preset's numbers are taken as
			// already being in its own unit and DPI. The single SetSize at the end then recomputes
			// once.
			_settingsSynchronized = true;
			this.EnlargeMode = resizePreset.Mode;
			this.Unit = resizePreset.Unit;
			this.Resolution = resizePreset.Dpi;
			this.EnlargeToFill = resizePreset.ResizeToFill;
			// Optional preset values; a missing one leaves the current value in place.
			if (resizePreset.DesiredWidth.HasValue)
			{
				this.DesiredWidth = resizePreset.DesiredWidth.Value;
			}
			if (resizePreset.DesiredHeight.HasValue)
			{
				this.DesiredHeight = resizePreset.DesiredHeight.Value;
			}
			if (resizePreset.DesiredMegapixels.HasValue)
			{
				this.Megapixels = resizePreset.DesiredMegapixels.Value;
			}
			if (resizePreset.Percentage.HasValue)
			{
				this.Percentage = resizePreset.Percentage.Value;
			}
			SetSize();
			_settingsSynchronized = false;
		}

		[JsonConverter(typeof(StringEnumConverter))]
		public EnlargeMode EnlargeMode
		{
			get
			{
				return this._mode;
			}
			set
			{
                // Recomputes only when the mode actually changed and no batch is running.
                if (SetAndRaisePropertyChanged(ref _mode, value) && _settingsSynchronized == false)
                {
                    _settingsSynchronized = true;
                    SetSize();
                    _settingsSynchronized = false;
                }
            }
        }

		[JsonConverter(typeof(StringEnumConverter))]
		public EnlargeUnit Unit
		{
			get
			{
                return this._unit;
            }
			set
			{
                // The old unit is captured before the set, because the conversion below needs both
                // the old and the new unit.
                EnlargeUnit unit = _unit;
                if (SetAndRaisePropertyChanged(ref _unit, value) == false)
                {
                    return;
                }

                // Converts DesiredWidth/Height so they describe the same size in the new unit. For
                // example, 2000 px at 72 dpi switched to inches becomes 2000 / 72 ≈ 27.78 in, and
                // switching that to centimeters gives 27.78 × 2.54 ≈ 70.56 cm. The nested setters
                // see the flag and don't recompute.
                if (!this._settingsSynchronized)
                {
                    _settingsSynchronized = true;
                    double desiredWidth = DesiredWidth;
                    double desiredHeight = DesiredHeight;
                    // Both edge limits are expressed in the current Unit, so they change with it.
                    RaisePropertyChanged("MinDesiredEdge");
                    RaisePropertyChanged("MaxDesiredEdge");
                    switch (unit)
                    {
                        case EnlargeUnit.Pixels:
                            if (_unit == EnlargeUnit.Centimeters)
                            {
                                this.DesiredWidth = desiredWidth * (2.54 / Resolution);
                                this.DesiredHeight = desiredHeight * (2.54 / Resolution);
                            }
                            else if (_unit == EnlargeUnit.Inches)
                            {
                                this.DesiredWidth = desiredWidth / Resolution;
                                this.DesiredHeight = desiredHeight / Resolution;
                            }
                            break;
                        case EnlargeUnit.Centimeters:
                            if (_unit == EnlargeUnit.Pixels)
                            {
                                this.DesiredWidth = desiredWidth * (Resolution / 2.54);
                                this.DesiredHeight = desiredHeight * (Resolution / 2.54);
                            }
                            else if (_unit == EnlargeUnit.Inches)
                            {
                                this.DesiredWidth = desiredWidth / 2.54;
                                this.DesiredHeight = desiredHeight / 2.54;
                            }
                            break;
                        case EnlargeUnit.Inches:
                            if (_unit == EnlargeUnit.Pixels)
                            {
                                this.DesiredWidth = desiredWidth * Resolution;
                                this.DesiredHeight = desiredHeight * Resolution;
                            }
                            else if (_unit == EnlargeUnit.Centimeters)
                            {
                                this.DesiredWidth = desiredWidth * 2.54;
                                this.DesiredHeight = desiredHeight * 2.54;
                            }
                            break;
                    }
                    SetSize();
                    _settingsSynchronized = false;
                }
                // Raised on every actual unit change, including during a preset batch.
                RaisePropertyChanged("Value");
            }
		}

		public bool EnlargeToFill
		{
			get
			{
				return this._enlargeToFill;
			}
			set
			{
                // Fit versus fill only matters in the Dimensions and WidthAndHeight modes.
                if (SetAndRaisePropertyChanged(ref _enlargeToFill, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double MinDesiredEdge
		{
			get
			{
				// The 50 px lower edge limit in the current unit. At 72 dpi that is 50 / 72 ≈ 0.69
				// in, or 50 × 2.54 / 72 ≈ 1.76 cm.
				switch (Unit)
				{
					case EnlargeUnit.Centimeters:
						return _minDesiredEdge / (Resolution / 2.54);
					case EnlargeUnit.Inches:
						return _minDesiredEdge / Resolution;
					default:
						return _minDesiredEdge;
				}
			}
		}

		[JsonIgnore]
		public double MaxDesiredEdge
		{
			get
			{
				// The 65000 px upper edge limit, converted the same way; at 72 dpi it is 65000 /
				// 72 ≈ 902.8 in.
				switch (Unit)
				{
					case EnlargeUnit.Centimeters:
						return _maxDesiredEdge / (Resolution / 2.54);
					case EnlargeUnit.Inches:
						return _maxDesiredEdge / Resolution;
					default:
						return _maxDesiredEdge;
				}
			}
		}

		[JsonConverter(typeof(StringEnumConverter))]
		public EnlargeResolutionUnit ResolutionUnit
		{
			get
			{
				return this._resolutionUnit;
			}
			set
			{
				// Stored only; SetSize doesn't read it.
				base.SetAndRaisePropertyChanged<EnlargeResolutionUnit>(ref this._resolutionUnit, value, "ResolutionUnit");
			}
		}

		public Int32Size GetFinalSize()
		{
			// Converts FinalWidth/Height from the current unit back to pixels. Each side is
			// rounded, Max(1.0) is applied, then it is cast to int. For example, 27.78 in at 72
			// dpi gives Math.Round(2000.16) = 2000 px. In pixel mode the values are only rounded.
			switch (Unit)
			{
				case EnlargeUnit.Centimeters:
					var resolution = Resolution / 2.54;
					return new Int32Size(
						(int)Math.Round(FinalWidth * resolution).Max(1.0),
						(int)Math.Round(FinalHeight * resolution).Max(1.0));
				case EnlargeUnit.Inches:
					resolution = Resolution;
					return new Int32Size(
						(int)Math.Round(FinalWidth * resolution).Max(1.0),
						(int)Math.Round(FinalHeight * resolution).Max(1.0));
				default:
					return new Int32Size((int)Math.Round(FinalWidth).Max(1.0), (int)Math.Round(FinalHeight).Max(1.0));
			}
		}

		internal void SetSize()
		{
			// Needs a host and a nonzero source size; otherwise every derived value keeps its
			// previous value.
			if (_rootTransform == null || _width == 0 || _height == 0)
			{
				return;
			}
			// The original pixel count in millions, used in Megapixels mode; 3000×2000 gives 6.
			var pixelsPerMegapixels = OriginalPixelWidth * OriginalPixelHeight / 1000000.0;
			// Multiplier from pixels to the current unit: 1 for pixels, 2.54/dpi for centimeters,
			// 1/dpi for inches.
			var factorBasedOnUnit = 1.0;
			switch (Unit)
			{
				case EnlargeUnit.Centimeters:
					factorBasedOnUnit = 1.0 / (Resolution / 2.54);
					break;
				case EnlargeUnit.Inches:
					factorBasedOnUnit = 1.0 / Resolution;
					break;
			}
			double scale = 1.0;
			OriginalWidth = OriginalPixelWidth * factorBasedOnUnit;
			OriginalHeight = OriginalPixelHeight * factorBasedOnUnit;
			// The largest scales that keep the width, and the height, at or below 65000 px. For a
			// 1000×500 source they are 65 and 130, so scaleMax is 65 and clampMaxScale is 130.
			double limitByMexPixels = _maxDesiredEdge / OriginalPixelWidth;
			double limitByMaxPixels = _maxDesiredEdge / OriginalPixelHeight;
			var scaleMax = Math.Min(_maxFraction, Math.Min(limitByMexPixels, limitByMaxPixels));
            // Used only in the fill branches, where the longer edge is cut back to the desired box
            // afterwards.
            var clampMaxScale = Math.Min(_maxFraction, Math.Max(limitByMexPixels, limitByMaxPixels));

			var limitByMinPixels = _minDesiredEdge / OriginalPixelWidth;
			var limitByMinPixelsB = _minDesiredEdge / OriginalPixelHeight;
			// The smallest scale that keeps both edges at 50 px or more, and never below
			// _minFraction. For 1000×500 it is max(0.05, 0.1) = 0.1.
			var scaleMin = Math.Max(_minFraction, Math.Max(limitByMinPixels, limitByMinPixelsB));
			
			// Each case computes an unclamped scale and clamps it into Scale. It then sets
			// FinalWidth/Height to the scaled original in the current unit.
			switch (this.EnlargeMode)
			{
				case EnlargeMode.Percentage:
					scale = Percentage;
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
				case EnlargeMode.Dimensions:
					// Compares longer side with longer and shorter with shorter, so the desired
					// box applies whatever the image's orientation.
					double originalLongerSide = Math.Max(GetOriginalWidthInUnits(), GetOriginalHeightInUnits());
					double originalShorterSide = Math.Min(GetOriginalWidthInUnits(), GetOriginalHeightInUnits());
					var desiredLongerSide = Math.Max(DesiredWidth, DesiredHeight);
					var desiredShorterSide = Math.Min(DesiredWidth, DesiredHeight);

					var scaleAlongLongerSide = desiredLongerSide / originalLongerSide;
					var scaleAlongShorterSide = desiredShorterSide / originalShorterSide;
					// Fill takes the larger ratio so the image covers the box. Example: a
					// 3000×2000 px source in Pixels with a desired 1000×1000 box gives ratios
					// 0.333 and 0.5, so scale is 0.5 and the unclipped size is 1500×1000. The
					// result is trimmed to 1000×1000.
					if (this.EnlargeToFill)
					{
						scale = Math.Max(scaleAlongLongerSide, scaleAlongShorterSide);
						Scale = scale.Clamp(scaleMin, clampMaxScale);
						// If clamping changed the scale, the desired box is scaled by the same
						// Scale/scale ratio, so the trim keeps the requested proportions.
						var actualDesiredLongerSide = desiredLongerSide * (Scale / scale);
						var actualDesiredShorterSide = desiredShorterSide * (Scale / scale);
						var finalWidthWithoutClipping = OriginalPixelWidth * Scale * factorBasedOnUnit;
						var finalHeightWithoutClipping = OriginalPixelHeight * Scale * factorBasedOnUnit;
						// A portrait or square result takes the shorter desired side as its width;
						// a landscape result takes the longer.
						if (finalWidthWithoutClipping <= finalHeightWithoutClipping)
						{
							FinalWidth = Math.Min(finalWidthWithoutClipping, actualDesiredShorterSide);
							FinalHeight = Math.Min(finalHeightWithoutClipping, actualDesiredLongerSide);
						}
						else
						{
							FinalWidth = Math.Min(finalWidthWithoutClipping, actualDesiredLongerSide);
							FinalHeight = Math.Min(finalHeightWithoutClipping, actualDesiredShorterSide);
						}
					}
					else
					{
						// Fit takes the smaller ratio so the whole image fits inside the box. The
						// same 3000×2000 source with a 1000×1000 box gives 0.333, which is
						// 1000×666.7.
						scale = Math.Min(scaleAlongLongerSide, scaleAlongShorterSide);
						Scale = scale.Clamp(scaleMin, scaleMax);
						FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
						FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					}
					break;
				case EnlargeMode.WidthAndHeight:
					var desiredWidth = DesiredWidth;
					var desiredHeight = DesiredHeight;

					// Like Dimensions, but matched per axis (width to width, height to height)
					// with no orientation swap.
					var scaleAlongWidth = DesiredWidth / GetOriginalWidthInUnits();
					var scaleAlongHeight = DesiredHeight / GetOriginalHeightInUnits();
					if (this.EnlargeToFill)
					{
						scale = Math.Max(scaleAlongWidth, scaleAlongHeight);
						Scale = scale.Clamp(scaleMin, clampMaxScale);

						var actualDesiredWidth = desiredWidth * (Scale / scale);
						var actualDesiredHeight = desiredHeight * (Scale / scale);
						var finalWidthWithoutClipping = OriginalPixelWidth * Scale * factorBasedOnUnit;
						var finalHeightWithoutClipping = OriginalPixelHeight * Scale * factorBasedOnUnit;
						FinalWidth = Math.Min(finalWidthWithoutClipping, actualDesiredWidth);
						FinalHeight = Math.Min(finalHeightWithoutClipping, actualDesiredHeight);
					}
					else
					{
						scale = Math.Min(scaleAlongWidth, scaleAlongHeight);
						Scale = scale.Clamp(scaleMin, scaleMax);
						FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
						FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					}
					break;
				case EnlargeMode.LongEdge:
					// LongEdge and ShortEdge both take the target length from DesiredHeight. With
					// a 3000×2000 source and DesiredHeight 1500, LongEdge gives 0.5 (1500×1000)
					// and ShortEdge gives 0.75 (2250×1500).
					scale = DesiredHeight / Math.Max(GetOriginalWidthInUnits(), GetOriginalHeightInUnits());
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
				case EnlargeMode.ShortEdge:
					scale = DesiredHeight / Math.Min(GetOriginalWidthInUnits(), GetOriginalHeightInUnits());
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
				case EnlargeMode.Width:
					scale = DesiredWidth / GetOriginalWidthInUnits();
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
				case EnlargeMode.Height:
					scale = DesiredHeight / GetOriginalHeightInUnits();
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
				case EnlargeMode.Megapixels:
					// Area grows with the square of the scale. Taking a 6 MP source to 5 MP gives
					// sqrt(5/6) ≈ 0.913, about 2739×1826 px.
					scale = Math.Sqrt(Megapixels / pixelsPerMegapixels);
					Scale = scale.Clamp(scaleMin, scaleMax);
					FinalWidth = OriginalPixelWidth * Scale * factorBasedOnUnit;
					FinalHeight = OriginalPixelHeight * Scale * factorBasedOnUnit;
					break;
			}
			// IsClamped is true when IsClose finds the clamp moved the requested scale. The text
			// properties are computed on read, so they are raised here to refresh bindings.
			IsClamped = !scale.IsClose(Scale);
			RaisePropertyChanged("OriginalSizeText");
			RaisePropertyChanged("FinalSizeText");
			RaisePropertyChanged("DimensionsText");
		}

		[JsonIgnore]
		public bool IsClamped
		{
			get
			{
				return this._isClamped;
			}
			set
			{
                SetAndRaisePropertyChanged(ref _isClamped, value);
            }
		}

		[JsonIgnore]
		public string OriginalSizeText
		{
			get
			{
				return string.Format("{0}x{1} px", OriginalPixelWidth, OriginalPixelHeight);
			}
		}

		[JsonIgnore]
		public string FinalSizeText
		{
			get
			{
				// Compares the pixel size implied by Scale alone with GetFinalSize. A difference,
				// as when fill trimmed an edge, appends the trimmed marker.
				var finalSize = GetFinalSize();
				var pixelWidth = (int)Math.Round(Scale * OriginalPixelWidth);
				var pixelHeight = (int)Math.Round(Scale * OriginalPixelHeight);
				var width = finalSize.Width;
				var containsTrim = pixelWidth != width || (pixelHeight != finalSize.Height);
				// A scale of exactly 1.0 is shown with no decimals; any other scale uses the
				// default percent precision.
				var scaleText = Scale == 1.0 ? Scale.ToString("p0") : string.Format("{0:p}", Scale);
				if (containsTrim)
				{
					scaleText += StringTable.Adjustment_Enlarge_Trimmed;
				}
				return string.Format("{0}x{1} px ({2})", finalSize.Width, finalSize.Height, scaleText);
			}
		}

		[JsonIgnore]
		public SpinnerUnitScope SpinnerUnitScope
		{
			get
			{
				switch (Unit)
				{
					case EnlargeUnit.Centimeters:
						return SpinnerUnitScope.Centimeters;
					case EnlargeUnit.Inches:
						return SpinnerUnitScope.Inches;
				}
				return SpinnerUnitScope.Pixels;
			}
		}

		[JsonIgnore]
		public int OriginalPixelWidth
		{
			get
			{
				// A rotation that isn't a multiple of 180 swaps the sides, so 4000×3000 rotated by
				// 90 becomes 3000×4000. The host is read without a null check, so it must be set
				// first.
				var isSimpleRotation = _rootTransform.Orientation.IsActive && _rootTransform.Orientation.Rotate % 180 != 0;
				var result = isSimpleRotation ? _height : _width;
				var height = isSimpleRotation ? _width : _height;
				// CropRect holds fractions of the rotated size and is scaled to pixels here; a
				// width of 0.5 on 3000 px becomes 1500. CropHelper then gives the crop's size,
				// taking the crop angle into account.
				if (_rootTransform.Crop.IsActive && !_rootTransform.Crop.IsIdentity)
				{
					var cropRect = _rootTransform.Crop.CropRect;
					cropRect.X *= result;
					cropRect.Width *= result;
					cropRect.Y *= height;
					cropRect.Height *= height;
					var cropHelper = new Calretec.Imaging.Crop.CropHelper(result, height, _rootTransform.Crop.Angle, cropRect);
					result = cropHelper.CropRectInTransformedBoundsCoordinates.Width;
					height = cropHelper.CropRectInTransformedBoundsCoordinates.Height;
				}
				return result;
			}
		}

		[JsonIgnore]
		public int OriginalPixelHeight
		{
			get
			{
				// Same computation as OriginalPixelWidth but returns the height; each read builds
				// a new CropHelper.
				var isSimpleRotation = _rootTransform.Orientation.IsActive && _rootTransform.Orientation.Rotate % 180 != 0;
				var result = isSimpleRotation ? _height : _width;
				var height = isSimpleRotation ? _width : _height;
				if (_rootTransform.Crop.IsActive && !_rootTransform.Crop.IsIdentity)
				{
					var cropRect = _rootTransform.Crop.CropRect;
					cropRect.X *= result;
					cropRect.Width *= result;
					cropRect.Y *= height;
					cropRect.Height *= height;
					var cropHelper = new Calretec.Imaging.Crop.CropHelper(result, height, _rootTransform.Crop.Angle, cropRect);
					result = cropHelper.CropRectInTransformedBoundsCoordinates.Width;
					height = cropHelper.CropRectInTransformedBoundsCoordinates.Height;
				}
				return height;
			}
		}

		private double GetOriginalHeightInUnits()
		{
			// Pixels to the current unit, using the same factor as SetSize. For example, 2000 px
			// at 72 dpi in centimeters is 2000 × 2.54 / 72 ≈ 70.56.
			return OriginalPixelHeight * 
				(Unit == EnlargeUnit.Centimeters ? 1.0 / (Resolution / 2.54) 
				: Unit == EnlargeUnit.Inches     ? 1.0 / Resolution 
				: 1.0);
		}

		private double GetOriginalWidthInUnits()
		{
			return OriginalPixelWidth *
				(Unit == EnlargeUnit.Centimeters ? 1.0 / (Resolution / 2.54)
				: Unit == EnlargeUnit.Inches     ? 1.0 / Resolution
				: 1.0);
		}

		public double DesiredWidth
		{
			get
			{
				return this._desiredWidth;
			}
			set
			{
                // Read by the Dimensions, WidthAndHeight and Width modes.
                if (SetAndRaisePropertyChanged(ref _desiredWidth, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this.SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		public double DesiredHeight
		{
			get
			{
				return this._desiredHeight;
			}
			set
			{
                // Read by Dimensions, WidthAndHeight and Height, and also used as the edge length
                // for LongEdge and ShortEdge.
                if (SetAndRaisePropertyChanged(ref _desiredHeight, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this.SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double OriginalWidth
		{
			get
			{
				return this._originalWidth;
			}
			// Written by SetSize in the current unit; setting it recomputes nothing.
			set
			{
                if (SetAndRaisePropertyChanged(ref _originalWidth, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this._settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double OriginalHeight
		{
			get
			{
				return this._originalHeight;
			}
			set
			{
                if (SetAndRaisePropertyChanged(ref _originalHeight, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    _settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double FinalWidth
		{
			get
			{
				return this._finalWidth;
			}
			// Written by SetSize in the current unit and read by GetFinalSize.
			set
			{
                if (SetAndRaisePropertyChanged(ref _finalWidth, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this._settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double FinalHeight
		{
			get
			{
				return this._finalHeight;
			}
			set
			{
                if (SetAndRaisePropertyChanged(ref _finalHeight, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this._settingsSynchronized = false;
                }
            }
		}

		public double Percentage
		{
			get
			{
				return this._percentage;
			}
			set
			{
                if (SetAndRaisePropertyChanged(ref _percentage, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		[JsonIgnore]
		public double Scale
		{
			get
			{
				return this._scale;
			}
			set
			{
				// The clamped result of the last SetSize. Setting it directly doesn't recompute,
				// and the next SetSize overwrites it.
				base.SetAndRaisePropertyChanged<double>(ref this._scale, value, "Scale");
			}
		}

		public double Megapixels
		{
			get
			{
				return this._megapixels;
			}
			set
			{
                if (SetAndRaisePropertyChanged(ref _megapixels, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    this.SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		public double Resolution
		{
			get
			{
				return this._resolution;
			}
			set
			{
                // The old resolution and desired sizes are captured before the set overwrites
                // _resolution.
                var oldValue = _resolution;
                var oldWidth = DesiredWidth;
                var oldHeight = DesiredHeight;
                if (SetAndRaisePropertyChanged(ref _resolution, value) == false)
                    return;
                if (!this._settingsSynchronized)
                {
                    this._settingsSynchronized = true;
                    RaisePropertyChanged("MinDesiredEdge");
                    RaisePropertyChanged("MaxDesiredEdge");

                    // Keeps the desired pixel size and changes the physical size. For example, 10
                    // in at 72 dpi is 720 px; switching to 300 dpi gives 720 / 300 = 2.4 in. The
                    // Pixels unit needs no conversion.
                    switch (Unit)
                    {
                        case EnlargeUnit.Centimeters:
                            var width = oldWidth * (oldValue / 2.54);
                            var height = oldHeight * (oldValue / 2.54);
                            this.DesiredWidth = width / (this._resolution / 2.54);
                            this.DesiredHeight = height / (this._resolution / 2.54);
                            break;
                        case EnlargeUnit.Inches:
                            var widthInInnch = oldWidth * oldValue;
                            var heightInInch = oldHeight * oldValue;
                            this.DesiredWidth = widthInInnch / this._resolution;
                            this.DesiredHeight = heightInInch / this._resolution;
                            break;
                    }
                    SetSize();
                    this._settingsSynchronized = false;
                }
            }
		}

		public ResizeMethod ResizeMethod
		{
			get
			{
				return this._resizeMethod;
			}
			set
			{
                // ResizeMethod and Sharpness are only stored; they take no part in the size
                // computation.
                SetAndRaisePropertyChanged(ref _resizeMethod, value);
			}
		}

		public double Sharpness
		{
			get
			{
				return this._sharpness;
			}
			set
			{
                SetAndRaisePropertyChanged(ref _sharpness, value);
			}
		}
	}
}
