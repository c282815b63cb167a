/*
 * Runs an interactive crop-and-straighten tool on the design surface. OnAttach builds a CropHelper
 * from the image's oriented original pixel size and its saved crop settings, scaling the relative
 * crop rectangle to absolute units. It then fills the aspect-ratio list. Pointer events hit-test
 * the corner, edge and area handles and send move, resize, rotate, create or straighten actions to
 * the helper. After each action the Angle and CropRect properties are copied back from it. Editing
 * those properties pushes the values into the helper again. OnDetach converts the rectangle back
 * to relative units and writes it to the settings only when something changed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using System.Windows.Media;
using Editor.DesignSurface.Tools;
using Calretec.Imaging.Properties;
using Calretec.Imaging.Crop;
using Calretec.Controls.Commands;
using Calretec.Controls;
using Calretec.Engine.Models;
using CropHandle = Calretec.Imaging.Crop.CropHelper.CropHandle;

namespace Calretec.Engine.Tools.Behaviors
{
    public class CropBehavior : ToolBehavior
    {
        /// <summary>
        /// Hit-tests the pointer against handles laid out in unit coordinates of the crop
        /// rectangle, so one set of handles fits any rectangle size.
        /// </summary>
        private HandleHelper handleHelper;
        /// <summary>
        /// Holds the handle picked at button-down. OnDrag uses it to choose between move, rotate
        /// and resize.
        /// </summary>
        private CropHandle draggingCropHandle;
        /// <summary>
        /// Owns the real crop geometry. The Angle, CropRect and Constrained properties read it or
        /// write through to it, so it must exist before any of them is set.
        /// </summary>
        internal CropHelper cropHelper;
        private bool isPortrait;
        private AspectRatioViewModel selectedCropRatio;
        private string aspectHeader;
        private Rect cropRect;
        private double angle;
        private bool isAngleDragging;
        private bool isCropping;
        private bool isStraightening;
        private Point? dragStartPosition;
        private Point? dragCurrentPosition;
        /// <summary>
        /// Shared by every instance and kept across attaches, so custom ratios outlive one use of
        /// the tool. Its entries line up with aspectRatios1 from index 8 onward.
        /// </summary>
        private static List<UserCropRatio> userCropRatios;
        /// <summary>
        /// Layout after SetupProperties: index 0 is Unconstrained, 1 is Original, 2–7 are the six
        /// presets, then one entry per user ratio, and last the custom "new ratio" entry.
        /// RemoveMyCrop and AddMyCrop rely on these fixed offsets.
        /// </summary>
        private readonly ObservableCollection<AspectRatioViewModel> aspectRatios1 = new ObservableCollection<AspectRatioViewModel>();
        static CropBehavior()
        {
            UserCropRatios = new List<UserCropRatio>();
        }
        /// <summary>
        /// Registers four corner handles, four edge handles and one area handle covering the whole
        /// rectangle. Each corner and edge handle gets an outward direction vector, for example
        /// (-1,-1) for TopLeft and (0,1) for Bottom. GetCursor uses matching vectors for its size
        /// cursors.
        /// </summary>
        public CropBehavior(ToolBehaviorContext toolContext)
       : base(toolContext)
        {
            this.handleHelper = new HandleHelper();
            this.handleHelper.AddPointHandle(CropHandle.TopLeft, new Point(0, 0), new Vector(-1, -1), 0, 9);
            this.handleHelper.AddPointHandle(CropHandle.TopRight, new Point(1, 0), new Vector(1, -1), 0, 9);
            this.handleHelper.AddPointHandle(CropHandle.BottomLeft, new Point(0, 1), new Vector(-1, 1), 0, 9);
            this.handleHelper.AddPointHandle(CropHandle.BottomRight, new Point(1, 1), new Vector(1, 1), 0, 9);
            this.handleHelper.AddLineHandle(CropHandle.Top, new Point(0, 0), new Point(1, 0), new Vector(0, -1), 0, 9);
            this.handleHelper.AddLineHandle(CropHandle.Left, new Point(0, 0), new Point(0, 1), new Vector(-1, 0), 0, 9);
            this.handleHelper.AddLineHandle(CropHandle.Right, new Point(1, 0), new Point(1, 1), new Vector(1, 0), 0, 9);
            this.handleHelper.AddLineHandle(CropHandle.Bottom, new Point(0, 1), new Point(1, 1), new Vector(0, 1), 0, 9);
            this.handleHelper.AddAreaHandle(CropHandle.MoveCrop, new Rect(0, 0, 1, 1));
            this.SwapCommand = new RelayCommandOld(this.Swap, this.CanSwap);
            this.ResetCommand = new RelayCommandOld(this.OnReset, this.CanReset);
        }
        public static List<UserCropRatio> UserCropRatios
        {
            get
            {
                return CropBehavior.userCropRatios;
            }
            set
            {
                CropBehavior.userCropRatios = value;
            }
        }
        public ObservableCollection<AspectRatioViewModel> AspectRatios1
        {
            get
            {
                return this.aspectRatios1;
            }
        }
        private RelayCommandOld swapCommand;
        public RelayCommandOld SwapCommand
        {
            get
            {
                return this.swapCommand;
            }
            set
            {
                this.swapCommand = value;
            }
        }
        private RelayCommandOld resetCommand;
        public RelayCommandOld ResetCommand
        {
            get
            {
                return this.resetCommand;
            }
            set
            {
                this.resetCommand = value;
            }
        }
        /// <summary>
        /// Restores the image's natural orientation first. An image is treated as portrait when
        /// width/height &lt; 1, for example 3000×4000. If the tool is out of step with that, Swap
        /// flips it back before the helper resets the angle and rectangle. First throws if no entry
        /// has the name "Unconstrained".
        /// </summary>
        private void OnReset(object o)
        {
            if (this.IsPortrait != new Rational(this.ActiveViewModel.OriginalPixelWidthWithOrientation, this.ActiveViewModel.OriginalPixelHeightWithOrientation) < 1)
            {
                this.Swap(null);
            }
            cropHelper.Reset();
            this.Angle = cropHelper.Angle;
            this.CropRect = cropHelper.CropRect;
            this.SelectedCropRatio = this.aspectRatios1.First(r => r.CropRatioName == "Unconstrained");
        }
        /// <summary>
        /// The command parameter selects which button is asked about. "LANDSCAPE_ALLOWED" is
        /// enabled only while portrait, "PORTRAIT_ALLOWED" only while landscape, and any other
        /// parameter is always enabled.
        /// </summary>
        private bool CanSwap(object a)
        {
            if (a is string && ((string)a == "LANDSCAPE_ALLOWED"))
            {
                return !this.IsPortrait;
            }
            if (a is string && ((string)a == "PORTRAIT_ALLOWED"))
            {
                return this.IsPortrait;
            }
            return true;
        }
        /// <summary>
        /// Reset is offered only when the helper holds a rotation or a crop rectangle other than
        /// its full bounds.
        /// </summary>
        protected virtual bool CanReset(object parameter)
        {
            return (this.cropHelper.Angle != 0 || this.cropHelper.CropRect != this.cropHelper.Bounds);
        }
        /// <summary>
        /// Flipping IsPortrait swaps every ratio entry through its setter. With no constraint
        /// nothing else is done and the crop is left as it is. Otherwise the crop is rebuilt from
        /// the full image size fitted to the swapped ratio, then validated at the current angle.
        /// </summary>
        private void Swap(object a)
        {
            this.IsPortrait = !this.IsPortrait;
            if (this.SelectedCropRatio.IsUnconstrained)
            {
                return;
            }
            bool reference = false;
            // Fits against the oriented original size, as the setter does.
            Size size = new System.Windows.Size(this.ActiveViewModel.OriginalPixelWidthWithOrientation, this.ActiveViewModel.OriginalPixelHeightWithOrientation);
            Size constrainedSize = this.SelectedCropRatio.Model.Constrain(size, reference);
            double angle = this.cropHelper.Angle;
            // ValidateInputCropRect adjusts the fitted rectangle against the rotated image before
            // it is stored. Angle and CropRect are then read back, because the helper may have
            // changed either one.
            this.cropHelper.CropRect = this.cropHelper.ValidateInputCropRect(new Rect(size).Constrain(constrainedSize, reference), angle, true);
            this.Angle = this.cropHelper.Angle;
            this.CropRect = this.cropHelper.CropRect;
            this.Constrained = true;
        }
        /// <summary>
        /// Only a real change reaches the loop. SetupProperties writes the field directly because
        /// it creates the presets already in the matching orientation.
        /// </summary>
        public bool IsPortrait
        {
            get
            {
                return this.isPortrait;
            }
            set
            {
                if (this.SetAndRaisePropertyChanged(ref this.isPortrait, value, "IsPortrait") == false)
                {
                    return;
                }
                foreach (var r in aspectRatios1)
                {
                    r.Swap(this.isPortrait);
                }
            }
        }
        /// <summary>
        /// Returns the crop section of the active view model's settings. The behavior reads it on
        /// attach and writes it on detach.
        /// </summary>
        private CropSettings crop()
        {
            return this.ActiveViewModel.Settings.Crop;
        }
        protected override void OnAttach()
        {
            base.OnAttach();
            // Saved crop coordinates are relative. Each corner is multiplied by the view model's
            // relative-to-absolute factors, so a relative X of 0.25 with a factor of 4000 becomes
            // 1000.
            this.cropHelper = new CropHelper(this.ActiveViewModel.OriginalPixelWidthWithOrientation, this.ActiveViewModel.OriginalPixelHeightWithOrientation, this.crop().Angle, new Rect(new Point(this.crop().CropRect.TopLeft.X * this.ActiveViewModel.RadiusXRelativeToAbsolute, this.crop().CropRect.TopLeft.Y * this.ActiveViewModel.RadiusYRelativeToAbsolute), new Point(this.crop().CropRect.BottomRight.X * this.ActiveViewModel.RadiusXRelativeToAbsolute, this.crop().CropRect.BottomRight.Y * this.ActiveViewModel.RadiusYRelativeToAbsolute)));
            this.cropHelper.Constrained = this.crop().Constrained;
            // These assignments write the same values back into the helper. They have to run
            // before SetupProperties, which reads CropRect to choose the matching ratio.
            this.Angle = this.cropHelper.Angle;
            this.CropRect = this.cropHelper.CropRect;
            this.Constrained = cropHelper.Constrained;
            this.SetupProperties();
            this.ActiveView.IsCropAdornerVisible = true;

            this.ActiveViewModel.ComputeCropImage();
        }
        protected override void OnDetach()
        {
            base.OnDetach();


            // Reverses the attach scaling with the absolute-to-relative factors so the stored
            // rectangle stays in relative units.
            Rect newCropRect = new Rect(new Point(this.CropRect.TopLeft.X * this.ActiveViewModel.RadiusXAbsoluteToRelative, this.CropRect.TopLeft.Y * this.ActiveViewModel.RadiusYAbsoluteToRelative), new Point(this.CropRect.BottomRight.X * this.ActiveViewModel.RadiusXAbsoluteToRelative, this.CropRect.BottomRight.Y * this.ActiveViewModel.RadiusYAbsoluteToRelative));


            // The angle is compared with a tolerance and the rectangle exactly. An unchanged crop
            // then produces no settings change at all.
            if (!Angle.IsClose(this.crop().Angle) || this.crop().CropRect != newCropRect || this.crop().Constrained != Constrained)
            {
                // All three crop fields are written between BeginSettingsChanges and
                // EndSettingsChanges, so they are recorded as one change named "Crop/ResizeTool".
                this.ActiveViewModel.BeginSettingsChanges("Crop/ResizeTool");
                this.crop().Angle = this.Angle;
                this.crop().CropRect = newCropRect;
                this.crop().Constrained = Constrained;
                this.ActiveViewModel.EndSettingsChanges(true, true);
            }
            this.ActiveView.IsCropAdornerVisible = false;
            ((IDisposable)this.ActiveViewModel.RenderingEngine.CropImage).Dispose();
            this.ActiveViewModel.RenderingEngine.CropImage = null;
        }
        /// <summary>
        /// e must be in the list, or RemoveAt throws. Removing the selected entry first selects
        /// Unconstrained through the setter. The static list index is j - 8 because user ratios
        /// start after the eight fixed entries, so list index 9 maps to user ratio 1.
        /// </summary>
        internal void RemoveMyCrop(AspectRatioViewModel e)
        {
            int i = this.aspectRatios1.IndexOf(this.SelectedCropRatio);
            int j = this.aspectRatios1.IndexOf(e);
            if (i == j)
            {
                this.SelectedCropRatio = this.aspectRatios1[0];
            }
            this.aspectRatios1.RemoveAt(j);
            UserCropRatios.RemoveAt(j - 8);
        }
        /// <summary>
        /// Builds the ratio list for the current image and picks the entry that matches the saved
        /// crop. The orientation field is set directly, without the setter, because the presets are
        /// already created in that orientation.
        /// </summary>
        private void SetupProperties()
        {
            this.aspectRatios1.Add(new AspectRatioViewModel(new CropRatio(), this) { ToolTip = StringTable.CropRatio_Unconstrained_Desc });
            Rational originalAspectRatio = new Rational(this.ActiveViewModel.OriginalPixelWidthWithOrientation, this.ActiveViewModel.OriginalPixelHeightWithOrientation);
            this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(StringTable.CropRatio_Original, originalAspectRatio), this) { ToolTip = StringTable.CropRatio_Original_Desc });
            if (originalAspectRatio < 1)
            {
                this.isPortrait = true;
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(1, 1)), this));
                // Only the 2:3 / 3:2 entry gets a unit suffix: "cm" in metric regions, otherwise
                // "in".
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(2, 3)), this) { Suffix = RegionInfo.CurrentRegion.IsMetric ? "cm" : "in" });
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(3, 4)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(4, 5)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(5, 7)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(9, 16)), this));
            }
            else
            {
                this.isPortrait = false;
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(1, 1)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(3, 2)), this) { Suffix = RegionInfo.CurrentRegion.IsMetric ? "cm" : "in" });
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(4, 3)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(5, 4)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(7, 5)), this));
                this.aspectRatios1.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(16, 9)), this));
            }
            foreach (var userCropRatio in UserCropRatios)
            {


                // Each stored user ratio is turned to match the image. A portrait image gets the
                // smaller number on top and a landscape image the larger, so a stored 16:9 shows
                // as 9:16 on a portrait image.
                if (originalAspectRatio < 1)
                {
                    int num = Math.Min(userCropRatio.Aspect.Denominator, userCropRatio.Aspect.Numerator);
                    int den = Math.Max(userCropRatio.Aspect.Denominator, userCropRatio.Aspect.Numerator);
                    var r = new Rational(num, den);
                    this.aspectRatios1.Add(new AspectRatioViewModel(new UserCropRatio(r), this));
                }
                else
                {
                    int den = Math.Max(userCropRatio.Aspect.Denominator, userCropRatio.Aspect.Numerator);
                    int num = Math.Min(userCropRatio.Aspect.Denominator, userCropRatio.Aspect.Numerator);
                    var r = new Rational(den, num);
                    this.aspectRatios1.Add(new AspectRatioViewModel(new UserCropRatio(r), this));
                }
   
            }
            // A null model marks the trailing entry that opens the custom-ratio dialog when
            // selected.
            this.aspectRatios1.Add(new AspectRatioViewModel(null, this) { ToolTip = StringTable.CropRatio_New_Desc });
            int cropWidth = (int)this.CropRect.Width;
            int cropHeight = (int)this.CropRect.Height;
            Rational cropAspectRatio = new Rational(cropWidth, cropHeight);
            // Each side is rounded and kept at least 1 so the ratio never has a zero term. For
            // example 1500.4×999.6 becomes 1500/1000, which simplifies to 3/2 and matches the 3:2
            // preset.
            int inum = (int)Math.Max(1d, Math.Round(this.CropRect.Width));
            int iden = (int)Math.Max(1d, Math.Round(this.CropRect.Height));
            Rational cropInPixelAspectRatio = new Rational(inum, iden);
            cropInPixelAspectRatio.Simplify();
            // An unconstrained saved crop always selects index 0. Otherwise the first entry whose
            // aspect equals the crop's is chosen. If none matches, index 0 is used.
            var x = !crop().Constrained ? this.aspectRatios1[0] : this.aspectRatios1.FirstOrDefault(r => r.HasAspect(cropInPixelAspectRatio));
            if (x == null)
            {
                this.aspectRatios1[0].HasAspect(cropInPixelAspectRatio);
                x = this.aspectRatios1[0];
            }
            // Landing on Unconstrained also clears the helper's constraint, so resizing is free.
            if (x == this.aspectRatios1[0])
            {
                this.Constrained = false;
            }
            // The field is written directly, not through the setter. The setter would refit the
            // crop and overwrite the rectangle that was just loaded.
            this.selectedCropRatio = x;
            this.RaisePropertyChanged("SelectedCropRatio");
        }
        public IEnumerable AspectRatios
        {
            get
            {
                return this.aspectRatios1;
            }
        }
        /// <summary>
        /// Shows a modal dialog seeded with 1:1 and owned by the main window. Cancelling or closing
        /// it returns false, so the caller can restore the previous selection.
        /// </summary>
        private bool AddMyCrop()
        {
            bool validated = true;
            var r = new Rational(1, 1);
            int max = 6;
            var dialog = new EnterCustomDialog(r.Numerator, r.Denominator) { Owner = System.Windows.Application.Current.MainWindow };
            bool? dialogResult = dialog.ShowDialog();
            // dialogResult is a bool?. Only an explicit true goes on, so false and null both
            // return false.
            if (!(dialogResult == validated && dialogResult != null))
            {
                return false;
            }
            Rational CropRatio = new Rational(dialog.Numerator, dialog.Denominator);
            CropRatio.Simplify();
            // The entered numbers decide the orientation. Setting it here swaps every existing
            // entry before the search, so a matching preset can be found in either orientation.
            this.IsPortrait = dialog.Numerator < dialog.Denominator;

            var foundRatio = this.aspectRatios1.FirstOrDefault(a => a.HasAspect(CropRatio));
            if (foundRatio == null)
            {
                var uarp = new UserCropRatio(CropRatio);
                UserCropRatios.Add(uarp);
                // Keeps at most six user ratios and drops the oldest. With six stored, adding a
                // seventh leaves the list at 8 + 6 + 1 = 15 entries, so index 15 - 1 - 6 = 8 is
                // the oldest user entry. The new entry then goes just before the custom entry.
                if (UserCropRatios.Count > max)
                {
                    UserCropRatios.RemoveAt(0);
                    this.aspectRatios1.RemoveAt(this.aspectRatios1.Count - 1 - max);
                }
                foundRatio = new AspectRatioViewModel(uarp, this);
                this.aspectRatios1.Insert(this.aspectRatios1.Count - 1, foundRatio);
            }

            bool preserveAspect = false;
            // Unlike the setter, this fits the current crop rectangle, not the full image, to the
            // new ratio, then validates it at the current angle.
            this.CropRect = this.cropHelper.ValidateInputCropRect(this.CropRect.Constrain(foundRatio.Model.Constrain(CropRect.Size, preserveAspect), preserveAspect), this.Angle, true);
            this.Constrained = true;
            // The selection is queued on the dispatcher and written to the field directly. The
            // setter's refit and custom-entry handling therefore do not run again.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                delegate()
                {
                    this.selectedCropRatio = foundRatio;
                    this.RaisePropertyChanged("SelectedCropRatio");
                });



            return true;
        }
        public AspectRatioViewModel SelectedCropRatio
        {
            get
            {
                return this.selectedCropRatio;
            }
            // Three cases. The custom entry opens the dialog. A fixed ratio refits the crop to the
            // whole image. Unconstrained only clears the constraint and leaves the rectangle
            // alone.
            set
            {
                var oldvalue = this.selectedCropRatio;
                if (SetAndRaisePropertyChanged(ref this.selectedCropRatio, value, "SelectedCropRatio") == false)
                {
                    return;
                }
                if (value.IsCustom)
                {
                    // The dialog is opened later on the dispatcher, not inside the setter. If it
                    // is cancelled, the old entry is put back through the field and a change
                    // notification is raised.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        delegate()
                        {
                            bool added = AddMyCrop();
                            if (!added)
                            {
                                this.selectedCropRatio = oldvalue;
                                this.RaisePropertyChanged("SelectedCropRatio");
                            }
                        });
                    return;
                }
                if (!value.IsUnconstrained)
                {
                    bool reference = false;
                    Size size = new System.Windows.Size(this.ActiveViewModel.OriginalPixelWidthWithOrientation, this.ActiveViewModel.OriginalPixelHeightWithOrientation);
                    // SelectedCropRatio already returns value here, so the crop is fitted to the
                    // newly chosen ratio.
                    Size constrainedSize = this.SelectedCropRatio.Model.Constrain(size, reference);
                    double angle = this.cropHelper.Angle;
                    this.cropHelper.CropRect = this.cropHelper.ValidateInputCropRect(new Rect(size).Constrain(constrainedSize, reference), angle, true);
                    this.Angle = this.cropHelper.Angle;
                    this.CropRect = this.cropHelper.CropRect;
                    this.Constrained = true;
                    return;
                }
                this.Constrained = false;
            }
        }
        /// <summary>
        /// Raised after every drag end or click end, whether an action ran or not.
        /// </summary>
        public event EventHandler ActionEnd;
        /// <summary>
        /// In crop or straighten mode, only the press point is recorded, as the start of the
        /// rectangle or line to draw. Otherwise a handle hit starts that action in the helper. A
        /// miss outside all handles starts a rotation. A hit that is not a CropHandle leaves the
        /// handle at None.
        /// </summary>
        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            if (this.IsCropping || this.IsStraightening)
            {
                this.DragStartPosition = this.DragCurrentPosition = pointerPosition;
                return true;
            }
            this.draggingCropHandle = CropHandle.None;
            // The hit test uses the artboard's DPI-aware zoom factor, so the handle hit area
            // depends on the zoom.
            object obj = this.handleHelper.HitTest(pointerPosition, this.cropHelper.CropRect, Matrix.Identity, this.ActiveView.Artboard.DpiAwareZoomFactor);
            if (obj != null && obj is CropHandle)
            {
                this.draggingCropHandle = (CropHandle)obj;
                if (this.draggingCropHandle == CropHandle.MoveCrop)
                {
                    this.cropHelper.BeginAction(CropHandle.MoveCrop, pointerPosition);
                    this.Cursor = OtherCursors.Grabbing;
                }
                else
                {
                    this.cropHelper.BeginAction(this.draggingCropHandle, pointerPosition);
                }
            }
            else if (obj == null)
            {
                this.draggingCropHandle = CropHandle.RotateCrop;
                this.cropHelper.BeginAction(CropHandle.RotateCrop, pointerPosition);
            }
            return base.OnButtonDown(pointerPosition, clickCount);
        }
        /// <summary>
        /// Finishes whatever OnButtonDown started. A drawn rectangle becomes the new crop, a drawn
        /// line straightens the image, and any handle action is closed in the helper. The cursor is
        /// then refreshed for the end point.
        /// </summary>
        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            if (this.IsCropping)
            {
                this.IsCropping = false;
                this.cropHelper.Create(this.DragStartPosition.Value, this.DragCurrentPosition.Value);
                this.Angle = this.cropHelper.Angle;
                this.CropRect = this.cropHelper.CropRect;
            }
            else
            {
                if (this.IsStraightening)
                {
                    this.cropHelper.Straighten(this.DragStartPosition.Value, this.DragCurrentPosition.Value);
                    this.Angle = this.cropHelper.Angle;
                    this.CropRect = this.cropHelper.CropRect;
                    this.IsStraightening = false;
                }
                else
                {
                    this.cropHelper.EndAction();
                }
            }
            EventHandler handler = this.ActionEnd;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            this.Cursor = this.GetCursor(dragEndPosition);
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }
        /// <summary>
        /// A click without a drag leaves crop or straighten mode without changing geometry.
        /// Otherwise it closes the helper action begun at button-down. The null check covers clicks
        /// before OnAttach created the helper.
        /// </summary>
        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            if (this.IsCropping)
            {
                this.IsCropping = false;
            }
            else
            {
                if (this.IsStraightening)
                {
                    this.IsStraightening = false;
                }
                else
                {
                    if (this.cropHelper != null)
                    {
                        this.cropHelper.EndAction();
                    }
                }
            }
            EventHandler handler = this.ActionEnd;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            this.Cursor = this.GetCursor(pointerPosition);
            return base.OnClickEnd(pointerPosition, clickCount);
        }
        /// <summary>
        /// Returning true marks the drag as handled. In crop or straighten mode only the drag
        /// points are stored, for the adorner to draw. Otherwise the helper moves, rotates or
        /// resizes, and the result is copied back.
        /// </summary>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            if (this.IsCropping || this.IsStraightening)
            {
                // A constrained new crop keeps the current crop's aspect. For a drag of (-300,
                // 100), the direction is (-1, 1) and the extent (300, 100). The extent is fitted
                // to the aspect, and the signs are put back so the rectangle grows toward the
                // pointer.
                if (this.IsCropping && this.cropHelper.Constrained)
                {
                    double aspect = this.cropHelper.CropRect.Aspect();
                    Vector drag = dragCurrentPosition - dragStartPosition;
                    Vector direction = new Vector((drag.X < 0) ? -1 : 1, (drag.Y < 0) ? -1 : 1);
                    Vector extent = new Vector(Math.Abs(drag.X), Math.Abs(drag.Y));
                    var constrained = new Size(extent.X, extent.Y).Constrain(aspect, true, false);
                    dragCurrentPosition.X = dragStartPosition.X + direction.X * constrained.Width;
                    dragCurrentPosition.Y = dragStartPosition.Y + direction.Y * constrained.Height;
                }
                this.DragStartPosition = new Point?(dragStartPosition);
                this.DragCurrentPosition = new Point?(dragCurrentPosition);
                return true;
            }
            if (this.draggingCropHandle == CropHandle.MoveCrop)
            {
                this.cropHelper.Move(dragStartPosition, dragCurrentPosition);
                this.CropRect = this.cropHelper.CropRect;
                return true;
            }
            if (this.draggingCropHandle == CropHandle.RotateCrop)
            {
                this.cropHelper.Rotate(dragStartPosition, dragCurrentPosition);
                // While the helper is in an action, the Angle setter does not start a second
                // rotation. Here it only stores and announces the value.
                this.Angle = this.cropHelper.Angle;
                this.CropRect = this.cropHelper.CropRect;
                return true;
            }
            // Every other handle, including None, is passed to Resize.
            this.cropHelper.Resize(this.draggingCropHandle, dragStartPosition, dragCurrentPosition);
            this.Angle = this.cropHelper.Angle;
            this.CropRect = this.cropHelper.CropRect;
            return true;
        }
        /// <summary>
        /// Enter switches the active tool to the first DummyTool, which moves away from the crop
        /// tool. First throws if no DummyTool is registered.
        /// </summary>
        protected override bool OnKey(Key key, bool isDown)
        {
            if (key == Key.Enter)
            {
                this.ActiveViewModel.DesignerContext.ToolManager.ActiveTool = this.ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<DummyTool>().First();
            }
            return base.OnKey(key, isDown);
        }
        protected override bool OnHoverExit()
        {
            this.Cursor = null;
            return base.OnHoverExit();
        }
        /// <summary>
        /// Straighten mode always shows the level cursor. Without a helper, view or artboard the
        /// arrow is shown. A miss shows a rotation cursor aimed along the vector from the crop
        /// center to the pointer. A handle shows a size cursor along that handle's outward vector.
        /// </summary>
        public Cursor GetCursor(Point pointerPosition)
        {
            if (this.IsStraightening)
            {
                return OtherCursors.Level;
            }
            if (this.handleHelper == null || this.cropHelper == null || this.ActiveView == null || this.ActiveView.Artboard == null)
            {
                return System.Windows.Input.Cursors.Arrow;
            }
            object obj = this.handleHelper.HitTest(pointerPosition, this.cropHelper.CropRect, Matrix.Identity, this.ActiveView.Artboard.DpiAwareZoomFactor);
            if (obj == null || !(obj is CropHandle))
            {
                return OtherCursors.GetRotation(pointerPosition - this.cropHelper.CropRect.Center());
            }
            Cursor result;
            switch ((CropHandle)obj)
            {
                case CropHandle.TopRight:
                    result = OtherCursors.GetSize(new Vector(1, -1));
                    break;
                case CropHandle.BottomRight:
                    result = OtherCursors.GetSize(new Vector(1, 1));
                    break;
                case CropHandle.BottomLeft:
                    result = OtherCursors.GetSize(new Vector(-1, 1));
                    break;
                case CropHandle.TopLeft:
                    result = OtherCursors.GetSize(new Vector(-1, -1));
                    break;
                case CropHandle.Top:
                    result = OtherCursors.GetSize(new Vector(0, -1));
                    break;
                case CropHandle.Bottom:
                    result = OtherCursors.GetSize(new Vector(0, 1));
                    break;
                case CropHandle.Left:
                    result = OtherCursors.GetSize(new Vector(-1, 0));
                    break;
                case CropHandle.Right:
                    result = OtherCursors.GetSize(new Vector(1, 0));
                    break;
                case CropHandle.MoveCrop:
                    result = OtherCursors.Grab;
                    break;
                // None and RotateCrop have no cursor of their own, so null is returned.
                default:
                    result = null;
                    break;
            }
            return result;
        }
        protected override bool OnHover(Point pointerPosition)
        {
            this.Cursor = this.GetCursor(pointerPosition);
            return true;
        }
        public string AspectHeader
        {
            get
            {
                return this.aspectHeader;
            }
            // The manual equality check means OnAspectHeaderChanged runs only for a real change.
            // Derived classes can override it, but they must still raise the notification.
            set
            {
                if (this.aspectHeader == value)
                {
                    return;
                }
                string oldValue = this.aspectHeader;
                this.aspectHeader = value;
                this.OnAspectHeaderChanged(oldValue, value);
            }
        }
        protected virtual void OnAspectHeaderChanged(string oldValue, string newValue)
        {
            this.RaisePropertyChanged("AspectHeader");
        }
        public Rect CropRect
        {
            get
            {
                return this.cropRect;
            }
            // A value is pushed into the helper only when it differs. Copying the helper's own
            // rectangle back therefore changes nothing more.
            set
            {
                if (this.SetAndRaisePropertyChanged(ref this.cropRect, value, "CropRect") == false)
                {
                    return;
                }
                this.cropHelper.CropRect = this.CropRect;
            }
        }
        public double Angle
        {
            get
            {
                return this.angle;
            }
            // Three paths. During a slider drag the helper rotates inside the open action. While
            // another action runs, the value is only stored. Otherwise one rotation is wrapped in
            // its own begin and end action with a dummy point.
            set
            {
                if (this.SetAndRaisePropertyChanged(ref this.angle, value, "Angle") == false)
                {
                    return;
                }
                if (this.IsAngleDragging)
                {
                    this.cropHelper.Rotate(value);
                    return;
                }
                if (this.cropHelper.IsInAction)
                {
                    return;
                }
                this.cropHelper.BeginAction(CropHandle.RotateCrop, default(Point));
                this.cropHelper.Rotate(value);
                this.cropHelper.EndAction();
            }
        }
        public bool IsAngleDragging
        {
            get
            {
                return this.isAngleDragging;
            }
            // Opening and closing the helper action with the flag lets a whole slider drag count
            // as one rotation. Each Angle change inside it calls Rotate directly.
            set
            {
                if (this.isAngleDragging == value)
                {
                    return;
                }
                this.isAngleDragging = value;
                this.RaisePropertyChanged("IsAngleDragging");
                if (value)
                {
                    this.cropHelper.BeginAction(CropHandle.RotateCrop, default(Point));
                    return;
                }
                this.cropHelper.EndAction();
            }
        }
        /// <summary>
        /// Has no field of its own. The value lives in the helper, so the resize logic reads the
        /// same flag.
        /// </summary>
        public bool Constrained
        {
            get
            {
                return this.cropHelper.Constrained;
            }
            set
            {
                if (this.cropHelper.Constrained == value)
                {
                    return;
                }
                this.cropHelper.Constrained = value;
                this.RaisePropertyChanged("Constrained");
            }
        }
        public bool IsCropping
        {
            get
            {
                return this.isCropping;
            }
            // Crop and straighten modes exclude each other. Entering either one turns the other
            // off and clears both drag points so no old shape is drawn. Leaving a mode keeps the
            // points.
            set
            {
                if (this.isCropping == value)
                {
                    return;
                }
                this.isCropping = value;
                this.RaisePropertyChanged("IsCropping");
                if (!value)
                {
                    return;
                }
                this.IsStraightening = false;
                this.DragCurrentPosition = (this.DragStartPosition = null);
            }
        }
        public bool IsStraightening
        {
            get
            {
                return this.isStraightening;
            }
            set
            {
                if (this.isStraightening == value)
                {
                    return;
                }
                this.isStraightening = value;
                this.RaisePropertyChanged("IsStraightening");
                if (!value)
                {
                    return;
                }
                this.IsCropping = false;
                this.DragCurrentPosition = (this.DragStartPosition = null);
            }
        }
        public Point? DragStartPosition
        {
            get
            {
                return this.dragStartPosition;
            }
            // A change notification is raised only when the value goes between null and non-null,
            // or both are set and the points differ.
            set
            {
                Point? p = this.dragStartPosition;
                Point? p2 = value;
                if ((!(p.HasValue == p2.HasValue) || (p.HasValue && p.GetValueOrDefault() != p2.GetValueOrDefault())) == false)
                {
                    return;
                }
                this.dragStartPosition = value;
                this.RaisePropertyChanged("DragStartPosition");
            }
        }
        public Point? DragCurrentPosition
        {
            get
            {
                return this.dragCurrentPosition;
            }
            // Follows the same change rule as DragStartPosition. OnDrag updates this point on
            // every move while a rectangle or line is being drawn.
            set
            {
                Point? p = this.dragCurrentPosition;
                Point? p2 = value;
                if ((!(p.HasValue == p2.HasValue) || (p.HasValue && p.GetValueOrDefault() != p2.GetValueOrDefault())) == false)
                {
                    return;
                }
                this.dragCurrentPosition = value;
                this.RaisePropertyChanged("DragCurrentPosition");
            }
        }
    }
}
