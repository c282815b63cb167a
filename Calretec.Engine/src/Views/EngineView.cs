/*
 * Hosts the editor's canvas: a pan-and-zoom artboard whose content is a grid holding either a
 * multi-scale rendered image or a thumbnail, plus a second artboard for before/after modes that
 * follows the first. Weak property-change listeners on the view model and rendering engine post
 * work to the dispatcher, where handlers swap the two images and resize the grid. Tool overlays
 * are adorners added on the artboard's first Loaded, each shown through a binding to a visibility
 * flag. Crop and photo-montage modes take over the grid's size and rebind it on exit. Disposal
 * unwinds commands, adorners, images, router and artboard in turn.
 */
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Text.Unicode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Calretec.Collections;
using Calretec.Controls;
using Calretec.Core;
using Calretec.DesignSurface;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface.ViewModels;
using Calretec.DesignSurface.Views;
using Calretec.Documents;
using Calretec.Documents.Commands;
using Calretec.Engine.Adorners;
using Calretec.Engine.Commands;
using Calretec.Engine.Converters;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Tools.Behaviors.ModifierKeyBehaviors;
using Calretec.Engine.ViewModels;
using EventRouter = Editor.DesignSurface.Tools.EventRouter;

namespace Calretec.Engine.Views
{
    public partial class EngineView : SceneView, IWeakEventListener
    {
        /// <summary>
        /// Resolved from the designer context's service provider in the constructor; the as-cast
        /// leaves it null when the provider returns nothing of type ICommandService.
        /// </summary>
        private ICommandService _commandService;

        /// <summary>
        /// The main, after-edit viewer. It is set only through the Artboard property, whose setter
        /// moves the PanAndZoomChanged and Loaded handlers from the old viewer to the new one.
        /// </summary>
        private PanAndZoomViewer _artboard;
        /// <summary>
        /// Shows the rendering engine's output at the current view rect. The constructor and the
        /// swap handlers keep one of _renderedImage and _thumbnailImage set and null the other.
        /// </summary>
        private MultiScaleImage _renderedImage;
        /// <summary>
        /// The before image inside _before_artboard; the ViewMode setter creates and drops it
        /// together with that viewer.
        /// </summary>
        private MultiScaleImage _renderedImage2;
        /// <summary>
        /// Content of the main artboard and the element every adorner decorates. Its Width and
        /// Height follow ImageRenderWidth and ImageRenderHeight through bindings, except while crop
        /// mode, montage mode or OnUpdateImageSize assigns them directly. A direct assignment
        /// replaces the one-way binding, which is why those modes call SetBinding again on exit.
        /// </summary>
        private Grid _imageContainerWithOffset;
        /// <summary>
        /// Second viewer for before/after modes. It is non-null exactly while ViewMode is other
        /// than Single, and it is exposed as BeforeArtboard.
        /// </summary>
        private PanAndZoomViewer _before_artboard;
        /// <summary>
        /// Re-entrancy guard for OnBeforeAfterArtboardChanged. It is set while the before viewer is
        /// being moved to match the main one, so an event raised during that SetView does not start
        /// another sync.
        /// </summary>
        private bool _artboardSyncing = false;
        private Image _thumbnailImage;
        private Rectangle _backgroundFillRectangle;
        /// <summary>
        /// Starts as Single, so no before viewer exists until the mode is changed.
        /// </summary>
        private BeforeAfterMode _viewMode = BeforeAfterMode.Single;

        private bool _isNoiseEstimationAdornerVisible;
        private bool _isPhotoMontageAdornerVisible;
        private bool _IsGrabCutAdornerVisible;
        /// <summary>
        /// The only visibility flag that starts on, so the formatted-text overlay shows as soon as
        /// the adorners are added.
        /// </summary>
        private bool _IsFormattedTextAdornerVisible = true;
        private bool _isWatermarkAdornerVisible;
        private bool _IsColorRangeFilterAdornerVisible;
        private bool _isDustAdornerVisible;

        private bool _isAdjustmentsLayerAdornerVisible;
        private bool _isGraduatedFilterAdornerVisible;
        private bool _isClusterMaskAdornerVisible;
        private bool _isMaskAdornerVisible;
        private bool _isTiltShiftAdornerVisible;
        private bool _isDesaturateAdornerVisible;
        private bool _isKeystoneAdornerVisible;
        private bool _isPaintFilterAdornerVisible;
        private bool _isRadialFilterAdornerVisible;
        private bool _isGeometryFilterAdornerVisible;
        private bool _isRedEyeCorrectionAdornerVisible;
        /// <summary>
        /// Crop mode flag. Besides its own adorner, it gates IsTilesAdornerVisible, the render-size
        /// handling in ReceiveWeakEvent and OnUpdateImageSize.
        /// </summary>
        private bool _IsCropAdornerVisible;
        private bool _IsTilesAdornerVisible;

        private string _visibleTilesInfo;

        private ColorRangeFilterAdorner _colorRangeFilterAdorner;
        private TutorialAdorner _tutorialAdorner;
        private PremiumAdorner _premiumAdorner;
        private WatermarkAdorner _watermarkAdorner;
        private FormattedTextAdorner _formattedTextAdorner;
        private WatermarkTextAdorner _watermarkTextAdorner;
        private MaskAdorner _maskAdorner;
        private CropAdorner _cropAdorner;
        private DustAdorner _dustAdorner;
        private RedEyeCorrectionAdorner _redEyeCorrectionAdorner;
        private GraduatedFilterAdorner _graduatedFilterAdorner;
        private RadialFilterAdorner _radialFilterAdorner;
        private GeometryFilterAdorner _geometryFilterAdorner;
        private TiltShiftAdorner _tiltShiftAdorner;
        private DesaturateAdorner _desaturateAdorner;
        private PaintFilterAdorner _paintFilterAdorner;
        private KeystoneAdorner _keystoneAdorner;
        private TilesAdorner _tilesAdorner;
        private NoiseEstimationAdorner _noiseEstimationAdorner;
        private PhotoMontageVisualAdorner _photoMontageVisualAdorner;
        private PhotoMontageAdorner _photoMontageAdorner;
        private GrabCutAdorner _grabCutAdorner;
        private ClusterMaskAdorner _clusterMaskAdorner;
        private LogoAdorner _logoAdorner;

        /// <summary>
        /// Commands built by AddCommand, keyed by routed-command name. The same keys register them
        /// on ViewModel.CommandTarget and later remove them from it.
        /// </summary>
        private readonly Dictionary<string, SceneCommand> _commands = new Dictionary<string, SceneCommand>();
        private readonly ProgressIndicatorHelper _progressIndicatorHelper = new ProgressIndicatorHelper();
        /// <summary>
        /// Last split mode chosen. It starts as Side and is updated each time ViewMode moves to a
        /// mode other than Single.
        /// </summary>
        private BeforeAfterMode _LastBeforeAfterViewMode = BeforeAfterMode.Side;

        /// <summary>
        /// Set by AddAdorners and cleared by RemoveAdorners, so each runs at most once per
        /// add/remove cycle even if Loaded fires again.
        /// </summary>
        private bool _IsAdornersInitialized;


