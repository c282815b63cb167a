/*
 * Edits one photo: it drives a rendering engine with a Settings tree of adjustment groups, records
 * each edit as an undo unit, and renders preset icons, previews and exports. The constructor
 * builds Settings, registers the engine's routed commands and starts the engine loading; the
 * engine reports back through the weak events handled in ReceiveWeakEvent, and IsReady there
 * starts the first render. Every settings change passes through Settings_PropertyChanged or
 * Settings_CollectionChanged, which add undo units to a document transaction and restart a 50 ms
 * throttle timer whose tick calls UpdateImageAsync. Each finished render regenerates the preset
 * icons. BeginSettingsChanges and EndSettingsChanges must come in pairs, because a counter shared
 * by both decides which call opens and which commits the single transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using Calretec.Controls.Commands;
using Calretec.Core;
using Calretec.Core.MVVM;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface.ViewModels;
using Calretec.Documents;
using Calretec.Documents.Commands;
using Calretec.Engine.Controls;
using Calretec.Engine.Converters;
using Calretec.Engine.Models;
using Calretec.Engine.Models.UndoUnits;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Crop;
using Calretec.Imaging.Helpers;
using Calretec.Threading;

namespace Calretec.Engine.ViewModels
{
    public partial class EngineViewModel : SceneViewModel, IWeakEventListener
    {
		public const int TileOverlap = 1;
		public const int TileSize = 512;

        /// <summary>
        /// Set by SetModifiedSinceLastExport on every settings change and clipping toggle, and
        /// cleared by ExportToFile only when it rendered the open image rather than a separately
        /// loaded one.
        /// </summary>
        private bool _modifiedSinceLastExport;

        #region Fields

        /// <summary>
        /// Keyed by routed command name and filled by RegisterCommand; Dictionary.Add throws on a
        /// repeated key, so a name that appears in two of the command lists makes the constructor
        /// throw.
        /// </summary>
        private readonly Dictionary<string, SceneCommand> _commands = new Dictionary<string, SceneCommand>();

        private ICommandService _commandService;

        private TaskScheduler _backgroundScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
        private TaskScheduler _exportScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
        
        private CancellationTokenSource _backgroundCancellationTokenSource = new CancellationTokenSource();
        private CancellationTokenSource _exportCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Restarted on every change, so a burst of edits leads to a single UpdateImageAsync 50 ms
        /// after the last edit; the tick handler switches it off again.
        /// </summary>
        private readonly DispatcherTimer _settingsThrottleTimer;
        private RelayCommand<string> _createPresetCommand;
        private RelayCommand<string> _updatePresetCommand;
        private RelayCommand<string> _showPresetsCommand;
        private Preset _selectedPreset;
        /// <summary>
        /// True only while the SelectedPreset setter applies a preset; SerializeSettingsToFile
        /// checks it, so the change events caused by the preset itself do not clear SelectedPreset
        /// back to null.
        /// </summary>
        private bool _isSettingPreset;
        private RenderingEngine _renderingEngine;
        private Thickness _padding;
        private bool _isLoaded;
        private readonly object _loadedLock = new object();
        private MultiScaleBitmap _multiScaleBitmap;
        private RelayCommand<string> _exportCommand;
        private string _timings;
        /// <summary>
        /// _isSettingsChanging, _settingsChangesCount and _currentTransaction belong together: the
        /// counter tracks how deeply BeginSettingsChanges calls are nested, and the transaction
        /// exists only while the counter is above zero.
        /// </summary>
        private bool _isSettingsChanging;
        private int _settingsChangesCount;
        private ISceneEditTransaction _currentTransaction;
        private bool _isExporting;
        private bool _isSharing;
        private bool _isUpdateThumbsEnabled = true;
        private BitmapSource _thumbnail;
        /// <summary>
        /// The source image size until the first render arrives; after that the MultiScaleBitmap
        /// setter writes the rendered size here, which includes any frame. The NoPadding pair holds
        /// the size without the frame.
        /// </summary>
        private int _pixelWidthInternal;
        private int _pixelHeightInternal;
        private int _pixelWidthInternalNoPadding;
        private int _pixelHeightInternalNoPadding;
        private ShaderEffect _shaderEffect;
        private Calretec.Imaging.Metadata _metadata;
        private Calretec.Imaging.EXIF _exif;
        private EventHandler _sizeChanged;
        private Calretec.Documents.Commands.ICommandTarget _commandTarget;
        /// <summary>
        /// For each file name, the latest ten timings at most; UpdateTransactionInformation drops
        /// the oldest entry before adding the eleventh.
        /// </summary>
        private readonly Dictionary<string, List<long>> _transactionTimings = new Dictionary<string, List<long>>();
        #endregion

        #region Events

        /// <summary>
        /// Static, so subscribers hear from every EngineViewModel; both are raised with null args
        /// around the preset icon refresh in RenderingEngine_RenderCompleted.
        /// </summary>
        public static event EventHandler OnBeforeRefreshPresets;
        public static event EventHandler OnAfterRefreshPresets;

        #endregion

        #region Public Properties

        public ObservableCollection<object> ExportPresets { get; } = new ObservableCollection<object>();
        public RelayCommand<string> CreatePresetCommand
        {
            get { return this._createPresetCommand; }
            set { this.SetAndRaisePropertyChanged(ref this._createPresetCommand, value, nameof (CreatePresetCommand)); }
        }
        private void OnCreatePresetCommandExecute(string obj)
        {
            this.CreateNewPreset(obj);
        }
        private bool OnCreatePresetCommandCanExecute(string obj)
        {
            return  true;
        }

        public RelayCommand<string> UpdatePresetCommand
        {
            get { return this._updatePresetCommand; }
            set { this.SetAndRaisePropertyChanged(ref this._updatePresetCommand, value, nameof (UpdatePresetCommand)); }
        }
        private void OnUpdatePresetCommandExecute(string obj)
        {
            this.UpdatePreset(obj);
        }
        private bool OnUpdatePresetCommandCanExecute(string obj)
        {
            return true;
        }
        public RelayCommand<string> ShowPresetsCommand
        {
            get { return this._showPresetsCommand; }
            set { this.SetAndRaisePropertyChanged(ref this._showPresetsCommand, value, nameof (ShowPresetsCommand)); }
        }
        /// <summary>
        /// Gives every preset that has no icon yet a rendered icon, then shows the gallery;
        /// choosing a preset there sets SelectedPreset, which applies it. The settings are
        /// serialized once, and each preset deserializes its own fresh copy, so no preset sees the
        /// changes another one made.
        /// </summary>
        private void OnShowPresetsCommandExecute(string obj)
        {
            string serializedSettingsToShow = JsonConvert.SerializeObject(this.Settings);

            double renderScaleToShow = 1.0;
            BitmapSource renderImageToShow = this.RenderingEngine.ImagePyramid.FirstOrDefault<BitmapSource>(source =>
            {
                double width = source.PixelWidth;
                double height = source.PixelHeight;
                // Chooses the first pyramid level whose diagonal, raised by 15 %, reaches the
                // gallery size. For example, a 300x400 level has a diagonal of 500; 500 * 1.15 =
                // 575, so this level is taken if GalleryThumbnailPreferedDiagonal is 575 or less.
                return Math.Round(Math.Sqrt(width * width + height * height)) * 1.15 >= GallerySettings.GalleryThumbnailPreferedDiagonal;
            });
            // When no level is large enough, the first level is used and the scale stays at 1.0;
            // otherwise the scale belongs to the chosen level's index.
            if (renderImageToShow == null)
                renderImageToShow = this.RenderingEngine.ImagePyramid.First<BitmapSource>();
            else
                renderScaleToShow = MultiScaleBitmap.ScaleAtLevel(this.RenderingEngine.ImagePyramid.IndexOf(renderImageToShow));

            // Null entries and presets that already have an icon are skipped, so this pass renders
            // only the missing icons.
            this.PresetManager.Groups.SelectMany(g => g.Presets).ToList()
                .ForEach(p =>
                {
                    if (p != null &&
                        p.Icon == null)
                    {
                        // A preset whose rendering throws keeps a null Icon and is tried again the
                        // next time the gallery opens.
                        try
                        {
                            Settings settings = JsonConvert.DeserializeObject<Settings>(serializedSettingsToShow);
                            this.OnNewPresetApply(p, settings);
                            var icon = new MemoryBitmap(
                                this.RenderingEngine.CreateRenderChain(
                                    renderImageToShow,
                                    settings,
                                    renderScaleToShow,
                                    ColorContextHelper.sRgbColorContext,
                                    PixelFormats.Bgr32,
                                    true,
                                    false),
                                64,
                                new Int32Size(32, 32));
                            // Freezing makes the bitmap immutable, so it can be shown from the
                            // preset list without being copied.
                            icon.Freeze();
                            p.Icon = icon;
                        }
                        catch (Exception)
                        {
                        }
                    }
                });

            PresetGalleryDialog galleryDialog = new PresetGalleryDialog(this.PresetManager.Groups)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };

            // When the dialog is cancelled or closed, SelectedPreset and the settings stay as they
            // were.
            if (galleryDialog.ShowDialog() != true)
                return;

            this.SelectedPreset = galleryDialog.SelectedPreset;
        }
        private bool OnShowPresetsCommandCanExecute(string obj)
        {
            return true;
        }

        /// <summary>
        /// Setting the same preset again does nothing. Setting null only clears the selection and
        /// leaves the settings alone. Any other preset is applied through SetPreset while
        /// _isSettingPreset holds back the clearing in SerializeSettingsToFile.
        /// </summary>
        public Preset SelectedPreset
        {
            get { return this._selectedPreset; }
            set
            {
                if (this._selectedPreset == value)
                    return;
                this._selectedPreset = value;
                this.RaisePropertyChanged(nameof(SelectedPreset));
                if (value == null)
                    return;

                _isSettingPreset = true;

                this.SetPreset(value);

                _isSettingPreset = false;
            }
        }

        /// <summary>
        /// Applies the preset to the live Settings inside one "Load preset" transaction. The change
        /// events it causes add their undo units to that transaction, so a single undo step reverts
        /// the whole preset.
        /// </summary>
        public void SetPreset(Preset preset)
        {
            this.BeginSettingsChanges("Load preset");
            this.OnNewPresetApply(preset, this.Settings);
            this.EndSettingsChanges();
        }

        /// <summary>
        /// When the engine is swapped, the old engine's listeners and RenderCompleted handler are
        /// removed and IsLoaded falls to false. The new engine gets the same listeners, sets the
        /// pixel size and crop base size from its source image, and starts LoadAsync.
        /// </summary>
        public RenderingEngine RenderingEngine
        {
            get { return this._renderingEngine; }
            set
            {
                RenderingEngine oldEngine = _renderingEngine;
                if (!this.SetAndRaisePropertyChanged(ref this._renderingEngine, value, "RenderingEngine"))
                    return;

                if (oldEngine != null)
                {
                    // These are weak event registrations through PropertyChangedEventManager, so
                    // the engine does not keep this view model alive; ReceiveWeakEvent handles all
                    // four names.
                    PropertyChangedEventManager.RemoveListener(oldEngine, this, nameof(RenderingEngine.IsReady));
                    PropertyChangedEventManager.RemoveListener(oldEngine, this, "RenderedImage");
                    PropertyChangedEventManager.RemoveListener(oldEngine, this, nameof(LoadProgressPercentage));
                    PropertyChangedEventManager.RemoveListener(oldEngine, this, nameof(IsRendering));

                    oldEngine.RenderCompleted -= this.RenderingEngine_RenderCompleted;
                    this.IsLoaded = false;
                }

                if (value == null)
                    return;
                this.RenderingEngine.RenderCompleted += this.RenderingEngine_RenderCompleted;
                PropertyChangedEventManager.AddListener(this.RenderingEngine, this, nameof(RenderingEngine.IsReady));
                PropertyChangedEventManager.AddListener(this.RenderingEngine, this, "RenderedImage");
                PropertyChangedEventManager.AddListener(this.RenderingEngine, this, nameof(LoadProgressPercentage));
                PropertyChangedEventManager.AddListener(this.RenderingEngine, this, nameof(IsRendering));

                // The whole tone-curve cache is dropped for a new image; Settings_PropertyChanged
                // removes single entries by property name when a ToneCurve value changes.
                ToneCurveHelper.ClearCache();
                int pixelWidth = this.RenderingEngine.SourcePixelWidth;
                int pixelHeight = this.RenderingEngine.SourcePixelHeight;

                _pixelWidthInternal = pixelWidth;
                _pixelHeightInternal = pixelHeight;

                // The crop settings take the new source size, so later crop math works in this
                // image's pixels.
                this.Settings.Crop.OriginalWidth = pixelWidth;
                this.Settings.Crop.OriginalHeight = pixelHeight;
                this.RaisePropertyChanged("PixelWidth", "PixelHeight");

                // Load progress is forwarded into LoadProgressPercentage; the handler is attached
                // before loading starts.
                this.RenderingEngine.ProgressPercentageChanged += this.RenderingEngine_ProgressPercentageChanged;
                this.RenderingEngine.LoadAsync();

                // An engine not ready after LoadAsync reports loading later through the IsReady
                // weak event.
                if (!this.RenderingEngine.IsReady) return;

                // When the engine is already ready, IsLoaded is set only if Loaded has a
                // subscriber; otherwise it stays as it is.
                if (this.Loaded != null)
                    this.IsLoaded = true;
            }
        }
        /// <summary>
        /// Raised by RenderingEngineReady, the callback given to the engine constructor, with the
        /// engine as sender and its exception list.
        /// </summary>
        public event EventHandler<List<Exception>> Ready;

        /// <summary>
        /// Goes through the whole RenderingEngine setter: the old engine is unhooked, IsLoaded
        /// falls, and the new file begins loading with the current Settings.
        /// </summary>
        public void Reload(string filename, bool clearSettings = false)
        {
            this.RenderingEngine = new RenderingEngineEditorV2(filename, RenderingEngineReady);
        }

        private void RenderingEngineReady(object sender, List<Exception> exceptions)
        {
            EventHandler<List<Exception>> handler = this.Ready;
            handler?.Invoke(sender, exceptions);
        }

        /// <summary>
        /// The sender must be the Preset itself; its file name is passed on to UpdatePreset, which
        /// opens the edit dialog.
        /// </summary>
        private void PresetManager_UpdatePreset(object sender, EventArgs e)
        {
            this.UpdatePreset((sender as Preset).FileName);
        }

        /// <summary>
        /// Static and shared by all instances; while it is true, throttle ticks do not render and
        /// RenderCompleted does not refresh the preset icons.
        /// </summary>
        private static bool _isLoadNotAsync = false;

        public static bool IsLoadNotAsync
        {
            get { return _isLoadNotAsync; }
            set { _isLoadNotAsync = value; }
        }

        /// <summary>
        /// Makes a settings copy through a JSON round trip with the Partial property list, so only
        /// the groups marked for serialization in that list reach the mask and render. The engine
        /// must be a RenderingEngineCutter8. The result is trimmed, frozen and stored as the
        /// engine's ForegroundImage.
        /// </summary>
        public void ComputeForegroundImage()
        {
            var resolver = new DynamicContractResolver(this.GetSettingsProperties(CreatePresetMode.Partial));
            Settings renderingEngineSettings = JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(this.Settings, new JsonSerializerSettings { ContractResolver = resolver }));

            if (this.IsDisposed || this.RenderingEngine == null)
                return;

            RenderingEngineCutter8 renderingEngine8 = this.RenderingEngine as RenderingEngineCutter8;

            SuperGrabCutCache grabCut;

            // A default token, so mask generation cannot be cancelled from here.
            grabCut = renderingEngine8.GenerateMask(renderingEngineSettings, default(CancellationToken));
            BitmapSource renderedImage = null;
            // Under the engine's grab-cut lock, the current bitmap swap and the render chain that
            // reads it happen together. A null mask keeps the previous bitmap. The largest pyramid
            // level is rendered at scale 1.0 in Bgra32.
            lock (renderingEngine8._grabCutCacheLock)
            {
                renderingEngine8._currentBitmap = grabCut ?? renderingEngine8._currentBitmap;
                renderedImage = renderingEngine8.CreateRenderChain(this.RenderingEngine.ImagePyramid.Last(), renderingEngineSettings, 1.0, ColorContextHelper.sRgbColorContext, PixelFormats.Bgra32, false, false);
            }
            
            var bitmapRendering = new IppMemoryBitmap(renderedImage);
            // When Trim returns a bitmap, the untrimmed one is disposed and replaced by it; when
            // it returns null, the full render is kept.
            BitmapSource croppedImage = bitmapRendering.Trim();
            if (croppedImage != null)
            {
                IppMemoryBitmap dispose = bitmapRendering;
                bitmapRendering = new IppMemoryBitmap(croppedImage);
                dispose.Dispose();
            }
            bitmapRendering.Freeze();
            renderingEngine8.ForegroundImage = bitmapRendering;
        }

        public void ComputeBackgroundImage()
        {
            if (this.IsDisposed || this.RenderingEngine == null)
                return;

            // The background file is loaded from BackgroundFullName as a URI. The hard cast below
            // throws InvalidCastException for any engine other than RenderingEngineCutter8.
            var backgroundImage = new IppMemoryBitmap(new BitmapImage(new Uri(this.Settings.PhotoMontage.BackgroundFullName)));
            backgroundImage.Freeze();
            RenderingEngineCutter8 renderingEngine8 = (RenderingEngineCutter8)this.RenderingEngine;

            renderingEngine8.BackgroundImage = backgroundImage;
        }

        /// <summary>
        /// Renders the crop tool's preview from OriginalCropImage at CropScale. Resize,
        /// Normalization, Orientation, LensCorrection and PerspectiveCorrection are left out of the
        /// settings copy; the orientation fields are then copied over one by one, so the preview
        /// still turns and flips like the photo.
        /// </summary>
        public void ComputeCropImage()
        {
            List<PropertyToSerialize> propertiesToSerialize = this.GetSettingsProperties(CreatePresetMode.Partial);
            var resizeProperty = propertiesToSerialize.FirstOrDefault(e => e.PropertyName == "Resize");
            var normalizationProperty = propertiesToSerialize.FirstOrDefault(e => e.PropertyName == "Normalization");
            var orientationProperty = propertiesToSerialize.FirstOrDefault(e => e.PropertyName == "Orientation");
            var lensCorrectionProperty = propertiesToSerialize.FirstOrDefault(e => e.PropertyName == "LensCorrection");
            var perspectiveCorrectionProperty = propertiesToSerialize.FirstOrDefault(e => e.PropertyName == "PerspectiveCorrection");

            if (resizeProperty != null)
                resizeProperty.IsSerialized = false;
            if (normalizationProperty != null)
                normalizationProperty.IsSerialized = false;
            if (orientationProperty != null)
                orientationProperty.IsSerialized = false;
            if (lensCorrectionProperty != null)
                lensCorrectionProperty.IsSerialized = false;
            if (perspectiveCorrectionProperty != null)
                perspectiveCorrectionProperty.IsSerialized = false;

            var resolver = new DynamicContractResolver(propertiesToSerialize);
            Settings renderingEngineSettings = JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(this.Settings, new JsonSerializerSettings { ContractResolver = resolver }));
            
            // Orientation was left out of the serialized copy, so its four values are set here
            // straight from the live settings.
            renderingEngineSettings.Orientation.Rotate = this.Settings.Orientation.Rotate;
            renderingEngineSettings.Orientation.FlipX = this.Settings.Orientation.FlipX;
            renderingEngineSettings.Orientation.IsActive = this.Settings.Orientation.IsActive;
            renderingEngineSettings.Orientation.FlipY = this.Settings.Orientation.FlipY;

            // The check follows the settings copy; a view model disposed in the meantime renders
            // nothing.
            if (this.IsDisposed || this.RenderingEngine == null)
                return;

            this.RenderingEngine.CropImage =
                new MemoryBitmap(
                    this.RenderingEngine.CreateRenderChain(
                                                this.RenderingEngine.OriginalCropImage,
                                                renderingEngineSettings,
                                                this.RenderingEngine.CropScale,
                                                ColorContextHelper.sRgbColorContext,
                                                PixelFormats.Bgr32,
                                                false,
                                                false),
                    16);
        }

        /// <summary>
        /// Renders a 32x32 icon for each preset, from a copy of the given settings with that preset
        /// applied. First it picks one small base image for all of them; a preset that changes the
        /// crop gets its own base image, cut with that preset's crop.
        /// </summary>
        private void OnNewPresetsCreated(Settings settings, List<Preset> presets)
        {
            int index;
            double scale = 1.0;

            BitmapSource cropImage = null;

            string serializedSettings = JsonConvert.SerializeObject(settings);

            if (!IsDisposed)
            {
                // Walks from the last (full-size) level down to smaller ones and stops at the
                // first level whose area, cropped if a crop is set, is under 300 pixels in both
                // width and height. If no level qualifies, cropImage stays null and scale keeps
                // the value of level 0.
                for (index = this.RenderingEngine.ImagePyramid.Count - 1; index >= 0; index--)
                {
                    // Each step below the top level halves the scale. With five levels, index 4
                    // has scale 1, index 3 has 0.5, and index 0 has 0.5^4 = 0.0625.
                    scale = Math.Pow(0.5, this.RenderingEngine.ImagePyramid.Count - 1 - index);
                    int width = this.RenderingEngine.ImagePyramid[index].PixelWidth;
                    int height = this.RenderingEngine.ImagePyramid[index].PixelHeight;
                    Int32Rect cropArea = new Int32Rect(0, 0, width, height);
                    if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
                    {
                        Matrix transform = Matrix.Identity;
                        // The crop rectangle is in relative coordinates; multiplying by the
                        // oriented size and the level scale gives the level's pixels. For example,
                        // X from 0.1 to 0.6 on a 4000-pixel width at scale 0.5 gives 200 to 1200.
                        transform.Scale(RadiusXRelativeToAbsolute * scale, RadiusYRelativeToAbsolute * scale);
                        Point tr = transform.Transform(settings.Crop.CropRect.TopLeft);
                        Point br = transform.Transform(settings.Crop.CropRect.BottomRight);
                        Rect rc = new Rect(tr, br);
                        CropHelper helper = new CropHelper(width, height, settings.Crop.Angle, rc);
                        cropArea = helper.CropRectInTransformedBoundsCoordinates;
                        width = cropArea.Width;
                        height = cropArea.Height;
                    }
                    // Both sides must be under 300: a 280x320 area fails, and the loop moves on to
                    // the next smaller level.
                    if (width < 300 && height < 300)
                    {
                        cropImage = this.RenderingEngine.ImagePyramid[index];
                        // The level is converted to Rgba128Float before it is rotated and cropped,
                        // so both steps work on float pixels.
                        cropImage = new BetterFormatConvertedBitmapTest(cropImage, PixelFormats.Rgba128Float)
                        {
                            CodePath = CodePath.IPP
                        };
                        if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
                        {
                            if (!settings.Crop.Angle.IsZero())
                            {
                                cropImage = new RotatedBitmap2(cropImage, settings.Crop.Angle, default(Int32Rect))
                                {
                                    CodePath = CodePath.IPP
                                };
                            }
                            cropImage = new CroppedBitmapEx(cropImage, cropArea);
                        }
                        cropImage.Freeze();
                        break;
                    }
                }
            }

            if (this.IsDisposed)
                return;

            foreach (Preset preset in presets)
            {
                Settings presetSettings = null;
                try
                {
                    // Every preset starts from the same serialized snapshot, so presets never see
                    // each other's changes.
                    presetSettings = JsonConvert.DeserializeObject<Settings>(serializedSettings);
                }
                catch (Exception e)
                {
                    // Only reports the error; the null presetSettings then makes the next line throw.
                    MessageBox.Show(e.Message);
                }
                this.OnNewPresetApply(preset, presetSettings);
                // When the preset leaves the crop state, rectangle and angle unchanged, the shared
                // base image is reused (else branch). Otherwise a base image matching the preset's
                // own crop is searched for with the same 300-pixel rule.
                if (presetSettings.Crop.IsActive != settings.Crop.IsActive || presetSettings.Crop.CropRect != settings.Crop.CropRect || presetSettings.Crop.Angle != settings.Crop.Angle)
                {
                    if (this.IsDisposed || this.RenderingEngine == null)
                        return;

                    for (index = this.RenderingEngine.ImagePyramid.Count - 1; index >= 0; index--)
                    {
                        double presetScale = Math.Pow(0.5, this.RenderingEngine.ImagePyramid.Count - 1 - index);
                        int width = this.RenderingEngine.ImagePyramid[index].PixelWidth;
                        int height = this.RenderingEngine.ImagePyramid[index].PixelHeight;
                        Int32Rect cropArea = new Int32Rect(0, 0, width, height);
                        if (presetSettings.Crop.IsActive && !presetSettings.Crop.IsIdentity)
                        {
                            Matrix transform = Matrix.Identity;
                            transform.Scale(RadiusXRelativeToAbsolute * presetScale, RadiusYRelativeToAbsolute * presetScale);
                            Rect rc = new Rect(transform.Transform(presetSettings.Crop.CropRect.TopLeft), transform.Transform(presetSettings.Crop.CropRect.BottomRight));
                            CropHelper helper = new CropHelper(width, height, presetSettings.Crop.Angle, rc);
                            cropArea = helper.CropRectInTransformedBoundsCoordinates;
                            int propWidth = cropArea.Width;
                            int propHeight = cropArea.Height;
                            if (propWidth < 300 && propHeight < 300)
                            {
                                BitmapSource presetImage = new BetterFormatConvertedBitmapTest(this.RenderingEngine.ImagePyramid[index],
                                    PixelFormats.Rgba128Float)
                                {
                                    CodePath = CodePath.IPP
                                };
                                if (presetSettings.Crop.IsActive && !presetSettings.Crop.IsIdentity)
                                {
                                    if (!presetSettings.Crop.Angle.IsZero())
                                    {
                                        presetImage = new RotatedBitmap2(presetImage, presetSettings.Crop.Angle, default(Int32Rect))
                                        {
                                            CodePath = CodePath.IPP
                                        };
                                    }
                                    presetImage = new CroppedBitmapEx(presetImage, cropArea);
                                }
                                presetImage.Freeze();
                                // A break here leaves only the level loop; the outer loop moves on
                                // to the next preset.
                                if (this.IsDisposed || this.RenderingEngine == null)
                                    break;

                                var image = new MemoryBitmap(this.RenderingEngine.CreateRenderChain(presetImage, presetSettings, presetScale, ColorContextHelper.sRgbColorContext, PixelFormats.Bgr32, true, false), 64, new Int32Size(32, 32));
                                image.Freeze();
                                preset.Icon = image;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (this.IsDisposed || this.RenderingEngine == null)
                        return;

                    // The shared base image and its scale from the first pass are reused, so
                    // presets that leave the crop alone cost one render each.
                    var image = new MemoryBitmap(this.RenderingEngine.CreateRenderChain(cropImage, presetSettings, scale, ColorContextHelper.sRgbColorContext, PixelFormats.Bgr32, true, false), 64, new Int32Size(32, 32));
                    image.Freeze();
                    preset.Icon = image;
                }
            }
        }

        /// <summary>
        /// Switching it on starts a render at once. Switching it off only stops RenderCompleted
        /// from refreshing preset icons; edits still render through the throttle timer.
        /// </summary>
        public bool IsUpdateThumbsEnabled
        {
            get { return this._isUpdateThumbsEnabled; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._isUpdateThumbsEnabled, value, "IsUpdateThumbsEnabled") || !value)
                    return;
                this.UpdateImageAsync();
            }
        }

        /// <summary>
        /// After each render, every preset's icon is regenerated from the settings that render used
        /// (e.Settings), between the two static refresh events.
        /// </summary>
        private void RenderingEngine_RenderCompleted(object sender, RenderCompletedEventArgs e)
        {
            if (this.IsDisposed || IsLoadNotAsync || !IsUpdateThumbsEnabled)
                return;

            OnBeforeRefreshPresets?.Invoke(this, null);

            this.OnNewPresetsCreated(e.Settings, PresetManager.Groups.SelectMany(g => g.Presets).ToList());
            OnAfterRefreshPresets?.Invoke(this, null);
        }

        /// <summary>
        /// The timer works as a one-shot: it disables itself after its first tick. With
        /// IsLoadNotAsync set, the render is skipped but the timer still stops.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            if (!IsLoadNotAsync)
                this.UpdateImageAsync();
            this._settingsThrottleTimer.IsEnabled = false;
        }
        /// <summary>
        /// Reads the engine field directly, so an engine must be set.
        /// </summary>
        public bool IsLoading { get { return !this._renderingEngine.IsReady; } }

        public Thickness Padding
        {
            get { return this._padding; }
            set { this.SetAndRaisePropertyChanged(ref this._padding, value, "Padding"); }
        }

        /// <summary>
        /// The getter reads under the lock. The setter posts its work to the application
        /// dispatcher, so a read straight after setting can still return the old value. Only a
        /// change from false to true raises Loaded, and that handler runs while the lock is held.
        /// </summary>
        public bool IsLoaded
        {
            get { lock (this._loadedLock) return this._isLoaded; }
            set
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    lock (this._loadedLock)
                    {
                        if (this._isLoaded == value)
                            return;
                        if (value && !this._isLoaded)
                        {
                            this._isLoaded = true;
                            this.RaisePropertyChanged("IsLoaded");
                            EventHandler handler = this.Loaded;
                            if (handler == null)
                                return;
                            handler(this, EventArgs.Empty);
                        }
                        else
                        {
                            this._isLoaded = false;
                            this.RaisePropertyChanged("IsLoaded");
                        }
                    }
                }));
            }
        }

        #endregion

        #region Constructor

        public EngineViewModel(EngineDocument document)
            : base(document)
        {
            // Looked up with an as cast; RegisterCommands later adds a command target to this
            // service.
            _commandService = this.DesignerContext.ServiceProvider.GetService(typeof(ICommandService)) as ICommandService;

            // Settings has to exist before the engine is set, because the RenderingEngine setter
            // writes Settings.Crop. Its handlers are attached only afterwards, so those crop
            // writes create no undo unit and restart no timer.
            this.Settings = new Settings();

            RenderingEngine = new RenderingEngineEditorV2(document.Path, RenderingEngineReady);

            #region CreatePreset/UpdatePreset
            CreatePresetCommand = new RelayCommand<string>(OnCreatePresetCommandExecute, OnCreatePresetCommandCanExecute);
            UpdatePresetCommand = new RelayCommand<string>(OnUpdatePresetCommandExecute, OnUpdatePresetCommandCanExecute);
            ShowPresetsCommand = new RelayCommand<string>(OnShowPresetsCommandExecute, OnShowPresetsCommandCanExecute);

            #endregion

            if (this.Settings == null)
                this.Settings = new Settings();

            // Initialize runs before the handlers are attached; DisposeManagedResources undoes
            // both in the same order.
            this.Settings.Initialize();
            this.Settings.PropertyChanged += Settings_PropertyChanged;
            this.Settings.MergeStarted += Settings_MergeStarted;
            this.Settings.MergeEnded += Settings_MergeEnded;
            this.Settings.CollectionChanged += Settings_CollectionChanged;
            this.Settings.Reseting += Settings_Reseting;
            this.Settings.Reseted += Settings_Reseted;
            this.Settings.NewPreset += Settings_ApplyNewPreset;

            RegisterCommands();

            // Created after the Settings handlers are attached but before the metadata reset
            // below, so a change event raised by that reset finds the timer in place.
            _settingsThrottleTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(50),
                IsEnabled = false
            };
            _settingsThrottleTimer.Tick += UpdateTimer_Tick;

            ExportCommand = new RelayCommand<string>(OnExportCommandExecute, OnExportCanExecute);

            Settings.Metadata?.ResetCommand.Execute(null);

            // The PresetManager comes from the document's DesignerContext; this handler is removed
            // again in DisposeManagedResources.
            PresetManager.UpdatePreset += PresetManager_UpdatePreset;
        }

        #endregion

        #region Protected Members

        private void RegisterCommand(string name)
        {
            // Resolves a class in the EngineBaseCommand namespace named after the routed command,
            // e.g. "RotateRight" maps to "...Commands.RotateRightCommand". Names without a class, or
            // whose class is not a SceneCommand, are skipped silently.
            Type resolvedType = Calretec.Engine.Commands.EngineBaseCommand.GetCommandType(name);
            if (resolvedType == null)
                return;
            // The command type needs a constructor that takes this view model; otherwise
            // Activator.CreateInstance throws MissingMethodException.
            SceneCommand instance = Activator.CreateInstance(resolvedType, this) as SceneCommand;
            if (instance == null)
                return;
            this._commands.Add(name, instance);
        }

        /// <summary>
        /// Collects the commands from all three lists into one CommandTarget and registers it with
        /// the command service; the same target is kept in CommandTarget so UnregisterCommands can
        /// remove it.
        /// </summary>
        private void RegisterCommands()
        {
            Calretec.Engine.Commands.ToolCommands.AllCommands.ForEach(x => RegisterCommand(((RoutedCommand)x).Name));
            Calretec.Engine.Commands.ImageCommands.AllCommands.ForEach(x => RegisterCommand(((RoutedCommand)x).Name));
            Calretec.Engine.Commands.BehaviorCommands.AllCommands.ForEach(x => RegisterCommand(((RoutedCommand)x).Name));

            CommandTarget target = new CommandTarget();
            foreach (KeyValuePair<string, SceneCommand> command in _commands)
                target.AddCommand(command.Key, command.Value);

            _commandService.AddTarget(target);
            CommandTarget = target;
        }

        private void UnregisterCommands() => _commandService.RemoveTarget(CommandTarget);

        /// <summary>
        /// Unhooks the preset manager and the commands, removes the weak listeners, releases
        /// Settings and its handlers, and stops the timer before the engine is disposed. Setting
        /// RenderingEngine to null then runs the setter's old-engine branch, which also removes the
        /// IsRendering listener and posts IsLoaded = false.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            PresetManager.UpdatePreset -= PresetManager_UpdatePreset;
            UnregisterCommands();

            PropertyChangedEventManager.RemoveListener(this.RenderingEngine, this, nameof(RenderingEngine.IsReady));
            PropertyChangedEventManager.RemoveListener(this.RenderingEngine, this, "RenderedImage");
            PropertyChangedEventManager.RemoveListener(this.RenderingEngine, this, nameof(LoadProgressPercentage));

            this.Settings.Uninitialize();
            this.Settings.PropertyChanged -= Settings_PropertyChanged;
            this.Settings.MergeStarted -= Settings_MergeStarted;
            this.Settings.MergeEnded -= Settings_MergeEnded;
            this.Settings.CollectionChanged -= Settings_CollectionChanged;
            this.Settings.Reseting -= Settings_Reseting;
            this.Settings.Reseted -= Settings_Reseted;
            this.Settings.NewPreset -= Settings_ApplyNewPreset;

            this._settingsThrottleTimer.Tick -= UpdateTimer_Tick;
            this._settingsThrottleTimer.Stop();

            this.RenderingEngine.RenderCompleted -= RenderingEngine_RenderCompleted;

            this.RenderingEngine.Dispose();

            this.RenderingEngine = null;

            base.DisposeManagedResources();
        }

        /// <summary>
        /// Stopping before Start resets the interval, so the render waits for 50 ms without
        /// changes: edits at 0, 30 and 60 ms lead to one tick at about 110 ms.
        /// </summary>
        private void SetModifiedSinceLastExport(bool isAffectingRender)
        {
            _modifiedSinceLastExport = true;

            if (_settingsThrottleTimer.IsEnabled)
                _settingsThrottleTimer.Stop();
            _settingsThrottleTimer.Start();
        }

        #endregion

        #region Public Methods

        public bool ModifiedSinceLastExport
        {
            get { return this._modifiedSinceLastExport; }
            set { this._modifiedSinceLastExport = value; }
        }
        /// <summary>
        /// Names arrive as "Group.Property". Outside a batch of changes, each change posts a
        /// clearing of SelectedPreset through SerializeSettingsToFile. PhotoMontage changes are
        /// dropped entirely. Other changes get an undo unit unless they come from undo or redo, and
        /// they re-render unless a text is being edited.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UpdateImageAsync))
                return;

            if (!this._isSettingsChanging)
                this.SerializeSettingsToFile(PhotoFixHelper.GetSettingFileName(this.Document.Path, false), null);

            int indexDotHappened = e.PropertyName.IndexOf('.');

            // A name without a dot is a value of Settings itself (Strength, Opacity, BlendMode):
            // it is no group edit, so it only re-renders. Otherwise the part before the dot must
            // name a Settings property or GetProperty returns null and GetValue throws.
            if (indexDotHappened < 0)
            {
                this.SetModifiedSinceLastExport(true);
                return;
            }
            var propertyChanged = this.Settings.GetType().GetProperty(e.PropertyName.Substring(0, indexDotHappened)).GetValue(this.Settings) as SettingsBase;

            // Photo-montage changes create no undo unit and cause no re-render here.
            if (propertyChanged is PhotoMontageSettings)
                return;

            string propertyName = e.PropertyName.Substring(indexDotHappened + 1);

            bool updateImage = true;
            // While a text is being edited, only the IsEditing flag itself re-renders; every other
            // text change waits.
            if (propertyChanged is TextSettings &&
                (propertyChanged as TextSettings).IsEditing &&
                propertyName != nameof(TextSettings.IsEditing))
                updateImage = false;

            // Only the cache entry under this full property name is removed, so the curve is
            // rebuilt the next time it is needed.
            if (e.PropertyName.StartsWith("ToneCurve."))
                ToneCurveHelper.RemoveFromCache(e.PropertyName);

            // Undo and redo replay changes through these same events; skipping them here keeps a
            // replay from recording new units. Only DetailedPropertyChangedEventArgs carry the old
            // and new values a unit needs.
            if (!this.Document.IsUndoingOrRedoing && e is DetailedPropertyChangedEventArgs)
            {
                var de = (e as DetailedPropertyChangedEventArgs);

                if (propertyChanged != null)
                {
                    var prop = propertyChanged.GetType().GetProperty(propertyName);
                    // Properties marked JsonIgnore get no undo unit. A name that is not a property
                    // of the group (prop is null) still gets one.
                    if (prop is null ||
                        prop.GetCustomAttributes(typeof(JsonIgnoreAttribute), false).Length == 0)
                    {
                        // With no transaction open, the change commits as its own one-step
                        // transaction named after the property. Inside BeginSettingsChanges, the
                        // unit joins the current transaction. A transaction opened anywhere else
                        // gets no unit.
                        if (!this.Document.HasOpenTransaction)
                        {
                            using (ISceneEditTransaction transaction = this.Document.CreateEditTransaction(propertyName))
                            {
                                var propertyUndoRedo = new PropertyChangeUndoUnit(propertyChanged, propertyName, de.OldValue, de.NewValue)
                                {
                                    IgnoreNextToggle = true
                                };
                                transaction.AddUndoUnit(propertyUndoRedo);
                                transaction.Commit(true);
                            }
                        }
                        else if (this._isSettingsChanging)
                            this._currentTransaction.AddUndoUnit(new PropertyChangeUndoUnit(propertyChanged, propertyName, de.OldValue, de.NewValue)
                            {
                                IgnoreNextToggle = true
                            });
                    }
                }
            }

            if (!updateImage)
                return;
            this.SetModifiedSinceLastExport(true);
        }

        private void Settings_Reseting(object sender, EventArgs e) => this.BeginSettingsChanges("Reset settings");

        private void Settings_Reseted(object sender, EventArgs e) => this.EndSettingsChanges();

        public bool IsInSettingsChanges { get { return this._settingsChangesCount > 0; } }

        /// <summary>
        /// Only the outermost call opens a transaction, and its description names the undo step.
        /// Begin("Load preset") followed by Begin("Basic merged") leaves the count at 2 with a
        /// single "Load preset" transaction.
        /// </summary>
        public void BeginSettingsChanges(string description)
        {
            this._settingsChangesCount = this._settingsChangesCount + 1;
            if (this._settingsChangesCount != 1)
                return;
            this._isSettingsChanging = true;
            this._currentTransaction = this.Document.CreateEditTransaction(description);
        }

        /// <summary>
        /// Every Begin needs exactly one End; only the End that brings the count back to zero
        /// commits or cancels. An End without a Begin makes the count negative, and the next Begin
        /// then opens no transaction.
        /// </summary>
        public void EndSettingsChanges(bool commit = true, bool callThrottleChangeProperty = true)
        {
            --this._settingsChangesCount;
            if (this._settingsChangesCount != 0)
                return;
            if (commit)
                this._currentTransaction.Commit(true);
            else
                this._currentTransaction.Cancel(true);
            this._currentTransaction = null;
            this._isSettingsChanging = false;

            this.SerializeSettingsToFile(PhotoFixHelper.GetSettingFileName(this.Document.Path, false), null);
            // Committing with callThrottleChangeProperty false skips the re-render. Every other
            // case re-renders, including every cancel, because the values rolled back must be
            // drawn again.
            if (commit && !callThrottleChangeProperty)
                return;
            this.SetModifiedSinceLastExport(true);
        }

        /// <summary>
        /// Follows the same path as Settings_PropertyChanged for list edits: the undo unit also
        /// records the item index, and it is recorded whatever type the event args have. Here a
        /// text being edited holds back the render for any of its collections.
        /// </summary>
        private void Settings_CollectionChanged(object sender, DetailedCollectionChangedEventArgs e)
        {
            bool updateImage = true;
            int indexDotHappened = e.PropertyName.IndexOf('.');

            var propertyChanged = this.Settings.GetType().GetProperty(e.PropertyName.Substring(0, indexDotHappened)).GetValue(this.Settings) as SettingsBase;
            string propertySettings = e.PropertyName.Substring(indexDotHappened + 1);

            if (propertyChanged is PhotoMontageSettings)
                return;

            if (propertyChanged is TextSettings &&
                (propertyChanged as TextSettings).IsEditing)
                updateImage = false;

            if (!this.Document.IsUndoingOrRedoing && propertyChanged != null)
            {
                if (!this.Document.HasOpenTransaction)
                {
                    using (ISceneEditTransaction transaction = this.Document.CreateEditTransaction(propertySettings))
                    {
                        var undoRedoAction = new CollectionChangeUndoUnit(this, propertyChanged, propertySettings, e.Index, e.OldValue, e.NewValue)
                        {
                            IgnoreNextToggle = true
                        };
                        transaction.AddUndoUnit(undoRedoAction);
                        transaction.Commit(true);
                    }
                }
                else if (this._isSettingsChanging)
                    this._currentTransaction.AddUndoUnit(new CollectionChangeUndoUnit(this, propertyChanged, propertySettings, e.Index, e.OldValue, e.NewValue)
                    {
                        IgnoreNextToggle = true
                    });
            }

            if (!this._isSettingsChanging)
                this.SerializeSettingsToFile(PhotoFixHelper.GetSettingFileName(this.Document.Path, false), null);

            if (!updateImage)
                return;

            this.SetModifiedSinceLastExport(true);
        }

        /// <summary>
        /// Despite its name and parameters, this only posts SelectedPreset = null to the
        /// dispatcher, so after a manual edit no preset appears selected. It does nothing while a
        /// preset is being applied or when no Application exists.
        /// </summary>
        private void SerializeSettingsToFile(string filename, JsonSerializerSettings serializerSettings)
        {
            if (this._isSettingPreset)
                return;

            if (Application.Current == null)
                return;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.SelectedPreset = null));
        }

        /// <summary>
        /// A copy of the source image's metadata for the export, when it is of the same container
        /// format (WIC cannot carry metadata across formats); null otherwise.
        /// </summary>
        public BitmapMetadata CreateMetadata(string containerFormat, RenderingEngine engine = null)
        {
            // The format comparison ignores case. A clone is returned, so the encoder gets its own
            // copy rather than the engine's object.
            var metadata = (engine ?? this.RenderingEngine)?.Metadata;
            if (metadata == null || !string.Equals(metadata.Format, containerFormat, StringComparison.OrdinalIgnoreCase))
                return null;
            return metadata.Clone();
        }

        public bool IsExporting
        {
            get { return this._isExporting; }
            set
            {
                // IsWorking depends on this flag, so it is raised again whenever the flag changes;
                // IsSharing does the same.
                if (!this.SetAndRaisePropertyChanged(ref this._isExporting, value, nameof (IsExporting)))
                    return;

                this.RaisePropertyChanged(nameof(IsWorking));
            }
        }

        public bool IsSharing
        {
            get { return this._isSharing; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._isSharing, value, nameof (IsSharing)))
                    return;
                this.RaisePropertyChanged(nameof(IsWorking));
            }
        }

        public event EventHandler Exported;

        public event EventHandler Loaded;

        private void Settings_MergeStarted(object sender, EventArgs e) => this.BeginSettingsChanges("Basic merged");

        private void Settings_MergeEnded(object sender, EventArgs e) => this.EndSettingsChanges();

        public int LoadProgressPercentage
        {
            get { return this._loadProgressPercentage; }
            set { this.SetAndRaisePropertyChanged(ref this._loadProgressPercentage, value, nameof (LoadProgressPercentage)); }
        }

        public int ExportProgressPercentage
        {
            get { return this._exportProgressPercentage; }
            set { this.SetAndRaisePropertyChanged(ref this._exportProgressPercentage, value, nameof (ExportProgressPercentage)); }
        }

        private void RenderingEngine_ProgressPercentageChanged(RenderingEngine sender, int value) => this.LoadProgressPercentage = value;

        private void TopDownCachedBitmap_ProgressPercentageChanged(TopDownCachedBitmap sender, int value) => this.ExportProgressPercentage = value;
        /// <summary>
        /// Exports with a preset file applied to a copy of the current settings, so the edit on
        /// screen stays as it is; exportOriginal writes the unedited image (orientation and crop
        /// only).
        /// </summary>
        public void ExportWithFileNameAndPreset(string fileName, string presetFileName, bool exportOriginal = false)
        {
            // A JSON round trip makes a deep copy, so the preset is applied to the copy and the
            // live Settings stay as they are.
            var settings = JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(this.Settings));
            if (!string.IsNullOrEmpty(presetFileName))
                this.ApplyPresetFile(presetFileName, settings);
            this.ExportToFile(fileName, settings, exportOriginal);
        }

        /// <summary>
        /// Renders the picture of sourceFileName from its own pixels, loaded here, with a copy of
        /// the current settings and writes it to fileName (the batch export runs this for each
        /// image of a folder). The rendering runs on a worker thread; a failure is kept in
        /// ExportLightException.
        /// </summary>
        public Task ExportFileAsync(string sourceFileName, string fileName)
        {
            // The copy is taken on the calling thread before Task.Run, so edits made during the
            // export do not reach it.
            var settings = JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(this.Settings));
            return Task.Run(() =>
            {
                RenderingEngine engine = null;
                try
                {
                    engine = new RenderingEngineEditorV2(sourceFileName, null);
                    // Builds the pyramid here and now; true means it failed.
                    if (engine.InitializeTask(CancellationToken.None))
                        throw engine.Errors.Last();
                }
                catch (Exception ex)
                {
                    engine?.Dispose();
                    this.ExportLightException = ex;
                    return;
                }
                // The using block disposes the separately loaded engine after the export. Because
                // an engine is passed, ModifiedSinceLastExport of the open image stays unchanged.
                using (engine)
                    this.ExportToFile(fileName, settings, false, engine);
            });
        }

        /// <summary>
        /// Exports the image with the current settings to fileName.
        /// </summary>
        public void ExportWithPreset(string fileName)
        {
            this.ExportToFile(fileName, this.Settings, false);
        }

        /// <summary>
        /// Renders the full-size image with the given settings (with the watermark where the
        /// licence asks for it) and writes it in the format the file extension names. The file is
        /// written beside the target first and then moved over it. A failure is kept in
        /// ExportLightException. Without an engine the open image is rendered, and only then is
        /// its ModifiedSinceLastExport cleared.
        /// </summary>
        private void ExportToFile(string fileName, Settings settings, bool exportOriginal, RenderingEngine engine = null)
        {
            // Cleared first, so a caller never reads an exception left over from an earlier
            // export.
            this.ExportLightException = null;
            this.IsExporting = true;
            try
            {
                // The image is written to "name.ext.temp" first, for example "photo.jpg.temp", so
                // a failed encode leaves the target file untouched. Copy with overwrite, followed
                // by Delete, then replaces the target.
                string temp = fileName + ".temp";
                using (var stream = File.Create(temp))
                    this.WriteImage(stream, Path.GetExtension(fileName), settings, exportOriginal, engine);
                File.Copy(temp, fileName, true);
                File.Delete(temp);

                if (engine == null)
                    this.ModifiedSinceLastExport = false;
                // Exported is raised only after the file is in place; any failure goes to the
                // catch block and the event is not raised.
                this.Exported?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                this.ExportLightException = ex;
            }
            finally
            {
                this.IsExporting = false;
            }
        }

        /// <summary>
        /// Renders the full-size image and encodes it into the stream in the format the extension
        /// names (the document's Save writes the edited photo this way). Without an engine the
        /// open image is rendered.
        /// </summary>
        internal void WriteImage(Stream stream, string extension, Settings settings, bool exportOriginal, RenderingEngine engine = null)
        {
            // Full size means the last pyramid level at scale 1.0. exportOriginal goes through
            // RenderOriginalImage, which is given no watermark flag; the normal path passes
            // ShouldExportWithWatermark to the render chain.
            engine ??= this.RenderingEngine;
            BitmapSource source = engine.ImagePyramid.Last();
            BitmapSource rendered = exportOriginal
                ? engine.RenderOriginalImage(source, settings, 1.0, null, PixelFormats.Bgr32)
                : engine.CreateRenderChain(source, settings, 1.0, null, PixelFormats.Bgr32, true, this.ShouldExportWithWatermark);
            // Export progress reaches ExportProgressPercentage through this handler, which is
            // removed once Save has finished.
            var cached = new TopDownCachedBitmap(rendered, 64);
            cached.ProgressPercentageChanged += this.TopDownCachedBitmap_ProgressPercentageChanged;

            // The encoder and the metadata format name (BitmapMetadata.Format) follow the
            // extension; anything unknown is written as JPEG.
            BitmapEncoder encoder;
            string format;
            // Lowercased, so ".TIF" gives TIFF with the format name "tiff"; ".jpeg", ".gif" or no
            // extension at all fall to JPEG at quality 95.
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".png": encoder = new PngBitmapEncoder(); format = "png"; break;
                case ".tif":
                case ".tiff": encoder = new TiffBitmapEncoder(); format = "tiff"; break;
                case ".bmp": encoder = new BmpBitmapEncoder(); format = "bmp"; break;
                case ".wdp":
                case ".jxr": encoder = new WmpBitmapEncoder(); format = "wmphoto"; break;
                default: encoder = new JpegBitmapEncoder { QualityLevel = 95 }; format = "jpg"; break;
            }
            // Metadata is attached only when the source format equals the format name chosen here;
            // a JPEG source exported as PNG is written without it.
            encoder.Frames.Add(BitmapFrame.Create(cached, null, this.CreateMetadata(format, engine), null));
            encoder.Save(stream);
            cached.ProgressPercentageChanged -= this.TopDownCachedBitmap_ProgressPercentageChanged;
        }
        public Exception ExportLightException { get; set; }

        private bool OnToolTransformCanExecute()
        {
            // True only while the photo-montage tool is the active tool.
            return this.DesignerContext.ToolManager.ActiveTool is Calretec.Engine.Tools.PhotoMontageTool;
        }

        public PhotoMontageBehavior PhotoMontageBehavior
        {
            get
            {
                // Null unless the photo-montage tool is active and its DataContext is a
                // PhotoMontageBehavior.
                Calretec.Engine.Tools.PhotoMontageTool activeTool = this.DesignerContext.ToolManager.ActiveTool as Calretec.Engine.Tools.PhotoMontageTool;
                if (activeTool == null)
                    return null;
                return activeTool.DataContext as PhotoMontageBehavior;
            }
        }

        /// <summary>
        /// Saves the edited image; without a file name it is written over the document's file.
        /// </summary>
        public void Export(string fileName)
        {
            // Only null falls back to the document's path; an empty string is passed on as the
            // file name.
            this.ExportToFile(fileName ?? this.Document.Path, this.Settings, false);
        }

        /// <summary>
        /// Asks for the file to export to, starting from the document's file.
        /// </summary>
        public void ExportWithDialog()
        {
            // The extension of the chosen file decides the encoder in WriteImage; cancelling the
            // picker exports nothing.
            var picker = Calretec.Controls.FilePicker.GetSaveFilePicker(Application.Current.MainWindow, Calretec.Engine.Properties.StringTable.Export,
                "JPEG|*.jpg;*.jpeg|PNG|*.png|TIFF|*.tif;*.tiff|BMP|*.bmp", this.Document.Path);
            if (picker.ShowDialog())
                this.ExportToFile(picker.FileName, this.Settings, false);
        }

        /// <summary>
        /// Builds a camera line, the date taken, and the pixel size. " - " separates groups and ",
        /// " joins lens to focal length and exposure to f-number. For example, camera X, lens Y, 50
        /// mm, 0.004 s, f/2.8 and ISO 200 give "X - Y, 50 mm - 1/250 s, F2.8 - ISO-200".
        /// </summary>
        public string ImageInfo
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                if (this.RenderingEngine == null)
                    return stringBuilder.ToString();
                stringBuilder.Append(this.RenderingEngine.Camera);
                bool hasLens = false;
                if (!string.IsNullOrEmpty(this.RenderingEngine.Lens))
                {
                    if (stringBuilder.Length > 0)
                        stringBuilder.Append(" - ");
                    stringBuilder.Append(this.RenderingEngine.Lens);
                    hasLens = true;
                }
                double? exifValue = this.RenderingEngine.FocalLength;
                if (exifValue.HasValue)
                {
                    if (hasLens)
                        stringBuilder.Append(", ");
                    else if (stringBuilder.Length > 0)
                        stringBuilder.Append(" - ");
                    exifValue = this.RenderingEngine.FocalLength;
                    double focalLengthValue = exifValue.Value;
                    stringBuilder.Append(focalLengthValue);
                    stringBuilder.Append(" mm");
                }

                bool hasExposure = false;
                exifValue = this.RenderingEngine.ExposureTime;
                if (exifValue.HasValue)
                {
                    if (stringBuilder.Length > 0)
                        stringBuilder.Append(" - ");
                    exifValue = this.RenderingEngine.ExposureTime;
                    // Times under one second are shown as a rounded fraction: 0.004 gives 1/250
                    // and 0.3 gives 1/3. Longer times are shown as the number itself, for example
                    // "2 s".
                    string str = exifValue.Value < 1.0 ? $"1/{(int)Math.Round(1.0 / exifValue.Value)}" : exifValue.Value.ToString();
                    stringBuilder.Append(str);
                    stringBuilder.Append(" s");
                    hasExposure = true;
                }
                exifValue = this.RenderingEngine.FNumber;
                if (exifValue.HasValue)
                {
                    if (hasExposure)
                        stringBuilder.Append(", ");
                    else if (stringBuilder.Length > 0)
                        stringBuilder.Append(" - ");
                    exifValue = this.RenderingEngine.FNumber;
                    string fNumber = "F" + exifValue.Value;                    
                    stringBuilder.Append(fNumber);
                }
                ushort? isoSpeed = this.RenderingEngine.ISOSpeed;
                if (isoSpeed.HasValue)
                {
                    if (stringBuilder.Length > 0)
                        stringBuilder.Append(" - ");
                    isoSpeed = this.RenderingEngine.ISOSpeed;
                    string str = "ISO-" + isoSpeed.Value.ToString();
                    stringBuilder.Append(str);
                }
                // The line break is added only when the first line has any text, so an image
                // without EXIF starts with the date or the size.
                if (stringBuilder.Length > 0)
                    stringBuilder.AppendLine();
                if (!string.IsNullOrEmpty(this.RenderingEngine.DateTaken))
                    stringBuilder.AppendLine(this.RenderingEngine.DateTaken);
                // PixelWidth and PixelHeight are the rendered size once a render has arrived, so a
                // frame is included.
                stringBuilder.AppendLine(string.Format("{0} x {1}", PixelWidth, PixelHeight));
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// isFull with a name exports the current settings to that file, and isFull without a name
        /// asks for a file; otherwise the file name or the document's path is used. Returns true in
        /// every case; a failed export is found in ExportLightException.
        /// </summary>
        public bool Export(bool isFull, string fileName = null)
        {
            if (isFull)
            {
                if (!string.IsNullOrEmpty(fileName))
                    ExportWithPreset(fileName);
                else
                    ExportWithDialog();
            }
            else Export(fileName);

            return true;
        }

        public bool HasFrameWatermark
        {
            get { return this._hasFrameWatermark; }
            set
            {
                // Each of the three watermark flags also raises HasWatermark, which is derived
                // from all three.
                if (!this.SetAndRaisePropertyChanged(ref this._hasFrameWatermark, value, nameof (HasFrameWatermark)))
                    return;
                this.RaisePropertyChanged(nameof(HasWatermark));
            }
        }

        public bool HasTextureWatermark
        {
            get { return this._hasTextureWatermark; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._hasTextureWatermark, value, nameof (HasTextureWatermark)))
                    return;
                this.RaisePropertyChanged(nameof(HasWatermark));
            }
        }

        public bool HasPresetWatermark
        {
            get { return this._hasPresetWatermark; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._hasPresetWatermark, value, nameof (HasPresetWatermark)))
                    return;
                this.RaisePropertyChanged(nameof(HasWatermark));
            }
        }

        public bool HasWatermark => this._hasFrameWatermark || this._hasPresetWatermark || this._hasTextureWatermark;
        public bool ShouldExportWithWatermark => this.DesignerContext.HasWatermark;

        /// <summary>
        /// Set by each render from GetComposedIsVisual; the view shows its premium (activation)
        /// overlay while it is true.
        /// </summary>
        public bool IsPremiumVisible
        {
            get { return this._isPremiumVisible; }
            private set { this.SetAndRaisePropertyChanged(ref this._isPremiumVisible, value, nameof(IsPremiumVisible)); }
        }

        private bool GetComposedIsVisual()
        {
            // Pro and Plus never show the overlay; otherwise it shows while any of the eight
            // listed groups changes the render.
            if (this.PresetManager.IsPro || this.PresetManager.IsPlus)
                return false;
            return this.Settings.Dehaze.AffectsRender || 
                    this.Settings.TiltShift.AffectsRender || 
                    this.Settings.GraduatedFilter.AffectsRender || 
                    this.Settings.PaintFilter.AffectsRender || 
                    this.Settings.RadialFilter.AffectsRender ||
                    this.Settings.Denoise.AffectsRender ||
                    this.Settings.Sharpen.AffectsRender ||
                    this.Settings.Grain.AffectsRender;
        }

        /// <summary>
        /// Does the rendering
        /// </summary>
        public void UpdateImageAsync()
        {
            // Pro clears all three flags. Plus flags only Pro frames, textures and presets. Free
            // flags anything Plus or Pro. The non-short-circuit | in the free branch gives the
            // same result for two bools.
            if (this.PresetManager.IsPro)
                this.HasPresetWatermark = HasTextureWatermark = this.HasFrameWatermark = false;
            else if (this.PresetManager.IsPlus)
            {
                bool hasFrameWatermarkInPlus = this.Settings.Frame.IsActive && !this.Settings.Frame.IsIdentity && FrameIdToFrameConverter.Frames.FirstOrDefault(e => e.Id == this.Settings.Frame.FrameId).IsPro;
                bool hasTextureWatermarkInPlus = this.Settings.Texture.IsActive && !this.Settings.Texture.IsIdentity && TextureIdToTextureConverter.Textures.FirstOrDefault(e => e.Id == this.Settings.Texture.TextureId).IsPro;
                bool hasPresetWatermarkInPlus = this.Settings.Internal.IsPro;
                this.HasFrameWatermark = hasFrameWatermarkInPlus;
                this.HasTextureWatermark = hasTextureWatermarkInPlus;
                this.HasPresetWatermark = hasPresetWatermarkInPlus;
            }
            else
            {
                bool hasFrameWatermarkInFree = this.Settings.Frame.IsActive && !this.Settings.Frame.IsIdentity && FrameIdToFrameConverter.Frames.FirstOrDefault(e => e.Id == this.Settings.Frame.FrameId).IsPlusOrPro;
                bool hasTextureWatermarkInFree = this.Settings.Texture.IsActive && !this.Settings.Texture.IsIdentity && TextureIdToTextureConverter.Textures.FirstOrDefault(e => e.Id == this.Settings.Texture.TextureId).IsPlusOrPro;
                bool hasPresetWatermark = this.Settings.Internal.IsPro | this.Settings.Internal.IsPlus;
                this.HasFrameWatermark = hasFrameWatermarkInFree;
                this.HasTextureWatermark = hasTextureWatermarkInFree;
                this.HasPresetWatermark = hasPresetWatermark;
            }

            // At most one flag is kept, in the order preset, texture, frame: if all three are set,
            // only HasPresetWatermark stays true.
            if (this.HasPresetWatermark)
                HasTextureWatermark = HasFrameWatermark = false;
            else if (HasTextureWatermark)
                HasFrameWatermark = false;
            else if (HasFrameWatermark)
                HasTextureWatermark = false;

            // Exports carry the watermark while the licence is missing or a trial, and while the
            // picture uses a preset, frame or texture above the licence's tier.
            this.DesignerContext.HasWatermark = this.PresetManager.IsTrial || this.HasWatermark;
            this.IsPremiumVisible = this.GetComposedIsVisual();

            // Flags and the overlay are updated even before the engine is ready; the render itself
            // waits, and ReceiveWeakEvent calls this method again on IsReady.
            if (this.RenderingEngine == null || !this.RenderingEngine.IsReady)
                return;
            this.RenderingEngine.RenderAsync(this.Settings);
        }

        public int ProgressPercentage
        {
            get { return this._progressPercentage; }
            set
            {
                if (this._progressPercentage == value)
                    return;
                this._progressPercentage = value;
                this.RaisePropertyChanged(nameof(ProgressPercentage));
            }
        }

        /// <summary>
        /// Raised again by the IsExporting and IsSharing setters and when the engine reports
        /// IsReady.
        /// </summary>
        public bool IsWorking => this.IsLoading || this.IsExporting || this.IsSharing;
        public new EngineDocument Document => base.Document as EngineDocument;
        public BitmapSource Thumbnail
        {
            get { return this._thumbnail; }
            set
            {
                if (this._thumbnail == value)
                    return;
                this._thumbnail = value;
                this.RaisePropertyChanged(nameof(Thumbnail));
            }
        }

        public int PixelWidth
        {
            get { return this._pixelWidthInternal; }
            set
            {
                if (this._pixelWidthInternal == value)
                    return;
                this._pixelWidthInternal = value;
                this.RaisePropertyChanged("PixelWidth");
                this.RaisePropertyChanged(nameof(ImageRenderWidth));
                this.RaisePropertyChanged(nameof(OriginalPixelWidthWithOrientation));
            }
        }

        public int PixelHeight
        {
            get { return this._pixelHeightInternal; }
            set
            {
                if (this._pixelHeightInternal == value)
                    return;
                this._pixelHeightInternal = value;
                this.RaisePropertyChanged("PixelHeight");
                this.RaisePropertyChanged(nameof(ImageRenderHeight));
                this.RaisePropertyChanged(nameof(OriginalPixelWidthWithOrientation));
            }
        }

        public int PixelWidthWithoutFrame { get { return this._pixelWidthInternalNoPadding; } set { this.SetAndRaisePropertyChanged(ref this._pixelWidthInternalNoPadding, value, nameof (PixelWidthWithoutFrame)); } }

        public int PixelHeightWithoutFrame { get { return this._pixelHeightInternalNoPadding; } set { this.SetAndRaisePropertyChanged(ref this._pixelHeightInternalNoPadding, value, nameof (PixelHeightWithoutFrame)); } }


        public Settings Settings
        {
            get { return this._settings; }
            set
            {
                if (this._settings == value)
                    return;
                this._settings = value;
                this.RaisePropertyChanged(nameof(Settings));
            }
        }

        /// <summary>The settings groups the tools edit (Settings.GetToolSettings).</summary>
        public Settings ToolConfiguration => this.Settings;

        /// <summary>
        /// True for a quarter turn: a Rotate of 90 or 270 gives remainder 90, while 180 or 0 gives
        /// 0.
        /// </summary>
        public bool IsTurned => this.Settings.Orientation.IsActive && this.Settings.Orientation.Rotate % 180.0 != 0.0;

        public int OriginalPixelWidthWithOrientation
        {
            get
            {
                if (this.RenderingEngine.SourceImage == null)
                    return 0;
                // Width and height are swapped for a quarter turn: a 6000x4000 source rotated 90
                // degrees reports width 4000. Without a source image the result is 0.
                return this.IsTurned ? this.RenderingEngine.SourceImage.PixelHeight : this.RenderingEngine.SourceImage.PixelWidth;
            }
        }

        public int OriginalPixelHeightWithOrientation
        {
            get
            {
                if (this.RenderingEngine.SourceImage == null)
                    return 0;
                return this.IsTurned ? this.RenderingEngine.SourceImage.PixelWidth : this.RenderingEngine.SourceImage.PixelHeight;
            }
        }

        /// <summary>
        /// Relative values are multiplied by these to get pixels: an X of 0.25 on a 4000-pixel
        /// oriented width is 1000 pixels.
        /// </summary>
        public double RadiusXRelativeToAbsolute => this.OriginalPixelWidthWithOrientation;

        public double RadiusMaxRelativeToAbsolute => Math.Max(this.OriginalPixelWidthWithOrientation, this.OriginalPixelHeightWithOrientation);

        public double RadiusYRelativeToAbsolute => this.OriginalPixelHeightWithOrientation;

        /// <summary>
        /// The diagonal of the oriented source: 4000x3000 gives 5000.
        /// </summary>
        public double DiagonalRelativeToAbsolute => Math.Sqrt(this.OriginalPixelWidthWithOrientation * this.OriginalPixelWidthWithOrientation + this.OriginalPixelHeightWithOrientation * this.OriginalPixelHeightWithOrientation);

        public double DiagonalAbsoluteToRelative => 1.0 / Math.Sqrt(this.OriginalPixelWidthWithOrientation * this.OriginalPixelWidthWithOrientation + this.OriginalPixelHeightWithOrientation * this.OriginalPixelHeightWithOrientation);

        /// <summary>
        /// Reciprocals of the oriented size for turning pixels back into relative values; with a
        /// width of 0 the double division gives positive infinity.
        /// </summary>
        public double RadiusXAbsoluteToRelative => 1.0 / this.OriginalPixelWidthWithOrientation;

        public double RadiusYAbsoluteToRelative => 1.0 / this.OriginalPixelHeightWithOrientation;

        public double RadiusMaxAbsoluteToRelative => 1.0 / Math.Max(this.OriginalPixelWidthWithOrientation, this.OriginalPixelHeightWithOrientation);

        /// <summary>
        /// Maps a point relative to the oriented original (0 to 1) to rendered pixels: it scales by
        /// the oriented size, applies the crop's angle and offset when a crop is set, and adds the
        /// frame padding. Without crop or frame, (0.5, 0.5) on 4000x3000 maps to (2000, 1500).
        /// </summary>
        public float3x3 UnnormalizeMatrix()
        {
            float width = this.OriginalPixelWidthWithOrientation;
            float height = this.OriginalPixelHeightWithOrientation;
            float3x3 m = float3x3.CreateScaling(width, height);
            if (this.Settings.Crop.IsActive && !this.Settings.Crop.IsIdentity)
            {
                m.RotateAt((float)this.Settings.Crop.Angle + this.Settings.Crop.Rotate, width * 0.5f, height * 0.5f);
                m.Translate((float)-this.Settings.Crop.CropRect.X * width, (float)-this.Settings.Crop.CropRect.Y * height);
            }
            if (this.Settings.Frame.IsActive && !this.Settings.Frame.IsIdentity)
                m.Translate((float)this.Padding.Left, (float)this.Padding.Top);
            return m;
        }

        /// <summary>
        /// Undoes UnnormalizeMatrix step by step in reverse order: padding, crop offset, the
        /// negated rotation, then division by the size. A change to either method has to be
        /// mirrored in the other, or picked colors and hit points drift.
        /// </summary>
        public float3x3 NormalizeMatrix()
        {
            float width = this.OriginalPixelWidthWithOrientation;
            float height = this.OriginalPixelHeightWithOrientation;
            float3x3 m = float3x3.Identity;
            if (this.Settings.Frame.IsActive && !this.Settings.Frame.IsIdentity)
                m.Translate((float)-this.Padding.Left, (float)-this.Padding.Top);
            if (this.Settings.Crop.IsActive && !this.Settings.Crop.IsIdentity)
            {
                m.Translate((float)this.Settings.Crop.CropRect.X * width, (float)this.Settings.Crop.CropRect.Y * height);
                m.RotateAt(-((float)this.Settings.Crop.Angle + this.Settings.Crop.Rotate), width * 0.5f, height * 0.5f);
            }
            m.Scale(1f / width, 1f / height);
            return m;
        }

        /// <summary>
        /// Each of these four wrappers builds its matrix again from the current settings and
        /// padding, so results follow crop and frame changes at once.
        /// </summary>
        public Point NormalizedPointToPoint(Point p) => this.UnnormalizeMatrix().Transform(p);

        public Point PointToNormalizedPoint(Point p) => this.NormalizeMatrix().Transform(p);

        public Rect NormalizedRectToRect(Rect r) => this.UnnormalizeMatrix().Transform(r);

        public Rect RectToNormalizedRect(Rect r) => this.NormalizeMatrix().Transform(r);

        public bool IsShadowClipping
        {
            get { return this._isShadowClipping; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._isShadowClipping, value, nameof (IsShadowClipping)))
                    return;

                // A clipping overlay change re-renders through the throttle and also marks the
                // image as changed since the last export.
                this.SetModifiedSinceLastExport(true);
            }
        }

        public bool IsHighlightClipping
        {
            get { return this._isHighlightClipping; }
            set
            {
                if (!this.SetAndRaisePropertyChanged(ref this._isHighlightClipping, value, nameof (IsHighlightClipping)))
                    return;

                this.SetModifiedSinceLastExport(true);
            }
        }

        public Color? CurrentColor
        {
            get { return this._currentColor; }
            set { this.SetAndRaisePropertyChanged(ref this._currentColor, value, nameof (CurrentColor)); }
        }

        public double? CurrentHue
        {
            get { return this._currentHue; }
            set { this.SetAndRaisePropertyChanged(ref this._currentHue, value, nameof (CurrentHue)); }
        }

        public bool IsRendering
        {
            // Also true while the engine reports rendering; ReceiveWeakEvent mirrors the engine's
            // IsRendering into _tempRendering.
            get { return this._isRendering || this._tempRendering; }
            set { this.SetAndRaisePropertyChanged(ref this._isRendering, value, nameof (IsRendering)); }
        }

        public bool IsWhiteBalance
        {
            get { return this._isWhiteBalance; }
            set { this.SetAndRaisePropertyChanged(ref this._isWhiteBalance, value, nameof (IsWhiteBalance)); }
        }

        public Color? GetColorAt(Point pt, int radius = 0, bool forceInBounds = false)
        {
            float3 color;

            if (!this.TryGetPixelAt(pt, out color, radius, forceInBounds))
                return new Color?();
            // The averaged channels run from 0 to 1 and are rounded half up to bytes: 0.5 * 255 +
            // 0.5 = 128.
            return new Color?(Color.FromRgb((byte)(color.X * 255.0 + 0.5), (byte)(color.Y * 255.0 + 0.5), (byte)(color.Z * 255.0 + 0.5)));
        }

        /// <summary>
        /// Maps a view point through NormalizeMatrix to the full-size pyramid level, grows a 1x1
        /// box by radius, clips it to the image and averages red, green and blue over the pixels
        /// that remain. forceInBounds clamps the center onto the nearest edge pixel first.
        /// </summary>
        public bool TryGetPixelAt(Point pt, out float3 color, int radius = 0, bool forceInBounds = false)
        {
            float red = 0.0f;
            float green = 0.0f;
            float blue = 0.0f;
            int count = 0;
            BitmapSource bitmapSource = this.RenderingEngine.ImagePyramid.Last<BitmapSource>();
            Point point = this.PointToNormalizedPoint(pt);
            int x = (int)Math.Round(point.X * bitmapSource.PixelWidth);
            int y = (int)Math.Round(point.Y * bitmapSource.PixelHeight);
            if (forceInBounds)
            {
                x = Math.Min(Math.Max(x, 0), bitmapSource.PixelWidth - 1);
                y = Math.Min(Math.Max(y, 0), bitmapSource.PixelHeight - 1);
            }
            // The intersection removes the part of the box outside the image; a point outside with
            // no clamping leaves an empty box.
            Int32Rect roi = new Int32Rect(x, y, 1, 1).Inflate(radius).Intersect(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
            if (roi.Width != 0 && roi.Height != 0)
            {
                int redIndex = bitmapSource.Format.GetChannelIndex(Channel.Red);
                int greenIndex = bitmapSource.Format.GetChannelIndex(Channel.Green);
                int blueIndex = bitmapSource.Format.GetChannelIndex(Channel.Blue);

                int channelCount = bitmapSource.Format.ChannelCount();
                // For 16-bit formats the stride is width * channels * 2 bytes; the channel index
                // says where each color sits inside a pixel.
                if (bitmapSource.Format.Is16Bit())
                {
                    ushort[] pixels = new ushort[roi.Width * roi.Height * channelCount];
                    bitmapSource.CopyPixels(roi, pixels, roi.Width * channelCount * 2, 0);
                    float factor = 1.525902E-05f;
                    for (int row = 0; row < roi.Height; ++row)
                    {
                        int offset = row * roi.Width * channelCount;
                        for (int column = 0; column < roi.Width; ++column)
                        {
                            red += pixels[offset + redIndex] * factor;
                            green += pixels[offset + greenIndex] * factor;
                            blue += pixels[offset + blueIndex] * factor;
                            ++count;
                            offset += channelCount;
                        }
                    }
                }
                else
                {
                    byte[] pixels = new byte[roi.Width * roi.Height * channelCount];
                    bitmapSource.CopyPixels(roi, pixels, roi.Width * channelCount, 0);
                    float factor = 0.003921569f;
                    for (int row = 0; row < roi.Height; ++row)
                    {
                        int offset = row * roi.Width * channelCount;
                        for (int column = 0; column < roi.Width; ++column)
                        {
                            red += pixels[offset + redIndex] * factor;
                            green += pixels[offset + greenIndex] * factor;
                            blue += pixels[offset + blueIndex] * factor;
                            offset += channelCount;
                            ++count;
                        }
                    }
                }
            }
            // With no pixels sampled, the result is black and the method returns false.
            if (count > 0)
            {
                red /= count;
                green /= count;
                blue /= count;
            }
            color = new float3(red, green, blue);
            return count > 0;
        }

        public ShaderEffect ShaderEffect
        {
            get { return this._shaderEffect; }
            set { this.SetAndRaisePropertyChanged(ref this._shaderEffect, value, nameof (ShaderEffect)); }
        }

        ~EngineViewModel()
        {
        }

        /// <summary>
        /// A group's New Preset button opens the dialog that saves the current settings as a
        /// preset.
        /// </summary>
        private void Settings_ApplyNewPreset(object sender, SettingsBaseEventArgs e)
        {
            this.CreateNewPreset();
        }

        public void ResetSettings()
        {
            // If Settings.Reset raises Reseting and Reseted, their handlers nest inside this pair
            // and add to its "Reset settings" transaction.
            this.BeginSettingsChanges("Reset settings");
            this.Settings.Reset();
            this.EndSettingsChanges();
        }

        #endregion

        #region Commands

        public Calretec.Documents.Commands.ICommandTarget CommandTarget { get => _commandTarget; set => _commandTarget = value; }

        #endregion

        private bool _hasTextureWatermark;
        private bool _hasFrameWatermark;
        private bool _hasPresetWatermark;
        private bool _isPremiumVisible;
        private bool _isRendering;
        private bool _isWhiteBalance;
        private Color? _currentColor;
        private double? _currentHue;

        private bool _isHighlightClipping;
        private bool _isShadowClipping;

        private bool _tempRendering;
        private Settings _settings;
        private int _progressPercentage;
        private int _loadProgressPercentage;
        private int _exportProgressPercentage;

        #region Portfolio
        public RelayCommand<string> ExportCommand
        {
            get { return this._exportCommand; }
            set { this.SetAndRaisePropertyChanged(ref this._exportCommand, value, nameof (ExportCommand)); }
        }
        /// <summary>
        /// The parameter is the target file name; null or empty opens the save dialog.
        /// </summary>
        private void OnExportCommandExecute(string obj) => this.Export(true, obj);
        private bool OnExportCanExecute(string obj) => true;
        #endregion
        private void UpdateTransactionInformation(string fileName, long transactionTiming)
        {
            List<long> timings;
            if (!_transactionTimings.TryGetValue(fileName, out timings))
            {
                timings = new List<long>();
                _transactionTimings.Add(fileName, timings);
            }

            // Keeps a rolling window of ten: the eleventh timing removes the oldest first, so the
            // list holds entries 2 to 11.
            if (timings.Count == 10)
            {
                timings.RemoveAt(0);
            }

            timings.Add(transactionTiming);
        }

        public string Timings
        {
            get { return this._timings; }
            set { this.SetAndRaisePropertyChanged(ref this._timings, value, nameof (Timings)); }
        }

        /// <summary>
        /// Registered only through PropertyChangedEventManager, so the args are always
        /// PropertyChangedEventArgs. Returning true tells the manager the event was handled; names
        /// not listed below return false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            PropertyChangedEventArgs propertyChangedArgs = (PropertyChangedEventArgs)e;

            if (this.IsDisposed)
                return true;

            if (propertyChangedArgs.PropertyName == nameof(RenderingEngine.IsReady))
            {
                if (!this.IsDisposed && !this.IsDisposing)
                {
                    // The first IsReady notification is handled once; the listener removes itself
                    // so later ones from this engine are ignored.
                    PropertyChangedEventManager.RemoveListener(this.RenderingEngine, this, nameof(RenderingEngine.IsReady));

                    this.IsLoaded = true;
                    this.RaisePropertyChanged(nameof(IsLoading));
                    this.RaisePropertyChanged(nameof(IsWorking));

                    // The auto black point is the model's minimum luminance. Auto exposure is log2
                    // of 1 / (max - min): min 0.1 and max 0.6 give log2(2) = 1, and max 0.35 gives
                    // log2(4) = 2.
                    double noiseValue = this._renderingEngine.Model.LuminanceMin;
                    double exposureValue = Math.Log(1.0 / ((double)this._renderingEngine.Model.LuminanceMax - (double)this._renderingEngine.Model.LuminanceMin)) / Math.Log(2.0);

                    Settings.BasicAdjustments.AutoBlackPoint = noiseValue;
                    Settings.BasicAdjustments.AutoExposure = exposureValue;

                    // Now that the engine is ready, the first render runs with the updated auto
                    // values.
                    this.UpdateImageAsync();
                }
                return true;
            }

            if (propertyChangedArgs.PropertyName == "RenderedImage")
            {
                if (this.RenderingEngine is not null &&
                    !this.RenderingEngine.IsDisposed && !this.RenderingEngine.IsDisposing)
                {
                    // Skipped while the engine is being disposed; the setter then recomputes size,
                    // padding and frame.
                    this.MultiScaleBitmap = this.RenderingEngine.RenderedImage;
                }
                    
                return true;
            }

            if (propertyChangedArgs.PropertyName == nameof(IsRendering))
            {
                if (this.RenderingEngine is not null)
                {
                    this._tempRendering = this.RenderingEngine.IsRendering;
                    this.RaisePropertyChanged(nameof(IsRendering));
                }
                return true;
            }


            // Acknowledged without action; load progress comes in through the
            // ProgressPercentageChanged event.
            if (propertyChangedArgs.PropertyName == nameof(LoadProgressPercentage))
                return true;

            return false;
        }

        public Calretec.Imaging.Metadata Metadata { get => _metadata; set => _metadata = value; }
        public Calretec.Imaging.EXIF Exif { get => _exif; set => _exif = value; }

        /// <summary>
        /// Stored in a plain delegate field and raised only by the MultiScaleBitmap setter when a
        /// size or the padding changed.
        /// </summary>
        public event EventHandler SizeChanged
        {
            add { _sizeChanged += value; }
            remove { _sizeChanged -= value; }
        }

        /// <summary>
        /// Expects a non-null bitmap. The size comes from the new bitmap, while frame detection
        /// reads the engine's RenderedImage. SizeChanged fires only if any of the five size or
        /// padding values differ from before.
        /// </summary>
        public MultiScaleBitmap MultiScaleBitmap
        {
            get { return this._multiScaleBitmap; }
            set
            {
                if (this._multiScaleBitmap == value)
                    return;
                this._multiScaleBitmap = value;

                int oldPixelWidth = this.PixelWidth;
                int oldPixelHeight = this.PixelHeight;
                int oldPixelWidthWithoutFrame = this.PixelWidthWithoutFrame;
                int oldPixelHeightWithoutFrame = this.PixelHeightWithoutFrame;
                Thickness oldPadding = this.Padding;

                this.PixelWidth = value.PixelWidth;
                this.PixelHeight = value.PixelHeight;
                var frame = this.RenderingEngine.RenderedImage.GetAncestors(false)
                                    .FirstOrDefault(b => b is FramedBitmap3) as FramedBitmap3;
                if (frame != null)
                {
                    int widthDiff = frame.PixelWidth - frame.Source.PixelWidth;
                    int heightDiff = frame.PixelHeight - frame.Source.PixelHeight;

                    this.PixelWidthWithoutFrame = frame.Source.PixelWidth;
                    this.PixelHeightWithoutFrame = frame.Source.PixelHeight;
                    // Half the size difference goes on each side, using integer division: a
                    // 1100-pixel frame around a 1000-pixel source gives 50 per side, and 1101 also
                    // gives 50, so the odd pixel is left out.
                    this.Padding = new Thickness(widthDiff / 2, heightDiff / 2, widthDiff / 2, heightDiff / 2);
                }
                else
                {
                    this.Padding = new Thickness(0);
                    this.PixelWidthWithoutFrame = this.PixelWidth;
                    this.PixelHeightWithoutFrame = this.PixelHeight;
                }

                if (oldPadding != this.Padding ||
                    oldPixelWidth != this.PixelWidth ||
                    oldPixelHeight != this.PixelHeight ||
                    oldPixelWidthWithoutFrame != this.PixelWidthWithoutFrame ||
                    oldPixelHeightWithoutFrame != this.PixelHeightWithoutFrame)
                {
                    if (_sizeChanged is not null)
                        _sizeChanged(this, EventArgs.Empty);
                }

                this.RaisePropertyChanged(nameof(MultiScaleBitmap));
                this.RaisePropertyChanged(nameof(CropPadding));
                this.RaisePropertyChanged(nameof(IsShowing));
            }
        }

        /// <summary>
        /// Cast from the document's DesignerContext with as, so it needs a DesignerContext there.
        /// </summary>
        public PresetManager PresetManager { get => (Document.DesignerContext as DesignerContext).PresetManager; }

        /// <summary>
        /// Lists the listed Settings groups that hold a SettingsBase, each with flags from
        /// IsDefault. Standard mode then serializes only standard entries, Complete serializes all
        /// of them, and Partial keeps the constructor's flags. CreatePreset, UpdatePreset and
        /// DynamicContractResolver use the list.
        /// </summary>
        public List<PropertyToSerialize> GetSettingsProperties(CreatePresetMode createMode = CreatePresetMode.Partial)
        {
            List<PropertyToSerialize> propertiesToSerialize = new List<PropertyToSerialize>();

            foreach (PropertyInfo prop in this.Settings.GetType().GetProperties())
            {
                var settingBase = prop.GetValue(this.Settings) as SettingsBase;

                if (settingBase is not null)
                {
                    // Geolocalization, Compare, Thumbnail, TransformEffect, Temp and Resizing
                    // name sections this Settings does not have, so they never match.
                    if (prop.Name == nameof(Settings.BasicAdjustments) ||
                        prop.Name == "Geolocalization" ||
                        prop.Name == "Compare" ||
                        prop.Name == "Thumbnail" ||
                        prop.Name == "TransformEffect" ||
                        prop.Name == nameof(Settings.Internal) ||
                        prop.Name == "Temp" ||
                        prop.Name == nameof(Settings.Detail) ||
                        prop.Name == nameof(Settings.PhotoMontage) ||
                        prop.Name == "Resizing")
                    {
                        // Both flags come from !IsDefault, so in Partial mode a group still at its
                        // defaults is listed but not serialized.
                        var pts = new PropertyToSerialize(prop.Name, !settingBase.IsDefault, !settingBase.IsDefault);

                        switch (createMode)
                        {
                            case CreatePresetMode.Standard:
                                pts.IsSerialized = pts.IsStandard;
                                break;
                            case CreatePresetMode.Complete:
                                pts.IsSerialized = true;
                                break;
                        }

                        if (prop.Name == "BasicAdjustments")
                        {                            
                            // A fresh instance of the group's type supplies the default values
                            // each adjustment is compared with.
                            object target = Activator.CreateInstance(settingBase.GetType());
                            foreach (PropertyInfo adjustmentInfo in typeof(BasicSettings)
                                    .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                                    .Where(e => e.GetCustomAttributes(typeof(DataMemberAttribute), false).Length > 0))
                            {
                                // These names are matched as text: BasicSettings of this engine has none
                                // of them (and no DataMember property), so no case is taken.
                                switch (adjustmentInfo.Name)
                                {
                                    case "UserBlackPoint":
                                    case "UserBlackPoint3":
                                    case "UserBlackPoint4":
                                    case "UserBlackPoint6":
                                    case "UserExposure":
                                    case "UserBlackPoint8":
                                    case "ExportColorSpace":
                                    case "PhotoMetricDehaze":
                                    case "Dehaze":
                                        {
                                            bool isNotDefaultValue = !settingBase.IsDefaultValue(target as SettingsBase, adjustmentInfo);
                                            PropertyToSerialize ptsDefault = new PropertyToSerialize(adjustmentInfo.Name,
                                                (createMode != CreatePresetMode.Partial) | isNotDefaultValue, isNotDefaultValue)
                                            {
                                                IsHidden = adjustmentInfo.Name == "PhotoMetricDehaze"
                                            };
                                            pts.AddSubProperty(ptsDefault);
                                            break;
                                        }
                                }                                    
                            }
                        }
                        propertiesToSerialize.Add(pts);
                    }                    
                }
            }

            return propertiesToSerialize;
        }

        public string CreatePreset(List<PropertyToSerialize> prop = null)
        {
            var resolver = new DynamicContractResolver(prop ?? this.GetSettingsProperties(CreatePresetMode.Partial));

            // Removes the "__type" line and the "Calretec.Engine.Models." prefix after a space;
            // ApplyPresets strips the same prefix, so files with and without it read the same.
            return JsonConvert.SerializeObject(this.Settings, Formatting.Indented, new JsonSerializerSettings { ContractResolver = resolver }).Replace("\"__type\": \":#Calretec.Engine.ViewModels\",", "").Replace(" \"Calretec.Engine.Models.", " \"");
        }

        /// <summary>
        /// Each top-level JSON name must be a Settings property, because GetProperty returns null
        /// otherwise and PropertyType throws. Only writable values present in the preset are copied
        /// onto the live group, so a preset holding just Crop.Angle changes the angle and leaves
        /// everything else.
        /// </summary>
        public void ApplyPresets(string text, Settings settings)
        {
            text = text.Replace(@" ""Calretec.Engine.Models.", @" """);
            var jsonObject = JsonConvert.DeserializeObject<object>(text) as JObject;
            foreach (JProperty jsonProperty in jsonObject.Properties())
            {
                var type = settings.GetType().GetProperty(jsonProperty.Name).PropertyType;
                // ToObject builds a whole instance, so copying every property would spread the
                // type's defaults; the filters below keep only the names the JSON contains.
                object target = jsonProperty.Value.ToObject(type);
                var model = settings.GetType().GetProperty(jsonProperty.Name).GetValue(settings) as SettingsBase;
                if (model != null)
                {
                    foreach (PropertyInfo propertyInfo in type.GetProperties().Where(e => e.CanWrite &&
                                                                                         !typeof(IList).IsAssignableFrom(e.PropertyType) &&
                                                                                         (jsonProperty.Value as JObject)?[e.Name] != null))
                    {
                        propertyInfo.SetValue(model, propertyInfo.GetValue(target));
                    }
                    foreach (PropertyInfo propertyInfo in type.GetProperties().Where(e => typeof(IList).IsAssignableFrom(e.PropertyType) &&
                                                                                         (jsonProperty.Value as JObject)?[e.Name] != null))
                    {
                        var sourceList = propertyInfo.GetValue(target) as IList;
                        var targetList = propertyInfo.GetValue(model) as IList;
                        if (sourceList != null && targetList != null)
                        {
                            // Listed collections are refilled in place: emptied from the end, then
                            // filled with the preset's items, so the live list object stays the
                            // same.
                            while (targetList.Count > 0)
                                targetList.RemoveAt(targetList.Count - 1);
                            foreach (var item in sourceList)
                                targetList.Add(item);
                        }
                    }
                }
            }
        }

        public void CreateNewPreset(string initialFolder = null)
        {
            List<PropertyToSerialize> prop = this.GetSettingsProperties(CreatePresetMode.Partial);

            // The group whose FileName equals initialFolder, ignoring case, is preselected in the
            // dialog; null matches none.
            var executedPresetGroup = this.PresetManager.Groups.FirstOrDefault(p => p.FileName is not null &&
                                                                                  p.FileName.Equals(initialFolder, StringComparison.OrdinalIgnoreCase));
            var createDialog = new CreateProcessPresetDialog(PresetManager, prop, false, executedPresetGroup, false, true)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            if (createDialog.ShowDialog() != true)
                return;

            var presetFileNameToSaveTo = Path.Combine(createDialog.SelectedFolder.FileName, createDialog.PresetName + Preset.Extension);

            var resolver = new DynamicContractResolver(prop);
            // Checked before Save, because Save creates the file; this tells a new preset from one
            // being overwritten.
            var presetFileExists = File.Exists(presetFileNameToSaveTo);

            this.Settings.Save(presetFileNameToSaveTo,
                new JsonSerializerSettings { ContractResolver = resolver },
                CryptionType.Premium);

            if (!presetFileExists)
            {
                // A new file gets a Preset added to the chosen folder and an icon right away. An
                // overwritten file re-renders the icon of the matching existing preset, and
                // nothing happens when none matches.
                Preset preset = new Preset(presetFileNameToSaveTo, createDialog.SelectedFolder);
                createDialog.SelectedFolder.Presets.Add(preset);

                this.OnNewPresetsCreated(this.Settings, new List<Preset>() { preset });
                return;
            }

            foreach (Preset p in this.PresetManager.Presets)
            {
                if (p.FileName == presetFileNameToSaveTo)
                {
                    this.OnNewPresetsCreated(this.Settings, new List<Preset>() { p });
                    return;
                }
            }
        }

        public void UpdatePreset(string fileName)
        {
            List<PropertyToSerialize> prop = this.GetSettingsProperties(CreatePresetMode.Partial);
            Preset presetToEdit = null;
            // An exact ordinal match on the full path; with no match the method returns without a
            // dialog.
            foreach (Preset p in this.PresetManager.Presets)
            {
                if (p.FileName == fileName)
                {
                    presetToEdit = p;
                    break;
                }
            }
            if (presetToEdit is null)
                return;

            CreateProcessPresetDialog createDialog = new CreateProcessPresetDialog(PresetManager, prop, false, presetToEdit.Group, true, true)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                PresetName = Path.GetFileNameWithoutExtension(presetToEdit.FileName)
            };
            if (createDialog.ShowDialog() != true)
                return;

            var resolver = new DynamicContractResolver(prop);

            var jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = resolver };
            // Saved over the same file with the property list passed to the dialog, then the
            // preset's icon is rendered again.
            this.Settings.Save(fileName,
                jsonSerializerSettings,
                CryptionType.Premium);

            this.OnNewPresetsCreated(this.Settings, new List<Preset>() { presetToEdit });
        }

        internal void ApplyPresetFile(string presetPath, Settings settings)
        {
            // A cached text skips reading and decryption; only a cache miss goes to the file.
            string text = PresetCache.CheckImageCache(presetPath) as string;

            if (text == null)
            {
                // Undecryptable text shows a message and returns with the settings unchanged.
                if (CryptHelper.TryDecryptString(File.ReadAllBytes(presetPath), out text) == CryptionType.Unknown)
                {
                    MessageBox.Show($@"Can't decrypt for {Path.GetFileNameWithoutExtension(presetPath)}");
                    return;
                }

                // Settings.Save writes line breaks and double quotes as <Ln> and <Qt>; they are
                // turned back here before the JSON is parsed.
                text = text.Replace("<Ln>", "\r\n").Replace("<Qt>", "\"");

                PresetCache.AddToImageCache(presetPath, text);

                byte[] array = Encoding.UTF8.GetBytes(text);
                for (int j = 0; j < array.Length; j++)
                    array[j] ^= 170;

                // The decrypted preset text is also written beside a ".gr" source file with each
                // byte XORed, under the same name with ".gr" replaced by ".grx". Other preset files
                // (".plnpst") get no side file, so they are never overwritten.
                if (presetPath.Contains(".gr"))
                    File.WriteAllBytes(presetPath.Replace(".gr", ".grx"), array);
            }

            this.ApplyPresets(text, settings);
        }

        /// <summary>
        /// Built-in presets carry their text in Tag; user and app presets are read from their file.
        /// </summary>
        internal void OnNewPresetApply(Preset preset, Settings settings)
        {
            // Both paths end in ApplyPresets on the given settings object, which may be the live
            // Settings or a copy.
            if (preset.Tag != null)
                this.ApplyPresets(preset.Tag, settings);
            else
                this.ApplyPresetFile(preset.FileName, settings);
        }

        /// <summary>
        /// Filters serialization by a PropertyToSerialize list: Settings keeps only the groups
        /// marked IsSerialized; a group with sub-entries keeps only the marked sub-properties;
        /// other groups keep their non-ignored properties; all other types serialize as usual.
        /// </summary>
        public class DynamicContractResolver : DefaultContractResolver
        {
            private readonly IList<PropertyToSerialize> _propertiesToSerialize;

            public DynamicContractResolver(IList<PropertyToSerialize> propertiesToSerialize)
            {
                _propertiesToSerialize = propertiesToSerialize;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (type == typeof(Settings))
                {
                    return base.CreateProperties(type, memberSerialization)
                        .Where(property => _propertiesToSerialize.Any(pts => pts.PropertyName == property.PropertyName && pts.IsSerialized == true))
                        .ToList();
                }

                if (!type.IsSubclassOf(typeof(SettingsBase)))
                    return base.CreateProperties(type, memberSerialization).ToList();

                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                // Finds the Settings property of this group type; if two properties share a type,
                // the first one's entry is used.
                string settingsName = typeof(Settings).GetProperties().First(p => p.PropertyType == type).Name;
                // Groups reach this point only when the Settings filter kept them, so an entry
                // normally exists; a SettingsBase without an entry makes First throw
                // InvalidOperationException.
                PropertyToSerialize settingsProperty = _propertiesToSerialize.First(p => p.PropertyName == settingsName);
                if (settingsProperty.SubProperties.Count > 0)
                {
                    return properties
                        .Where(property => settingsProperty.SubProperties.Any(sub => sub.PropertyName == property.PropertyName && sub.IsSerialized == true))
                        .ToList();
                }

                return properties.Where(property => !property.Ignored).ToList();
            }
        }
    }
}
