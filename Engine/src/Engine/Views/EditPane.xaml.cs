/*
 * Code-behind for a WPF editing pane that ties the edit palettes, the preset, frame and texture
 * lists and the colour balance controls to the FreeEditorShellViewModel set as its DataContext.
 * Once the DataContext arrives, the pane subscribes to tool, feature and active-document changes,
 * maps palettes to tool types and places each tool object inside its palette. From then on,
 * expanding a palette activates its tool and a user collapse activates DummyTool. A tool change
 * expands only the matching palette, with isUpdatingPalettes guarding the round trip. The lists
 * are bound lazily on the first tool change, and favourites, collapsed groups and the preset
 * filter are kept in application settings. Slider and tone curve drags are wrapped into one
 * grouped settings change on the active view model, and premium palettes below Pro offer an
 * upgrade dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Calretec.Boost;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Core;
using Calretec.DesignSurface;
using Calretec.Engine.ViewModels;
using Calretec.Engine;
using Calretec.Engine.Converters;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Controls;
using Calretec.ServiceLocation;
using Engine.ViewModels;
using Engine.Converters;
using Frame = Calretec.Imaging.BitmapSources.Frame;

namespace Engine.Views
{

    public partial class EditPane : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Taken from DataContext in EditPane_DataContextChanged. Nearly every handler dereferences
        /// it, so they assume that method has already run with a FreeEditorShellViewModel.
        /// </summary>
        private FreeEditorShellViewModel freeEditorShellViewModel;
        /// <summary>
        /// Built once in the constructor and exposed by the read-only properties below. The filter
        /// menu items and the preset palette's reset button receive them in
        /// EditPane_DataContextChanged.
        /// </summary>
        private RelayCommandOld resetPresetCommand;
        private RelayCommandOld refreshPresetCommand;
        private RelayCommandOld refreshFramesCommand;
        private RelayCommandOld refreshTexturesCommand;
        private RelayCommandOld filterPresetsCommand;
        private RelayCommandOld filterFramesCommand;
        /// <summary>
        /// These start as empty sources with no View, which is why FeaturesChanged_Handler checks
        /// View for null. RefreshFramesCommand_ExecuteDelegate and
        /// RefreshTexturesCommand_ExecuteDelegate replace the frame and texture sources with
        /// grouped, sorted and filtered ones.
        /// </summary>
        private System.Windows.Data.CollectionViewSource frameCollectionViewSource = new System.Windows.Data.CollectionViewSource();
        private System.Windows.Data.CollectionViewSource textureCollectionViewSource = new System.Windows.Data.CollectionViewSource();
        private System.Windows.Data.CollectionViewSource textureNoneCollectionViewSource = new System.Windows.Data.CollectionViewSource();
        private System.Windows.Data.CollectionViewSource frameNoneCollectionViewSource = new System.Windows.Data.CollectionViewSource();
        /// <summary>
        /// True only while ToolService_ActiveToolChanged sets IsExpanded on the palettes. It lets
        /// Palette_Collapsed tell those programmatic collapses from the user's, so it does not
        /// switch to DummyTool in the middle of the update.
        /// </summary>
        private bool isUpdatingPalettes;
        /// <summary>
        /// Each timer is created on first use. It keeps its list's IsAnimated off for a short time
        /// after the list is re-sorted, then turns it back on in its Tick handler and stops.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer presetAnimationTimer;
        private System.Windows.Threading.DispatcherTimer frameAnimationTimer;
        private System.Windows.Threading.DispatcherTimer textureAnimationTimer;
        /// <summary>
        /// Every palette that shows a tool's panel (the tool is its own panel), with its tool.
        /// </summary>
        private Dictionary<Palette, Type> toolPalettes;
        /// <summary>
        /// The view model a slider drag began its grouped settings change on, until the drag ends.
        /// </summary>
        private EngineViewModel draggingViewModel;

        public EditPane()
        {
            // Must come first, because the filter call at the end of the constructor writes to
            // named menu items and the preset palette, which InitializeComponent creates.
            InitializeComponent();

            resetPresetCommand = new RelayCommandOld(ResetPresetCommand_ExecuteDelegate);
            refreshPresetCommand = new RelayCommandOld(RefreshPresetCommand_ExecuteDelegate);
            refreshFramesCommand = new RelayCommandOld(RefreshFramesCommand_ExecuteDelegate);
            refreshTexturesCommand = new RelayCommandOld(RefreshTexturesCommand_ExecuteDelegate);
            filterPresetsCommand = new RelayCommandOld(FilterPresetsCommand_ExecuteDelegate);
            filterFramesCommand = new RelayCommandOld(FilterFramesCommand_ExecuteDelegate);

            // Everything that needs the shell view model waits for DataContext; the constructor
            // wires only the commands, the thumb events and the saved preset filter.
            DataContextChanged += EditPane_DataContextChanged;
            // Also when the slider has handled the drag events itself.
            AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(Slider_DragStarted), true);
            // Passing true as the last argument delivers Thumb drag events even after a Slider has
            // marked them handled. Every Thumb in the pane, including scroll bar thumbs, reaches
            // these handlers, so Slider_DragStarted filters them.
            AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(Slider_DragCompleted), true);

            // Restores the saved preset filter (check marks, PresetManager flags and palette
            // highlight) before any DataContext exists. PresetManager is reached through the
            // service locator, not the view model, so this works this early.
            FilterPresetsCommand_ExecuteDelegate(Properties.Settings.Default.PresetFilter);
            FilterFramesCommand_ExecuteDelegate(Properties.Settings.Default.FrameFilter);
        }

        /// <summary>
        /// Each command property returns the single instance created in the constructor.
        /// </summary>
        public RelayCommandOld ResetPreset
        {
            get
            {
                return resetPresetCommand;
            }
        }

        public RelayCommandOld RefreshPreset
        {
            get
            {
                return refreshPresetCommand;
            }
        }

        public RelayCommandOld FilterPresets
        {
            get
            {
                return filterPresetsCommand;
            }
        }

        public RelayCommandOld FilterFrames
        {
            get
            {
                return filterFramesCommand;
            }
        }

        public RelayCommandOld RefreshFrames
        {
            get
            {
                return refreshFramesCommand;
            }
        }

        public RelayCommandOld RefreshTextures
        {
            get
            {
                return refreshTexturesCommand;
            }
        }

        private void EditPane_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The as-cast gives null for any other DataContext type, and the next line would then
            // throw. The three subscriptions drive the palettes, the premium flags and the lazy
            // list binding.
            freeEditorShellViewModel = (DataContext as FreeEditorShellViewModel);
            freeEditorShellViewModel.ToolService.ActiveToolChanged += ToolService_ActiveToolChanged;
            freeEditorShellViewModel.FeaturesChanged += FeaturesChanged_Handler;
            // A document opening binds the lists (and the palettes follow the tool still active),
            // so they show their items before any tool is picked.
            freeEditorShellViewModel.PropertyChanged += (s, a) =>
            {
                // Only a non-null active document triggers this. It replays the current tool
                // through ToolService_ActiveToolChanged, which binds the lists on first use and
                // expands the palette of the tool already active.
                if (a.PropertyName == nameof(FreeEditorShellViewModel.ActiveViewModel) && freeEditorShellViewModel.ActiveViewModel != null)
                    ToolService_ActiveToolChanged(this, new Editor.DesignSurface.Tools.ToolEventArgs(freeEditorShellViewModel.ToolService.ActiveTool));
            };

            // The preset palette's reset button runs ResetPresetCommand_ExecuteDelegate.
            PresetPalette.ResetCommand = ResetPreset;

            (FindResource("Calretec.Engine:PaletteExpansionConverter") as PaletteExpansionConverter)
                .ViewModel = (freeEditorShellViewModel);

            // The CommandParameter strings are the exact keys FilterPresetsCommand_ExecuteDelegate
            // compares against, and the values saved as PresetFilter. All of them must be spelled
            // alike.
            AllPresetsFilterMenuItem.Command = FilterPresets;
            AllPresetsFilterMenuItem.CommandParameter = "All presets";

            FavoritePresetsFilterMenuItem.Command = FilterPresets;
            FavoritePresetsFilterMenuItem.CommandParameter = "Favorite presets";

            FeaturedPresetsFilterMenuItem.Command = FilterPresets;
            FeaturedPresetsFilterMenuItem.CommandParameter = "Featured presets";

            // The tilt-shift palette has its own handler (tracked as "Effect"); the other two share
            // the one that tracks the click as "Color".
            TiltShiftPalette.NotAvailableClick += TiltShiftPalette_NotAvailableClick;
            ColorEffectPalette.NotAvailableClick += ColorBalancePalette_NotAvailableClick;
            FilterPalette.NotAvailableClick += ColorBalancePalette_NotAvailableClick;
            // Sets the premium palettes' initial state from IsPro. FeaturesChanged_Handler calls
            // this again whenever features change.
            UpdateNotAvailablePalettes();

            // The colour balance wheel registers its properties under hidden names, so it is
            // bound here rather than in the markup.
            ColorBalanceControl.SetBinding(HueSaturationControl.HueProperty, new Binding("ActiveViewModel.Settings.ColorBalance.Hue"));
            // These two bindings target the master hue and saturation. BindColorBalanceWheel
            // replaces them once a mode or zone button is checked.
            ColorBalanceControl.SetBinding(HueSaturationControl.SaturationProperty, new Binding("ActiveViewModel.Settings.ColorBalance.Saturation"));
            // The mode buttons show and set the modes the render reads: the wheel, three-way and
            // split toning. In each the wheel edits the values the mode renders (BindColorBalanceWheel).
            foreach (var (button, mode) in new[] { (ColorBalanceModeAllButton, ColorBalanceMode.All), (ColorBalanceModeShadowsButton, ColorBalanceMode.ThreeWay), (ColorBalanceModeHighlightsButton, ColorBalanceMode.SplitToning) })
            {
                // OneWay through EnumToValueConverter, so each button shows as checked only while
                // the settings' Mode equals its own mode. For example, Mode = ThreeWay checks just
                // the shadows button. Writing the mode back is left to the Checked handler on the
                // next line.
                button.SetBinding(RadioButton.IsCheckedProperty, new Binding("ActiveViewModel.Settings.ColorBalance.Mode") { Mode = BindingMode.OneWay, Converter = new Calretec.Controls.Converters.EnumToValueConverter { TrueValue = true, FalseValue = false }, ConverterParameter = mode });
                // Mode is written before the rebind because BindColorBalanceWheel reads the new
                // Mode to choose the wheel's properties and to enable the zone buttons.
                button.Checked += (_, _) => { freeEditorShellViewModel.ActiveViewModel.Settings.ColorBalance.Mode = mode; BindColorBalanceWheel(); };
            }
            // Picking a zone only rebinds the wheel to that zone's values; the mode stays as it
            // is.
            foreach (var button in ColorBalanceZoneGrid.Children.OfType<RadioButton>())
            {
                button.Checked += (_, _) => BindColorBalanceWheel();
            }

            // ToolService_ActiveToolChanged, ToolPalette_Expanded and the loop below all read this
            // map. A palette missing from it never follows tool changes, and ToolPalette_Expanded
            // throws KeyNotFoundException for it.
            toolPalettes = new Dictionary<Palette, Type>
            {
                { PrimaryEditsPalette, typeof(CropTool) },
                { InfoPalette, typeof(InfoTool) },
                { TiltShiftPalette, typeof(TiltShiftTool) },
                { WatermarkPalette, typeof(WatermarkTool) },
                { LuminosityMaskPalette, typeof(MaskTool) },
                { DesaturatePalette, typeof(DesaturateTool) },
                { RedEyePalette, typeof(RedEyeCorrectionTool) },
                { LuminosityPalette, typeof(LuminosityMaskTool) },
                { GraduatedFilterPalette, typeof(GraduatedFilterTool) },
                { RadialFilterPalette, typeof(RadialFilterTool) },
                { PaintFilterPalette, typeof(PaintFilterTool) },
                { GeometryFilterPalette, typeof(GeometryFilterTool) },
                { DustPalette, typeof(DustTool) },
                { KeystonePalette, typeof(KeystoneTool) },
                { DeblurPalette, typeof(DeblurTool) },
                { BlackAndWhitePalette, typeof(BlackAndWhiteTool) },
                { HSLPalette, typeof(HSLTool) },
                { WhiteBalancePalette, typeof(WhiteBalanceTool) },
                { ColorRangeFilterPalette, typeof(ColorRangeFilterTool) },
                { ClusterMaskPalette, typeof(ClusterMaskTool) },
                { NoiseEstimationPalette, typeof(NoiseEstimationTool) },
            };
            // Each tool object, found by its type, becomes the content of its palette, or of
            // CropToolHost for the primary edits palette. The result of FindTool is used exactly
            // as returned.
            foreach (var pair in toolPalettes)
            {
                // The crop panel sits above the primary edits' sliders.
                var host = pair.Key == PrimaryEditsPalette ? CropToolHost : pair.Key;
                host.Content = freeEditorShellViewModel.ToolService.FindTool(pair.Value);
            }
        }

        /// <summary>
        /// Below Pro the premium palettes show their upgrade button (NotAvailableClick).
        /// </summary>
        private void UpdateNotAvailablePalettes()
        {
            // One assignment chain gives all four flags the same value: true below Pro, false at
            // Pro.
            TexturePalette.IsNotAvailable = TiltShiftPalette.IsNotAvailable = ColorEffectPalette.IsNotAvailable
                = FilterPalette.IsNotAvailable = !freeEditorShellViewModel.IsPro;
        }

        private MessageDialogResult DoAppShowMessage(
          string message,
          string title = null,
          string okButtonText = null,
          string cancelButtonText = null,
          string extraButtonText = null,
          string checkBoxText = null,
          string detailedText = null,
          object tag = null)
        {
            // PreventDragDrop is disposed when the using block ends, which is after the modal
            // dialog has returned. The main window serves both as the dialog's owner and as the
            // window whose drag and drop is held off.
            using (new PreventDragDrop(System.Windows.Application.Current.MainWindow))
            {
                return SimpleMessageDialog.Show(
                  System.Windows.Application.Current.MainWindow,
                  message,
                  string.IsNullOrEmpty(title) ? freeEditorShellViewModel.AppName : title,
                  okButtonText,
                  cancelButtonText,
                  extraButtonText, checkBoxText, detailedText, tag);
            }
        }

        /// <summary>
        /// For non-pro users, offers the upgrade. Only a Yes (purchase) answer opens the localized upgrade
        /// page and records the event; pro users and any other answer do nothing.
        /// </summary>
        private void Current_NotAvailableClick(object sender, EventArgs e)
        {
            // For Pro users the || short-circuits, so no dialog appears. Otherwise the dialog's OK
            // button is labelled as a purchase and its cancel button as cancel, with an empty
            // extra button text. Any answer other than Yes ends the method.
            if (freeEditorShellViewModel.IsPro
                || DoAppShowMessage(Calretec.Boost.Properties.StringTable.FeatureAvailableInPremium, null, Properties.StringTable.PremiumRibbon_Purchase, Calretec.Boost.Properties.StringTable.SaveAnyChanges_Cancel, string.Empty, null, null, null) != MessageDialogResult.Yes)
            {
                return;
            }
            // The upgrade address is read from localized settings on each click. The second
            // argument of the tracked event names the feature group: "Texture" here, "Effect" and
            // "Color" in the two handlers below.
            AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("UpgradePageUrl"));
            freeEditorShellViewModel.TryTrackEvent("Not available clicked", "Texture", null);
        }

        private void TiltShiftPalette_NotAvailableClick(object sender, EventArgs e)
        {
            // The same flow as Current_NotAvailableClick, tracked under "Effect".
            if (freeEditorShellViewModel.IsPro
                || DoAppShowMessage(Calretec.Boost.Properties.StringTable.FeatureAvailableInPremium, null, Properties.StringTable.PremiumRibbon_Purchase, Calretec.Boost.Properties.StringTable.SaveAnyChanges_Cancel, string.Empty, null, null, null) != MessageDialogResult.Yes)
            {
                return;
            }
            AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("UpgradePageUrl"));
            freeEditorShellViewModel.TryTrackEvent("Not available clicked", "Effect", null);
        }

        private void ColorBalancePalette_NotAvailableClick(object sender, EventArgs e)
        {
            // Shared by the colour effect and filter palettes, tracked under "Color".
            if (freeEditorShellViewModel.IsPro
                || DoAppShowMessage(Calretec.Boost.Properties.StringTable.FeatureAvailableInPremium, null, Properties.StringTable.PremiumRibbon_Purchase, Calretec.Boost.Properties.StringTable.SaveAnyChanges_Cancel, string.Empty, null, null, null) != MessageDialogResult.Yes)
            {
                return;
            }
            AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("UpgradePageUrl"));
            freeEditorShellViewModel.TryTrackEvent("Not available clicked", "Color", null);
        }

        private void FilterPresetsCommand_ExecuteDelegate(object obj)
        {
            string text = (string)obj;
            // Holds off the preset list's animation while the filter change re-sorts it; see
            // StartPresetAnimationTimer.
            StartPresetAnimationTimer(1.5);
            // Each recognised string leaves exactly one menu item checked and at most one
            // PresetManager flag set. An unrecognised string changes none of them but is still
            // saved below.
            if (text == "All presets")
            {
                AllPresetsFilterMenuItem.IsChecked = true;
                FavoritePresetsFilterMenuItem.IsChecked = false;
                FeaturedPresetsFilterMenuItem.IsChecked = false;
                PresetManager.IsFavoritesOnly = false;
                PresetManager.IsFeaturedOnly = false;
                // The palette's filter indicator is highlighted only when the list is narrowed to
                // favourites or featured presets.
                PresetPalette.IsFilterHighlighted = false;
            }
            else if (text == "Favorite presets")
            {
                AllPresetsFilterMenuItem.IsChecked = false;
                FavoritePresetsFilterMenuItem.IsChecked = true;
                FeaturedPresetsFilterMenuItem.IsChecked = false;
                PresetManager.IsFavoritesOnly = true;
                PresetManager.IsFeaturedOnly = false;
                PresetPalette.IsFilterHighlighted = true;
            }
            else if (text == "Featured presets")
            {
                AllPresetsFilterMenuItem.IsChecked = false;
                FavoritePresetsFilterMenuItem.IsChecked = false;
                FeaturedPresetsFilterMenuItem.IsChecked = true;
                PresetManager.IsFavoritesOnly = false;
                PresetManager.IsFeaturedOnly = true;
                PresetPalette.IsFilterHighlighted = true;
            }
            // Saved on every call, including the constructor's call, which rewrites the value it
            // just read.
            Properties.Settings.Default.PresetFilter = text;
            Properties.Settings.Default.Save();
        }

        private void FilterFramesCommand_ExecuteDelegate(object obj)
        {
        }

        private void ResetPresetCommand_ExecuteDelegate(object obj)
        {
            // SelectedIndex 0 is the first row of the filtered, sorted view. ScrollIntoView
            // instead targets the first item of SourceCollection, the underlying source.
            PresetListBox.SelectedIndex = 0;
            Preset preset = PresetManager.Presets.SourceCollection.Cast<Preset>().FirstOrDefault();
            PresetListBox.ScrollIntoView(preset);
        }

        private void RefreshFramesCommand_ExecuteDelegate(object obj)
        {
            // obj is null only when the command runs without a parameter, and only then is the
            // converter's frame list reloaded first. ToolService_ActiveToolChanged passes false,
            // which is not null, so that path only rebuilds the view.
            if (obj == null)
            {
                FrameIdToFrameConverter.Refresh(false);
            }
            // A new CollectionViewSource on every call, so the list and jump list below are
            // rebound to a fresh view each time.
            frameCollectionViewSource = new System.Windows.Data.CollectionViewSource
            {
                Source = FrameIdToFrameConverter.Frames
            };
            // Grouped by Category for the list and its jump list. The sort keys apply in order:
            // IsFavorite ascending puts false before true, IsFeatured descending puts featured
            // items first among those, and Order, Priority, Category and Name break the remaining
            // ties.
            frameCollectionViewSource.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Category"));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsFavorite", System.ComponentModel.ListSortDirection.Ascending));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsFeatured", System.ComponentModel.ListSortDirection.Descending));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Order", System.ComponentModel.ListSortDirection.Ascending));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Priority", System.ComponentModel.ListSortDirection.Ascending));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category", System.ComponentModel.ListSortDirection.Ascending));
            frameCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            // The filter reads FrameFilter and the licence tier again at every Refresh.
            frameCollectionViewSource.Filter += FrameCollectionViewSource_Filter;
            FrameListBox.ItemsSource = frameCollectionViewSource.View;
            // The jump list shows the groups of the same view, so both controls reflect one
            // grouping and filter.
            FrameJumpListControl.ItemsSource = frameCollectionViewSource.View.Groups;
            StringCollection stringCollection = Properties.Settings.Default.FavoriteFrames;
            if (stringCollection != null)
            {
                // Saved favourite ids are restored by walking the filtered view, so only frames
                // passing the filter now are marked. The Refresh after the loop re-sorts and
                // re-filters on the new IsFavorite values.
                foreach (Frame frame in frameCollectionViewSource.View)
                {
                    if (stringCollection.Contains(frame.Id))
                    {
                        frame.IsFavorite = true;
                    }
                }
            }
            frameCollectionViewSource.View.Refresh();
            // The saved collapsed group names are joined with ';' into the single string the list
            // box takes. For example, {"A","B"} becomes "A;B". Nothing is set when the setting is
            // null.
            if (Properties.Settings.Default.CollapsedFrameGroups != null)
            {
                List<string> list = new List<string>();
                foreach (string value in Properties.Settings.Default.CollapsedFrameGroups)
                {
                    list.Add(value);
                }
                FrameListBox.CollapsedGroups = string.Join(";", list);
            }
            // Subscribed after CollapsedGroups is set, so restoring the saved value is not fed
            // back into the saved setting during this call.
            FrameListBox.CollapsedGroupsChanged += FrameListBox_CollapsedGroupsChanged;
        }

        private void RefreshTexturesCommand_ExecuteDelegate(object obj)
        {
            // The same scheme as RefreshFramesCommand_ExecuteDelegate, applied to textures,
            // FavoriteTextures and CollapsedTextureGroups.
            if (obj == null)
            {
                TextureIdToTextureConverter.Refresh(false);
            }
            textureCollectionViewSource = new System.Windows.Data.CollectionViewSource
            {
                Source = TextureIdToTextureConverter.Textures
            };
            textureCollectionViewSource.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Category"));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsFavorite", System.ComponentModel.ListSortDirection.Ascending));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsFeatured", System.ComponentModel.ListSortDirection.Descending));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Order", System.ComponentModel.ListSortDirection.Ascending));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Priority", System.ComponentModel.ListSortDirection.Ascending));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category", System.ComponentModel.ListSortDirection.Ascending));
            textureCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            textureCollectionViewSource.Filter += TextureCollectionViewSource_Filter;
            TextureListBox.ItemsSource = textureCollectionViewSource.View;
            TextureJumpListControl.ItemsSource = textureCollectionViewSource.View.Groups;
            StringCollection stringCollection = Properties.Settings.Default.FavoriteTextures;
            if (stringCollection != null)
            {
                // Only textures passing TextureCollectionViewSource_Filter now get their favourite
                // flag restored; the Refresh below then re-sorts them.
                foreach (Texture texture in textureCollectionViewSource.View)
                {
                    if (stringCollection.Contains(texture.Id))
                    {
                        texture.IsFavorite = true;
                    }
                }
            }
            textureCollectionViewSource.View.Refresh();
            if (Properties.Settings.Default.CollapsedTextureGroups != null)
            {
                List<string> list = new List<string>();
                foreach (string value in Properties.Settings.Default.CollapsedTextureGroups)
                {
                    list.Add(value);
                }
                TextureListBox.CollapsedGroups = string.Join(";", list);
            }
            TextureListBox.CollapsedGroupsChanged += TextureListBox_CollapsedGroupsChanged;
        }

        private void RefreshPresetCommand_ExecuteDelegate(object obj)
        {
        }

        public PresetManager PresetManager
        {
            get
            {
                // Resolved through the service locator on every access. The cast requires the
                // registered IDesignerService to be a DesignerService, otherwise it throws
                // InvalidCastException.
                return ((DesignerService)ServiceLocator.Current.GetInstance<IDesignerService>()).PresetManager;
            }
        }

        private void StartPresetAnimationTimer(double interval)
        {
            // The interval is applied only when the timer is first created, so later calls reuse
            // the first interval. Stop followed by Start restarts the countdown: calls at 0 s and
            // 1 s with 1.5 keep animation off until 2.5 s.
            if (presetAnimationTimer == null)
            {
                presetAnimationTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(interval),
                    IsEnabled = false
                };
            }
            presetAnimationTimer.Tick += PresetAnimationTimer_Tick;
            if (presetAnimationTimer.IsEnabled)
            {
                presetAnimationTimer.Stop();
            }
            presetAnimationTimer.Start();
            // The timer starts even without a list; the Tick handler checks the list again.
            if (PresetListBox == null)
            {
                return;
            }
            // PresetAnimationTimer_Tick turns this back on.
            PresetListBox.IsAnimated = false;
        }

        private void StartFrameAnimationTimer(double interval)
        {
            // The same scheme as StartPresetAnimationTimer, for the frame list and
            // FrameAnimationTimer_Tick.
            if (frameAnimationTimer == null)
            {
                frameAnimationTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(interval),
                    IsEnabled = false
                };
            }
            frameAnimationTimer.Tick += FrameAnimationTimer_Tick;
            if (frameAnimationTimer.IsEnabled)
            {
                frameAnimationTimer.Stop();
            }
            frameAnimationTimer.Start();
            if (FrameListBox == null)
            {
                return;
            }
            FrameListBox.IsAnimated = false;
        }

        private void StartTextureAnimationTimer(double interval)
        {
            // The same scheme as StartPresetAnimationTimer, for the texture list and
            // TextureAnimationTimer_Tick.
            if (textureAnimationTimer == null)
            {
                textureAnimationTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(interval),
                    IsEnabled = false
                };
            }
            textureAnimationTimer.Tick += TextureAnimationTimer_Tick;
            if (textureAnimationTimer.IsEnabled)
            {
                textureAnimationTimer.Stop();
            }
            textureAnimationTimer.Start();
            if (TextureListBox == null)
            {
                return;
            }
            TextureListBox.IsAnimated = false;
        }

        private void RefreshPresetsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            StartPresetAnimationTimer(1.5);
            // The Refresh re-applies the PresetManager view's filter and sort while animation is
            // held off.
            PresetManager.Presets.Refresh();
        }

        private void RefreshFramesButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Re-runs the frame view's filter and sort. Unlike the preset button, this starts no
            // animation timer.
            frameCollectionViewSource.View.Refresh();
        }

        private void AddFavoriteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked element's Tag decides the list: it is tried as a Preset, then a Frame,
            // then a Texture, and any other Tag does nothing. Presets are saved by Name; frames
            // and textures are saved by Id.
            Preset preset = (sender as FrameworkElement).Tag as Preset;
            if (preset != null)
            {
                StartPresetAnimationTimer(1.5);
                // The flag is set before Refresh so the IsFavorite sort and the favourites filter
                // see the new value.
                preset.IsFavorite = true;
                PresetManager.Presets.Refresh();
                // The first favourite creates the collection. Assigning it back and calling Save
                // persists it, while an entry already present is neither added twice nor saved
                // again.
                StringCollection stringCollection = Properties.Settings.Default.FavoritePresets ?? new StringCollection();
                if (!stringCollection.Contains(preset.Name))
                {
                    stringCollection.Add(preset.Name);
                    Properties.Settings.Default.FavoritePresets = stringCollection;
                    Properties.Settings.Default.Save();
                }
                return;
            }

            Frame frame = (sender as FrameworkElement).Tag as Frame;
            if (frame != null)
            {
                StartFrameAnimationTimer(1.5);
                frame.IsFavorite = true;
                frameCollectionViewSource.View.Refresh();
                StringCollection favoriteFrames = Properties.Settings.Default.FavoriteFrames ?? new StringCollection();
                if (!favoriteFrames.Contains(frame.Id))
                {
                    favoriteFrames.Add(frame.Id);
                    Properties.Settings.Default.FavoriteFrames = favoriteFrames;
                    Properties.Settings.Default.Save();
                }
                return;
            }

            Texture texture = (sender as FrameworkElement).Tag as Texture;
            if (texture == null)
            {
                return;
            }
            StartTextureAnimationTimer(1.5);
            texture.IsFavorite = true;
            textureCollectionViewSource.View.Refresh();
            StringCollection favoriteTextures = Properties.Settings.Default.FavoriteTextures ?? new StringCollection();
            if (!favoriteTextures.Contains(texture.Id))
            {
                favoriteTextures.Add(texture.Id);
                Properties.Settings.Default.FavoriteTextures = favoriteTextures;
                Properties.Settings.Default.Save();
            }
        }

        private void RemoveFavoriteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The mirror of AddFavoriteButton_Click. With no saved collection, or an entry not in
            // it, only the in-memory flag and the view change and nothing is saved.
            Preset preset = (sender as FrameworkElement).Tag as Preset;
            if (preset != null)
            {
                StartPresetAnimationTimer(1.5);
                preset.IsFavorite = false;
                PresetManager.Presets.Refresh();
                StringCollection stringCollection = Properties.Settings.Default.FavoritePresets;
                if (stringCollection != null && stringCollection.Contains(preset.Name))
                {
                    stringCollection.Remove(preset.Name);
                    Properties.Settings.Default.FavoritePresets = stringCollection;
                    Properties.Settings.Default.Save();
                }
                return;
            }

            Frame frame = (sender as FrameworkElement).Tag as Frame;
            if (frame != null)
            {
                StartFrameAnimationTimer(1.5);
                frame.IsFavorite = false;
                frameCollectionViewSource.View.Refresh();
                StringCollection favoriteFrames = Properties.Settings.Default.FavoriteFrames;
                if (favoriteFrames != null && favoriteFrames.Contains(frame.Id))
                {
                    favoriteFrames.Remove(frame.Id);
                    Properties.Settings.Default.FavoriteFrames = favoriteFrames;
                    Properties.Settings.Default.Save();
                }
                return;
            }

            Texture texture = (sender as FrameworkElement).Tag as Texture;
            if (texture == null)
            {
                return;
            }
            StartTextureAnimationTimer(1.5);
            texture.IsFavorite = false;
            textureCollectionViewSource.View.Refresh();
            StringCollection favoriteTextures = Properties.Settings.Default.FavoriteTextures;
            if (favoriteTextures != null && favoriteTextures.Contains(texture.Id))
            {
                favoriteTextures.Remove(texture.Id);
                Properties.Settings.Default.FavoriteTextures = favoriteTextures;
                Properties.Settings.Default.Save();
            }
        }

        private void RefreshTexturesButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            textureCollectionViewSource.View.Refresh();
        }

        private void ToolService_ActiveToolChanged(object sender, Editor.DesignSurface.Tools.ToolEventArgs e)
        {
            // The first call, whether from a tool change or from a document opening, binds the
            // three lists. Later calls skip each list whose ItemsSource is already set, so the
            // lists stay empty until this has run once.
            if (PresetListBox.ItemsSource == null)
            {
                PresetListBox.ItemsSource = PresetManager.Presets;
                PresetJumpListControl.ItemsSource = PresetManager.Presets.Groups;
                // Favourite presets are matched by Name, whereas frames and textures are matched
                // by Id.
                StringCollection stringCollection = Properties.Settings.Default.FavoritePresets;
                if (stringCollection != null)
                {
                    foreach (Preset preset in PresetManager.Presets)
                    {
                        if (stringCollection.Contains(preset.Name))
                        {
                            preset.IsFavorite = true;
                        }
                    }
                }
                PresetManager.Presets.Refresh();
                if (Properties.Settings.Default.CollapsedPresetGroups != null)
                {
                    List<string> list = new List<string>();
                    foreach (string value in Properties.Settings.Default.CollapsedPresetGroups)
                    {
                        list.Add(value);
                    }
                    PresetListBox.CollapsedGroups = string.Join(";", list);
                }
                // Both subscriptions sit inside the first-binding block, so they are added only
                // when the preset list is bound.
                PresetListBox.CollapsedGroupsChanged += PresetListBox_CollapsedGroupsChanged;
                PresetManager.PresetAdded += PresetManager_Add;
            }
            if (FrameListBox.ItemsSource == null)
            {
                // false is not null, so the converters are not reloaded; see
                // RefreshFramesCommand_ExecuteDelegate.
                RefreshFramesCommand_ExecuteDelegate(false);
            }
            if (TextureListBox.ItemsSource == null)
            {
                RefreshTexturesCommand_ExecuteDelegate(false);
            }
            // While this is set, Palette_Collapsed ignores collapses. Expanded handlers still run,
            // but the palette that expands belongs to the tool that is already active, so their
            // early return prevents a second tool change. For example, switching from CropTool to
            // InfoTool collapses PrimaryEditsPalette without activating DummyTool.
            isUpdatingPalettes = true;
            PrimaryEditsPalette.IsExpanded = e.Tool is CropTool;
            InfoPalette.IsExpanded = e.Tool is InfoTool;
            TiltShiftPalette.IsExpanded = e.Tool is TiltShiftTool;
            WatermarkPalette.IsExpanded = e.Tool is WatermarkTool;
            // The other tools' palettes follow the active tool the same way, so a tool switched
            // to by a command shows its panel.
            foreach (var pair in toolPalettes)
            {
                // Only palettes whose tool type matches e.Tool end up expanded. With DummyTool, or
                // a null tool (IsInstanceOfType(null) is false), every listed palette closes.
                pair.Key.IsExpanded = pair.Value.IsInstanceOfType(e.Tool);
            }
            isUpdatingPalettes = false;
        }

        private void PresetManager_Add(object sender, EventArgs e)
        {
            // The sender is the new preset, and a sender of another type throws here. The code
            // switches the pivot to index 0 before scrolling, and setting SelectedItem then runs
            // PresetListBox_SelectionChanged, which applies the preset.
            Preset preset = (Preset)sender;
            MainPivot.SelectedIndex = 0;
            PresetListBox.ScrollIntoView(preset);
            PresetListBox.SelectedItem = preset;
        }

        private void FeaturesChanged_Handler(object sender, EventArgs e)
        {
            // A tier change affects both the premium flags and the filters, so everything that
            // reads IsPro or IsPlus is re-run: the palette flags, the frame and texture views,
            // PresetManager's own view and finally a re-render of the open image.
            UpdateNotAvailablePalettes();
            if (frameCollectionViewSource != null && frameCollectionViewSource.View != null)
            {
                frameCollectionViewSource.View.Refresh();
            }
            if (PresetManager != null)
            {
                PresetManager.RefreshView();
            }
            if (textureCollectionViewSource != null && textureCollectionViewSource.View != null)
            {
                textureCollectionViewSource.View.Refresh();
            }
            if (textureNoneCollectionViewSource != null && textureNoneCollectionViewSource.View != null)
            {
                textureNoneCollectionViewSource.View.Refresh();
            }
            if (freeEditorShellViewModel == null || freeEditorShellViewModel.ActiveViewModel == null)
            {
                return;
            }
            freeEditorShellViewModel.ActiveViewModel.UpdateImageAsync();
        }

        private void TextureCollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // Accepted is reset to false and then set on every path. Only Plus users below Pro
            // lose anything: items that have a category and IsPro. For example, for a Plus user a
            // categorised IsPro texture is rejected, while a user with neither tier sees it.
            Texture texture = e.Item as Texture;
            e.Accepted = false;
            if (!string.IsNullOrEmpty(texture.Category) && !freeEditorShellViewModel.IsPro)
            {
                if (freeEditorShellViewModel.IsPlus)
                {
                    e.Accepted = !texture.IsPro;
                    return;
                }
                e.Accepted = true;
                return;
            }
            e.Accepted = true;
        }

        private void FrameCollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            Frame frame = e.Item as Frame;
            e.Accepted = false;
            // FrameFilter is compared with the preset filter strings. Either narrowing keeps every
            // uncategorised frame, and skips the tier rule below entirely.
            if (Properties.Settings.Default.FrameFilter == "Favorite presets")
            {
                e.Accepted = frame.IsFavorite || string.IsNullOrEmpty(frame.Category);
                return;
            }
            if (Properties.Settings.Default.FrameFilter == "Featured presets")
            {
                e.Accepted = frame.IsFeatured || string.IsNullOrEmpty(frame.Category);
                return;
            }
            // Without a narrowing filter, the tier rule is the same as for textures: only Plus
            // below Pro hides categorised IsPro frames.
            if (!string.IsNullOrEmpty(frame.Category) && !freeEditorShellViewModel.IsPro)
            {
                if (freeEditorShellViewModel.IsPlus)
                {
                    e.Accepted = !frame.IsPro;
                    return;
                }
                e.Accepted = true;
                return;
            }
            e.Accepted = true;
        }

        private void LuminosityPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Activating a tool raises ActiveToolChanged, which expands this palette and collapses
            // the rest. This check ends that cycle when the expansion came from the tool change
            // itself.
            if (freeEditorShellViewModel.ToolService.ActiveTool is LuminosityMaskTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(LuminosityMaskTool));
        }

        private void PrimaryEditsPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is CropTool)
            {
                return;
            }
            // Primary edits maps to CropTool, whose panel sits in CropToolHost above the sliders.
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(CropTool));
        }

        private void InfoPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is InfoTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(InfoTool));
        }

        private void TiltShiftPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is TiltShiftTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(TiltShiftTool));
        }

        private void DesaturatePalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is DesaturateTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(DesaturateTool));
        }

        private void WatermarkPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is WatermarkTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(WatermarkTool));
        }

        private void RedEyePalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (freeEditorShellViewModel.ToolService.ActiveTool is RedEyeCorrectionTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(RedEyeCorrectionTool));
        }

        /// <summary>
        /// The same for the tool palettes without a handler of their own (see toolPalettes).
        /// </summary>
        private void ToolPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender must be a key of toolPalettes, otherwise the indexer throws.
            // IsInstanceOfType also counts subclasses of the mapped type as already active.
            Type toolType = toolPalettes[(Palette)sender];
            if (toolType.IsInstanceOfType(freeEditorShellViewModel.ToolService.ActiveTool))
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(toolType);
        }

        private void LuminosityMaskPalette_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // LuminosityMaskPalette maps to MaskTool, while LuminosityPalette maps to
            // LuminosityMaskTool, as in toolPalettes.
            if (freeEditorShellViewModel.ToolService.ActiveTool is MaskTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(MaskTool));
        }

        private void Palette_Collapsed(object sender, System.Windows.RoutedEventArgs e)
        {
            // A user collapsing any palette activates DummyTool, and ToolService_ActiveToolChanged
            // then collapses every tool palette. The collapses made during that update return here
            // because isUpdatingPalettes is set.
            if (isUpdatingPalettes || freeEditorShellViewModel.ToolService.ActiveTool is DummyTool)
            {
                return;
            }
            freeEditorShellViewModel.ToolService.ActiveTool = freeEditorShellViewModel.ToolService.FindTool(typeof(DummyTool));
        }

        private void BeforeAfterSampleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // At least one file named "Sample" plus Preset.Extension must exist directly in the
            // Presets folder under AppDirectory, or indexing [0] throws. When several match, the
            // first one returned is used.
            string presetFile = Directory.GetFiles(
                Path.Combine(AppUtil.AppDirectory, "Presets"),
                "Sample" + Preset.Extension,
                SearchOption.TopDirectoryOnly)[0];

            // Both artboards get the same sequence (actual size, centre, zoom by 1.25 around the
            // view centre) so the two sides line up in the side-by-side view. The sample preset is
            // applied last.
            freeEditorShellViewModel.ActiveView.ViewMode = BeforeAfterMode.BeforeAfterLeftRight;
            freeEditorShellViewModel.ActiveView.Artboard.ActualSize();
            freeEditorShellViewModel.ActiveView.Artboard.Center();
            freeEditorShellViewModel.ActiveView.Artboard.ZoomAroundViewCenter(1.25);
            freeEditorShellViewModel.ActiveView.BeforeArtboard.ActualSize();
            freeEditorShellViewModel.ActiveView.BeforeArtboard.Center();
            freeEditorShellViewModel.ActiveView.BeforeArtboard.ZoomAroundViewCenter(1.25);
            freeEditorShellViewModel.ActiveViewModel.SetPreset(new Preset(presetFile, null));
        }

        private void PresetListBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Preset preset = (sender as FrameworkElement).Tag as Preset;
            // A preset click shows only the edited image, fitted to the view, before the preset is
            // applied.
            freeEditorShellViewModel.ActiveView.ViewMode = BeforeAfterMode.After;
            freeEditorShellViewModel.ActiveView.Artboard.Fit();
            freeEditorShellViewModel.ActiveViewModel.SetPreset(preset);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Each wheel notch moves two lines, and a Delta of 0 counts as downward. Marking the
            // event handled stops the ScrollViewer's own wheel scrolling.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }
            e.Handled = true;
        }

        private void FrameListBox_ExpandedGroup(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps the saved collapsed frame groups in step one group at a time. Expanding
            // removes the group's name if it is present; otherwise nothing is saved.
            string group = (sender as HeaderedContentControl).Header as string;
            StringCollection collapsedGroups = Properties.Settings.Default.CollapsedFrameGroups;
            if (collapsedGroups == null || !collapsedGroups.Contains(group))
            {
                return;
            }
            collapsedGroups.Remove(group);
            Properties.Settings.Default.CollapsedFrameGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void FrameListBox_CollapsedGroup(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds the group's name, creating the collection on first use. A name already present
            // is left as is without a save.
            string group = (sender as HeaderedContentControl).Header as string;
            StringCollection collapsedGroups = Properties.Settings.Default.CollapsedFrameGroups;
            if (collapsedGroups != null && collapsedGroups.Contains(group))
            {
                return;
            }
            if (collapsedGroups == null)
            {
                collapsedGroups = new StringCollection();
            }
            collapsedGroups.Add(group);
            Properties.Settings.Default.CollapsedFrameGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void TextureListBox_ExpandedGroup(object sender, System.Windows.RoutedEventArgs e)
        {
            // The texture counterpart of FrameListBox_ExpandedGroup.
            string group = (sender as HeaderedContentControl).Header as string;
            StringCollection collapsedGroups = Properties.Settings.Default.CollapsedTextureGroups;
            if (collapsedGroups == null || !collapsedGroups.Contains(group))
            {
                return;
            }
            collapsedGroups.Remove(group);
            Properties.Settings.Default.CollapsedTextureGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void TextureListBox_CollapsedGroup(object sender, System.Windows.RoutedEventArgs e)
        {
            // The texture counterpart of FrameListBox_CollapsedGroup.
            string group = (sender as HeaderedContentControl).Header as string;
            StringCollection collapsedGroups = Properties.Settings.Default.CollapsedTextureGroups;
            if (collapsedGroups != null && collapsedGroups.Contains(group))
            {
                return;
            }
            if (collapsedGroups == null)
            {
                collapsedGroups = new StringCollection();
            }
            collapsedGroups.Add(group);
            Properties.Settings.Default.CollapsedTextureGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A drag of an adjustment slider's thumb, or of a point of the tone curve, is one grouped
        /// settings change: it re-renders as it goes and is undone in one step, named after the
        /// value it changes.
        /// </summary>
        private void BeginAdjustmentDrag(string description)
        {
            // A drag starting while a group is open, or with no open document, is ignored, so each
            // drag produces at most one Begin and End pair.
            if (draggingViewModel != null || freeEditorShellViewModel.ActiveViewModel == null)
            {
                return;
            }
            // The view model is remembered so EndSettingsChanges goes to the one that began the
            // group, even if the active document changes during the drag.
            draggingViewModel = freeEditorShellViewModel.ActiveViewModel;
            draggingViewModel.BeginSettingsChanges(description);
        }

        private void EndAdjustmentDrag()
        {
            if (draggingViewModel == null)
            {
                return;
            }
            draggingViewModel.EndSettingsChanges();
            draggingViewModel = null;
        }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Only sliders: the scroll bars' thumbs change no setting.
            if ((e.OriginalSource as FrameworkElement)?.TemplatedParent is Slider slider)
            {
                BeginAdjustmentDrag(BindingOperations.GetBinding(slider, Slider.ValueProperty)?.Path.Path);
            }
        }

        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Runs for every thumb, including scroll bars; EndAdjustmentDrag does nothing when no
            // group is open.
            EndAdjustmentDrag();
        }

        /// <summary>
        /// The curve holds the mouse while a point is dragged.
        /// </summary>
        private void ToneCurveControl_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The group is named after the ToneCurve settings property. Mouse capture lasts for
            // the whole point drag, and losing it ends the group.
            BeginAdjustmentDrag(nameof(Calretec.Engine.Models.Settings.ToneCurve));
        }

        private void ToneCurveControl_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            EndAdjustmentDrag();
        }

        private void ListBox_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Consumes right button presses before the list sees them.
            e.Handled = true;
        }

        private void MainPivot_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<int> e)
        {
            if (freeEditorShellViewModel == null)
            {
                return;
            }
            if (freeEditorShellViewModel.ActiveViewModel != null)
            {
                // Thumbnail updates run only while the pivot shows index 0.
                freeEditorShellViewModel.ActiveViewModel.IsUpdateThumbsEnabled = (e.NewValue == 0);
            }
            // The pivot index is turned back into an EditState. Corrections is tracked with its
            // localized resource name and every other state with its enum name.
            EditState editState = (EditState)new EditStateToIndexConverter()
              .ConvertBack(e.NewValue, typeof(EditState), null, CultureInfo.InvariantCulture);
            if (editState == EditState.Corrections)
            {
                freeEditorShellViewModel.TryTrackEvent("General", "Mode changed", Calretec.Engine.Resources.Correction);
                return;
            }
            freeEditorShellViewModel.TryTrackEvent("General", "Mode changed", editState.ToString());
        }

        private void PresetListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a change that adds exactly one item counts; clearing the selection or
            // multi-selection does nothing.
            if (e.AddedItems == null || e.AddedItems.Count != 1)
            {
                return;
            }
            Preset preset = e.AddedItems[0] as Preset;
            if (freeEditorShellViewModel == null)
            {
                return;
            }
            // The chosen preset is applied to the open image as one undo step; the licence tier
            // still decides whether it is watermarked.
            if (freeEditorShellViewModel.ActiveViewModel != null)
            {
                // The preset goes to the open document only when one exists, but the event is
                // still tracked without one.
                freeEditorShellViewModel.ActiveViewModel.SelectedPreset = preset;
            }
            freeEditorShellViewModel.TryTrackEvent("Effect", "Preset selected", preset.Name);
        }

        private void frameListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The chosen frame is applied to the open image; the "None" entry (a null Id) removes
            // it.
            if (e.AddedItems != null && e.AddedItems.Count == 1 && freeEditorShellViewModel?.ActiveViewModel != null)
            {
                freeEditorShellViewModel.ActiveViewModel.Settings.Frame.FrameId = (e.AddedItems[0] as Frame).Id;
            }
            if (e.AddedItems == null || e.AddedItems.Count != 1 || e.RemovedItems == null || e.RemovedItems.Count != 1)
            {
                return;
            }
            Frame frame = e.AddedItems[0] as Frame;
            if (freeEditorShellViewModel == null)
            {
                return;
            }
            freeEditorShellViewModel.TryTrackEvent("Effect", "Frame selected", frame.Id ?? "None");
        }

        private void textureListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The same rules as frameListBox_SelectionChanged, applied to TextureId and texture
            // tracking.
            if (e.AddedItems != null && e.AddedItems.Count == 1 && freeEditorShellViewModel?.ActiveViewModel != null)
            {
                freeEditorShellViewModel.ActiveViewModel.Settings.Texture.TextureId = (e.AddedItems[0] as Texture).Id;
            }
            if (e.AddedItems == null || e.AddedItems.Count != 1 || e.RemovedItems == null || e.RemovedItems.Count != 1)
            {
                return;
            }
            Texture texture = e.AddedItems[0] as Texture;
            if (freeEditorShellViewModel == null)
            {
                return;
            }
            freeEditorShellViewModel.TryTrackEvent("Effect", "Texture selected", texture.Id ?? "None");
        }

        private void presetSemanticZoom_GroupClicked(object sender, GroupEventArgs e)
        {
            // Clicking a group header zooms out to the group overview; the jump list buttons below
            // zoom back in.
            PresetListSemanticZoom.IsZoomedIn = false;
        }

        private void frameSemanticZoom_GroupClicked(object sender, GroupEventArgs e)
        {
            FrameSemanticZoom.IsZoomedIn = false;
        }

        private void textureSemanticZoom_GroupClicked(object sender, GroupEventArgs e)
        {
            TextureSemanticZoom.IsZoomedIn = false;
        }

        private void PresetJumpListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button's Content is the group label, and an empty label only zooms back in.
            // Otherwise the Tag, a group object, is scrolled to and expanded by its Name property.
            // That property is read by reflection because the Tag is typed object, and a Tag
            // without Name throws.
            if (!string.IsNullOrEmpty((sender as ContentControl).Content as string))
            {
                object source = (sender as FrameworkElement).Tag;
                PresetListBox.ScrollIntoView(source);
                PresetListBox.ExpandGroup(source.GetType().GetProperty("Name").GetValue(source, null) as string);
            }
            PresetListSemanticZoom.IsZoomedIn = true;
        }

        private void FrameJumpListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The same as PresetJumpListButton_Click for the frame list.
            if (!string.IsNullOrEmpty((sender as ContentControl).Content as string))
            {
                object source = (sender as FrameworkElement).Tag;
                FrameListBox.ScrollIntoView(source);
                FrameListBox.ExpandGroup(source.GetType().GetProperty("Name").GetValue(source, null) as string);
            }
            FrameSemanticZoom.IsZoomedIn = true;
        }

        private void TextureJumpListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The same as PresetJumpListButton_Click for the texture list.
            if (!string.IsNullOrEmpty((sender as ContentControl).Content as string))
            {
                object source = (sender as FrameworkElement).Tag;
                TextureListBox.ScrollIntoView(source);
                TextureListBox.ExpandGroup(source.GetType().GetProperty("Name").GetValue(source, null) as string);
            }
            TextureSemanticZoom.IsZoomedIn = true;
        }

        private void ColorBalanceResetButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Colorize's values are copied into the balance before Colorize is reset, so the
            // balance takes Colorize's current hue and saturation, not the reset ones.
            freeEditorShellViewModel.ActiveViewModel.Settings.ColorBalance.Hue
              = freeEditorShellViewModel.ActiveViewModel.Settings.Colorize.Hue;
            freeEditorShellViewModel.ActiveViewModel.Settings.ColorBalance.Saturation
              = freeEditorShellViewModel.ActiveViewModel.Settings.Colorize.Saturation;
            freeEditorShellViewModel.ActiveViewModel.Settings.ColorBalance.PreserveLuminosity = false;
            // Returning to All is reflected by the mode buttons through their OneWay bindings.
            freeEditorShellViewModel.ActiveViewModel.Settings.ColorBalance.Mode = ColorBalanceMode.All;
            freeEditorShellViewModel.ActiveViewModel.Settings.Colorize.ResetCommand.Execute(null);
        }

        private void PreflightButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checks every built-in preset by applying it to the open document, which must exist.
            // Settings are reset first so earlier presets do not carry over, and the document ends
            // with the last checked preset applied.
            StringBuilder sb = new StringBuilder();

            foreach (Preset preset in PresetManager.Presets)
            {
                if (preset.IsUser)
                {
                    continue;
                }
                freeEditorShellViewModel.ActiveViewModel.ResetSettings();
                freeEditorShellViewModel.ActiveViewModel.SetPreset(preset);
                var settings = freeEditorShellViewModel.ActiveViewModel.Settings;
                // Pro presets may use anything, so they produce no warnings.
                if (settings.Internal.IsPro)
                {
                    continue;
                }

                bool isPlus = settings.Internal.IsPlus;
                // Plus presets warn only about Pro items; other presets warn about anything
                // needing Plus or Pro. For example, a Plus preset with an IsPro frame gives one
                // frame line with the first suffix.
                string suffix = isPlus ? " is profile." : " is premium or profile.";

                string textureId = settings.Texture.TextureId;
                if (!string.IsNullOrEmpty(textureId))
                {
                    // The texture is looked up by Id in the converter's full list; the frame
                    // lookup below works the same way.
                    Texture texture = TextureIdToTextureConverter.Textures.FirstOrDefault(t => t.Id == textureId);
                    if (isPlus ? texture.IsPro : texture.IsPlusOrPro)
                    {
                        sb.AppendLine("UpgradeWarning: " + preset.Name + " texture " + texture.Id + suffix);
                    }
                }

                string frameId = settings.Frame.FrameId;
                if (!string.IsNullOrEmpty(frameId))
                {
                    Frame frame = FrameIdToFrameConverter.Frames.FirstOrDefault(f => f.Id == frameId);
                    if (isPlus ? frame.IsPro : frame.IsPlusOrPro)
                    {
                        sb.AppendLine("UpgradeWarning: " + preset.Name + " frame " + frame.Id + suffix);
                    }
                }

                // Colorize is warned about whenever it is active and not an identity. Colour
                // balance is warned about only outside the All mode, and the message names the
                // mode.
                if (settings.Colorize.IsActive && !settings.Colorize.IsIdentity)
                {
                    sb.AppendLine("UpgradeWarning: " + preset.Name + " Colorize is pro.");
                }

                if (settings.ColorBalance.IsActive && !settings.ColorBalance.IsIdentity && settings.ColorBalance.Mode != ColorBalanceMode.All)
                {
                    sb.AppendLine("UpgradeWarning: " + preset.Name + " Balance." + settings.ColorBalance.Mode.ToString() + " is pro.");
                }
            }

            // Shows every warning line in one message box, which is empty when nothing was found.
            System.Windows.MessageBox.Show(sb.ToString());
        }

        /// <summary>
        /// Binds the colour balance wheel to the values the mode renders: the master hue and
        /// saturation, or those of the zone picked under the mode buttons (split toning has no
        /// midtones), as ColorBalanceSettings.GetWheelProperty names them.
        /// </summary>
        private void BindColorBalanceWheel()
        {
            var balance = freeEditorShellViewModel.ActiveViewModel?.Settings.ColorBalance;
            // Does nothing without an open document.
            if (balance == null) return;
            // The zone is the Tag string of the checked zone button. First throws unless one zone
            // button is checked.
            var zone = (string)ColorBalanceZoneGrid.Children.OfType<RadioButton>().First(p => p.IsChecked == true).Tag;
            // In All mode the zone buttons are disabled, and midtones is enabled only in ThreeWay.
            // For example, SplitToning leaves the zone grid enabled but disables midtones.
            ColorBalanceZoneGrid.IsEnabled = balance.Mode != ColorBalanceMode.All;
            ColorBalanceZoneMidtonesButton.IsEnabled = balance.Mode == ColorBalanceMode.ThreeWay;
            // Replacing the bindings makes the wheel read and write whatever property
            // GetWheelProperty names for the zone and component.
            ColorBalanceControl.SetBinding(HueSaturationControl.HueProperty, new Binding("ActiveViewModel.Settings.ColorBalance." + balance.GetWheelProperty(zone, "Hue")));
            ColorBalanceControl.SetBinding(HueSaturationControl.SaturationProperty, new Binding("ActiveViewModel.Settings.ColorBalance." + balance.GetWheelProperty(zone, "Saturation")));
        }

        private void ColorBalanceControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The Preview event checks the matching picker button before the wheel handles the
            // press. The four handlers below do the same for their own picker buttons.
            ColorBalancePickerAllButton.IsChecked = true;
        }

        private void ReddishControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ColorBalancePickerReddishButton.IsChecked = true;
        }

        private void GreenishControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ColorBalancePickerGreenishButton.IsChecked = true;
        }

        private void BlueishControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ColorBalancePickerBlueishButton.IsChecked = true;
        }

        private void WhiteControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ColorBalancePickerWhiteButton.IsChecked = true;
        }

        private void PresetListBox_CollapsedGroupsChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            StringCollection collapsedGroups = new StringCollection();
            // The list box reports its collapsed groups as one ';'-joined string. Splitting with
            // RemoveEmptyEntries turns "" into an empty collection and "A;B" into two entries, and
            // the saved collection is replaced wholesale.
            foreach (string group in e.NewValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collapsedGroups.Add(group);
            }
            Properties.Settings.Default.CollapsedPresetGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void FrameListBox_CollapsedGroupsChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            StringCollection collapsedGroups = new StringCollection();
            // The frame counterpart of PresetListBox_CollapsedGroupsChanged.
            foreach (string group in e.NewValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collapsedGroups.Add(group);
            }
            Properties.Settings.Default.CollapsedFrameGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void TextureListBox_CollapsedGroupsChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            StringCollection collapsedGroups = new StringCollection();
            // The texture counterpart of PresetListBox_CollapsedGroupsChanged.
            foreach (string group in e.NewValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collapsedGroups.Add(group);
            }
            Properties.Settings.Default.CollapsedTextureGroups = collapsedGroups;
            Properties.Settings.Default.Save();
        }

        private void PresetAnimationTimer_Tick(object sender, EventArgs e)
        {
            // Setting IsEnabled to false stops the timer, so each start fires only once; the
            // list's animation is then turned back on.
            presetAnimationTimer.IsEnabled = false;
            if (PresetListBox == null)
            {
                return;
            }
            PresetListBox.IsAnimated = true;
        }

        private void FrameAnimationTimer_Tick(object sender, EventArgs e)
        {
            // The frame counterpart of PresetAnimationTimer_Tick.
            frameAnimationTimer.IsEnabled = false;
            if (FrameListBox != null)
            {
                FrameListBox.IsAnimated = true;
            }
        }

        private void TextureAnimationTimer_Tick(object sender, EventArgs e)
        {
            // The texture counterpart of PresetAnimationTimer_Tick.
            textureAnimationTimer.IsEnabled = false;
            if (TextureListBox == null)
            {
                return;
            }
            TextureListBox.IsAnimated = true;
        }
    }
}
