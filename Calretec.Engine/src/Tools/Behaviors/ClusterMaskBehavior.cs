/*
 * Provides the on-canvas tool for circular cluster masks. Each mask has a center and a radius
 * (Lambda), is placed by pressing inside the image and dragging out the radius, and can then be
 * selected, moved, resized or deleted. The behavior keeps an observable list of view-model
 * wrappers in step with the settings' model list, and two flags stop each collection handler from
 * echoing a change back to the other. After attach, after each drag and after a delete, it
 * rebuilds an 8-bit mask bitmap from the cropped source image and the masks' centers, radii and
 * the source colors sampled at those centers.
 */
using Calretec.Engine.Models;
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Tools.Behaviors
{
    public class ClusterMaskBehavior : FilterBehavior
    {
        /// <summary>
        /// GetAction picks the pointer action at button down and the drag carries it through. None
        /// is also the idle state set after a drag or click ends.
        /// </summary>
        public enum Action { None, Move, Resize, Create, Select }

        double _opacity = 1.0;
        /// <summary>
        /// Center and radius of the pressed mask at button down. Drags compute new values from this
        /// baseline plus the total drag, rather than adding up per-step deltas.
        /// </summary>
        Point _activeMaskCenter;
        double _activelambda;
        /// <summary>
        /// _settingMask is raised while this behavior pushes changes into the settings' mask list,
        /// so ClusterMask_CollectionChanged ignores them. _applyingMasks is raised while settings
        /// changes are mirrored into Masks, so Signature_CollectionChanged does not write them
        /// back.
        /// </summary>
        bool _settingMask;
        bool _applyingMasks;
        public ClusterMaskBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            // Delete and New are enabled only while a mask is selected. Reset forwards both
            // execution and enablement to the cluster-mask settings' own command.
            DeleteCommand = new Calretec.Controls.Commands.RelayCommandOld(a => DeleteMask(), a => CanDeleteMask());
            ResetCommand = new Calretec.Controls.Commands.RelayCommandOld(a => ActiveViewModel.Settings.ClusterMask.ResetCommand.Execute(a), a => ActiveViewModel.Settings.ClusterMask.ResetCommand.CanExecute(a));
            NewCommand = new Calretec.Controls.Commands.RelayCommandOld(a => NewMask(), a => CanNewMask());
        }

        void NewMask()
        {
            // New only clears the selection. Creation itself happens on the next press inside the
            // image.
            SelectedItem = null;
        }

        bool CanNewMask()
        {
            return SelectedItem != null;
        }

        bool CanDeleteMask()
        {
            return SelectedItem != null;
        }

        void DeleteMask()
        {
            // While the flag is up, Signature_CollectionChanged handles the removal. It clears the
            // selection because the removed item is in OldItems, then removes the model from the
            // settings without ClusterMask_CollectionChanged reacting. The bitmap is rebuilt here
            // because neither collection handler redraws it.
            _settingMask = true;
            Masks.Remove(SelectedItem);
            _settingMask = false;
            SelectedItem = null;
            ApplyMasks();
        }

        public Calretec.Controls.Commands.RelayCommandOld DeleteCommand { get; private set; }
        public Calretec.Controls.Commands.RelayCommandOld ResetCommand { get; private set; }
        public Calretec.Controls.Commands.RelayCommandOld NewCommand { get; private set; }

        WriteableBitmap _maskBitmap;
        public WriteableBitmap MaskBitmap
        {
            get { return _maskBitmap; }
            set { SetAndRaisePropertyChanged(ref _maskBitmap, value); }
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            SelectedItem = null;
            HoverItem = null;
            // Wrappers are built from the existing settings masks before either handler is hooked
            // up, so this initial fill is not written back into the settings.
            Masks = new ObservableCollection<ClusterMaskInfoViewModel>();
            foreach (ClusterMaskInfo mask in ActiveViewModel.Settings.ClusterMask.Masks)
            {
                Masks.Add(new ClusterMaskInfoViewModel(this, mask));
            }
            Masks.CollectionChanged += Signature_CollectionChanged;
            ActiveViewModel.Settings.ClusterMask.Masks.CollectionChanged += ClusterMask_CollectionChanged;

            ActiveView.IsClusterMaskAdornerVisible = true;
            // Palette entry i is black with alpha 255 − i, so index 0 is opaque black and 255 is
            // fully transparent. Index 200, for example, gives alpha 55.
            Color[] colors = new Color[256];
            for (int i = 0; i < 256; i++)
            {
                colors[i] = Color.FromArgb((byte)(255 - i), 0, 0, 0);
            }

            BitmapSource originalImage = ActiveViewModel.RenderingEngine.OriginalCropImage;
            // Without a cropped source image no mask bitmap is created. ApplyMasks then returns at
            // its guard on every call.
            if (originalImage == null) return;
            MaskBitmap = new WriteableBitmap(originalImage.PixelWidth, originalImage.PixelHeight, 96, 96, PixelFormats.Gray8, new BitmapPalette(colors));
            ApplyMasks();
        }

        void ApplyMasks()
        {
            // The bitmap is null before attach finds a source image and after detach, so both
            // checks guard every caller.
            if (MaskBitmap == null || ActiveViewModel.RenderingEngine.OriginalCropImage == null) return;
            // The crop image is converted from dng_space_ProPhotoGamma1 to dng_space_sRGB as four
            // floats per pixel. The sampled colors and the mask routine below both work on these
            // converted values.
            ColorSpaceConvertedBitmap convertedBitmap = new ColorSpaceConvertedBitmap(ActiveViewModel.RenderingEngine.OriginalCropImage, dng_space_ProPhotoGamma1.Instance, dng_space_sRGB.Instance, PixelFormats.Rgba128Float);
            IppImage ippImage = new IppImage(convertedBitmap, new Int32Rect(0, 0, convertedBitmap.PixelWidth, convertedBitmap.PixelHeight), 0, IppFormat.Float4, true);

            // Mask centers and radii are in view coordinates, and CropScale takes them to
            // crop-image pixels. With scale 0.5, a center at (100, 50) becomes (50, 25) and a
            // radius of 40 becomes 20.
            float scale = (float)ActiveViewModel.RenderingEngine.CropScale;
            int count = Masks.Count;
            float2[] centers = new float2[count];
            float3[] maskColors = new float3[count];
            float[] lambdas = new float[count];
            for (int i = 0; i < count; i++)
            {
                Point center = Masks[i].Center;
                centers[i] = new float2((float)center.X * scale, (float)center.Y * scale);
                lambdas[i] = (float)Masks[i].Lambda * scale;
                // Each mask's reference color is the converted pixel at its scaled center, keeping
                // the first three channels.
                float[] pixel = ippImage.GetPixel(centers[i].X, centers[i].Y);
                maskColors[i] = new float3(pixel[0], pixel[1], pixel[2]);
            }

            // The native routine writes straight into the back buffer, so it has to run between
            // Lock and Unlock. The full bounds are marked dirty so the whole bitmap is redrawn.
            MaskBitmap.Lock();
            Imaging.SSE.CreateMask_32f8u_C3C1R(ippImage, ippImage.Stride, MaskBitmap.BackBuffer, MaskBitmap.BackBufferStride, ippImage.Bounds, centers, maskColors, lambdas, count);
            MaskBitmap.AddDirtyRect(MaskBitmap.Bounds());
            MaskBitmap.Unlock();

            // The adorner may not exist yet, so the call is null-conditional.
            ActiveView.ClusterMaskAdorner?.InvalidateVisual();
        }

        /// <summary>
        /// Mirrors edits made directly to the settings' mask list into Masks. New models are
        /// wrapped at the same index and each one becomes the selection. When a selected mask is
        /// removed, the selection passes to the last remaining wrapper, or to null.
        /// </summary>
        void ClusterMask_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_settingMask) return;
            _applyingMasks = true;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int insertIndex = e.NewStartingIndex;
                    foreach (ClusterMaskInfo newItem in e.NewItems)
                    {
                        ClusterMaskInfoViewModel model = new ClusterMaskInfoViewModel(this, newItem);
                        Masks.Insert(insertIndex++, model);
                        SelectedItem = model;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ClusterMaskInfo oldItem in e.OldItems)
                    {
                        // First throws if no wrapper holds the removed model, so this relies on
                        // the two lists staying in step.
                        ClusterMaskInfoViewModel model = Masks.First(a => a.Model == oldItem);
                        Masks.Remove(model);
                        if (SelectedItem == model)
                        {
                            SelectedItem = Masks.LastOrDefault();
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    while (Masks.Count > 0) Masks.RemoveAt(Masks.Count - 1);
                    SelectedItem = null;
                    break;
            }
            _applyingMasks = false;
        }

        /// <summary>
        /// Pushes edits to Masks into the settings' model list. The selection check runs before the
        /// _applyingMasks return, so a removed selection is cleared whichever side started the
        /// change.
        /// </summary>
        void Signature_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((e.OldItems?.Contains(SelectedItem) == true)) SelectedItem = null;
            if (_applyingMasks) return;
            _settingMask = true;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int insertIndex = e.NewStartingIndex;
                    foreach (ClusterMaskInfoViewModel newItem in e.NewItems)
                    {
                        // Inserting at the same starting index keeps both lists in the same order.
                        // Each added mask becomes the selection.
                        ActiveViewModel.Settings.ClusterMask.Masks.Insert(insertIndex++, newItem.Model);
                        SelectedItem = newItem;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ClusterMaskInfoViewModel oldItem in e.OldItems)
                    {
                        ActiveViewModel.Settings.ClusterMask.Masks.Remove(oldItem.Model);
                        if (SelectedItem == oldItem)
                        {
                            SelectedItem = Masks.LastOrDefault();
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ActiveViewModel.Settings.ClusterMask.Masks.Clear();
                    SelectedItem = null;
                    break;
            }
            _settingMask = false;
        }

        protected override void OnDetach()
        {
            // Unhooks both collection handlers and drops the bitmap and the wrappers. The
            // settings' masks themselves are left untouched.
            base.OnDetach();
            MaskBitmap = null;
            ActiveView.IsClusterMaskAdornerVisible = false;
            Masks.CollectionChanged -= Signature_CollectionChanged;
            ActiveViewModel.Settings.ClusterMask.Masks.CollectionChanged -= ClusterMask_CollectionChanged;
            Masks = null;
        }

        ObservableCollection<ClusterMaskInfoViewModel> _masks;
        public ObservableCollection<ClusterMaskInfoViewModel> Masks
        {
            get { return _masks; }
            set
            {
                if (_masks == value) return;
                _masks = value;
                RaisePropertyChanged("Masks");
            }
        }

        ClusterMaskInfoViewModel _hoverItem;
        public ClusterMaskInfoViewModel HoverItem
        {
            get { return _hoverItem; }
            set
            {
                if (_hoverItem == value) return;
                _hoverItem = value;
                RaisePropertyChanged("HoverItem");
            }
        }

        Action _curentAction;

        public Action CurrentAction
        {
            get { return _curentAction; }
            set
            {
                if (_curentAction == value) return;
                _curentAction = value;
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }



        /// <summary>
        /// Checks in priority order: the selected mask's center (Move), its rim (Resize), any other
        /// mask's center (Select), then any point inside the image (Create), otherwise None. The
        /// out parameter is the mask involved, or null for Create and None.
        /// </summary>
        Action GetAction(Point p, out ClusterMaskInfoViewModel signatureInfo)
        {
            // The hit tolerance is 9 screen pixels in image units, for example 4.5 at zoom 2.
            double hitDistance = 9.0 / ActiveView.ZoomFactor;
            if(SelectedItem != null && SelectedItem is ClusterMaskInfoViewModel selectedMaskInfo)
            {
                if (PointExtensions.Distance(p, selectedMaskInfo.Center) < hitDistance)
                {
                    signatureInfo = selectedMaskInfo;
                    return Action.Move;
                }
                // GetRelativeDistance is 1 exactly on the circle, so this accepts points within 5%
                // of the radius. With radius 40, distances strictly between 38 and 42 resize. With
                // a zero radius the ratio is infinite or NaN and this test fails.
                if (Math.Abs(selectedMaskInfo.GetRelativeDistance(p)-1) < 0.05)
                {
                    signatureInfo = selectedMaskInfo;
                    return Action.Resize;
                }
            }
            foreach (ClusterMaskInfoViewModel item in Masks)
            {
                if (item != SelectedItem && PointExtensions.Distance(p, item.Center) < hitDistance)
                {
                    signatureInfo = item;
                    return Action.Select;
                }
            }

            signatureInfo = null;
            if (new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(p))
            {
                return Action.Create;
            }
            return Action.None;
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            this.CurrentAction = GetAction(pointerPosition, out ClusterMaskInfoViewModel maskInfo);
            if (this.CurrentAction == Action.Create)
            {
                // The new mask takes this tool's current opacity and adjustment values and starts
                // with a zero radius, which the following drag sets.
                ClusterMaskInfo info = new ClusterMaskInfo(PointToNormalizedPoint(pointerPosition), Opacity);

                info.Exposure = Exposure;
                info.Temperature = Temperature;
                info.Saturation = Saturation;
                info.Contrast = Contrast;
                info.Brightness = Brightness;
                info.Vibrance = Vibrance;
                info.Clarity = Clarity;
                info.Sharpness = Sharpness;

                info.Lambda = 0;
                info.InvertMask = InvertMask;

                maskInfo = new ClusterMaskInfoViewModel(this, info);
                _settingMask = true;
                // The change group is opened before the mask is added, so the addition belongs to
                // it. Adding to Masks also selects the new wrapper through
                // Signature_CollectionChanged.
                ActiveViewModel.BeginSettingsChanges("Cluster Mask");
                Masks.Add(maskInfo);
                _settingMask = false;
            }
            else if (this.CurrentAction == Action.Select)
            {
                SelectedItem = maskInfo;
            }
            if(maskInfo != null)
            {
                // Whatever mask the press involved becomes the baseline that OnDrag works from.
                _activeMaskCenter = maskInfo.Center;
                _activelambda = maskInfo.Lambda;
            }
            IsHoverClusterMaskInfo = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }

        protected override bool OnKey(Key key, bool isDown)
        {            
            // Delete is always reported as handled, even with nothing selected, so the key never
            // reaches the base behavior.
            if (key == Key.Delete)
            {
                if (CanDeleteMask())
                    DeleteMask();
                return true;
            }
            return base.OnKey(key, isDown);
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            PointerPosition = dragCurrentPosition;
            Vector move = dragCurrentPosition - dragStartPosition;
            if (SelectedItem != null)
            {
                if (CurrentAction == Action.Create)
                {
                    // While creating, the radius is the drag length from the press point. A drag
                    // of (30, 40) gives 50.
                    SelectedItem.Lambda = Math.Sqrt(move.X * move.X + move.Y * move.Y);
                    return true;
                }
                if (CurrentAction == Action.Move)
                {
                    // Moving adds the total drag vector to the center recorded at button down.
                    SelectedItem.Center = _activeMaskCenter + move;
                    return true;
                }
                if (CurrentAction == Action.Resize)
                {
                    // Resizing scales the start radius by how much the pointer's distance from the
                    // center has changed. A press 40 from the center dragged out to 60 gives scale
                    // 1.5, so radius 40 becomes 60. A scale at or below 0.001 leaves the radius as
                    // it is.
                    double d = dragStartPosition.Distance(_activeMaskCenter);
                    double scale = dragCurrentPosition.Distance(_activeMaskCenter) / d;
                    if (scale > 0.001)
                        SelectedItem.Lambda = Math.Abs(_activelambda * scale);
                    return true;
                }
            }
            // Drags with no selection, or with action Select or None, go to the base behavior.
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;
            // For a newly created mask, the first argument to EndSettingsChanges is true only if
            // its radius grew above 0.001. Other drags close any open group with true. The bitmap
            // is rebuilt once here rather than on every drag step.
            if (CurrentAction == Action.Create)
            {
                if (SelectedItem.Lambda > 0.001)
                {
                    ActiveViewModel.EndSettingsChanges(true, true);
                }
                else
                {
                    ActiveViewModel.EndSettingsChanges(false, true);
                }
            }
            else if (ActiveViewModel.IsInSettingsChanges)
            {
                ActiveViewModel.EndSettingsChanges(true, true);
            }

            ApplyMasks();
            this.CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;            
            // A press released without dragging closes the change group with false as its first
            // argument, whatever the action was.
            ActiveViewModel.EndSettingsChanges(false, true);
            this.CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        protected override bool OnHover(Point pointerPosition)
        {
            PointerPosition = pointerPosition;
            // Hovering only tracks which mask is under the pointer. The returned action is not
            // used here.
            Action action = GetAction(pointerPosition, out ClusterMaskInfoViewModel signatureInfo);
            HoverItem = signatureInfo;
            IsHoverClusterMaskInfo = signatureInfo != null;
            return true;
        }

        protected override bool OnHoverExit()
        {
            HoverItem = null;
            Cursor = null;
            IsHoverClusterMaskInfo = false;
            return base.OnHoverExit();
        }

        bool _isHoverClusterMaskInfo = false;
        public bool IsHoverClusterMaskInfo
        {
            get
            {
                return _isHoverClusterMaskInfo;
            }
            set
            {
                if (_isHoverClusterMaskInfo == value) return;
                _isHoverClusterMaskInfo = value;
                RaisePropertyChanged(nameof(IsHoverClusterMaskInfo));
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity == value) return;                
                _opacity = value;
                RaisePropertyChanged(nameof(Opacity));
                // The value is kept even with no selection, and OnButtonDown gives it to the next
                // created mask. When a mask is selected, it is also pushed into that mask.
                if (SelectedItem == null) return;

                SelectedItem.Opacity = value;
            }
        }

        double _sigmaColor;
        public double SigmaColor
        {
            get
            {
                return _sigmaColor;
            }
            set
            {
                if (_sigmaColor == value) return;
                
                _sigmaColor = value;
                RaisePropertyChanged(nameof(SigmaColor));
                // As with Opacity, the value is kept locally and also pushed into the selected
                // mask when there is one.
                if (SelectedItem == null) return;
                SelectedItem.SigmaColor = value;
            }
        }

        public new ClusterMaskInfoViewModel SelectedItem
        {
            // Hides the base selection behind a typed view. A selected item of any other type
            // reads as null.
            get { return base.SelectedItem as ClusterMaskInfoViewModel; }
            set { base.SelectedItem = value; }
        }

        protected override void CopyParameters()
        {
            // SelectedItem is dereferenced here, so this needs a selection.
            base.CopyParameters();
            SigmaColor = SelectedItem.SigmaColor;
            Opacity = SelectedItem.Opacity;
        }
    }
}
