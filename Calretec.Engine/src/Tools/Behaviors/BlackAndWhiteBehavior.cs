/*
 * Lets the user point at a pixel and drag horizontally to adjust the black-and-white mix for that
 * pixel's hue. While hovering, it samples the pixel under the pointer and publishes its hue, RGB
 * text and colour through change-notifying properties. A button press samples the pixel, asks the
 * settings which two entries and scale factors belong to its hue, stores their starting values and
 * opens a settings change. Dragging hides the cursor, wraps it around the screen edges so travel
 * is unbounded, and rewrites both entries from the accumulated horizontal distance. Drag end or
 * click end closes the change and puts the cursor back where the press happened.
 */
using System;
using Calretec.Core.MVVM;
using Calretec.Controls;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using System.Windows;
using System.Windows.Input;
using Calretec.Core;
using System.Windows.Media;


namespace Calretec.Engine.Tools.Behaviors
{


    /// <summary>
    /// State in the fields is set by OnButtonDown and read by OnDrag and the end handlers, so a
    /// drag is only meaningful after a press that hit a pixel.
    /// </summary>
    public class BlackAndWhiteBehavior : ToolBehavior
    {


        public BlackAndWhiteBehavior(ToolBehaviorContext toolContext) : base(toolContext) { }
        public BlackAndWhiteSettings Settings { get { return ActiveViewModel.Settings.BlackAndWhite; } }


        int _basedHue;
        double _hueRange;
        double _basedSaturation;
        double _saturationRange;
        int _basedValue;
        double _valueRange;
        private MousePoint _mousePosition;
        private MousePoint _modifiedTotalOffset;
        private int _offsetX;
        private int _offsetY;

        protected override bool OnHover(Point pointerPosition)
        {
            //Change the cursor to horz-resize
            Rect control = new Rect(0, 0, 1, 1);
            // The unit rectangle is the image in normalized coordinates, so the resize cursor
            // shows only over the image itself.
            Cursor = control.Contains(ActiveViewModel.PointToNormalizedPoint(pointerPosition)) ? Cursors.SizeWE : null;

            float3 pixel;
            if (ActiveViewModel.TryGetPixelAt(pointerPosition, out pixel))
            {
                var color = new System.Windows.Media.RGB(pixel.X, pixel.Y, pixel.Z);
                HSB hsb = new HSB();
                ColorUtility.RgbToHsb(color, ref hsb);

                // HSB hue comes back as a 0–1 fraction, scaled to degrees here, e.g. 0.5 becomes
                // 180.
                float hue = hsb.Hue * 360;
                int basedHue, basedValue;
                double basedSaturation, valueRange;
                Settings.Eval(hue, out basedHue, out basedSaturation, out basedValue, out valueRange);
                CurrentHue = $"色调 {hue}";
                CurrentRGB = $"RGB {(float)(pixel.X * 255)},{(float)(pixel.Y * 255)},{(float)(pixel.Z * 255)}";
                // Adding 0.5 before the byte cast rounds instead of truncating, so a channel of
                // 0.5 gives 128 rather than 127.
                HoverColor = System.Windows.Media.Color.FromRgb((byte)(pixel.X * 255 + 0.5), (byte)(pixel.Y * 255 + 0.5), (byte)(pixel.Z * 255 + 0.5));
            }
            else
                HoverColor = null;
            return base.OnHover(pointerPosition);
        }


        string _currentHue;
        public string CurrentHue { get { return _currentHue; } set { SetAndRaisePropertyChanged(ref _currentHue, value); } }
        string _currentRGB;
        public string CurrentRGB { get { return _currentRGB; } set { SetAndRaisePropertyChanged(ref _currentRGB, value); } }

        protected override bool OnHoverExit()
        {
            HoverColor = null;
            Cursor = null;//changed back since we are outside the control
            return base.OnHoverExit();
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            float3 pixel;
            if (!ActiveViewModel.TryGetPixelAt(pointerPosition, out pixel))
                return false;

            var color = new System.Windows.Media.RGB(pixel.X, pixel.Y, pixel.Z);
            HSB hsb = new HSB();
            ColorUtility.RgbToHsb(color, ref hsb);

            // Eval maps the clicked hue to the two settings entries being edited and the factors
            // that scale mouse movement for each.
            Settings.Eval(hsb.Hue * 360, out _basedHue, out _basedSaturation, out _basedValue, out _valueRange);
            // Starting values are kept so OnDrag can offset from them and OnDragEnd can tell
            // whether anything changed.
            _hueRange = Settings.GetValue(_basedHue);
            _saturationRange = Settings.GetValue(_basedValue);
            ActiveViewModel.BeginSettingsChanges("Change the BlackAndWhite");

            // The screen position is stored both as the drag origin and as where the cursor is
            // returned after the drag.
            _mousePosition = MouseHelper.CursorPos;
            _modifiedTotalOffset = _mousePosition;
            _offsetX = 0;
            _offsetY = 0;
            Cursor = Cursors.None;
            return true;
        }



        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            MousePoint offset = MouseHelper.CursorPos;
            // When the cursor touches a screen edge it is moved to one pixel inside the opposite
            // edge and the wrap count changes, e.g. reaching X 0 moves it to ScreenWidth-2 with
            // _offsetX -1.
            if (offset.X == 0)
            {
                offset.X = MouseHelper.ScreenWidth - 2;
                _offsetX--;
            }
            else if (offset.X == MouseHelper.ScreenWidth - 1)
            {
                offset.X = 1;
                _offsetX++;
            }
            if (offset.Y == 0)
            {
                offset.Y = MouseHelper.ScreenHeight - 2;
                _offsetY--;
            }
            else if (offset.Y == MouseHelper.ScreenHeight - 1)
            {
                offset.Y = 1;
                _offsetY++;
            }

            MouseHelper.CursorPos = offset;

            MousePoint mouseOffset;
            // Adding whole screen widths per wrap rebuilds a continuous position, so X
            // ScreenWidth-2 after one left wrap counts as -2.
            mouseOffset.X = offset.X + _offsetX * MouseHelper.ScreenWidth;
            mouseOffset.Y = offset.Y + _offsetY * MouseHelper.ScreenHeight;

            // Only horizontal travel from the press point drives the values.
            var xOffset = mouseOffset.X - _mousePosition.X;

            // Every 100 pixels moves each entry by one multiple of its factor; with xOffset 50 and
            // a factor of 0.4 the entry rises by 0.2.
            Settings.SetValue(_basedHue, _hueRange + xOffset / 100.0 * _basedSaturation);
            Settings.SetValue(_basedValue, _saturationRange + xOffset / 100.0 * _valueRange);
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            // The first argument is true only when at least one of the two entries no longer
            // matches its value at press time.
            ActiveViewModel.EndSettingsChanges(!(_hueRange.IsClose(Settings.GetValue(_basedHue)) && _saturationRange.IsClose(Settings.GetValue(_basedValue))), true);
            MouseHelper.CursorPos = _mousePosition;
            Cursor = null;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            // A click without a drag closes the change with false, since no drag update ran.
            ActiveViewModel.EndSettingsChanges(false, true);
            MouseHelper.CursorPos = _mousePosition;
            Cursor = null;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        public System.Windows.Media.Color? HoverColor
        {
            get { return _hoverColor; }
            set { SetAndRaisePropertyChanged(ref _hoverColor, value); }
        }
        System.Windows.Media.Color? _hoverColor;

    }

}
