/*
 * Exposes an AdjustmentsLayerInfo model's twelve adjustment values and its mask inversion flag as
 * read/write properties that pass straight through to the model. Each setter returns early when
 * the model already holds the value and raises no change event itself. Getters read the model
 * directly, so they always show its current state.
 */
using System.Windows;
using Calretec.Imaging;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools.Behaviors
{
	/// <summary>
	/// The constraint on TModel is what lets every property here read and write Model's adjustment
	/// members directly.
	/// </summary>
	public class AdjustmentsLayerInfoViewModel<TModel> : LayerInfoViewModel<TModel>,IAdjustmentsLayerInfoViewModel where TModel : AdjustmentsLayerInfo
	{
		public AdjustmentsLayerInfoViewModel(TModel model) : base(model)
		{
		}
		public double Exposure
		{
			get
			{
				return Model.Exposure;
			}
			set
			{
				// The check uses exact double equality, so even a tiny rounding difference counts
				// as a change and is written.
				if (Model.Exposure == value) return;
				Model.Exposure=value;


			}
		}
		public double Shadows
		{
			get
			{
				return Model.Shadows;
			}
			set
			{
				if (Model.Shadows == value) return;
				Model.Shadows=value;


			}
		}
		public double Highlights
		{
			get
			{
				return Model.Highlights;
			}
			set
			{
				if (Model.Highlights == value) return;
				Model.Highlights=value;


			}
		}
		public double Saturation
		{
			get
			{
				return Model.Saturation;
			}
			set
			{
				if (Model.Saturation == value) return;
				Model.Saturation=value;


			}
		}
		public double Contrast
		{
			get
			{
				return Model.Contrast;
			}
			set
			{
				if (Model.Contrast == value) return;
				Model.Contrast=value;


			}
		}
		public double Temperature
		{
			get
			{
				return Model.Temperature;
			}
			set
			{
				if (Model.Temperature == value) return;
				Model.Temperature=value;


			}
		}
		public double Brightness
		{
			get
			{
				return Model.Brightness;
			}
			set
			{
				if (Model.Brightness == value) return;
				Model.Brightness=value;


			}
		}
		public double Vibrance
		{
			get
			{
				return Model.Vibrance;
			}
			set
			{
				if (Model.Vibrance == value) return;
				Model.Vibrance=value;


			}
		}
		public double Hair
		{
			get
			{
				return Model.Hair;
			}
			set
			{
				if (Model.Hair == value) return;
				Model.Hair=value;


			}
		}
		public double Blur
		{
			get
			{
				return Model.Blur;
			}
			set
			{
				if (Model.Blur == value) return;
				Model.Blur=value;


			}
		}
		public double Clarity
		{
			get
			{
				return Model.Clarity;
			}
			set
			{
				if (Model.Clarity == value) return;
				Model.Clarity=value;


			}
		}
		public double Sharpness
		{
			get
			{
				return Model.Sharpness;
			}
			set
			{
				if (Model.Sharpness == value) return;
				Model.Sharpness=value;


			}
		}
		/// <summary>
		/// InvertMask follows the same skip-if-equal pass-through as the numeric values.
		/// </summary>
		public bool InvertMask
		{
			get
			{
				return Model.InvertMask;
			}
			set
			{
				if (Model.InvertMask == value) return;
				Model.InvertMask=value;


			}
		}
	}
}
