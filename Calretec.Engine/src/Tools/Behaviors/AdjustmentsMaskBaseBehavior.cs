/*
 * A tool behavior that keeps its own copy of twelve adjustment values and a mask inversion flag.
 * It mirrors each change onto the selected layer's view model and can copy values from, or paste
 * them onto, any layer view model. Each numeric setter stores the value through
 * SetAndRaisePropertyChanged and stops if that reports no change. It then writes to SelectedItem
 * when one is selected and announces IsIdentity. IsIdentity is true when all twelve values pass
 * IsZero; InvertMask plays no part in it. The fields therefore hold both the last copied values
 * and the selected layer's live values.
 */
using System.Windows;
using Calretec.Imaging;

using Calretec.Engine.Models;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors
{
	/// <summary>
	/// TViewModel must be an AdjustmentsLayerInfoViewModel over the same TModel, so CopyParameters
	/// and PasteParameters can reach every adjustment property.
	/// </summary>
	public class AdjustmentsMaskBaseBehavior<TModel, TViewModel, TSettings> : MaskBaseBehavior<TModel, TViewModel, TSettings> where TModel : AdjustmentsLayerInfo where TViewModel : AdjustmentsLayerInfoViewModel<TModel> where TSettings : SettingsBase
	{
		public AdjustmentsMaskBaseBehavior(ToolBehaviorContext toolContext) : base(toolContext)
		{
		}
		
		/// <summary>
		/// The result is false as soon as any value is non-zero: all zero except Blur = 0.5 gives
		/// false. A mask that is only inverted still counts as identity.
		/// </summary>
		public override bool IsIdentity
		{
			get
			{
				return
						 Exposure.IsZero() &&
				 Shadows.IsZero() &&
				 Highlights.IsZero() &&
				 Saturation.IsZero() &&
				 Contrast.IsZero() &&
				 Temperature.IsZero() &&
				 Brightness.IsZero() &&
				 Blur.IsZero() &&
				 Hair.IsZero() &&
				 Clarity.IsZero() &&
				 Sharpness.IsZero() &&
				 Vibrance.IsZero() ;

			}
		}

		/// <summary>
		/// The backing fields start at 0, so a new behavior reports IsIdentity as true.
		/// </summary>
		private double exposure;
		private double shadows;
		private double highlights;
		private double saturation;
		private double contrast;
		private double brightness;
		private double blur;
		private double hair;
		private double clarity;
		private double sharpness;
		private double temperature;
		private double vibrance;

		/// <summary>
		/// A null src falls back to SelectedItem; if both are null, the first property read throws.
		/// Assignments go through the public setters, so while a layer is selected, copying from a
		/// different view model also writes those values into the selected one. For example,
		/// copying from layer A while B is selected gives B the values of A.
		/// </summary>
		protected override void CopyParameters(TViewModel src)
		{
			src=src??SelectedItem;
			Temperature = src.Temperature;
			Exposure = src.Exposure;
			Shadows = src.Shadows;
			Highlights=src.Highlights;
			Saturation=src.Saturation;
			Contrast=src.Contrast;
			Brightness=src.Brightness;
			Hair=src.Hair;
			Vibrance = src.Vibrance;
			Blur=src.Blur;
			Clarity=src.Clarity;
			Sharpness=src.Sharpness;
			InvertMask=src.InvertMask;

		}
		/// <summary>
		/// A null dst falls back to SelectedItem. Values go straight to the view model's setters,
		/// which skip equal values; the behavior's own fields are left as they are.
		/// </summary>
		protected override void PasteParameters(TViewModel dst)
		{
			dst=dst??SelectedItem;
			dst.Temperature = Temperature;
			dst.Exposure = Exposure;
			dst.Shadows = Shadows;
			dst.Highlights=Highlights;
			dst.Saturation=Saturation;
			dst.Contrast=Contrast;
			dst.Brightness=Brightness;
			dst.Vibrance = Vibrance;
			dst.Hair=Hair;
			dst.Blur=Blur;
			dst.Clarity=Clarity;
			dst.Sharpness = Sharpness;
			dst.InvertMask = InvertMask;
		}
		public double Exposure
		{
			get
			{
				return exposure;
			}
			set
			{
				// For example, setting Exposure to 0.3 stores it and raises "Exposure". It then
				// writes 0.3 to the selected layer, if there is one, and re-announces IsIdentity,
				// which is now false.
				if (!SetAndRaisePropertyChanged(ref exposure, value, "Exposure")) return;
				// With no selection, only the behavior's own value changes.
				if(SelectedItem!=null)
				SelectedItem.Exposure=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Shadows
		{
			get
			{
				return shadows;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref shadows, value, "Shadows")) return;
				if(SelectedItem!=null)
				SelectedItem.Shadows=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Highlights
		{
			get
			{
				return highlights;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref highlights, value, "Highlights")) return;
				if(SelectedItem!=null)
				SelectedItem.Highlights=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Saturation
		{
			get
			{
				return saturation;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref saturation, value, "Saturation")) return;
				if(SelectedItem!=null)
				SelectedItem.Saturation=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Contrast
		{
			get
			{
				return contrast;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref contrast, value, "Contrast")) return;
				if(SelectedItem!=null)
				SelectedItem.Contrast=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		
		public double Vibrance
		{
			get
			{
				return vibrance;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref vibrance, value, "Vibrance")) return;
				if(SelectedItem!=null)
				SelectedItem.Vibrance=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Hair
		{
			get
			{
				return hair;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref hair, value, "Hair")) return;
				if(SelectedItem!=null)
				SelectedItem.Hair=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Blur
		{
			get
			{
				return blur;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref blur, value, "Blur")) return;
				if(SelectedItem!=null)
				SelectedItem.Blur=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Clarity
		{
			get
			{
				return clarity;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref clarity, value, "Clarity")) return;
				if(SelectedItem!=null)
				SelectedItem.Clarity=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Sharpness
		{
			get
			{
				return sharpness;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref sharpness, value, "Sharpness")) return;
				if(SelectedItem!=null)
				SelectedItem.Sharpness=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Temperature
		{
			get
			{
				return temperature;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref temperature, value, "Temperature")) return;
				if(SelectedItem!=null)
				SelectedItem.Temperature=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		public double Brightness
		{
			get
			{
				return brightness;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref brightness, value, "Brightness")) return;
				if(SelectedItem!=null)
				SelectedItem.Brightness=value;
				RaisePropertyChanged("IsIdentity");
			}
		}
		bool invertMask;
		public bool InvertMask
		{
			get
			{
				return invertMask;
			}
			set
			{
				// IsIdentity is not raised here, because it ignores InvertMask. Unlike the numeric
				// setters, this one raises its change event before writing to SelectedItem.
				if (invertMask == value) return;
				invertMask=value;
				RaisePropertyChanged("InvertMask");
				if(SelectedItem!=null)
				SelectedItem.InvertMask=value;
			}
		}
	}
}
