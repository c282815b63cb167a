/*
 * Handles pointer input for picking white balance. Hovering shows a cross cursor. When a click
 * ends, it reads a colour temperature at the pointer from the active view model and stores it in
 * that model's white balance settings.
 */
using Editor.DesignSurface.Tools;
using Calretec.Imaging.BitmapSources;
using Calretec.Engine.Models;
using System.Windows;
using System.Windows.Input;

namespace Calretec.Engine.Tools.Behaviors;

public class WhiteBalanceBehavior(ToolBehaviorContext toolContext) : ToolBehavior(toolContext)
{
    /// <summary>
    /// Re-read from ActiveViewModel on each access, so a click writes into whichever model is
    /// active at that moment.
    /// </summary>
    private WhiteBalanceSettings Settings => ActiveViewModel.Settings.WhiteBalance;

    protected override bool OnHover(Point pointerPosition)
    {
        Cursor = Cursors.Cross;
        return base.OnHover(pointerPosition);
    }

    protected override bool OnHoverExit()
    {
        Cursor = null;
        return base.OnHoverExit();
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        // While the rendering engine is not ready, the click falls through to the base handling
        // and the settings are left untouched.
        if (!ActiveViewModel.RenderingEngine.IsReady)
            return base.OnClickEnd(pointerPosition, clickCount);

        var cct = ActiveViewModel.GetCCTAt(pointerPosition);
        // Clamp receives bounds of 2000 and 20000 Kelvin. Returning true reports the click as
        // handled instead of passing it to the base.
        Settings.TemperatureKelvin = cct.Clamp(2000f, 20000f);
        return true;
    }
}
