/*
 * Holds one image edit's full set of adjustment groups and a few plain values (strength, opacity
 * and blend mode), and acts as the single hub for their change notifications. Reflection over the
 * public properties finds every non-null SettingsBase group. Reset, the identity checks and the
 * tool lookup therefore cover whatever groups are present without listing them. Initialize makes
 * this object the Host of each group and relays the groups' property, merge and collection changes
 * as its own events with dotted paths; Uninitialize undoes this and must be paired with it. Save
 * writes the JSON form, escaped and, when the tier key allows, encrypted, to a file and then drops
 * that file from the preset image cache.
 */
using Calretec.Core.MVVM;
using Calretec.Engine.Properties;
using Calretec.Imaging;
using Calretec.Imaging.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Inherits change notification from NotificationObject; Setting_PropertyChanged re-raises each
    /// group's changes through it, prefixed with the group's property name.
    /// </summary>
    public class Settings : NotificationObject
    {
        #region Properties

        #region Strength

        /// <summary>
        /// A plain value, not a SettingsBase, so Reset, CanReset and the identity checks never
        /// touch it; the same holds for Version, Opacity and BlendMode.
        /// </summary>
        private double _Strength = 1;
        public double Strength
        {
            get => _Strength;
            set => SetAndRaisePropertyChanged(ref _Strength, value);
        }

        #endregion Strength

        /// <summary>
        /// Reads every public property of the runtime type on each call, so a group added as a new
        /// property is picked up without further wiring. Values that are not SettingsBase are left
        /// out. Nothing is cached, so each caller pays one reflection pass.
        /// </summary>
        private List<SettingsBase> GetSettings()
        {
            var settings = new List<SettingsBase>();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                // The type pattern also fails on null, so a group property that was never assigned
                // is skipped instead of causing a NullReferenceException.
                if (property.GetValue(this, null) is SettingsBase setting)
                {
                    settings.Add(setting);
                }
            }

            return settings;
        }
        /// <summary>
        /// True when at least one group reports that it can reset; false when there are no groups.
        /// </summary>
        public bool CanReset()
        {
            return GetSettings().Any(x => x.CanReset());
        }
        /// <summary>
        /// Resets each group in turn; the plain values keep their current values.
        /// </summary>
        public void Reset()
        {
            GetSettings().ForEach(x => x.Reset());
        }
        /// <summary>
        /// The group of type T, which a tool's behaviour edits (the tool configuration).
        /// </summary>
        public T GetToolSettings<T>() where T : SettingsBase => GetSettings().OfType<T>().First();
        /// <summary>
        /// Serialization runs before the try block, so a serializer exception reaches the caller;
        /// only escaping, encryption and writing are guarded. A null settings argument means
        /// Newtonsoft's default options.
        /// </summary>
        public void Save(string fileName, JsonSerializerSettings? settings = null, CryptionType cryptionType = CryptionType.Premium)
        {
            string serializedString = JsonConvert.SerializeObject(this, Formatting.Indented, settings);
            try
            {
                // Escapes line breaks and double quotes before encryption. For example, the text
                // "a": 1 followed by CRLF becomes <Qt>a<Qt>: 1<Ln>, so a reader must reverse both
                // replacements after decrypting. Only CRLF pairs are replaced; a lone LF stays as
                // it is.
                var output = serializedString.Replace("\r\n", "<Ln>").Replace("\"", "<Qt>");
                // Maps the tier to its key text; any value other than Free or Home falls through
                // to the Premium key.
                var key = cryptionType switch
                {
                    CryptionType.Free => CryptHelper.DiscountText,
                    CryptionType.Home => CryptHelper.HomeText,
                    _ => CryptHelper.PremiumText,
                };
                // A tier key that is not a Base64 DES key (this build ships placeholders, no key)
                // cannot encrypt; the text is then written as plain UTF-8, which
                // CryptHelper.TryDecryptString reads back as CryptionType.None.
                var bytes = CryptHelper.IsUsableKey(key) ? CryptHelper.Encryption(output, key) : System.Text.Encoding.UTF8.GetBytes(output);
                // WriteAllBytes creates the file or overwrites it whole in one call.
                File.WriteAllBytes(fileName, bytes);
            }
            catch (Exception)
            {
                // A write failure is shown to the user and then swallowed, so the caller gets no
                // exception and cannot tell the save failed.
                _ = MessageBox.Show(Engine.Resources.Format_CorruptedFile + Path.GetFileNameWithoutExtension(fileName) + Imaging.Resources.MsgBox_ReEditPreset);
            }

            // Runs whether or not the write succeeded, so a cached preview of this file is dropped
            // in both cases.
            PresetCache.RemoveFromImageCache(fileName);
        }

        # region Version

        /// <summary>
        /// Default version for a new instance when nothing assigns another.
        /// </summary>
        private Version _Version = new("0.142.0.0");
        public Version Version
        {
            get => _Version;
            // Stores the value without raising PropertyChanged, unlike the other settable members
            // here, so bindings are not told of a new version.
            set
            {
                _Version = value;
            }
        }

        #endregion Version

        #region Opacity

        /// <summary>
        /// A plain value outside GetSettings; Reset leaves it as it is.
        /// </summary>
        private double _Opacity = 1;
        public double Opacity
        {
            get => _Opacity;
            set => SetAndRaisePropertyChanged(ref _Opacity, value);
        }

        #endregion Opacity

        #region BlendMode

        /// <summary>
        /// Starts at Over and is also outside GetSettings.
        /// </summary>
        private TextureBlendMode _BlendMode = TextureBlendMode.Over;
        public TextureBlendMode BlendMode
        {
            get => _BlendMode;
            set => SetAndRaisePropertyChanged(ref _BlendMode, value);
        }

        #endregion BlendMode

        /// <summary>
        /// True only when every present group reports identity; with no groups, All yields true.
        /// </summary>
        public bool GetIsIdentity()
        {
            return GetSettings().All(x => x.GetIsIdentity());
        }
        /// <summary>
        /// The same test with every CropSettings group left out, so a crop alone does not stop the
        /// result from counting as identity.
        /// </summary>
        public bool GetIsIdentityIgnoreCrop()
        {
            return GetSettings().Where(x => x is not CropSettings).All(x => x.GetIsIdentity());
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        public Settings()
        {
            // Sharpen, Orientation and Levels also have field initializers, so each gets a second
            // new instance here. PhotoMontage, Dehaze, Denoise, SelectiveTone, GeometryFilter and
            // Deblur come only from their initializers. Metadata, GrabCut, Keystone and CA get
            // neither and stay null until assigned, which GetSettings skips. Each assignment goes
            // through a setter and raises PropertyChanged, but nothing can be subscribed yet.
            this.Sharpen = new();
            this.BasicAdjustments = new();
            this.Crop = new();
            this.Detail = new();
            this.Vignetting = new();
            this.Blur = new();
            this.BlackAndWhite = new();
            this.SplitToning = new();
            this.ToneCurve = new();
            this.GraduatedFilter = new();
            this.ColorRangeFilter = new();
            this.PaintFilter = new();
            this.RadialFilter = new();
            this.TiltShift = new();
            this.Desaturate = new();
            this.LensCorrections = new();
            this.HSL = new();
            this.Colorize = new();
            this.SelectiveColor = new();
            this.WhiteBalance = new();
            this.RedEyeCorrection = new();
            this.Frame = new();
            this.Texture = new();
            this.Text = new();
            this.LuminosityMask = new();
            this.ClusterMask = new();
            this.Mask = new();
            this.Levels = new();
            this.Lut = new();
            this.Internal = new();
            this.ColorBalance = new();
            this.Orientation = new();
            this.Dust = new();
            this.Grain = new();
        }

        #endregion Constructors

        #region APIs

        #region PhotoMontage

        /// <summary>
        /// Created by its initializer only; the constructor does not assign it.
        /// </summary>
        private PhotoMontageSettings _PhotoMontage = new();
        public PhotoMontageSettings PhotoMontage
        {
            get => _PhotoMontage;
            set => SetAndRaisePropertyChanged(ref _PhotoMontage, value);
        }

        #endregion PhotoMontage

        #region Orientation

        private OrientationSettings _Orientation = new();
        public OrientationSettings Orientation
        {
            get => _Orientation;
            set => SetAndRaisePropertyChanged(ref _Orientation, value);
        }

        #endregion Orientation

        #region Dehaze

        private DehazeSettings _Dehaze = new();
        public DehazeSettings Dehaze
        {
            get => _Dehaze;
            set => SetAndRaisePropertyChanged(ref _Dehaze, value);
        }

        #endregion Dehaze

        #region Denoise

        private DenoiseSettings _Denoise = new();
        public DenoiseSettings Denoise
        {
            get => _Denoise;
            set => SetAndRaisePropertyChanged(ref _Denoise, value);
        }

        #endregion Denoise

        #region Sharpen

        private SharpenSettings _Sharpen = new();
        public SharpenSettings Sharpen
        {
            get => _Sharpen;
            set => SetAndRaisePropertyChanged(ref _Sharpen, value);
        }

        #endregion Sharpen

        #region Levels

        private LevelsSettings _Levels = new();
        public LevelsSettings Levels
        {
            get => _Levels;
            set => SetAndRaisePropertyChanged(ref _Levels, value);
        }

        #endregion Levels

        #region SelectiveTone

        private SelectiveToneSettings _SelectiveTone = new();
        public SelectiveToneSettings SelectiveTone
        {
            get => _SelectiveTone;
            set => SetAndRaisePropertyChanged(ref _SelectiveTone, value);
        }

        #endregion SelectiveTone

        #region Texture

        /// <summary>
        /// No initializer; the constructor creates it.
        /// </summary>
        private TextureSettings _Texture;
        public TextureSettings Texture
        {
            get => _Texture;
            set => SetAndRaisePropertyChanged(ref _Texture, value);
        }
        #endregion Texture

        #region Lut

        private LutSettings _Lut;
        public LutSettings Lut
        {
            get => _Lut;
            set => SetAndRaisePropertyChanged(ref _Lut, value);
        }

        #endregion Lut

        #region Grain

        private GrainSettings _Grain;
        public GrainSettings Grain
        {
            get => _Grain;
            set => SetAndRaisePropertyChanged(ref _Grain, value);
        }

        #endregion Grain

        #region Frame

        private FrameSettings _Frame;
        public FrameSettings Frame
        {
            get => _Frame;
            set => SetAndRaisePropertyChanged(ref _Frame, value);
        }

        #endregion Frame

        #region WhiteBalance

        private WhiteBalanceSettings _WhiteBalance;
        public WhiteBalanceSettings WhiteBalance
        {
            get => _WhiteBalance;
            set => SetAndRaisePropertyChanged(ref _WhiteBalance, value);
        }

        #endregion WhiteBalance

        #region Colorize

        private ColorizeSettings _Colorize;
        public ColorizeSettings Colorize
        {
            get => _Colorize;
            set => SetAndRaisePropertyChanged(ref _Colorize, value);
        }

        #endregion Colorize

        #region SelectiveColor

        private SelectiveColorSettings _SelectiveColor;
        public SelectiveColorSettings SelectiveColor
        {
            get => _SelectiveColor;
            set => SetAndRaisePropertyChanged(ref _SelectiveColor, value);
        }

        #endregion SelectiveColor

        #region HSL

        private HSLSettings _HSL;
        public HSLSettings HSL
        {
            get => _HSL;
            set => SetAndRaisePropertyChanged(ref _HSL, value);
        }

        #endregion HSL

        #region Metadata

        private MetadataSettings _Metadata;
        public MetadataSettings Metadata
        {
            get => _Metadata;
            set
            {
                // Assigning a value equal by == to the current one returns without notifying;
                // otherwise the field is replaced and PropertyChanged is raised with the property
                // name.
                if (_Metadata == value)
                {
                    return;
                }

                _Metadata = value;
                RaisePropertyChanged(nameof(Metadata));
            }
        }

        #endregion Metadata

        #region BasicAdjustments

        private BasicSettings _BasicAdjustments;
        public BasicSettings BasicAdjustments
        {
            get => _BasicAdjustments;
            set
            {
                if (_BasicAdjustments == value)
                {
                    return;
                }

                _BasicAdjustments = value;
                RaisePropertyChanged(nameof(BasicAdjustments));
            }
        }

        #endregion BasicAdjustments

        #region ToneCurve

        private ToneCurveSettings _ToneCurve;
        public ToneCurveSettings ToneCurve
        {
            get => _ToneCurve;
            set
            {
                if (_ToneCurve == value)
                {
                    return;
                }

                _ToneCurve = value;
                RaisePropertyChanged(nameof(ToneCurve));
            }
        }

        #endregion ToneCurve

        #region Internal

        private InternalSettings _Internal;
        public InternalSettings Internal
        {
            get => _Internal;
            set
            {
                if (_Internal == value)
                {
                    return;
                }

                _Internal = value;
                RaisePropertyChanged(nameof(Internal));
            }
        }

        #endregion Internal

        #region Detail

        private DetailSettings _Detail;
        public DetailSettings Detail
        {
            get => _Detail;
            set
            {
                if (_Detail == value)
                {
                    return;
                }

                _Detail = value;
                RaisePropertyChanged(nameof(Detail));
            }
        }

        #endregion Detail

        #region Crop

        private CropSettings _Crop;
        public CropSettings Crop
        {
            get => _Crop;
            set
            {
                if (_Crop == value)
                {
                    return;
                }

                _Crop = value;
                RaisePropertyChanged(nameof(Crop));
            }
        }

        #endregion Crop

        #region Dust

        private DustSettings _Dust;
        public DustSettings Dust
        {
            get => _Dust;
            set
            {
                if (_Dust == value)
                {
                    return;
                }

                _Dust = value;
                RaisePropertyChanged(nameof(Dust));
            }
        }

        #endregion Dust

        #region GrabCut

        private GrabCutSettings _GrabCut;
        public GrabCutSettings GrabCut
        {
            get => _GrabCut;
            set
            {
                if (_GrabCut == value)
                {
                    return;
                }

                _GrabCut = value;
                RaisePropertyChanged(nameof(GrabCut));
            }
        }

        #endregion GrabCut

        #region BlackAndWhite

        private BlackAndWhiteSettings _BlackAndWhite;
        public BlackAndWhiteSettings BlackAndWhite
        {
            get => _BlackAndWhite;
            set => SetAndRaisePropertyChanged(ref _BlackAndWhite, value);
        }

        #endregion BlackAndWhite

        #region Blur

        private BlurSettings _Blur;
        public BlurSettings Blur
        {
            get => _Blur;
            set
            {
                if (_Blur == value)
                {
                    return;
                }

                _Blur = value;
                RaisePropertyChanged(nameof(Blur));
            }
        }

        #endregion Blur

        #region SplitToning

        private SplitToningSettings _SplitToning;
        public SplitToningSettings SplitToning
        {
            get => _SplitToning;
            set
            {
                if (_SplitToning == value)
                {
                    return;
                }

                _SplitToning = value;
                RaisePropertyChanged(nameof(SplitToning));
            }
        }

        #endregion SplitToning

        #region ColorBalance

        private ColorBalanceSettings _ColorBalance;
        public ColorBalanceSettings ColorBalance
        {
            get => _ColorBalance;
            set
            {
                if (_ColorBalance == value)
                {
                    return;
                }

                _ColorBalance = value;
                RaisePropertyChanged(nameof(ColorBalance));
            }
        }

        #endregion ColorBalance

        #region LuminosityMask

        private LuminosityMaskSettings _LuminosityMask;
        public LuminosityMaskSettings LuminosityMask
        {
            get => _LuminosityMask;
            set
            {
                if (_LuminosityMask == value)
                {
                    return;
                }

                _LuminosityMask = value;
                RaisePropertyChanged(nameof(LuminosityMask));
            }
        }

        #endregion LuminosityMask

        #region ClusterMask

        private ClusterMaskSettings _ClusterMask;
        public ClusterMaskSettings ClusterMask
        {
            get => _ClusterMask;
            set
            {
                if (_ClusterMask == value)
                {
                    return;
                }

                _ClusterMask = value;
                RaisePropertyChanged(nameof(ClusterMask));
            }
        }

        #endregion ClusterMask

        #region Mask

        private MaskSettings _Mask;
        public MaskSettings Mask
        {
            get => _Mask;
            set
            {
                if (_Mask == value)
                {
                    return;
                }

                _Mask = value;
                RaisePropertyChanged(nameof(Mask));
            }
        }

        #endregion Mask

        #region Text

        private TextSettings _Text;
        public TextSettings Text
        {
            get => _Text;
            set => SetAndRaisePropertyChanged(ref _Text, value);
        }

        #endregion Text

        #region GraduatedFilter

        private GraduatedFilterSettings _GraduatedFilter;
        public GraduatedFilterSettings GraduatedFilter
        {
            get => _GraduatedFilter;
            set
            {
                if (_GraduatedFilter == value)
                {
                    return;
                }

                _GraduatedFilter = value;
                RaisePropertyChanged(nameof(GraduatedFilter));
            }
        }

        #endregion GraduatedFilter

        #region ColorRangeFilter

        private ColorRangeFilterSettings _ColorRangeFilter;
        public ColorRangeFilterSettings ColorRangeFilter
        {
            get => _ColorRangeFilter;
            set => SetAndRaisePropertyChanged(ref _ColorRangeFilter, value);
        }

        #endregion ColorRangeFilter

        #region PaintFilter

        private PaintFilterSettings _PaintFilter;
        public PaintFilterSettings PaintFilter
        {
            get => _PaintFilter;
            set
            {
                if (_PaintFilter == value)
                {
                    return;
                }

                _PaintFilter = value;
                RaisePropertyChanged(nameof(PaintFilter));
            }
        }

        #endregion PaintFilter

        #region RadialFilter

        private RadialFilterSettings _RadialFilter;
        public RadialFilterSettings RadialFilter
        {
            get => _RadialFilter;
            set
            {
                if (_RadialFilter == value)
                {
                    return;
                }

                _RadialFilter = value;
                RaisePropertyChanged(nameof(RadialFilter));
            }
        }

        #endregion RadialFilter

        #region GeometryFilter

        private GeometryFilterSettings _GeometryFilter = new();
        public GeometryFilterSettings GeometryFilter
        {
            get => _GeometryFilter;
            set => SetAndRaisePropertyChanged(ref _GeometryFilter, value);
        }

        #endregion GeometryFilter

        #region Deblur

        // The JSON copies carry the trace and radius; the kernel bitmap is rebuilt from them when
        // read back (DeblurSettings.OnDeserialized).
        private DeblurSettings _Deblur = new();
        public DeblurSettings Deblur
        {
            get => _Deblur;
            set => SetAndRaisePropertyChanged(ref _Deblur, value);
        }

        #endregion Deblur

        #region TiltShift

        private TiltShiftSettings _TiltShift;
        public TiltShiftSettings TiltShift
        {
            get => _TiltShift;
            set
            {
                if (_TiltShift == value)
                {
                    return;
                }

                _TiltShift = value;
                RaisePropertyChanged(nameof(TiltShift));
            }
        }

        #endregion TiltShift

        #region Desaturate

        private DesaturateSettings _Desaturate;
        public DesaturateSettings Desaturate
        {
            get => _Desaturate;
            set
            {
                if (_Desaturate == value)
                {
                    return;
                }

                _Desaturate = value;
                RaisePropertyChanged(nameof(Desaturate));
            }
        }

        #endregion Desaturate

        #region Keystone

        private KeystoneSettings _Keystone;
        public KeystoneSettings Keystone
        {
            get => _Keystone;
            set
            {
                if (_Keystone == value)
                {
                    return;
                }

                _Keystone = value;
                RaisePropertyChanged(nameof(Keystone));
            }
        }

        #endregion Keystone

        #region LensCorrections

        private LensCorrectionsSettings _LensCorrections;
        public LensCorrectionsSettings LensCorrections
        {
            get => _LensCorrections;
            set
            {
                if (_LensCorrections == value)
                {
                    return;
                }

                _LensCorrections = value;
                RaisePropertyChanged(nameof(LensCorrections));
            }
        }

        #endregion LensCorrections

        #region RedEyeCorrection

        private RedEyeCorrectionSettings _RedEyeCorrection;
        public RedEyeCorrectionSettings RedEyeCorrection
        {
            get => _RedEyeCorrection;
            set
            {
                if (_RedEyeCorrection == value)
                {
                    return;
                }

                _RedEyeCorrection = value;
                RaisePropertyChanged(nameof(RedEyeCorrection));
            }
        }

        #endregion RedEyeCorrection

        #region Vignetting

        private VignettingSettings _Vignetting;
        public VignettingSettings Vignetting
        {
            get => _Vignetting;
            set
            {
                if (_Vignetting == value)
                {
                    return;
                }

                _Vignetting = value;
                RaisePropertyChanged(nameof(Vignetting));
            }
        }

        #endregion Vignetting

        #region CA

        private CASettings _CA;
        public CASettings CA
        {
            get => _CA;
            set
            {
                if (_CA == value)
                {
                    return;
                }

                _CA = value;
                RaisePropertyChanged(nameof(CA));
            }
        }

        #endregion CA

        /// <summary>
        /// Raised only through the internal On methods below, so only code inside this assembly can
        /// fire them, and the sender is always this Settings.
        /// </summary>
        public event EventHandler? Reseting;
        public event EventHandler? Reseted;
        /// <summary>
        /// Carries the group involved in SettingsBaseEventArgs.Settings.
        /// </summary>
        public event EventHandler<SettingsBaseEventArgs>? NewPreset;

        internal void OnReseting()
        {
            Reseting?.Invoke(this, EventArgs.Empty);
        }
        internal void OnNewPreset(SettingsBase settings)
        {
            NewPreset?.Invoke(this, new SettingsBaseEventArgs() { Settings = settings });
        }
        internal void OnReseted()
        {
            Reseted?.Invoke(this, EventArgs.Empty);
        }

        #endregion APIs

        #region Initialize

        /// <summary>
        /// Must run before any change is relayed. It makes this the Host of every present group,
        /// hooks their PropertyChanged and merge events, and then hooks the observable lists inside
        /// six groups. Handlers attach to the objects held at call time, so a group assigned later
        /// is not hooked until Uninitialize and Initialize run again. Calling Initialize twice adds
        /// each handler twice. RedEyeCorrection, GraduatedFilter, RadialFilter, PaintFilter,
        /// TiltShift and Text must be non-null here.
        /// </summary>
        public void Initialize()
        {
            GetSettings().ForEach(OnPopulating);

            RedEyeCorrection.RedEyeCorrections.CollectionChanged += RedEyeCorrections_CollectionChanged;
            GraduatedFilter.GraduatedFilters.CollectionChanged += GraduatedFilters_CollectionChanged;
            RadialFilter.RadialFilters.CollectionChanged += RadialFilters_CollectionChanged;
            PaintFilter.PaintFilters.CollectionChanged += PaintFilters_CollectionChanged;
            // Paint filters already in the list get their stroke handler here; filters added later
            // are hooked in PaintFilters_CollectionChanged.
            foreach (PaintFilterInfo item in PaintFilter.PaintFilters)
            {
                item.Strokes.CollectionChanged += PaintFilterStrokes_CollectionChanged;
            }
            TiltShift.Strokes.CollectionChanged += Strokes_CollectionChanged;
            Text.TextBoxes.CollectionChanged += TextBoxes_CollectionChanged;
        }

        /// <summary>
        /// Reports edits to lists inside groups with a dotted path naming the list, the index, and
        /// the old or new item.
        /// </summary>
        public event DetailedCollectionChangedEventHandler? CollectionChanged;
        /// <summary>
        /// Only Add and Remove are forwarded, and only the first item of the batch with its
        /// starting index; Replace, Move and Reset raise nothing, and with no subscribers the
        /// method returns at once. Example: a text box added at index 3 of Text.TextBoxes raises
        /// the path "Text.TextBoxes", index 3, old null, and the box as the new item.
        /// </summary>
        private void RaiseCollectionChanged(string item, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged == null) return;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    CollectionChanged.Invoke(this, new DetailedCollectionChangedEventArgs(item, e.NewStartingIndex, null, e.NewItems[0]));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    CollectionChanged.Invoke(this, new DetailedCollectionChangedEventArgs(item, e.OldStartingIndex, e.OldItems[0], null));
                    break;
            }
        }
        private void TextBoxes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(nameof(Text) + "." + nameof(Text.TextBoxes), e);
        }
        private void Strokes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(nameof(TiltShift) + "." + nameof(TiltShift.Strokes), e);
        }
        private void RedEyeCorrections_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(nameof(RedEyeCorrection) + "." + nameof(RedEyeCorrection.RedEyeCorrections), e);
        }
        /// <summary>
        /// The sender is one paint filter's stroke list, so the loop finds its owner to build an
        /// indexed path. For example, strokes of the filter at index 2 give
        /// "PaintFilter.PaintFilters[2].Strokes". A sender that matches no filter raises nothing,
        /// and the -1 check stops an unfound index from being reported.
        /// </summary>
        private void PaintFilterStrokes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (PaintFilterInfo item in PaintFilter.PaintFilters)
            {
                if (item.Strokes == sender)
                {
                    int index = PaintFilter.PaintFilters.IndexOf(item);
                    if (index == -1)
                    {
                        return;
                    }

                    RaiseCollectionChanged(string.Format(nameof(PaintFilter) + "." + nameof(PaintFilter.PaintFilters) + "[{0}]." + nameof(PaintFilterInfo.Strokes), index), e);
                    return;
                }
            }
        }
        private void RadialFilters_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(nameof(RadialFilter) + "." + nameof(RadialFilter.RadialFilters), e);
        }
        private void GraduatedFilters_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(nameof(GraduatedFilter) + "." + nameof(GraduatedFilter.GraduatedFilters), e);
        }
        /// <summary>
        /// Besides relaying the edit, this keeps the stroke subscriptions in step. Each added
        /// filter's Strokes gets the stroke handler and each removed filter's Strokes loses it, so
        /// edits to removed filters are no longer reported. Only the first item is reported, but
        /// every item in the batch is hooked or unhooked.
        /// </summary>
        private void PaintFilters_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged == null) return;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    CollectionChanged.Invoke(this, new DetailedCollectionChangedEventArgs(nameof(PaintFilter) + "." + nameof(PaintFilter.PaintFilters), e.NewStartingIndex, null, e.NewItems[0]));
                    foreach (PaintFilterInfo item in e.NewItems)
                    {
                        item.Strokes.CollectionChanged += PaintFilterStrokes_CollectionChanged;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    CollectionChanged.Invoke(this, new DetailedCollectionChangedEventArgs(nameof(PaintFilter) + "." + nameof(PaintFilter.PaintFilters), e.OldStartingIndex, e.OldItems[0], null));
                    foreach (PaintFilterInfo item in e.OldItems)
                    {
                        item.Strokes.CollectionChanged -= PaintFilterStrokes_CollectionChanged;
                    }
                    break;
            }
        }

        #region Events

        /// <summary>
        /// Relayed from every group's merge events with this object as sender, so a listener sees
        /// one pair of events no matter which group merges.
        /// </summary>
        public event EventHandler? MergeStarted;
        public event EventHandler? MergeEnded;

        void OnMergeEnded(object? sender, EventArgs e)
        {
            MergeEnded?.Invoke(this, EventArgs.Empty);
        }
        void OnMergeStarted(object? sender, EventArgs e)
        {
            MergeStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns a group's change into a change of this object. The sender is matched by reference
        /// against each group property, and the name becomes a dotted path, such as "Blur.X" for
        /// property X of the Blur group. That group's NotifyPresetChanged also runs. A sender found
        /// in no property passes its bare name through unchanged.
        /// </summary>
        private void Setting_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            string? propertyName = e.PropertyName;
            // Changes under these names are not relayed at all, not even with a prefix.
            if (propertyName == nameof(Internal) || propertyName == nameof(CollectionChanged) || propertyName == nameof(NewPreset))
            {
                return;
            }

            // The reflection pass repeats for every change event, so its cost grows with the
            // number of properties.
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.GetValue(this, null) is SettingsBase setting && setting == sender)
                {
                    propertyName = property.Name + "." + propertyName;
                    setting.NotifyPresetChanged();
                    break;
                }
            }

            // Detailed arguments carry the old and new values, which are forwarded with the
            // prefixed name; plain arguments forward only the name.
            if (e is DetailedPropertyChangedEventArgs args)
            {
                RaisePropertyChanged(args.OldValue, args.NewValue, propertyName);
            }
            else
            {
                RaisePropertyChanged(propertyName);
            }
        }

        #endregion Events

        #endregion Initialize

        #region Uninitialize

        /// <summary>
        /// Reverses Initialize: it unhooks the lists first and then the groups, clearing each
        /// group's Host. Handlers are removed from the objects held now, so if a group is replaced
        /// between the two calls, the old one stays hooked.
        /// </summary>
        public void Uninitialize()
        {
            RedEyeCorrection.RedEyeCorrections.CollectionChanged -= RedEyeCorrections_CollectionChanged;
            GraduatedFilter.GraduatedFilters.CollectionChanged -= GraduatedFilters_CollectionChanged;
            RadialFilter.RadialFilters.CollectionChanged -= RadialFilters_CollectionChanged;
            PaintFilter.PaintFilters.CollectionChanged -= PaintFilters_CollectionChanged;
            // Every filter still in the list loses its stroke handler; removing a handler that was
            // never added has no effect.
            foreach (PaintFilterInfo item in PaintFilter.PaintFilters)
            {
                item.Strokes.CollectionChanged -= PaintFilterStrokes_CollectionChanged;
            }
            TiltShift.Strokes.CollectionChanged -= Strokes_CollectionChanged;
            Text.TextBoxes.CollectionChanged -= TextBoxes_CollectionChanged;

            GetSettings().ForEach(OnUnpopulating);
        }

        #region APIs

        /// <summary>
        /// Host links the group back to this object, and the three subscriptions let
        /// Setting_PropertyChanged and the merge relays receive the group's events.
        /// </summary>
        private void OnPopulating(SettingsBase setting)
        {
            setting.Host = this;
            setting.PropertyChanged += Setting_PropertyChanged;
            setting.MergeStarted += OnMergeStarted;
            setting.MergeEnded += OnMergeEnded;
        }

        /// <summary>
        /// Clears Host after unsubscribing, so the group no longer points to a Settings that no
        /// longer listens to it.
        /// </summary>
        private void OnUnpopulating(SettingsBase setting)
        {
            setting.PropertyChanged -= Setting_PropertyChanged;
            setting.MergeStarted -= OnMergeStarted;
            setting.MergeEnded -= OnMergeEnded;
            setting.Host = null;
        }

        #endregion

        #endregion Uninitialize
    }
}
