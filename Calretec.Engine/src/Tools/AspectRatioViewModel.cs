/*
 * Presents one crop ratio as an entry in an aspect ratio list, with a title, state flags, a delete
 * command and a small vector icon. A null ratio stands for the custom entry. Deleting goes back to
 * the owning CropBehavior through RemoveMyCrop, and the command is enabled only for user ratios.
 * Swap changes the shared CropRatio in place and then re-announces the values computed from it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Core;
using Calretec.Imaging.Crop;
using Calretec.Imaging.Properties;
using Calretec.Controls.Commands;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools
{
	public class AspectRatioViewModel : INotifyPropertyChanged
	{
		private CropRatio cropRatio;
		private CropBehavior behavior;
		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		private RelayCommandOld _delete;
		public RelayCommandOld DeleteCommand
		{
			get { return _delete; }
			set { _delete = value; }
		}
		public AspectRatioViewModel(CropRatio cropRatio, CropBehavior behavior)
		{
			this.cropRatio = cropRatio;
			this.behavior=behavior;
			// The execute action ignores its parameter and passes this view model to the behavior.
			// The can-execute check calls CanDelete, which also ignores the parameter and returns
			// IsUser.
			DeleteCommand = new RelayCommandOld(cr => this.behavior.RemoveMyCrop(this), (cr) => CanDelete(cr));
		}
		public void Swap(bool? isPortrait)
		{
			// The custom entry has no ratio to rotate. Title and Icon have no backing fields and
			// are rebuilt on every read, so raising their names makes bindings read them again
			// after the swap.
			if (cropRatio == null) return;
			cropRatio.Swap(isPortrait);
			RaisePropertyChanged("Title");
			RaisePropertyChanged("Icon");
		}

		private string _suffix;
		/// <summary>
		/// When not empty, Suffix is appended to Title after one space. Setting it raises no
		/// PropertyChanged event.
		/// </summary>
		public string Suffix
		{
			get { return _suffix; }
			set { _suffix = value; }
		}
		protected virtual bool CanDelete(object parameter)
		{
			return IsUser;
		}
		/// <summary>
		/// The name of the ratio itself, without the suffix Title adds; the unconstrained ratio,
		/// which has no name of its own, is "Unconstrained".
		/// </summary>
		public string CropRatioName => cropRatio == null ? null : cropRatio.Name ?? (cropRatio.IsUnconstrained ? "Unconstrained" : null);

		public string Title
		{
			get
			{
				// Unlike CropRatioName, there is no fallback for a null Name. A ratio named
				// "Square" with Suffix "(1:1)" gives "Square (1:1)".
				var s = cropRatio != null ? cropRatio.Name : StringTable.Aspect_EnterCustom;
				if (!string.IsNullOrEmpty(Suffix))
					s +=" "+Suffix;
				return s;
			}
		}
		public bool IsConstrained
		{
			get
			{
				return cropRatio != null && !cropRatio.IsUnconstrained;
			}
		}
		public bool IsUser
		{
			get
			{
				// An AppCropRatio is excluded even when it is also a UserCropRatio.
				return cropRatio != null && !(cropRatio is AppCropRatio) && cropRatio is UserCropRatio;
			}
		}
		public bool IsUnconstrained
		{
			get
			{
				return cropRatio != null && cropRatio.IsUnconstrained;
			}
		}
		private string _tooltip;
		public string ToolTip
		{
			get { return _tooltip; }
			set { _tooltip = value; }
		}
		public CropRatio Model { get { return cropRatio; } }
		public bool HasAspect(Rational r)
		{
			// The aspect is compared in both orientations, with a tolerance of 0.005. For example,
			// r = 3/2 against an aspect of 2/3: diff is |1.5 − 0.667| = 0.833, but rot = 2/3 gives
			// diff2 = 0, so the result is true. Ratios that are not UserCropRatio never match.
			var user = cropRatio as UserCropRatio;
			if (user == null) return false;
			Rational rot = new Rational(r.Denominator, r.Numerator);
			var diff = Math.Abs(r.ToDouble() - user.Aspect.ToDouble());
			var diff2 = Math.Abs(rot.ToDouble() - user.Aspect.ToDouble());
			return diff < 0.005 || diff2 < 0.005;
		}
		public bool IsOriginal
		{
			get
			{
				// The match is by name against the localized string, so it depends on the current
				// StringTable text.
				return cropRatio != null && cropRatio.Name == StringTable.CropRatio_Original;
			}
		}
		public bool IsCustom
		{
			get
			{
				return cropRatio == null;
			}
		}
		public Geometry Icon
		{
			get
			{
				// The icon uses the aspect's numbers as its size: 16:9 gives a 16×9 unfilled box
				// with both diagonals drawn. Ratios that are not user ratios have no icon. A new
				// geometry is built on every read.
				var r = cropRatio as UserCropRatio;
				if (r == null) return null;
				var width = r.Aspect.Numerator;
				var height = r.Aspect.Denominator;
				StreamGeometry sg = new StreamGeometry();
				using (StreamGeometryContext sgc = sg.Open())
				{
					sgc.BeginFigure(new Point(0, 0), false, true);
					sgc.PolyLineTo(new Point[] { new Point(width, 0), new Point(width, height), new Point(0, height) }, true, false);
					//Add a X
					sgc.BeginFigure(new Point(0, 0), false, false);
					sgc.LineTo(new Point(width, height), true, false);
					sgc.BeginFigure(new Point(width, 0), false, false);
					sgc.LineTo(new Point(0, height), true, false);
				}
				// Freezing makes the geometry read-only and usable from other threads.
				sg.Freeze();
				return sg;
			}
		}
	}
}
