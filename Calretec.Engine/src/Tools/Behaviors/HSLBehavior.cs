/*
 * Tool behavior for HSL adjustment that shows a crosshair while the pointer hovers the canvas and
 * clears it on exit. It reads the active view-model's HSL settings through a shortcut property.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using System.Windows;
using System.Windows.Input;

namespace Calretec.Engine.Tools.Behaviors
{
    public class HSLBehavior : ToolBehavior
    {
        public HSLBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext) : base(toolContext)
        {
        }

        private Calretec.Engine.Models.HSLSettings CurrentHSL => ActiveViewModel.Settings.HSL;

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
            // When the rendering engine is ready, the click is consumed here without reaching the
            // base handler.
            if (ActiveViewModel.RenderingEngine.IsReady)
            {
                return true;
            }

            return base.OnClickEnd(pointerPosition, clickCount);
        }
    }
}
