/*
 * Resizes an element by turning a drag's scale vector into a new width and height plus a render
 * transform, rather than stretching the element with scale. Initialize records StartSize from the
 * start bounds. ApplyScale calls ComputeNewSize, which uses raw pointer travel for zero-sized
 * sides and then applies minimum sizes in ComputeSizeFromScaledDimensions. A negative scale
 * becomes a reflection in the transform, and an added translation keeps the element where a full
 * scale would have placed it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Calretec.Controls;
using Calretec.Controls.Commands;

namespace Calretec.Engine.Tools.Behaviors
{
    public class ResizeTask : ScaleTask
    {
        public ResizeTask(IAldeTroBehavior toolBehavior, IAldeTroElement vm, SnappingEngine engine) : base(toolBehavior, vm, engine)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            // StartSize is fixed at the start, so every ApplyScale call scales the same base
            // rather than the previous result.
            StartSize = new Size(StartBounds.Width, StartBounds.Height);
        }

        protected Size ComputeSizeFromScaledDimensions(double scaledWidth, double scaledHeight)
        {
            var size = new Size(Math.Abs(scaledWidth), Math.Abs(scaledHeight));

            const double minBoxSideText = 10;
            const double minBoxSideTextDg = 10;
            double minWidth = 0, minHeight = 0;
            
            if (EditingElement is TextBoxInfoViewModel)
            {
                minWidth = minBoxSideText;
                minHeight = minBoxSideTextDg;
            }

            // For text boxes the floor is min(start, 10): a box starting 40 wide can't shrink
            // below 10, while one starting 6 wide is held at 6 rather than pushed up to 10. Other
            // elements have a floor of 0.
            size.Width = Math.Max(Math.Min(StartSize.Width, minWidth), size.Width);
            size.Height = Math.Max(Math.Min(StartSize.Height, minHeight), size.Height);

            return size;
        }

        protected Size ComputeNewSize(Vector scale)
        {
            bool zeroWidth = Math.Abs(StartBounds.Width) < 1e-6;
            bool zeroHeight = Math.Abs(StartBounds.Height) < 1e-6;
            double newWidth, newHeight;

            // A side of near-zero width can't grow by multiplication (0 times any scale is 0).
            // When the left or right edge is dragged, the pointer's horizontal travel becomes the
            // width instead, and its sign is dropped later.
            if (zeroWidth && TestFlags(EdgeFlags.LeftOrRight))
            {
                newWidth = CurrentPointerPosition.X - StartPointerPosition.X;
            }
            else
            {
                newWidth = StartSize.Width * scale.X;
            }

            if (zeroHeight && TestFlags(EdgeFlags.TopOrBottom))
            {
                newHeight = CurrentPointerPosition.Y - StartPointerPosition.Y;
            }
            else
            {
                newHeight = StartSize.Height * scale.Y;
            }

            return ComputeSizeFromScaledDimensions(newWidth, newHeight);
        }

        protected override void ApplyScale(Vector scale, Point center)
        {
            var absoluteScale = new Vector(Math.Abs(scale.X), Math.Abs(scale.Y)); // Cannot use negative width or height for BoundsTransform.
            var reflect = new Vector(scale.X < 0 ? -1.0 : 1.0, scale.Y < 0 ? -1.0 : 1.0); // Use RenderTransform to reflect

            var startAbsoluteCenter = new Vector(StartCenter.X, StartCenter.Y);
            var newSize = ComputeNewSize(absoluteScale);

            var StartBounds_TopLeft = StartBounds.TopLeft;

            var liveBoundsScale = StartTransform.Clone();
            TransformHelper.ApplyScale(liveBoundsScale, scale, StartCenter, center);
            // This is where the start top-left lands under the full scale, reflection included,
            // about StartCenter and center; it is the target for the final placement.
            var startElementScaledOrigin = liveBoundsScale.Transform(StartBounds_TopLeft - startAbsoluteCenter) + startAbsoluteCenter;

            var liveScale = EditingElement.RenderTransformOrigin;
            liveScale.X *= newSize.Width; // NOTE: To preserve the origin as a proportion of the size
            liveScale.Y *= newSize.Height;

            var liveTransform = StartTransform.Clone();
            // The second transform applies only the reflection, around the element's origin at its
            // new size, because Width and Height carry the size change.
            TransformHelper.ApplyScale(liveTransform, reflect, liveScale, center);

            var origin = new Vector(liveScale.X, liveScale.Y);
            var endElementScaledOrigin = liveTransform.Transform(StartBounds_TopLeft - origin) + origin;

            // Shifting the translation by the gap between the two results puts the resized and
            // possibly reflected element where the plain scale would have put it.
            liveTransform.TranslateX += startElementScaledOrigin.X - endElementScaledOrigin.X;
            liveTransform.TranslateY += startElementScaledOrigin.Y - endElementScaledOrigin.Y;

            UpdateElementTransform(EditingElement, liveTransform, TransformFlags.ScaleX | TransformFlags.ScaleY | TransformFlags.TranslateX | TransformFlags.TranslateY);
            EditingElement.Width = newSize.Width;
            EditingElement.Height = newSize.Height;
        }

        public Size StartSize { get; private set; }

        public override string UndoUnitString => "Resize";
    }
}
