/*
 * A WinUI control that draws thumbnails into a Win2D swap chain shown in a swap chain panel, and
 * scrolls them with either a composition InteractionTracker or a vertical scroll bar. On its first
 * Loaded event it records the rasterization scale and creates the swap chain. Later size changes
 * resize the buffers and redraw. Resizing and drawing share a ManualResetEventSlim, so a redraw is
 * skipped while the buffers are in use. Scroll positions reach the OnScrollViewChanged hook,
 * derived classes draw through OnDrawContent, and device loss during drawing or resizing is
 * published as a DeviceLost message.
 */
using System;
using System.Threading;
using Calretec.BusinessLogic;
using uCoreServices;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.UI.Composition;
using Microsoft.UI.Composition.Interactions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Windows.Foundation;

namespace Calretec.WinUI;

/// <summary>
/// The basic "thumbnails view" widget
/// </summary>
public partial class ThumbsView: ThumbsViewProxy, IInteractionTrackerOwner, IThumbnailsView
{
    #region Fields

    protected CanvasSwapChain _swapChain;
    protected CanvasDevice _device;
    private bool _recreating;
    private double? _rasterizationScaleNullable;
    protected InteractionTracker _tracker;
    protected VisualInteractionSource _source;
    protected Compositor _compositor;
    private bool _interactionInitialized;
    /// <summary>
    /// Set means the swap chain is free. Refresh and the resize handler reset it while they use the
    /// buffers and set it again in finally. It starts set so the first redraw is not blocked.
    /// </summary>
    private readonly ManualResetEventSlim _swapChainLock = new(true);
    /// <summary>
    /// Scale between tracker units and content pixels: ValuesChanged multiplies the tracker's Y
    /// position by this, and WorldHeightSet divides by it to get the tracker's maximum.
    /// </summary>
    private int _worldCoefficient = 10;
    private int _worldHeight = 1000;

    #endregion

    #region Constructor

    public ThumbsView(Calretec.ViewModels.ThumbsViewModel m): base(m)
    {
        InitializeComponent();
        OnConstructed();
        Loaded += ctrl_Loaded;
        SwapChainHost.SizeChanged += ctrl_SizeChanged;
        SwapChainHost.AllowDrop = true;
        SwapChainHost.CanDrag = true;
        VerticalScrollBar.Scroll += ctrl_ViewChanged;
    }

    #endregion

    #region Virtual voids

    public virtual void OnLoad(RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Draw the contents. This method must serve in a fastest possible way
    /// </summary>
    /// <param name="ds">Drawing surface</param>
    public virtual void OnDrawContent(CanvasDrawingSession ds)
    {
    }

    public virtual void OnConstructed()
    {
    }

    public virtual void OnScrollViewChanged(int offset)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns actual height of the canvas in physical pixels
    /// </summary>
    public int PixelsHeight => Convert.ToInt32((_rasterizationScaleNullable ?? 1d) * SwapChainHost.ActualHeight);

    /// <summary>
    /// Returns actual width of the canvas in physical pixels
    /// </summary>
    public int PixelsWidth => Convert.ToInt32((_rasterizationScaleNullable ?? 1d) * SwapChainHost.ActualWidth);

    /// <summary>
    /// Returns the current scroll coefficient
    /// </summary>
    public int WorldCoefficient => _worldCoefficient;

    /// <summary>
    /// Returns scroll world height
    /// </summary>
    public int WorldHeight => _worldHeight;

    #endregion

    #region Virtual world height

    /// <summary>
    /// Sets virtual world size and coefficient
    /// </summary>
    /// <param name="value">Virtual height of all child controls</param>
    /// <param name="coeff">Coefficient</param>
    public void WorldHeightSet(int value, int coeff)
    {
        // Nothing is recomputed when both the height and the coefficient are unchanged.
        if (_worldHeight != value || _worldCoefficient != coeff)
        {
            _worldHeight = value;
            _worldCoefficient = coeff;
            if (_tracker != null)
            {
                // The maximum is the part of the world below the visible area, in tracker units.
                // Example: value 5000, ActualHeight 600, coeff 10 gives a maximum of 440, which
                // ValuesChanged turns back into an offset of 4400.
                _tracker.MaxPosition = new System.Numerics.Vector3(
                    0, Convert.ToInt32((value - ActualHeight) / _worldCoefficient), 0);
            }
        }
    }

    #endregion

    #region On view changed

    private void ctrl_ViewChanged(object sender, ScrollEventArgs e)
    {
        // Unlike the tracker path, the scroll bar value is passed on rounded but not multiplied by
        // the coefficient.
        OnScrollViewChanged((int)Math.Round(e.NewValue));
    }

    #endregion

    #region On size changed

    private void ctrl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Skips the resize until a swap chain exists, and while _device_DeviceLost is rebuilding
        // it.
        if (_swapChain == null || _device == null || _recreating)
        {
            return;
        }

        var size = new Size(SwapChainHost.ActualWidth, SwapChainHost.ActualHeight);
        if (size.Width <= 0 || size.Height <= 0)
        {
            return;
        }

        // Waits up to 500 ms for a drawing Refresh to release the lock. On timeout the resize is
        // skipped, but Refresh below is still attempted.
        if (_swapChainLock.Wait(500))
        {
            try
            {
                _swapChainLock.Reset();
                _swapChain.ResizeBuffers(size);
            }
            catch (Exception exc)
            {
                // Only device-loss errors are reported; other resize exceptions are swallowed.
                if (_device.IsDeviceLost(exc.HResult))
                {
                    Messages.Instance.Publish(new DeviceLost());
                }
            }
            finally
            {
                _swapChainLock.Set();
            }
        }

        // Redraws at the new size. Refresh returns early if the lock is still held.
        Refresh();
    }

