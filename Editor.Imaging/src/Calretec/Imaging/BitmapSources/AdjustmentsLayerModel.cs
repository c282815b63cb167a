/*
 * Holds one layer's adjustment settings as fourteen double values plus a flag that inverts the
 * mask. Semantics scans the values to build a MaskSemantic flag set. GetValue returns one value as
 * a float for a single flag, and each flag Semantics can set has a matching case there. The
 * properties store whatever they are given, with no range checks and no change notification.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources
{
	public partial class AdjustmentsLayerModel
	{
		/// <summary>
		/// Protected, unlike the value fields, so a derived class can read or write it without
		/// going through InvertMask.
		/// </summary>
		protected bool _invertMask;

		private double _exposure;

		private double _saturation;

		private double _contrast;

		private double _temperature;

		private double _brightness;

		private double _vibrance;

		private double _blur;

		private double _shadows;

		private double _tint;

		private double _sharpness;

		private double _highlights;

		private double _clarity;

		private double _whites;

		private double _blacks;

		public AdjustmentsLayerModel()
		{
		}

		/// <summary>
		/// Flags one bit per non-zero adjustment, so a layer with all values at zero reports None.
		/// </summary>
		public MaskSemantic Semantics
		{
			get
			{
				// The checks are independent, so the result is the union of the flags for every
				// non-zero value. For example, Exposure 0.5 and Tint -0.2 with all else zero gives
				// Exposure | Tint.
				MaskSemantic semantics = MaskSemantic.None;
				if (!Exposure.IsZero())
				{
					semantics |= MaskSemantic.Exposure;
				}
				if (!Brightness.IsZero())
				{
					semantics |= MaskSemantic.Brightness;
				}
				if (!Contrast.IsZero())
				{
					semantics |= MaskSemantic.Contrast;
				}
				if (!Blur.IsZero())
				{
					semantics |= MaskSemantic.Blur;
				}
				if (!Temperature.IsZero())
				{
					semantics |= MaskSemantic.Temperature;
				}
				if (!Tint.IsZero())
				{
					semantics |= MaskSemantic.Tint;
				}
				if (!Shadows.IsZero())
				{
					semantics |= MaskSemantic.Shadows;
				}
				if (!Blacks.IsZero())
				{
					semantics |= MaskSemantic.Blacks;
				}
				if (!Whites.IsZero())
				{
					semantics |= MaskSemantic.Whites;
				}
				if (!Highlights.IsZero())
				{
					semantics |= MaskSemantic.Highlights;
				}
				if (!Saturation.IsZero())
				{
					semantics |= MaskSemantic.Saturation;
				}
				if (!Vibrance.IsZero())
				{
					semantics |= MaskSemantic.Vibrance;
				}
				if (!Clarity.IsZero())
				{
					semantics |= MaskSemantic.Clarity;
				}
				if (!Sharpness.IsZero())
				{
					semantics |= MaskSemantic.Sharpness;
				}
				return semantics;
			}
		}

		/// <summary>
		/// Only single flags are accepted; None or a combination of flags throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public float GetValue(MaskSemantic semantic)
		{
			switch (semantic)
			{
				// Narrowing to float can lose precision, and a double beyond float range becomes
				// infinity.
				case MaskSemantic.Exposure:
					return (float)Exposure;
				case MaskSemantic.Brightness:
					return (float)Brightness;
				case MaskSemantic.Contrast:
					return (float)Contrast;
				case MaskSemantic.Blur:
					return (float)Blur;
				case MaskSemantic.Temperature:
					return (float)Temperature;
				case MaskSemantic.Tint:
					return (float)Tint;
				case MaskSemantic.Shadows:
					return (float)Shadows;
				case MaskSemantic.Highlights:
					return (float)Highlights;
				case MaskSemantic.Saturation:
					return (float)Saturation;
				case MaskSemantic.Vibrance:
					return (float)Vibrance;
				case MaskSemantic.Clarity:
					return (float)Clarity;
				case MaskSemantic.Sharpness:
					return (float)Sharpness;
				case MaskSemantic.Whites:
					return (float)Whites;
				case MaskSemantic.Blacks:
					return (float)Blacks;
				// Besides None and combined flags, this also catches any flag not listed here, so
				// a new MaskSemantic member needs its own case.
				default:
					throw new ArgumentOutOfRangeException("semantic");
			}
		}

		/// <summary>
		/// Each property maps one to one onto its backing field, and Semantics and GetValue read
		/// through these properties.
		/// </summary>
		public double Exposure
		{
			get => _exposure;
			set => _exposure = value;
		}

		public double Saturation
		{
			get => _saturation;
			set => _saturation = value;
		}

		public double Contrast
		{
			get => _contrast;
			set => _contrast = value;
		}

		public double Temperature
		{
			get => _temperature;
			set => _temperature = value;
		}

		public double Blur
		{
			get => _blur;
			set => _blur = value;
		}

		public double Sharpness
		{
			get => _sharpness;
			set => _sharpness = value;
		}

		public double Brightness
		{
			get => _brightness;
			set => _brightness = value;
		}

		public double Vibrance
		{
			get => _vibrance;
			set => _vibrance = value;
		}

		public double Tint
		{
			get => _tint;
			set => _tint = value;
		}

		public double Shadows
		{
			get => _shadows;
			set => _shadows = value;
		}

		public double Highlights
		{
			get => _highlights;
			set => _highlights = value;
		}

		public double Blacks
		{
			get => _blacks;
			set => _blacks = value;
		}

		public double Whites
		{
			get => _whites;
			set => _whites = value;
		}

		public double Clarity
		{
			get => _clarity;
			set => _clarity = value;
		}

		/// <summary>
		/// InvertMask plays no part in Semantics, so a layer whose only change is an inverted mask
		/// still reports None.
		/// </summary>
		public bool InvertMask
		{
			get => _invertMask;
			set => _invertMask = value;
		}
	}
}
