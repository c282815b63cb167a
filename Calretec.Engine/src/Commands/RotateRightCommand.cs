/*
 * Turns the image a quarter turn and moves the stored edit positions along with it. Execute
 * switches to the DummyTool, opens a settings change under UndoDescription and adds Angle to the
 * orientation. It then rewrites each settings group that holds edits: crop, filter, stroke, spot
 * and shape positions go through one rotation about (0.5, 0.5) and elliptical radii swap, while
 * text boxes and montage elements are moved in absolute units and converted back. Finally it
 * commits the change and restores the earlier tool; RotateLeftCommand reuses all of this by
 * overriding Angle and UndoDescription.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class RotateRightCommand : EngineBaseCommand
    {
        public RotateRightCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter);
        }

        /// <summary>
        /// Degrees added to the orientation and used by every rotation below; in WPF's y-down
        /// coordinates, 90 is a clockwise quarter turn.
        /// </summary>
        protected virtual int Angle
        {
            get
            {
                return 90;
            }
        }

        /// <summary>
        /// Description passed to BeginSettingsChanges for this change.
        /// </summary>
        protected virtual string UndoDescription
        {
            get
            {
                return "RotateRight";
            }
        }

        public override void Execute(object parameter)
        {
            // These values are read before Rotate changes, and oldWidth and oldHeight are read
            // again afterwards. Text and montage boxes are scaled up with these values and back
            // down with those.
            var oldRadiusX = ViewModel.RadiusXRelativeToAbsolute;
            var oldRadiusY = ViewModel.RadiusYRelativeToAbsolute;
            // Kept so the same tool can be restored once the change is committed.
            var currentActiveTool = ViewModel.DesignerContext.ToolManager.ActiveTool;
            // Switches to the DummyTool for the duration of the edit; First throws if the tool
            // manager holds no DummyTool.
            if (!(ViewModel.DesignerContext.ToolManager.ActiveTool is DummyTool))            
                ViewModel.DesignerContext.ToolManager.ActiveTool = ViewModel.DesignerContext.ToolManager.Tools.First(t => t is DummyTool);
            // With Angle 90, rotate maps (x, y) to (1 - y, x) about (0.5, 0.5), so (0.2, 0.1) goes
            // to (0.9, 0.2). With 270, it maps (x, y) to (y, 1 - x).
            var rotate = new Matrix();
            rotate.RotateAt(Angle, 0.5, 0.5);

            ViewModel.BeginSettingsChanges(UndoDescription);

            // Wraps the sum into one turn: 270 + 90 gives 0, and 0 + 270 gives 270.
            ViewModel.Settings.Orientation.Rotate = (ViewModel.Settings.Orientation.Rotate + Angle) % 360;
            var oldWidth = ViewModel.RadiusXRelativeToAbsolute;
            var oldHeight = ViewModel.RadiusYRelativeToAbsolute;

            // Groups whose IsIdentity is true are left untouched; every other group has its
            // positions moved with the image.
            if (!ViewModel.Settings.Crop.IsIdentity)
            {
                ViewModel.Settings.Crop.CropRect = rotate.Transform(ViewModel.Settings.Crop.CropRect);
            }

            if (!ViewModel.Settings.TiltShift.IsIdentity)
            {
                ViewModel.Settings.TiltShift.StartPoint  = rotate.Transform(ViewModel.Settings.TiltShift.StartPoint);
                ViewModel.Settings.TiltShift.EndPoint = rotate.Transform(ViewModel.Settings.TiltShift.EndPoint);
                ViewModel.Settings.TiltShift.Center = rotate.Transform(ViewModel.Settings.TiltShift.Center);
                // A quarter turn swaps the ellipse's horizontal and vertical extents, so the radii
                // trade places.
                var temp = ViewModel.Settings.TiltShift.RadiusX;
                ViewModel.Settings.TiltShift.RadiusX = ViewModel.Settings.TiltShift.RadiusY;
                ViewModel.Settings.TiltShift.RadiusY = temp;

                foreach (var stroke in ViewModel.Settings.TiltShift.Strokes)
                {
                    // Points are replaced in place in each stroke's array.
                    for (var i = 0; i < stroke.Points.Length; i++)
                    {
                        stroke.Points[i] = rotate.Transform(stroke.Points[i]);
                    }
                }
            }

            if (!ViewModel.Settings.Text.IsIdentity)
            {
                // Works in absolute units: rotating about the origin and then shifting by oldWidth
                // maps (x, y) to (oldWidth - y, x) for 90 degrees.
                var textRotate = new Matrix();
                textRotate.RotateAt(Angle, 0, 0);
                textRotate.Translate(oldWidth, 0);

                foreach (var textbox in ViewModel.Settings.Text.TextBoxes)
                {                    
                    // Converts the relative box to absolute units using the pre-rotation values.
                    var rect = new Rect(textbox.TranslateX * oldRadiusX, textbox.TranslateY * oldRadiusY, textbox.Width * oldRadiusX, textbox.Height * oldRadiusY);
                    rect = textRotate.Transform(rect);

                    // Turns the moved rectangle back about its own centre, so only its position
                    // follows the quarter turn; the turn itself is added to textbox.Angle.
                    var textRotateMatrix = new Matrix();
                    var angle = -Angle;
                    textRotateMatrix.RotateAt(angle, rect.Center().X, rect.Center().Y);
                    rect = textRotateMatrix.Transform(rect);

                    // Back to relative units, using the values read after Rotate changed.
                    textbox.TranslateX = rect.X / oldWidth;
                    textbox.TranslateY = rect.Y / oldHeight;
                    textbox.Width = rect.Width / oldWidth;
                    textbox.Height = rect.Height / oldHeight;
                    textbox.Angle += Angle;
                }
            }

            if (!ViewModel.Settings.RedEyeCorrection.IsIdentity)
            {
                foreach (var info in ViewModel.Settings.RedEyeCorrection.RedEyeCorrections)
                {
                    info.Center = rotate.Transform(info.Center);
                }
            }

            if (!ViewModel.Settings.Dust.IsIdentity)
            {
                foreach (var info in ViewModel.Settings.Dust.Dusts)
                {
                    // Both Center and Source are moved.
                    info.Center = rotate.Transform(info.Center);
                    info.Source = rotate.Transform(info.Source);
                }
            }

            if (!ViewModel.Settings.Mask.IsIdentity)
            {
                foreach (var info in ViewModel.Settings.Mask.GraduatedFilters)
                {
                    info.StartPoint = rotate.Transform(info.StartPoint);
                    info.EndPoint = rotate.Transform(info.EndPoint);
                }

                foreach (var info in ViewModel.Settings.Mask.RadialFilters)
                {
                    info.Center = rotate.Transform(info.Center);

                    var tmp = info.RadiusX;
                    info.RadiusX = info.RadiusY;
                    info.RadiusY = tmp;
                }

                foreach (var filter in ViewModel.Settings.Mask.PaintFilters)
                {
                    foreach (var stroke in filter.Strokes)
                    {
                        for (var i = 0; i < stroke.Points.Length; i++)
                        {
                            stroke.Points[i] = rotate.Transform(stroke.Points[i]);
                        }
                    }
                }

                foreach (var info in ViewModel.Settings.Mask.PathFilters)
                {
                    // Applies the same turn as rotate to the whole path: it is converted to a
                    // PathGeometry, transformed, and then stored again in abbreviated form.
                    info.PathGeometry = info.PathGeometry.ConvertToPathGeometry().TransformGeometry(new RotateTransform(Angle, 0.5, 0.5)).ToAbbreviatedGeometry();
                }
            }

            if (!ViewModel.Settings.GraduatedFilter.IsIdentity)
            {
                foreach (var info in ViewModel.Settings.GraduatedFilter.GraduatedFilters)
                {
                    info.StartPoint = rotate.Transform(info.StartPoint);
                    info.EndPoint = rotate.Transform(info.EndPoint);
                }
            }

            if (!ViewModel.Settings.RadialFilter.IsIdentity)
            {
                foreach (var info in ViewModel.Settings.RadialFilter.RadialFilters)
                {
                    info.Center = rotate.Transform(info.Center);
                    var temp = info.RadiusX;
                    info.RadiusX = info.RadiusY;
                    info.RadiusY = temp;
                }
            }

            if (!ViewModel.Settings.PaintFilter.IsIdentity)
            {
                foreach (var filter in ViewModel.Settings.PaintFilter.PaintFilters)
                {
                    foreach (var stroke in filter.Strokes)
                    {
                        for (var i = 0; i < stroke.Points.Length; i++)
                        {
                            stroke.Points[i] = rotate.Transform(stroke.Points[i]);
                        }
                    }
                }
            }

            var grabCutSettings = ViewModel.Settings.GrabCut;
            // GrabCut may be null; '?.IsIdentity == false' is false for null, so the block is then
            // skipped.
            if (grabCutSettings?.IsIdentity == false)
            {
                foreach (var patchInfo in ViewModel.Settings.GrabCut.Shapes)
                {
                    if (patchInfo.Shape == GrabCutShapeType.Geometry)
                    {
                        // Geometry shapes are transformed as a whole and skip the point loop; a
                        // null anywhere in the chain stores null.
                        patchInfo.AbbreviatedGeometry = patchInfo.AbbreviatedGeometry?.ToGeometry()?.TransformGeometry(new MatrixTransform(rotate))?.ToAbbreviatedGeometry();
                        continue;
                    }

                    for (var i = 0; i < patchInfo.Points.Length; i++)
                    {
                        patchInfo.Points[i] = rotate.Transform(patchInfo.Points[i]);
                    }
                }
            }


            var photoMontageSettings = ViewModel.Settings.PhotoMontage;
            // PhotoMontage is skipped when null, like GrabCut. Its elements are handled like text
            // boxes: moved in absolute units, turned back about their centre, and given Angle more
            // rotation.
            if (photoMontageSettings?.IsIdentity == false)
            {
                var textRotate = new Matrix();
                textRotate.RotateAt(Angle, 0, 0);
                textRotate.Translate(oldWidth, 0);

                foreach (var element in ViewModel.Settings.PhotoMontage.Elements)
                {
                    var rect = new Rect(element.TranslateX * oldRadiusX, element.TranslateY * oldRadiusY, element.Width * oldRadiusX, element.Height * oldRadiusY);
                    rect = textRotate.Transform(rect);

                    var textRotateMatrix = new Matrix();
                    var angle = -Angle;
                    textRotateMatrix.RotateAt(angle, rect.Center().X, rect.Center().Y);
                    rect = textRotateMatrix.Transform(rect);

                    element.TranslateX = rect.X / oldWidth;
                    element.TranslateY = rect.Y / oldHeight;
                    element.Width = rect.Width / oldWidth;
                    element.Height = rect.Height / oldHeight;
                    element.Angle += Angle;

                }
            }

            // Commits everything changed since BeginSettingsChanges as one change.
            ViewModel.EndSettingsChanges(commit: true, callThrottleChangeProperty: true);

            // Restores the tool that was active on entry if the DummyTool switch replaced it.
            if (ViewModel.DesignerContext.ToolManager.ActiveTool != currentActiveTool)
                ViewModel.DesignerContext.ToolManager.ActiveTool = currentActiveTool;            
        }  
    }
}