        /// <summary>
        /// Builds the visual tree in order: artboard, sized container, image, weak listeners,
        /// content, event router, then commands. Adorners are not created here; they wait for the
        /// artboard's first Loaded event.
        /// </summary>
        public EngineView(EngineViewModel vm)
            : base(vm)
        {
            TextInfo.Init();

            _commandService = vm.DesignerContext.ServiceProvider.GetService(typeof(ICommandService))as  ICommandService;

            //Artboard
            Artboard = new PanAndZoomViewer()
            {
            };

            // Assigning Artboard above went through its setter, which already hooked Loaded, and
            // that later calls AddAdorners. The container gets bindings to the view model's render
            // size, so the grid follows ImageRenderWidth and ImageRenderHeight whichever image it
            // holds.
            _imageContainerWithOffset = new Grid();
            _imageContainerWithOffset.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = vm });
            _imageContainerWithOffset.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = vm });

            //图片
            if(ViewModel.RenderingEngine.RenderedImage != null)
            {
                // With a rendered image ready, the canvas starts on the multi-scale image, bound
                // to the same render size as its container. Otherwise it starts on the thumbnail,
                // and the dispatched handlers swap the two later.
                _renderedImage = new MultiScaleImage();
                _renderedImage.Source = ViewModel.RenderingEngine.RenderedImage;
                // IsBusy changes feed ViewModel.IsRendering through OnRenderedImageIsBusyChanged;
                // DisposeManagedResources removes this handler again.
                _renderedImage.IsBusyChanged += this.OnRenderedImageIsBusyChanged;

                _imageContainerWithOffset.Children.Add(_renderedImage);
                _renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                _renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
            }
            else
            {
                // The thumbnail gets no size binding of its own and is laid out inside the bound
                // container.
                _thumbnailImage = new Image();
                _thumbnailImage.Source = vm.RenderingEngine.Thumbnail;
                _imageContainerWithOffset.Children.Add(_thumbnailImage);
            }

            // Weak listeners, so the view model and engine do not keep this view alive through
            // their PropertyChanged events. Each notification arrives at ReceiveWeakEvent filtered
            // to the named property, and nameof on the RenderingEngine members yields just
            // Thumbnail and RenderedImage.
            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(EngineViewModel.IsShowing));
            PropertyChangedEventManager.AddListener(ViewModel.RenderingEngine, this, nameof(EngineViewModel.RenderingEngine.Thumbnail));
            PropertyChangedEventManager.AddListener(ViewModel.RenderingEngine, this, nameof(EngineViewModel.RenderingEngine.RenderedImage));

            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(EngineViewModel.ImageRenderWidth));
            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(EngineViewModel.ImageRenderHeight));

            // The router below receives this view, the main artboard and the container that is now
            // the artboard's content.
            Artboard.Content = _imageContainerWithOffset;

            EventRouter = new EventRouter(this, _artboard, _imageContainerWithOffset);

            // The pan modifier-key behaviour factory is registered only when the tool manager
            // finds DummyTool; a null result from FindTool skips it.
            var dummyTool=ViewModel.DesignerContext.ToolManager.FindTool(typeof(DummyTool));
            if (dummyTool != null)
            {
                (EventRouter as EventRouter).ModifierKeyBehaviorManager.Register(new PanToolModifierKeyBehaviorFactory());

            }

            //Tutorial
            var path = AppUtil.GetLocalizedFileName(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ViewModel.Document.Path), System.IO.Path.GetFileNameWithoutExtension(ViewModel.Document.Path) + ".html"), true, true);
            // The tutorial page is looked for next to the document, under the document's name with
            // an .html extension: a document at C:\work\scene.doc leads to C:\work\scene.html
            // before AppUtil.GetLocalizedFileName is applied. The adorner is made only when that
            // file exists, and it joins the adorner layer in AddAdorners.
            if (File.Exists(path))
            {
                TutorialAdorner = new TutorialAdorner(this, Artboard.Content as UIElement, path);
            }

            // Commands are built and registered with the view model's command target here, and
            // DisposeManagedResources removes them first.
            AddCommands();
        }



        /// <summary>
        /// Taken from the helper this view holds for its whole life, so callers always reach the
        /// same indicator.
        /// </summary>
        public ProgressIndicator ProgressIndicator
        {
            get { return _progressIndicatorHelper.ProgressIndicator; }
        }

        /// <summary>
        /// Teardown order matters: commands and adorners go first while Artboard still exists,
        /// because RemoveAdorners reaches the adorner layer through Artboard. The artboard is
        /// nulled only after the router is disposed. The view also disposes its view model, so the
        /// view model's lifetime ends with this view.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            this.RemoveCommands();
            this.RemoveAdorners();

            // Unhooking IsBusyChanged and clearing Source drops the links from the image to this
            // view and to the engine's bitmap.
            if (_renderedImage != null)
            {
                _renderedImage.IsBusyChanged -= this.OnRenderedImageIsBusyChanged;

                _renderedImage.Source = null;
            }

            if (this._thumbnailImage != null)
            {
                _thumbnailImage.Source = null;
            }

            // ClearValue removes the render-size bindings whose Source is the view model. Clearing
            // Children detaches whichever image, thumbnail or fill the grid holds.
            if (this._imageContainerWithOffset != null)
            {
                _imageContainerWithOffset.ClearValue(FrameworkElement.WidthProperty);
                _imageContainerWithOffset.ClearValue(FrameworkElement.HeightProperty);
                _imageContainerWithOffset.Children.Clear();
            }

            // The router is disposed through IDisposable and then nulled, so code that checks
            // EventRouter for null skips it afterwards.
            if (this.EventRouter != null)
            {
                (this.EventRouter as IDisposable).Dispose();
                this.EventRouter = null;
            }

            if (this._before_artboard != null)
            {
                this._before_artboard = null;
            }

            // Assigning null through the setter unhooks PanAndZoomChanged and Loaded from the old
            // artboard.
            this.Artboard = null;
            ViewModel.Dispose(); 

            base.DisposeManagedResources();

            GC.Collect();
            GC.Collect();
        }

        /// <summary>
        /// Both multi-scale images share this handler, but it reads IsBusy from _renderedImage
        /// only. With no main image, IsRendering is set to false.
        /// </summary>
        private void OnRenderedImageIsBusyChanged(object? sender, EventArgs e)
        {
            ViewModel.IsRendering = (_renderedImage == null) ? false : _renderedImage.IsBusy;
        }


        /// <summary>
        /// Before/after views are offered only once the rendering engine reports IsReady.
        /// </summary>
        public bool CanDualView
        {
            get
            {
                return ViewModel.RenderingEngine.IsReady;
            }
        }

        public BeforeAfterMode ViewMode
        {
            get
            {
                return _viewMode;
            }
            set
            {
                // Nothing happens when SetAndRaisePropertyChanged reports no change. Otherwise the
                // change has already been raised before the before viewer is built or dropped.
                if (!SetAndRaisePropertyChanged(ref _viewMode, value, nameof(ViewMode)))
                {
                    return;
                }

                // Any split mode needs the before viewer. Moving from one non-Single mode to
                // another only records the mode and keeps the existing viewer.
                if (_viewMode != BeforeAfterMode.Single)
                {
                    LastBeforeAfterViewMode = _viewMode;

                    if (_before_artboard != null)
                    {
                        return;
                    }

                    // Scroll bars are hidden on the before viewer; its position is driven from the
                    // main artboard.
                    _before_artboard = new PanAndZoomViewer()
                    {
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                    };

                    var border = new Border();
                    // The before image shows RenderedImage2 at the original pixel size with
                    // orientation applied, padded by CropPadding through the border, and it
                    // reports busy changes through the same handler as the main image.
                    _renderedImage2 = new MultiScaleImage();
                    _renderedImage2.Source = ViewModel.RenderingEngine.RenderedImage2;
                    _renderedImage2.IsBusyChanged += this.OnRenderedImageIsBusyChanged;

                    border.Child = _renderedImage2;
                    _before_artboard.Content = border;

                    _renderedImage2.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.OriginalPixelWidthWithOrientation)) { Source = ViewModel });
                    _renderedImage2.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.OriginalPixelHeightWithOrientation)) { Source = ViewModel });
                    border.SetBinding(Border.PaddingProperty, new Binding(nameof(EngineViewModel.CropPadding)) { Source = ViewModel });

                    // The viewer starts at the main artboard's offsets and zoom, then listens to
                    // its own pan and zoom changes to keep following the main one.
                    _before_artboard.SetView(_artboard.HorizontalOffset, _artboard.VerticalOffset, _artboard.ZoomFactor);

                    _before_artboard.PanAndZoomChanged += OnBeforeAfterArtboardChanged;

                    // BeforeArtboard has no setter, so its change is raised by hand for bindings
                    // on it.
                    RaisePropertyChanged(nameof(BeforeArtboard));
                }
                else
                {
                    // Single mode: there is nothing to tear down when no before viewer exists.
                    if (_before_artboard == null)
                    {
                        return;
                    }

                    // The handler is removed and the size and padding bindings are cleared before
                    // the references are dropped, so the view model's bindings no longer reach the
                    // discarded image.
                    _before_artboard.PanAndZoomChanged -= OnBeforeAfterArtboardChanged;

                    var border = _before_artboard.Content as Border;
                    var backgroundImage = border.Child as MultiScaleImage;
                    backgroundImage.ClearValue(FrameworkElement.WidthProperty);
                    backgroundImage.ClearValue(FrameworkElement.HeightProperty);
                    border.ClearValue(Border.PaddingProperty);

                    _before_artboard.Content = null;
                    _before_artboard = null;
                    _renderedImage2 = null;

                    RaisePropertyChanged(nameof(BeforeArtboard));

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        private void OnBeforeArtboardLoaded(object sender, RoutedEventArgs e)
        {
            _before_artboard.Loaded -= OnBeforeArtboardLoaded;
            _before_artboard.SetView(_artboard.HorizontalOffset, _artboard.VerticalOffset, _artboard.ZoomFactor);
            _before_artboard.PanAndZoomChanged += OnBeforeAfterArtboardChanged;
        }

        public BeforeAfterMode LastBeforeAfterViewMode
        {
            get
            {
                return _LastBeforeAfterViewMode;
            }
            set
            {
                SetAndRaisePropertyChanged(ref _LastBeforeAfterViewMode, value, nameof(LastBeforeAfterViewMode));
            }
        }

        /// <summary>
        /// Runs on the before viewer's PanAndZoomChanged. First it points _renderedImage2 at the
        /// part of the image now on screen, dividing by zoom to get image pixels: offsets 400,200
        /// and viewport 800x600 at zoom 2 give the rect 200,100,400,300, requested at the main
        /// artboard's zoom. Then it pulls the before viewer back to the main artboard's view when
        /// the offsets or zoom differ.
        /// </summary>
        void OnBeforeAfterArtboardChanged(object sender, PanAndZoomChangedEventArgs e)
        {
            // After disposal Artboard is null, so late events return here.
            if (_artboard == null)
            {
                return;
            }

            _renderedImage2?.SetViewRect(new Rect(
                e.HorizontalOffset / e.Zoom, e.VerticalOffset / e.Zoom,
                e.ViewportWidth / e.Zoom, e.ViewportHeight / e.Zoom),
                ZoomFactor, false);

            // If SetView below raises PanAndZoomChanged synchronously, the nested call still
            // updates the image rect and stops here.
            if (_artboardSyncing)
            {
                return;
            }

            _artboardSyncing = true;

            // SetView is skipped when both viewers already share the same offsets and zoom.
            if (_before_artboard.HorizontalOffset != _artboard.HorizontalOffset
                || _before_artboard.VerticalOffset != _artboard.VerticalOffset
                || _before_artboard.ZoomFactor != _artboard.ZoomFactor)
            {
                _before_artboard.SetView(_artboard.HorizontalOffset, _artboard.VerticalOffset, _artboard.ZoomFactor);
            }

            _artboardSyncing = false;
        }

        public PanAndZoomViewer BeforeArtboard
        {
            get
            {
                return _before_artboard;
            }
        }

        /// <summary>
        /// Every handler is posted with BeginInvoke to the application dispatcher and runs later on
        /// the UI thread. The view may be disposed by then, which is why each handler checks
        /// IsDisposed first. Returning true reports every event as handled to the weak event
        /// manager.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The cast holds because every AddListener call in this view goes through
            // PropertyChangedEventManager.
            var args = (PropertyChangedEventArgs)e;

            // Render-size changes are ignored in crop mode, where the grid is sized to the
            // original pixels instead. OnUpdateImageSize checks the flag again when it runs.
            if (args.PropertyName == nameof(EngineViewModel.ImageRenderWidth) || args.PropertyName == nameof(EngineViewModel.ImageRenderHeight))
            {
                if(!_IsCropAdornerVisible)
                {
                    Application.Current.Dispatcher.BeginInvoke(OnUpdateImageSize);
                }
            }
            else if(args.PropertyName==nameof(EngineViewModel.IsShowing))
            {
                // IsShowing is routed to OnThumbailChanged, Thumbnail to OnRenderedImageChanged
                // and RenderedImage to OnRenderedImage2Changed; any other name falls through with
                // no work.
                Application.Current.Dispatcher.BeginInvoke(OnThumbailChanged);
            }
            else if(args.PropertyName==nameof(EngineViewModel.RenderingEngine.Thumbnail))
            {
                Application.Current.Dispatcher.BeginInvoke(OnRenderedImageChanged);
            }
            else if (args.PropertyName == nameof(EngineViewModel.RenderingEngine.RenderedImage))
            {
                Application.Current.Dispatcher.BeginInvoke(OnRenderedImage2Changed);
            }

            return true;
        }

        /// <summary>
        /// The command type is looked up by name in the same namespace as EngineBaseCommand. For
        /// example, "ZoomIn" becomes "Calretec.Engine.Commands.ZoomInCommand". The type must have
        /// a constructor that takes the view
        /// model. Names with no matching type, or types that are not SceneCommand, are skipped
        /// without error.
        /// </summary>
        void AddCommand(string commandName)
        {
            var commandType = EngineBaseCommand.GetCommandType(commandName);
            if (commandType == null)
            {
                return;
            }

            // Activator.CreateInstance passes the view model to a constructor taking it and throws
            // MissingMethodException if there is none. The as-cast then filters out types that are
            // not SceneCommand.
            var command = Activator.CreateInstance(commandType, new Object[] { ViewModel }) as SceneCommand;
            if (command == null)
            {
                return;
            }

            // Dictionary.Add throws ArgumentException on a repeated key, so every name in
            // ViewCommands.AllCommands that resolves to a command must be distinct.
            this._commands.Add(commandName, command);
        }

        void AddCommands()
        {
            // Each entry of ViewCommands.AllCommands is cast to RoutedCommand, and its Name is the
            // lookup key.
            ViewCommands.AllCommands.ForEach((command) =>
            {
                AddCommand((command as RoutedCommand).Name);
            });

            // Registration starts only after all commands are built, so an exception while
            // building leaves the command target untouched.
            foreach (var item in _commands)
            {
                ViewModel.CommandTarget.AddCommand(item.Key, item.Value);
            }
        }

        void RemoveCommands()
        {
            if (_commands == null)
            {
                return;
            }
            // Removal uses the same keys as registration; the dictionary itself keeps its entries.
            foreach (var item in _commands)
            {
                ViewModel.CommandTarget.RemoveCommand(item.Key);
            }
        }

        private AdornerLayer GetAdornerLayer1(Visual visual)
        {
            return AdornerLayer.GetAdornerLayer(Artboard.Content as UIElement);
        }

        /// <summary>
        /// Every adorner add and remove goes through the main artboard's AdornerLayer, so Artboard
        /// must be non-null when this is called.
        /// </summary>
        AdornerLayer GetAdornerLayer()
        {
           return Artboard.AdornerLayer;
        }

        /// <summary>
        /// The plain visibility flags only store the value and raise the change. The bound
        /// adorner's Visibility follows through BooleanToVisibilityConverter, which gives Visible
        /// for true and Collapsed for false.
        /// </summary>
        public bool IsNoiseEstimationAdornerVisible
        {
            get { return _isNoiseEstimationAdornerVisible; }
            set { SetAndRaisePropertyChanged(ref _isNoiseEstimationAdornerVisible, value, nameof(IsNoiseEstimationAdornerVisible)); }
        }

        public bool IsPhotoMontageAdornerVisible
        {
            get { return _isPhotoMontageAdornerVisible; }
            set
            {
                // Entering montage mode empties the grid and sizes it to the montage background,
                // then fits the artboard only once it has a laid-out width.
                if (!SetAndRaisePropertyChanged(ref _isPhotoMontageAdornerVisible, value, nameof(IsPhotoMontageAdornerVisible)))
                {
                    return;
                }

                if (_isPhotoMontageAdornerVisible)
                {
                    _imageContainerWithOffset.Children.Clear();

                    var originalSize = ViewModel.Settings.PhotoMontage.GetBackgroundSize();

                    _imageContainerWithOffset.Width = originalSize.Width;
                    _imageContainerWithOffset.Height = originalSize.Height;

                    // ActualWidth stays 0 until the artboard has been laid out, so Fit is skipped
                    // before the first layout.
                    if (Artboard.ActualWidth > 0)
                    {
                        Artboard.Fit();
                    }

                    // While montage mode lasts, background changes resize the grid through
                    // OnBackgroundPropertyChanged; the handler is removed when the flag goes off.
                    ViewModel.Settings.PhotoMontage.PropertyChanged += OnBackgroundPropertyChanged;
                }
                else
                {
                    ViewModel.Settings.PhotoMontage.PropertyChanged -= OnBackgroundPropertyChanged;

                    // The direct Width and Height assignments on entry replaced the render-size
                    // bindings, so they are set again before the images return.
                    _imageContainerWithOffset.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                    _imageContainerWithOffset.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });

                    {
                        // The fill rectangle goes in first, so the image added after it is stacked
                        // above it in the grid.
                        _imageContainerWithOffset.Children.Add(_backgroundFillRectangle);
                        if (_renderedImage != null)
                        {
                            _imageContainerWithOffset.Children.Add(_renderedImage);
                            _renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                            _renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
                        }
                        else
                        {
                            _imageContainerWithOffset.Children.Add(_thumbnailImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Background changes matter. The new background size becomes the grid size, so a
        /// 3000x2000 background makes the grid 3000x2000, and the artboard is fitted when it has
        /// been laid out.
        /// </summary>
        void OnBackgroundPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(PhotoMontageSettings.Background))
            {
                return;
            }

            var originalSize = ViewModel.Settings.PhotoMontage.GetBackgroundSize();
            _imageContainerWithOffset.Width = originalSize.Width;
            _imageContainerWithOffset.Height = originalSize.Height;

            if (Artboard.ActualWidth <= 0)
            {
                return;
            }
            Artboard.Fit();
        }

        public bool IsGrabCutAdornerVisible
        {
            get { return _IsGrabCutAdornerVisible; }
            set { SetAndRaisePropertyChanged(ref _IsGrabCutAdornerVisible, value, nameof(IsGrabCutAdornerVisible)); }
        }

        public bool IsFormattedTextAdornerVisible
        {
            get { return _IsFormattedTextAdornerVisible; }
            set { SetAndRaisePropertyChanged(ref _IsFormattedTextAdornerVisible, value, nameof(IsFormattedTextAdornerVisible)); }
        }

        /// <summary>
        /// Both WatermarkTextAdorner and WatermarkAdorner bind to this one flag.
        /// </summary>
        public bool IsWatermarkAdornerVisible
        {
            get { return _isWatermarkAdornerVisible; }
            set
            {
                if (_isWatermarkAdornerVisible == value)
                {
                    return;
                }
                _isWatermarkAdornerVisible = value;
                RaisePropertyChanged(nameof(IsWatermarkAdornerVisible));
            }
        }

        public bool IsColorRangeFilterAdornerVisible
        {
            get { return _IsColorRangeFilterAdornerVisible; }
            set { SetAndRaisePropertyChanged(ref _IsColorRangeFilterAdornerVisible, value, nameof(IsColorRangeFilterAdornerVisible)); }
        }

        public bool IsDustAdornerVisible
        {
            get { return _isDustAdornerVisible; }
            set
            {
                if (_isDustAdornerVisible == value)
                {
                    return;
                }
                _isDustAdornerVisible = value;
                RaisePropertyChanged(nameof(IsDustAdornerVisible));
            }
        }

        public bool IsAdjustmentsLayerAdornerVisible
        {
            get { return _isAdjustmentsLayerAdornerVisible; }
            set
            {
                if (_isAdjustmentsLayerAdornerVisible == value)
                {
                    return;
                }
                _isAdjustmentsLayerAdornerVisible = value;
                RaisePropertyChanged(nameof(IsAdjustmentsLayerAdornerVisible));
            }
        }

        public bool IsGraduatedFilterAdornerVisible
        {
            get { return _isGraduatedFilterAdornerVisible; }
            set
            {
                if (_isGraduatedFilterAdornerVisible == value)
                {
                    return;
                }
                _isGraduatedFilterAdornerVisible = value;
                RaisePropertyChanged(nameof(IsGraduatedFilterAdornerVisible));
            }
        }

        public bool IsClusterMaskAdornerVisible
        {
            get { return _isClusterMaskAdornerVisible; }
            set
            {
                if (_isClusterMaskAdornerVisible == value)
                {
                    return;
                }
                _isClusterMaskAdornerVisible = value;
                RaisePropertyChanged(nameof(IsClusterMaskAdornerVisible));
            }
        }

        public bool IsMaskAdornerVisible
        {
            get { return _isMaskAdornerVisible; }
            set
            {
                if (_isMaskAdornerVisible == value)
                {
                    return;
                }
                _isMaskAdornerVisible = value;
                RaisePropertyChanged(nameof(IsMaskAdornerVisible));
            }
        }

        public bool IsTiltShiftAdornerVisible
        {
            get { return _isTiltShiftAdornerVisible; }
            set
            {
                if (_isTiltShiftAdornerVisible == value)
                {
                    return;
                }
                _isTiltShiftAdornerVisible = value;
                RaisePropertyChanged(nameof(IsTiltShiftAdornerVisible));
            }
        }

        public bool IsDesaturateAdornerVisible
        {
            get { return _isDesaturateAdornerVisible; }
            set
            {
                if (_isDesaturateAdornerVisible == value)
                {
                    return;
                }
                _isDesaturateAdornerVisible = value;
                RaisePropertyChanged(nameof(IsDesaturateAdornerVisible));
            }
        }

        public bool IsKeystoneAdornerVisible
        {
            get { return _isKeystoneAdornerVisible; }
            set
            {
                if (_isKeystoneAdornerVisible == value)
                {
                    return;
                }
                _isKeystoneAdornerVisible = value;
                RaisePropertyChanged(nameof(IsKeystoneAdornerVisible));
            }
        }

        public bool IsPaintFilterAdornerVisible
        {
            get { return _isPaintFilterAdornerVisible; }
            set
            {
                if (_isPaintFilterAdornerVisible == value)
                {
                    return;
                }
                _isPaintFilterAdornerVisible = value;
                RaisePropertyChanged(nameof(IsPaintFilterAdornerVisible));
            }
        }

        public bool IsRadialFilterAdornerVisible
        {
            get { return _isRadialFilterAdornerVisible; }
            set
            {
                if (_isRadialFilterAdornerVisible == value)
                {
                    return;
                }
                _isRadialFilterAdornerVisible = value;
                RaisePropertyChanged(nameof(IsRadialFilterAdornerVisible));
            }
        }


        public bool IsGeometryFilterAdornerVisible
        {
            get { return _isGeometryFilterAdornerVisible; }
            set { SetAndRaisePropertyChanged(ref _isGeometryFilterAdornerVisible, value, nameof(IsGeometryFilterAdornerVisible)); }
        }

        public bool IsRedEyeCorrectionAdornerVisible
        {
            get { return _isRedEyeCorrectionAdornerVisible; }
            set
            {
                if (_isRedEyeCorrectionAdornerVisible == value)
                {
                    return;
                }
                _isRedEyeCorrectionAdornerVisible = value;
                RaisePropertyChanged(nameof(IsRedEyeCorrectionAdornerVisible));
            }
        }

        /// <summary>
        /// Reads false while crop mode is on, whatever was stored: a stored true with crop on
        /// yields false, and turning crop off makes it read true again. The setter compares against
        /// the stored flag only.
        /// </summary>
        public bool IsTilesAdornerVisible
        {
            get { return _IsTilesAdornerVisible && !_IsCropAdornerVisible; }
            set
            {
                if (_IsTilesAdornerVisible == value)
                {
                    return;
                }
                _IsTilesAdornerVisible = value;
                RaisePropertyChanged(nameof(IsTilesAdornerVisible));
            }
        }


        public bool IsCropAdornerVisible
        {
            get { return _IsCropAdornerVisible; }
            set
            {
                if (_IsCropAdornerVisible == value)
                {
                    return;
                }

                _IsCropAdornerVisible = value;

                // IsTilesAdornerVisible depends on the crop flag, so its change is raised too, and
                // the tiles adorner's binding reads it again.
                RaisePropertyChanged(nameof(IsCropAdornerVisible));
                RaisePropertyChanged(nameof(IsTilesAdornerVisible));

                var activeBehavoir = EventRouter.ActiveBehavior;
                if (_IsCropAdornerVisible)
                {
                    // Entering crop mode empties the grid and sizes it to the original pixel size
                    // with orientation applied; the direct assignment replaces the render-size
                    // binding.
                    _imageContainerWithOffset.Children.Clear();

                    _imageContainerWithOffset.SizeChanged += OnImageContainerWithOffsetSizeChanged;
                    _imageContainerWithOffset.Width = ViewModel.OriginalPixelWidthWithOrientation;
                    _imageContainerWithOffset.Height = ViewModel.OriginalPixelHeightWithOrientation;

                    // Before the first layout, neither is the zoom saved nor the artboard fitted,
                    // and _cropZoomFactor keeps its previous value (1.0 the first time).
                    if (Artboard.ActualWidth <= 0)
                    {
                        return;
                    }

                    // Saved so that leaving crop mode can return to the zoom in use on entry.
                    this._cropZoomFactor = Artboard.ZoomFactor;

                    // Dispatcher.Invoke runs UpdateCropBounds synchronously on the UI thread, so
                    // Fit is called on the resized grid before the setter returns.
                    Application.Current.Dispatcher.Invoke(new Action(UpdateCropBounds));
                }
                else
                {
                    // Leaving crop mode removes the size logger, restores the render-size bindings
                    // and puts the image back.
                    _imageContainerWithOffset.SizeChanged -= OnImageContainerWithOffsetSizeChanged;

                    _imageContainerWithOffset.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                    _imageContainerWithOffset.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
                    if (_renderedImage != null)
                    {
                        _imageContainerWithOffset.Children.Add(_renderedImage);
                        _renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                        _renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
                    }
                    else
                    {
                        _imageContainerWithOffset.Children.Add(_thumbnailImage);
                    }

                    // Restoring zoom and centering need a laid-out artboard; a zoom of 0.5 saved
                    // on entry is restored here with ZoomToFactor(0.5).
                    if (Artboard.ActualWidth <= 0)
                    {
                        return;
                    }

                    Artboard.ZoomToFactor(this._cropZoomFactor);
                    Artboard.Center();
                }
            }
        }

        /// <summary>
        /// Attached only while crop mode is on. On each resize it writes the grid's set size, its
        /// actual size and the new size to the console.
        /// </summary>
        void OnImageContainerWithOffsetSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Console.WriteLine(string.Format("ImageContainerWithOffset:: Width:{0} Height:{1}", _imageContainerWithOffset.Width, _imageContainerWithOffset.Height));
            Console.WriteLine(string.Format("ImageContainerWithOffset:: ActualWidth:{0} ActualHeight:{1}", _imageContainerWithOffset.ActualWidth, _imageContainerWithOffset.ActualHeight));

            Console.WriteLine(string.Format("e:WidthChanged:{0} HeightChanged:{1}", e.NewSize.Width, e.NewSize.Height));

            Console.WriteLine("=====================");
        }

        void OnAdapterBehavoirPreviewEnd(object sender, EventArgs e)
        {
            Artboard.ScrollToPointOfInterest((EventRouter.ActiveBehavior as CropBehavior).CropRect.Center(), true);
            Artboard.UpdateLayout();
        }

        /// <summary>
        /// The adorner properties only store a value. AddAdorners fills them and RemoveAdorners
        /// nulls them, so each is null before the artboard first loads and after disposal.
        /// </summary>
        public ColorRangeFilterAdorner ColorRangeFilterAdorner
        {
            get
            {
                return _colorRangeFilterAdorner;
            }
            set
            {
                _colorRangeFilterAdorner = value;
            }
        }

        /// <summary>
        /// Unlike the other adorners, this one is set in the constructor, and only when the
        /// tutorial file exists.
        /// </summary>
        public TutorialAdorner TutorialAdorner
        {
            get
            {
                return _tutorialAdorner;
            }
            set
            {
                _tutorialAdorner = value;
            }
        }

        public PremiumAdorner PremiumAdorner
        {
            get
            {
                return _premiumAdorner;
            }
            set
            {
                _premiumAdorner = value;
            }
        }

        public WatermarkAdorner WatermarkAdorner
        {
            get
            {
                return _watermarkAdorner;
            }
            set
            {
                _watermarkAdorner = value;
            }
        }

        public FormattedTextAdorner FormattedTextAdorner
        {
            get { return _formattedTextAdorner; }
            set { _formattedTextAdorner = value; }
        }

        public WatermarkTextAdorner WatermarkTextAdorner
        {
            get
            {
                return _watermarkTextAdorner;
            }
            set
            {
                _watermarkTextAdorner = value;
            }
        }

        public MaskAdorner MaskAdorner
        {
            get
            {
                return _maskAdorner;
            }
            set
            {
                _maskAdorner = value;
            }
        }

        public CropAdorner CropAdorner
        {
            get
            {
                return _cropAdorner;
            }
            set
            {
                _cropAdorner = value;
            }
        }

        public DustAdorner DustAdorner
        {
            get
            {
                return _dustAdorner;
            }
            set
            {
                _dustAdorner = value;
            }
        }

        public RedEyeCorrectionAdorner RedEyeCorrectionAdorner
        {
            get
            {
                return _redEyeCorrectionAdorner;
            }
            set
            {
                _redEyeCorrectionAdorner = value;
            }
        }

        public GraduatedFilterAdorner GraduatedFilterAdorner
        {
            get
            {
                return _graduatedFilterAdorner;
            }
            set
            {
                _graduatedFilterAdorner = value;
            }
        }

        public RadialFilterAdorner RadialFilterAdorner
        {
            get { return _radialFilterAdorner; }
            set { _radialFilterAdorner = value; }
        }

        public GeometryFilterAdorner GeometryFilterAdorner
        {
            get { return _geometryFilterAdorner; }
            set { _geometryFilterAdorner = value; }
        }

        public TiltShiftAdorner TiltShiftAdorner
        {
            get
            {
                return _tiltShiftAdorner;
            }
            set
            {
                _tiltShiftAdorner = value;
            }
        }

        public DesaturateAdorner DesaturateAdorner
        {
            get
            {
                return _desaturateAdorner;
            }
            set
            {
                _desaturateAdorner = value;
            }
        }

        public PaintFilterAdorner PaintFilterAdorner
        {
            get
            {
                return _paintFilterAdorner;
            }
            set
            {
                _paintFilterAdorner = value;
            }
        }

        public KeystoneAdorner KeystoneAdorner
        {
            get { return _keystoneAdorner; }
            set { _keystoneAdorner = value; }
        }

        public TilesAdorner TilesAdorner
        {
            get { return _tilesAdorner; }
            set { _tilesAdorner = value; }
        }

        public NoiseEstimationAdorner NoiseEstimationAdorner
        {
            get
            {
                return _noiseEstimationAdorner;
            }
            set
            {
                _noiseEstimationAdorner = value;
            }
        }

        public PhotoMontageVisualAdorner PhotoMontageVisualAdorner
        {
            get
            {
                return _photoMontageVisualAdorner;
            }
            set
            {
                _photoMontageVisualAdorner = value;
            }
        }

        public PhotoMontageAdorner PhotoMontageAdorner
        {
            get
            {
                return _photoMontageAdorner;
            }
            set
            {
                _photoMontageAdorner = value;
            }
        }

        public GrabCutAdorner GrabCutAdorner
        {
            get
            {
                return _grabCutAdorner;
            }
            set
            {
                _grabCutAdorner = value;
            }
        }

        public ClusterMaskAdorner ClusterMaskAdorner
        {
            get
            {
                return _clusterMaskAdorner;
            }
            set
            {
                _clusterMaskAdorner = value;
            }
        }

        public LogoAdorner LogoAdorner
        {
            get
            {
                return _logoAdorner;
            }
            set
            {
                _logoAdorner = value;
            }
        }

        /// <summary>
        /// Runs from OnArtboardLoaded. Each adorner decorates the artboard's content and is added
        /// to the adorner layer in this order, with later additions drawn above earlier ones; the
        /// tutorial, added last, is on top.
        /// </summary>
        private void AddAdorners()
        {
            if (_IsAdornersInitialized)
            {
                return;
            }

            _IsAdornersInitialized = true;

            // Tiles visibility binds to the computed IsTilesAdornerVisible, so the tiles overlay
            // hides whenever the crop overlay shows.
            TilesAdorner = new TilesAdorner(this, (Artboard.Content as UIElement));
            TilesAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsTilesAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(TilesAdorner);

            // The crop overlay is shown by the same flag whose setter resizes the grid to the
            // original pixels.
            CropAdorner = new CropAdorner(this, (Artboard.Content as UIElement));
            CropAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsCropAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(CropAdorner);

            TiltShiftAdorner = new TiltShiftAdorner(this, (Artboard.Content as UIElement));
            TiltShiftAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsTiltShiftAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(TiltShiftAdorner);

            WatermarkTextAdorner = new WatermarkTextAdorner(this, (Artboard.Content as UIElement));
            WatermarkTextAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsWatermarkAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(WatermarkTextAdorner);

            WatermarkAdorner = new WatermarkAdorner(this, (Artboard.Content as UIElement));
            WatermarkAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsWatermarkAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(WatermarkAdorner);

            FormattedTextAdorner = new FormattedTextAdorner(this, (Artboard.Content as UIElement));
            FormattedTextAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsFormattedTextAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(FormattedTextAdorner);

            // The overlays of the other registered tools; each behaviour switches its adorner's
            // Is…Visible flag on while it is active.
            GraduatedFilterAdorner = new GraduatedFilterAdorner(this, (Artboard.Content as UIElement));
            GraduatedFilterAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsGraduatedFilterAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(GraduatedFilterAdorner);
            RadialFilterAdorner = new RadialFilterAdorner(this, (Artboard.Content as UIElement));
            RadialFilterAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsRadialFilterAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(RadialFilterAdorner);
            PaintFilterAdorner = new PaintFilterAdorner(this, (Artboard.Content as UIElement));
            PaintFilterAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsPaintFilterAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(PaintFilterAdorner);
            MaskAdorner = new MaskAdorner(this, (Artboard.Content as UIElement));
            MaskAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsMaskAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(MaskAdorner);
            DustAdorner = new DustAdorner(this, (Artboard.Content as UIElement));
            DustAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsDustAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(DustAdorner);
            RedEyeCorrectionAdorner = new RedEyeCorrectionAdorner(this, (Artboard.Content as UIElement));
            RedEyeCorrectionAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsRedEyeCorrectionAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(RedEyeCorrectionAdorner);
            KeystoneAdorner = new KeystoneAdorner(this, (Artboard.Content as UIElement));
            KeystoneAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsKeystoneAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(KeystoneAdorner);
            DesaturateAdorner = new DesaturateAdorner(this, (Artboard.Content as UIElement));
            DesaturateAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsDesaturateAdornerVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(DesaturateAdorner);
            // From here on, AddToolAdorner binds and adds each adorner in one call, with this view
            // as the default binding source.
            ClusterMaskAdorner = AddToolAdorner(new ClusterMaskAdorner(this, (Artboard.Content as UIElement)), nameof(IsClusterMaskAdornerVisible));
            ColorRangeFilterAdorner = AddToolAdorner(new ColorRangeFilterAdorner(this, (Artboard.Content as UIElement)), nameof(IsColorRangeFilterAdornerVisible));
            GrabCutAdorner = AddToolAdorner(new GrabCutAdorner(this, (Artboard.Content as UIElement)), nameof(IsGrabCutAdornerVisible));
            NoiseEstimationAdorner = AddToolAdorner(new NoiseEstimationAdorner(this, (Artboard.Content as UIElement)), nameof(IsNoiseEstimationAdornerVisible));
            // The montage's backdrop and element visuals, under the montage's handles.
            PhotoMontageVisualAdorner = AddToolAdorner(new PhotoMontageVisualAdorner(this, (Artboard.Content as UIElement)), nameof(IsPhotoMontageAdornerVisible));
            PhotoMontageAdorner = AddToolAdorner(new PhotoMontageAdorner(this, (Artboard.Content as UIElement)), nameof(IsPhotoMontageAdornerVisible));
            GeometryFilterAdorner = AddToolAdorner(new GeometryFilterAdorner(this, (Artboard.Content as UIElement)), nameof(IsGeometryFilterAdornerVisible));
            // The licence tier's overlays, above the tools' ones: the tiled logo while exports carry
            // the watermark, the activation panel while premium adjustments change the render
            // below the licence's tier.
            LogoAdorner = AddToolAdorner(new LogoAdorner(this, ((Artboard as ContentControl).Content as UIElement)), nameof(IDesignerContext.HasWatermark), ViewModel.DesignerContext);
            // The premium panel binds to the view model and the logo to the designer context, not
            // to this view.
            PremiumAdorner = AddToolAdorner(new PremiumAdorner(this, ((Artboard as ContentControl).Content as UIElement)), nameof(EngineViewModel.IsPremiumVisible), ViewModel);

            // The tutorial adorner gets no visibility binding and stays shown once added.
            if (TutorialAdorner != null)
            {
                this.GetAdornerLayer().Add(TutorialAdorner);
            }
        }

        /// <summary>
        /// Adds the overlay of a tool to the adorner layer, shown while the view's flag of that
        /// name is on (the tool's behaviour switches it), or the flag of the source given.
        /// </summary>
        private T AddToolAdorner<T>(T adorner, string visibleFlag, object source = null) where T : AdornerBase
        {
            // A null source means this view, so visibleFlag then names one of its Is…Visible
            // properties. The binding resolves by name at run time, so a name with no matching
            // property leaves the adorner at its default Visible.
            adorner.SetBinding(UIElement.VisibilityProperty, new Binding(visibleFlag) { Source = source ?? this, Converter = new BooleanToVisibilityConverter() });
            this.GetAdornerLayer().Add(adorner);
            return adorner;
        }

        /// <summary>
        /// Undoes AddAdorners: each adorner is removed from the layer, its visibility binding
        /// cleared so it no longer refers to its source, then disposed and nulled. The method does
        /// nothing if the adorners were never added.
        /// </summary>
        private void RemoveAdorners()
        {
            if (!_IsAdornersInitialized)
            {
                return;
            }

            // The adorners added through AddToolAdorner are handled in one loop, skipping null
            // entries; the rest follow one by one.
            foreach (var adorner in new AdornerBase[] { ClusterMaskAdorner, ColorRangeFilterAdorner, GrabCutAdorner, NoiseEstimationAdorner, PhotoMontageVisualAdorner, PhotoMontageAdorner, GeometryFilterAdorner, LogoAdorner, PremiumAdorner })
            {
                if (adorner == null)
                    continue;
                this.GetAdornerLayer().Remove(adorner);
                adorner.ClearValue(UIElement.VisibilityProperty);
                adorner.Dispose();
            }
            ClusterMaskAdorner = null;
            ColorRangeFilterAdorner = null;
            GrabCutAdorner = null;
            NoiseEstimationAdorner = null;
            PhotoMontageVisualAdorner = null;
            PhotoMontageAdorner = null;
            GeometryFilterAdorner = null;
            LogoAdorner = null;
            PremiumAdorner = null;
            if (GraduatedFilterAdorner != null)
            {
                this.GetAdornerLayer().Remove(GraduatedFilterAdorner);
                GraduatedFilterAdorner.ClearValue(UIElement.VisibilityProperty);
                GraduatedFilterAdorner.Dispose();
                GraduatedFilterAdorner = null;
            }
            if (RadialFilterAdorner != null)
            {
                this.GetAdornerLayer().Remove(RadialFilterAdorner);
                RadialFilterAdorner.ClearValue(UIElement.VisibilityProperty);
                RadialFilterAdorner.Dispose();
                RadialFilterAdorner = null;
            }
            if (PaintFilterAdorner != null)
            {
                this.GetAdornerLayer().Remove(PaintFilterAdorner);
                PaintFilterAdorner.ClearValue(UIElement.VisibilityProperty);
                PaintFilterAdorner.Dispose();
                PaintFilterAdorner = null;
            }
            if (MaskAdorner != null)
            {
                this.GetAdornerLayer().Remove(MaskAdorner);
                MaskAdorner.ClearValue(UIElement.VisibilityProperty);
                MaskAdorner.Dispose();
                MaskAdorner = null;
            }
            if (DustAdorner != null)
            {
                this.GetAdornerLayer().Remove(DustAdorner);
                DustAdorner.ClearValue(UIElement.VisibilityProperty);
                DustAdorner.Dispose();
                DustAdorner = null;
            }
            if (RedEyeCorrectionAdorner != null)
            {
                this.GetAdornerLayer().Remove(RedEyeCorrectionAdorner);
                RedEyeCorrectionAdorner.ClearValue(UIElement.VisibilityProperty);
                RedEyeCorrectionAdorner.Dispose();
                RedEyeCorrectionAdorner = null;
            }
            if (KeystoneAdorner != null)
            {
                this.GetAdornerLayer().Remove(KeystoneAdorner);
                KeystoneAdorner.ClearValue(UIElement.VisibilityProperty);
                KeystoneAdorner.Dispose();
                KeystoneAdorner = null;
            }
            if (DesaturateAdorner != null)
            {
                this.GetAdornerLayer().Remove(DesaturateAdorner);
                DesaturateAdorner.ClearValue(UIElement.VisibilityProperty);
                DesaturateAdorner.Dispose();
                DesaturateAdorner = null;
            }
            if (FormattedTextAdorner != null)
            {
                this.GetAdornerLayer().Remove(FormattedTextAdorner);
                FormattedTextAdorner.ClearValue(UIElement.VisibilityProperty);
                FormattedTextAdorner.Dispose();
                FormattedTextAdorner = null;
            }
            if (WatermarkTextAdorner != null)
            {
                this.GetAdornerLayer().Remove(WatermarkTextAdorner);
                WatermarkTextAdorner.ClearValue(UIElement.VisibilityProperty);
                WatermarkTextAdorner.Dispose();
                WatermarkTextAdorner = null;
            }
            if (WatermarkAdorner != null)
            {
                this.GetAdornerLayer().Remove(WatermarkAdorner);
                WatermarkAdorner.ClearValue(UIElement.VisibilityProperty);
                WatermarkAdorner.Dispose();
                WatermarkAdorner = null;
            }
            if (TiltShiftAdorner != null)
            {
                this.GetAdornerLayer().Remove(TiltShiftAdorner);
                TiltShiftAdorner.ClearValue(UIElement.VisibilityProperty);
                TiltShiftAdorner.Dispose();
                TiltShiftAdorner = null;
            }
            if (CropAdorner != null)
            {
                this.GetAdornerLayer().Remove(CropAdorner);
                CropAdorner.ClearValue(UIElement.VisibilityProperty);
                CropAdorner.Dispose();
                CropAdorner = null;
            }
            if (TilesAdorner != null)
            {
                this.GetAdornerLayer().Remove(TilesAdorner);
                TilesAdorner.ClearValue(UIElement.VisibilityProperty);
                TilesAdorner.Dispose();
                TilesAdorner = null;
            }

            // The tutorial adorner has no binding to clear. Nulling it means a later AddAdorners
            // call does not add it again.
            if (this.TutorialAdorner != null)
            {
                this.GetAdornerLayer().Remove(this.TutorialAdorner);
                this.TutorialAdorner.Dispose();
                this.TutorialAdorner = null;
            }

            // Clearing the flag lets AddAdorners run again.
            _IsAdornersInitialized = false;
        }

        /// <summary>
        /// The change is raised only when the text differs, and string equality compares the
        /// contents.
        /// </summary>
        public string VisibleTilesInfo
        {
            get { return _visibleTilesInfo; }
            set
            {
                if (_visibleTilesInfo == value)
                {
                    return;
                }
                _visibleTilesInfo = value;
                RaisePropertyChanged(nameof(VisibleTilesInfo));
            }
        }

        /// <summary>
        /// One-shot: the handler unhooks itself, so adorners are added only on the artboard's first
        /// Loaded.
        /// </summary>
        void OnArtboardLoaded(object sender, RoutedEventArgs e)
        {
            _artboard.Loaded -= OnArtboardLoaded;

            this.AddAdorners();
        }

        #region Public Properties

        /// <summary>
        /// Casts the base class's view model, giving null if it is not an EngineViewModel.
        /// </summary>
        public EngineViewModel  ViewModel
        {
            get { return base.ViewModel as EngineViewModel; }
        }

        /// <summary>
        /// Another name for ViewModel.
        /// </summary>
        public EngineViewModel CanvasModel => ViewModel;

        public PanAndZoomViewer Artboard
        {
            get
            {
                return _artboard;
            }
            // Moves the event hooks from the old artboard to the new one, so a replaced or nulled
            // artboard stops calling back into this view.
            private set
            {
                if (_artboard != null)
                {
                    _artboard.PanAndZoomChanged -= OnArtboardChanged;
                    _artboard.Loaded -= OnArtboardLoaded;
                }

                _artboard = value;

                if (_artboard != null)
                {
                    _artboard.PanAndZoomChanged += OnArtboardChanged;
                    _artboard.Loaded += OnArtboardLoaded;
                }
            }
        }

        /// <summary>
        /// Read from the main artboard, which must exist. The image-swap handlers raise its change
        /// after loading a new source.
        /// </summary>
        public double ZoomFactor
        {
            get
            {
                return _artboard.ZoomFactor;
            }
        }

        public double DpiAwareZoomFactor
        {
            get
            {
                return _artboard.DpiAwareZoomFactor;
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Sets the grid to the view model's PixelWidth and PixelHeight as local values. These take
        /// the place of the render-size bindings until crop or montage mode binds them again. It is
        /// skipped after disposal or in crop mode, whose grid keeps the original size.
        /// </summary>
        void OnUpdateImageSize()
        {
            //If crop raio is changed, no need to change the image size
            if (IsDisposed || _IsCropAdornerVisible)
            {
                return;
            }

            _imageContainerWithOffset.Width = ViewModel.PixelWidth;
            _imageContainerWithOffset.Height = ViewModel.PixelHeight;
        }

        /// <summary>
        /// Runs when IsShowing changes. With a rendered image available, it swaps the thumbnail for
        /// a multi-scale image if needed, points it at ViewModel.MultiScaleBitmap and requests the
        /// current viewport. Otherwise it goes back to the thumbnail and shows the engine's current
        /// Thumbnail.
        /// </summary>
        void OnThumbailChanged()
        {
            if (IsDisposed || ViewModel.RenderingEngine == null)
            {
                return;
            }

            if(ViewModel.RenderingEngine.RenderedImage != null)
            {
                if (_thumbnailImage != null)
                {
                    _imageContainerWithOffset.Children.Remove(_thumbnailImage);
                    _thumbnailImage = null;

                    _renderedImage = new MultiScaleImage();
                    _renderedImage.IsBusyChanged += this.OnRenderedImageIsBusyChanged;

                    _imageContainerWithOffset.Children.Add(_renderedImage);
                    _renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                    _renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
                }

                // The view rect is the viewport in image pixels: offsets 300,150 and viewport
                // 1200x800 at zoom 0.5 give 600,300,2400,1600, requested at zoom 0.5.
                _renderedImage.Source = ViewModel.MultiScaleBitmap;
                _renderedImage.SetViewRect(
                    new Rect(_artboard.HorizontalOffset / _artboard.ZoomFactor, _artboard.VerticalOffset / _artboard.ZoomFactor,
                    _artboard.ViewportWidth / _artboard.ZoomFactor, _artboard.ViewportHeight / _artboard.ZoomFactor),
                    _artboard.ZoomFactor, true);

                // ZoomFactor itself is unchanged; raising it lets bindings on ZoomFactor read it
                // again after the image swap.
                RaisePropertyChanged(nameof(ZoomFactor));

                return;
            }
            else if (_renderedImage != null)
            {
                _imageContainerWithOffset.Children.Remove(_renderedImage);
                _renderedImage = null;

                _thumbnailImage = new Image();
                _imageContainerWithOffset.Children.Add(_thumbnailImage);
            }

            // Reached only on the thumbnail path. _thumbnailImage is set here either because the
            // view was already on it or because it was just swapped back in.
            _thumbnailImage.Source = ViewModel.RenderingEngine.Thumbnail;

            PropertyChangedEventManager.AddListener(ViewModel.RenderingEngine, this, nameof(EngineViewModel.RenderingEngine.Thumbnail));
            PropertyChangedEventManager.AddListener(ViewModel.RenderingEngine, this, nameof(EngineViewModel.RenderingEngine.RenderedImage));

            RaisePropertyChanged(nameof(ZoomFactor));
        }

        /// <summary>
        /// Runs when the engine's Thumbnail changes. It switches to the multi-scale image when
        /// still on the thumbnail, then reloads MultiScaleBitmap at the current viewport, using the
        /// same rect arithmetic as OnThumbailChanged.
        /// </summary>
        void OnRenderedImageChanged()
        {
            if (IsDisposed)
            {
                return;
            }

            if (_thumbnailImage != null)
            {
                _imageContainerWithOffset.Children.Remove(_thumbnailImage);
                _thumbnailImage = null;

                _renderedImage = new MultiScaleImage();
                _renderedImage.IsBusyChanged += this.OnRenderedImageIsBusyChanged;

                _imageContainerWithOffset.Children.Add(_renderedImage);
                _renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(EngineViewModel.ImageRenderWidth)) { Source = ViewModel });
                _renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(EngineViewModel.ImageRenderHeight)) { Source = ViewModel });
            }

            _renderedImage.Source = ViewModel.MultiScaleBitmap;
            _renderedImage.SetViewRect(new Rect(_artboard.HorizontalOffset / _artboard.ZoomFactor, _artboard.VerticalOffset / _artboard.ZoomFactor,
                _artboard.ViewportWidth / _artboard.ZoomFactor, _artboard.ViewportHeight / _artboard.ZoomFactor),
                _artboard.ZoomFactor, true);

            RaisePropertyChanged(nameof(ZoomFactor));
        }

        /// <summary>
        /// Runs when the engine's RenderedImage changes, and updates the before image only while a
        /// before viewer exists.
        /// </summary>
        void OnRenderedImage2Changed()
        {
            if (IsDisposed)
            {
                return;
            }

            if (_renderedImage2 != null)
            {
                _renderedImage2.Source = ViewModel.RenderingEngine.RenderedImage2;
            }
        }

        void AddCommand(object command)
        {
            AddCommand((command as RoutedCommand).Name);
        }

        /// <summary>
        /// Called through Dispatcher.Invoke when crop mode starts, fitting the artboard to the grid
        /// that is now sized to the original pixels.
        /// </summary>
        void UpdateCropBounds()
        {
            Artboard.Fit();
        }

        /// <summary>
        /// Zoom saved on entering crop mode and restored on exit; it stays 1.0 until the first crop
        /// on a laid-out artboard.
        /// </summary>
        private double _cropZoomFactor=1.0;
    }


}