    #endregion

    #region Handlers

    private void ctrl_Loaded(object sender, RoutedEventArgs e)
    {
        // The guard makes swap chain creation and OnLoad run only once per control, however often
        // Loaded fires.
        if (_interactionInitialized == true)
        {
            return;
        }

        _interactionInitialized = true;
        // PixelsWidth and PixelsHeight use this stored scale and fall back to 1 until the control
        // has loaded.
        _rasterizationScaleNullable = XamlRoot.RasterizationScale;
        CanvasSwapChainPanelOnReCreateResources();
        OnLoad(e);
    }

    #endregion

    #region Drawing

    /// <summary>
    /// Init smoothless interaction
    /// </summary>
    public void InitializeInteraction()
    {
        var visual = ElementCompositionPreview.GetElementVisual(SwapChainPanel);
        _compositor = visual.Compositor;
        // The world height is reset to match the fixed maximum of 1000 set below. The coefficient
        // keeps its current value.
        _worldHeight = 1000;
        _tracker = InteractionTracker.CreateWithOwner(_compositor, this);
        _tracker.MinPosition = new System.Numerics.Vector3(0, 0, 0);
        _tracker.MaxPosition = new System.Numerics.Vector3(0, 1000, 0);
        // The tracker slows its inertia by this decay rate, and scrolling is vertical only.
        _tracker.PositionInertiaDecayRate = new System.Numerics.Vector3(.99f);
        _source =
            VisualInteractionSource.Create(visual);
        _source.PositionYSourceMode = InteractionSourceMode.EnabledWithInertia;
        _source.PositionXSourceMode = InteractionSourceMode.Disabled;
        // Touchpad and mouse-wheel input is routed to the tracker instead of to the element.
        _source.ManipulationRedirectionMode =
            VisualInteractionSourceRedirectionMode.CapableTouchpadAndPointerWheel;
        _tracker.InteractionSources.Add(_source);
    }

    public void SetWheelRedirection(bool enabled)
    {
        if (_source == null)
        {
            return;
        }
        // When disabled, only the touchpad drives the tracker, and wheel input reaches the
        // element.
        _source.ManipulationRedirectionMode = enabled
            ? VisualInteractionSourceRedirectionMode.CapableTouchpadAndPointerWheel
            : VisualInteractionSourceRedirectionMode.CapableTouchpadOnly;
    }

    public void FinalizeInteraction()
    {
        if (_tracker != null)
        {
            // The source is removed from the tracker before both are disposed.
            // InitializeInteraction creates the two together, so the source is non-null here.
            _tracker.InteractionSources.Remove(_source);
            _tracker.Dispose();
            _tracker = null;
            _source.Dispose();
            _source = null;
            _worldHeight = 1000;
        }
    }

    // IInteractionTrackerOwner implementation

    public void CustomAnimationStateEntered(InteractionTracker sender, InteractionTrackerCustomAnimationStateEnteredArgs args)
    {
    }

    public void IdleStateEntered(InteractionTracker sender, InteractionTrackerIdleStateEnteredArgs args)
    {
    }

    public void InteractingStateEntered(InteractionTracker sender, InteractionTrackerInteractingStateEnteredArgs args)
    {
    }

    public void InertiaStateEntered(InteractionTracker sender, InteractionTrackerInertiaStateEnteredArgs args)
    {
    }

    public void RequestIgnored(InteractionTracker sender, InteractionTrackerRequestIgnoredArgs args)
    {
    }

    public void ValuesChanged(InteractionTracker sender, InteractionTrackerValuesChangedArgs args)
    {
        // Converts tracker units to pixels. Example: a Y position of 12.6 with coefficient 10
        // gives an offset of 126.
        OnScrollViewChanged((int)Math.Round(args.Position.Y * _worldCoefficient));
    }

    private void CanvasSwapChainPanelOnReCreateResources()
    {
        _device = CanvasDevice.GetSharedDevice();
        ReleaseSwapChain();
        // Created at 100×100 with a DPI of 96 times the rasterization scale, two B8G8R8A8 buffers
        // and premultiplied alpha. The resize call below brings it to the host's real size.
        _swapChain = new CanvasSwapChain(
            CanvasDevice.GetSharedDevice(),
            100,
            100,
            Convert.ToSingle(96d * XamlRoot.RasterizationScale),
            Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized, 2,
            CanvasAlphaMode.Premultiplied);

        SwapChainPanel.SwapChain = _swapChain;
        // The null arguments are accepted because the handler never reads them.
        ctrl_SizeChanged(null, null);
    }

    /// <summary>
    /// Handle if device lost
    /// </summary>
    protected void _device_DeviceLost()
    {
        // The flag also makes the resize handler and Refresh return early while the rebuild runs.
        if (_recreating)
        {
            return;
        }

        _recreating = true;

        try
        {
            if (_swapChain != null)
            {
                _swapChain.Dispose();
                _swapChain = null;
            }

            _device = CanvasDevice.GetSharedDevice();
            var newWidth = (float)SwapChainHost.ActualWidth;
            var newHeight = (float)SwapChainHost.ActualHeight;
            // The host may not be laid out yet, so the 100×100 fallback keeps the size positive.
            if (newWidth <= 0 || newHeight <= 0)
            {
                newWidth = 100;
                newHeight = 100;
            }

            _swapChain = new CanvasSwapChain(
                _device,
                newWidth,
                newHeight,
                Convert.ToSingle(96d * XamlRoot.RasterizationScale),
                Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized, 2,
                CanvasAlphaMode.Premultiplied);
            SwapChainPanel.SwapChain = _swapChain;
            // Cleared before the redraw, because Refresh does nothing while _recreating is true.
            _recreating = false;
            Refresh();
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // Cleared on every path, so a failed rebuild does not block later resizes and redraws.
            _recreating = false;
        }
    }

    protected void ReleaseSwapChain()
    {
        if (_swapChain == null)
        {
            return;
        }

        // The panel is detached first so it no longer refers to the swap chain being disposed.
        SwapChainPanel.SwapChain = null;
        _swapChain.Dispose();
        _swapChain = null;
    }

    protected void EnsureSwapChain()
    {
        // XamlRoot is required because creation reads its RasterizationScale.
        if (_swapChain == null && XamlRoot != null)
        {
            CanvasSwapChainPanelOnReCreateResources();
        }
    }

    public void Focus()
    {
        Focus(FocusState.Programmatic);
    }

    public void Refresh()
    {
        // Skipped when no swap chain exists or when a resize or another draw holds the lock.
        if (_swapChain == null || _swapChainLock.IsSet == false)
        {
            return;
        }

        if (_recreating)
        {
            return;
        }

        try
        {
            _swapChainLock.Reset();
            // Each frame starts by clearing to opaque blue, then the derived class draws over it.
            using (var ds = _swapChain.CreateDrawingSession(Windows.UI.Color.FromArgb(255, 0, 0, 255)))
            {
                // Pixel units let OnDrawContent use the same coordinates as PixelsWidth and
                // PixelsHeight.
                ds.Units = CanvasUnits.Pixels;
                OnDrawContent(ds);
            }

            // A sync interval of 0 presents at once, without waiting for a vertical blank.
            _swapChain.Present(0);
        }
        catch (Exception ex)
        {
            // As in the resize handler, only device-loss errors are published. Other drawing
            // exceptions are swallowed and the lock is still released.
            if (_device != null && _device.IsDeviceLost(ex.HResult))
            {
                Messages.Instance.Publish(new DeviceLost());
            }
        }
        finally
        {
            _swapChainLock.Set();
        }
    }

    #endregion

    #region Virtual methods

    public virtual void RecreateThumbnails()
    {
    }

    public virtual void HandleDeviceLost()
    {
    }

    #endregion
}

#region Proxy type

/// <summary>
/// WinUI 3 workaround 
/// </summary>
public class ThumbsViewProxy: BaseControl<Calretec.ViewModels.ThumbsViewModel>
{
    #region Constructors

    public ThumbsViewProxy(Calretec.ViewModels.ThumbsViewModel m) : base(m)
    {
    }

    /// <summary>
    /// The parameterless constructor passes a null model to the base control.
    /// </summary>
    public ThumbsViewProxy() : base(null)
    {
    }

    #endregion
}
#endregion
