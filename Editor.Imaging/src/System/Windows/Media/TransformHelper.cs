using System;

namespace System.Windows.Media;

/// <summary>
/// Represents a transformation math that creates the effect of AffineTransormation
/// </summary>
public static class TransformHelper
{
    /// <summary>
    /// Exact comparisons against 0 and 1, so a value that differs only by rounding counts as not
    /// identity. Any type outside this list throws.
    /// </summary>
    public static bool IsIdentity(this Transform transform)
    {
        if (transform is MatrixTransform)
        {
            return ((MatrixTransform)transform).Matrix.IsIdentity;
        }
        if (transform is TranslateTransform)
        {
            TranslateTransform translateTransform = (TranslateTransform)transform;
            return translateTransform.X == 0.0 && translateTransform.Y == 0.0;
        }
        if (transform is ScaleTransform)
        {
            ScaleTransform scaleTransform = (ScaleTransform)transform;
            return scaleTransform.ScaleX == 1.0 && scaleTransform.ScaleY == 1.0;
        }
        if (transform is RotateTransform)
        {
            return ((RotateTransform)transform).Angle == 0.0;
        }
        if (transform is SkewTransform)
        {
            SkewTransform skewTransform = (SkewTransform)transform;
            return skewTransform.AngleX == 0.0 && skewTransform.AngleY == 0.0;
        }

        // A group is identity only if every child is, checked recursively. An empty group counts
        // as identity.
        if (transform is TransformGroup)
        {
            TransformCollection transforms = ((TransformGroup)transform).Children;
            if (transforms != null && transforms.Count > 0)
            {
                for (int i = 0; i < transforms.Count; i++)
                {
                    if (!IsIdentity(transforms[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // Reached for Transform subclasses not handled above, such as a nested custom transform
        // type.
        throw new NotSupportedException("InvalidTransformType");
    }

    /// <summary>
    /// Gets the scale of the transform as a vector.
    /// </summary>
    public static Vector Scale(this CompositeTransform transform)
    {
        return new Vector(transform.ScaleX, transform.ScaleY);
    }

    public static Vector Skew(this CompositeTransform transform)
    {
        return new Vector(transform.SkewX, transform.SkewY);
    }

    public static Vector Translate(this CompositeTransform transform)
    {
        return new Vector(transform.TranslateX, transform.TranslateY);
    }

    /// <summary>
    /// Convert transform to a composite transform.
    /// </summary>
    /// <param name="transform">Transform to convert.</param>
    /// <returns>Converted Transform to composite transform.</returns>
    /// <remarks>
    /// If transform contains properties impossible to apply to CompositeTransform,
    /// follow below rules:
    /// 1. If matrix is Identity Matrix, return CompositeTransform with default values.
    /// 2. If matrix is not Identity Matrix, do D=RQ Decomposition first to get rotation angle R,
    ///    then convert other properties of the transform directly.
    /// Note that rotation angle is calculated with D=RQ Decomposition because Rotate in WPF's
    /// Transform is applied after Scale transform.
    /// For example, given X' = R * S * X, if we do RQ Decomposition for the matrix
    /// RS = D = (x * cosT, -y * sinT, x * sinT, y * cosT), the corresponding RotateAngle
    /// of transform D will be ReSet to R = (cosT, -sinT, sinT, cosT).
    /// Apparently, calculation with RQ Decomposition can get the right Rotate Angle.
    /// </remarks>
    public static CompositeTransform ConvertToCompositeTransform(this Transform transform)
    {
        // A null input gives null rather than an identity CompositeTransform.
        if (transform == null)
        {
            return null;
        }

        TranslateTransform translateTransform = transform as TranslateTransform;
        if (translateTransform != null)
        {
            return new CompositeTransform { TranslateX = translateTransform.X, TranslateY = translateTransform.Y };
        }

        RotateTransform rotateTransform = transform as RotateTransform;
        if (rotateTransform != null)
        {
            return new CompositeTransform
            {
                CenterX = rotateTransform.CenterX,
                CenterY = rotateTransform.CenterY,
                Rotation = rotateTransform.Angle
            };
        }

        ScaleTransform scaleTransform = transform as ScaleTransform;
        if (scaleTransform != null)
        {
            return new CompositeTransform
            {
                CenterX = scaleTransform.CenterX,
                CenterY = scaleTransform.CenterY,
                ScaleX = scaleTransform.ScaleX,
                ScaleY = scaleTransform.ScaleY
            };
        }

        SkewTransform skewTransform = transform as SkewTransform;
        if (skewTransform != null)
        {
            return new CompositeTransform
            {
                CenterX = skewTransform.CenterX,
                CenterY = skewTransform.CenterY,
                SkewX = skewTransform.AngleX,
                SkewY = skewTransform.AngleY,
            };
        }

        TransformGroup group = transform as TransformGroup;
        // The fast path only applies when the group has exactly this canonical layout with every
        // center at zero. Otherwise the values would need center correction, so the group falls
        // through to matrix decomposition.
        if (group != null && group.Children.Count == TransformGroupExtensions.TransformCount)
        {
            ScaleTransform scale = group.Children[TransformGroupExtensions.ScaleIndex] as ScaleTransform;
            SkewTransform skew = group.Children[TransformGroupExtensions.SkewIndex] as SkewTransform;
            RotateTransform rot = group.Children[TransformGroupExtensions.RotateIndex] as RotateTransform;
            TranslateTransform trans = group.Children[TransformGroupExtensions.TranslateIndex] as TranslateTransform;

            if (scale != null && skew != null && rot != null && trans != null
                 && scale.CenterX == 0.0 && scale.CenterY == 0.0
                 && skew.CenterX == 0.0 && skew.CenterY == 0.0
                 && rot.CenterX == 0.0 && rot.CenterY == 0.0)
            {
                return new CompositeTransform
                {
                    Rotation = rot.Angle,
                    ScaleX = scale.ScaleX,
                    ScaleY = scale.ScaleY,
                    SkewX = skew.AngleX,
                    SkewY = skew.AngleY,
                    TranslateX = trans.X,
                    TranslateY = trans.Y
                };
            }
        }

        // Convert Other transform types to Composite transform
        return ConvertToCompositeTransform(transform.Value);
    }

    /// <summary>
    /// Convert a matrix to a composite transform.
    /// </summary>
    /// <param name="matrix">Matrix to convert.</param>
    /// <returns>Converted Matrix to composite transform.</returns>
    /// <remarks>
    /// - Contains scale with the same magnitudes and perpendicular axes: perform normal decomposition
    ///   but "bubble up" the off-axis skew for axis Y to the scale transform so that it is a uniform scale
    ///   + axis skew for X + rotation transformation.
    /// - Contains different scales with perpendicular axes: perform normal decomposition; deal with
    ///   negative scale values as well.
    /// - Contains only skew transformation for one axis: perform normal decomposition, with 90 degree
    ///   difference handled separately.
    /// </remarks>
    public static CompositeTransform ConvertToCompositeTransform(this Matrix matrix)
    {
        // An identity matrix returns a default CompositeTransform with no decomposition attempted.
        CompositeTransform transform = new CompositeTransform();
        if (!matrix.IsIdentity)
        {
            // BasisX and BasisY are the images of the unit axes, i.e. the matrix columns that
            // carry scale, skew and rotation.
            Vector vectorX = matrix.BasisX();
            Vector vectorY = matrix.BasisY();

            transform.TranslateX = matrix.OffsetX;
            transform.TranslateY = matrix.OffsetY;

            transform.ScaleX = vectorX.Length;
            transform.ScaleY = vectorY.Length;

            // A zero-length basis makes its angle meaningless, so the angle stays 0 and the
            // degenerate branches below are used.
            bool zeroX = vectorX.LengthSquared.IsZero();
            bool zeroY = vectorY.LengthSquared.IsZero();

            double angleX = 0;
            double angleY = 0;

            if (!zeroX)
            {
                angleX = SignedAngleBetween(new Vector(1, 0), vectorX);
            }
            if (!zeroY)
            {
                angleY = SignedAngleBetween(new Vector(0, 1), vectorY);
            }

            // The bases are parallel (cross product zero), so the matrix collapses the plane onto
            // a line. It is expressed as 45-degree skews on both axes: each basis then lies along
            // the diagonal (1,1), and the scales are cut by 1/sqrt(2) (0.7071...) to match the
            // diagonal's length. Rotation aligns (1,1) with the basis that has the smaller angle.
            if (!zeroX && !zeroY && Math.Abs(Vector.CrossProduct(vectorX, vectorY)).IsZero())
            {
                // scale the vectors and be careful with the rotation angle
                Vector scaledVector = Math.Abs(angleX) <= Math.Abs(angleY) ? vectorX : vectorY;

                transform.SkewX = 45;
                transform.SkewY = 45;

                transform.ScaleX *= 0.707106781186548;
                transform.ScaleY *= 0.707106781186548;

                transform.Rotation = SignedAngleBetween(new Vector(1, 1), scaledVector);

                // A basis pointing opposite the chosen direction gets a negative scale, since it
                // is antiparallel to it.
                if ((vectorX * scaledVector) < 0)
                {
                    transform.ScaleX = -transform.ScaleX;
                }

                if ((vectorY * scaledVector) < 0)
                {
                    transform.ScaleY = -transform.ScaleY;
                }
            }
            else if (!zeroX || !zeroY)
            {
                // Decompose around the axis that needs less rotation, or the one that is not zero.
                // That axis fixes the rotation, and the other basis absorbs the skew.
                if (zeroY || (!zeroX && Math.Abs(angleX) <= Math.Abs(angleY)))
                {
                    Vector u = vectorX / transform.ScaleX;
                    // This is a Gram-Schmidt step. w is the part of vectorY perpendicular to the
                    // unit X direction u, and its length is the true Y scale once skew is factored
                    // out.
                    Vector w = vectorY - (((u.X * vectorY.X) + (u.Y * vectorY.Y)) * u);

                    transform.ScaleY = w.Length;
                    transform.Rotation = angleX;

                    if (!zeroY)
                    {
                        double flip = SignedAngleBetween(vectorX, vectorY);
                        // A negative angle from X to Y means the axes are mirrored, so ScaleY is
                        // negated and the skew is measured from the flipped axis. For example,
                        // with perpendicular unmirrored axes flip = 90 and SkewX = 0.
                        if (flip < 0)
                        {
                            transform.ScaleY = -transform.ScaleY;
                            transform.SkewX = -flip - 90;
                        }
                        else
                        {
                            transform.SkewX = 90 - flip;
                        }
                    }
                }
                else
                {
                    Vector v = vectorY / transform.ScaleY;
                    Vector w = vectorX - (((v.X * vectorX.X) + (v.Y * vectorX.Y)) * v);

                    transform.ScaleX = w.Length;
                    transform.Rotation = angleY;

                    if (!zeroX)
                    {
                        double flip = SignedAngleBetween(vectorY, vectorX);
                        // This mirrors the X-first branch. The angle is measured from Y to X, so
                        // here a positive value marks the flipped case.
                        if (flip > 0)
                        {
                            transform.ScaleX = -transform.ScaleX;
                            transform.SkewY = flip - 90;
                        }
                        else
                        {
                            transform.SkewY = flip + 90;
                        }
                    }
                }
            }
        }
        return transform;
    }

    /// <summary>
    /// Update center of given transform.
    /// </summary>
    /// <param name="transform">The transform to operate.</param>
    /// <param name="center">New center point.</param>
    public static void UpdateCenter(CompositeTransform transform, Point center)
    {
        // Skipped when the center is unchanged. Otherwise the translation below is adjusted so
        // that the transform's overall mapping does not change.
        if (transform.CenterX == center.X && transform.CenterY == center.Y)
        {
            return;
        }

        // Moving the center changes where the origin lands. Adding the difference between the old
        // and new image of (0,0) back to the translation restores that image. Since only
        // translation changes, that is enough to keep the whole mapping the same.
        Point ori = transform.Transform(new Point(0, 0));
        transform.CenterX = center.X;
        transform.CenterY = center.Y;
        Point newOri = transform.Transform(new Point(0, 0));
        transform.TranslateX += ori.X - newOri.X;
        transform.TranslateY += ori.Y - newOri.Y;
    }

    /// <summary>
    /// Update translation of given transform for a new origin.
    /// </summary>
    /// <param name="transform">The transform to operate.</param>
    /// <param name="oldOrigin">Previous origin.</param>
    /// <param name="newOrigin">New origin.</param>
    public static void UpdateForNewOrigin(CompositeTransform transform, Point oldOrigin, Point newOrigin)
    {
        Point zero = new Point(0, 0);
        Vector oldOffset = new Vector(oldOrigin.X, oldOrigin.Y);
        Vector newOffset = new Vector(newOrigin.X, newOrigin.Y);
        // Each origin is modelled by shifting the input by -origin and the output by +origin. The
        // translation is then corrected so that the origin-relative mapping does not move when the
        // origin changes.
        Point oldP = transform.Transform(zero - oldOffset) + oldOffset;
        Point newP = transform.Transform(zero - newOffset) + newOffset;
        transform.TranslateX += oldP.X - newP.X;
        transform.TranslateY += oldP.Y - newP.Y;
    }

    /// <summary>
    /// Rotate given composite transform.
    /// </summary>
    /// <param name="transform">The transformation to apply.</param>
    /// <param name="angle">Rotation angle in degree.</param>
    /// <param name="fixedPoint">Fixed point during rotation (in parent coordinate system).</param>
    public static void ApplyRotation(CompositeTransform transform, double angle, Point fixedPoint)
    {
        if (angle == 0)
        {
            return;
        }

        // The fixed point's image is recorded before the rotation. The translation then absorbs
        // the difference, so that point stays put on screen.
        Point old = transform.Transform(fixedPoint);
        transform.Rotation += angle;
        Point newP = transform.Transform(fixedPoint);
        transform.TranslateX += old.X - newP.X;
        transform.TranslateY += old.Y - newP.Y;
    }

    /// <summary>
    /// Scale given composite transform.
    /// </summary>
    /// <param name="transform">The transformation to apply.</param>
    /// <param name="scale">Scale factors to apply.</param>
    /// <param name="origin">If bounds have origin such as 0,0 non default, pass it here</param>
    /// <param name="fixedPoint">Fixed point during scaling (in parent coordinate system).</param>
    public static void ApplyScale(CompositeTransform transform, Vector scale, Point origin, Point fixedPoint)
    {
        // Scaling by s about fixedPoint is the same as scaling about origin plus (1 - s)*(fixed -
        // origin). For example, s = 2 and fixed - origin = 10 gives -10. That offset is then
        // mapped through the current transform.
        Vector translate = new Vector(((1 - scale.X) * (fixedPoint.X - origin.X)), ((1 - scale.Y) * (fixedPoint.Y - origin.Y)));
        Vector mappedTranslate = transform.Value.Transform(translate);

        // A zero scale is bumped to 0.001 so later scale edits can multiply it back out. Otherwise
        // the axis would stay collapsed forever.
        double oldX = transform.ScaleX.IsZero() ? 0.001 : transform.ScaleX;
        double oldY = transform.ScaleY.IsZero() ? 0.001 : transform.ScaleY;

        transform.ScaleX = oldX * scale.X;
        transform.ScaleY = oldY * scale.Y;
        transform.TranslateX += mappedTranslate.X;
        transform.TranslateY += mappedTranslate.Y;
    }

    /// <summary>
    /// Scale and/or Skew given composite transform.
    /// </summary>
    /// <param name="transform">The transformation to apply.</param>
    /// <param name="appliedSkew">Skew angles (in degree) to apply.</param>
    /// <param name="appliedScale">Scale percentages to apply.</param>
    /// <param name="origin">If bounds have origin such as 0,0 non default, pass it here</param>
    /// <param name="fixedPoint">Fixed point used as origin during transformation (in parent coordinate system).</param>
    /// <remarks>
    /// The transformation that can be applied by currently algorithm is limited.
    /// Specifically the algorithm assumes that the vertical and horizontal axes stay always perpendicular.
    /// We can use this constraint in order to do a stretch skew scale by computing the transformation needed
    /// for the X axis and the one needed for the Y axis. To validate the math, you can decompose
    /// the different matrices.
    /// </remarks>
    public static void ApplySkewScale(
        CompositeTransform transform, Vector appliedSkew, Vector appliedScale, Point origin, Point fixedPoint)
    {
        // Skew angles in degrees become tangents here, which is the form in which they enter the
        // matrix and AdjustSkewScaleTransformProperties.
        appliedSkew.X = Math.Tan(appliedSkew.X.ToRadians());
        appliedSkew.Y = Math.Tan(appliedSkew.Y.ToRadians());
        AdjustSkewScaleTransformProperties(transform, appliedSkew, appliedScale);

        // After having adjusted the initial skew, scale and rotation angle, we can apply the given transformation,
        // making sure to keep the fixed point where it is.
        Matrix oldMatrix = transform.Value;

        // The applied change is a local matrix: scale on the diagonal, with skew tangents weighted
        // by the other axis's scale.
        Matrix newMatrix = new Matrix(appliedScale.X, appliedSkew.Y * appliedScale.X, appliedSkew.X * appliedScale.Y, appliedScale.Y, 0, 0);

        Vector scaledVector = fixedPoint - origin;
        // The fixed point relative to origin is moved by the applied change, and the difference is
        // mapped through the old matrix. Adding it to the translation keeps the fixed point where
        // it was.
        Vector translate = (scaledVector - (scaledVector * newMatrix)) * oldMatrix;
        transform.TranslateX += translate.X;
        transform.TranslateY += translate.Y;
    }

    /// <summary>
    /// Scale and/or Skew given composite transform.
    /// </summary>
    /// <param name="transform">The transformation to apply.</param>
    /// <param name="basisX">Initial transformed X axis</param>
    /// <param name="basisY">Initial transformed Y axis</param>
    /// <param name="origin">If bounds have origin such as 0,0 non default, pass it here</param>
    /// <param name="fixedPoint">Fixed point during rotation (in parent coordinate system).</param>
    /// <param name="newBasisX">Transformed X axis that will be applied to initial transformed X axis to get correct skew.</param>
    /// <param name="newBasisY">Transformed Y axis that will be applied to initial transformed Y axis to get correct skew.</param>
    /// <remarks>
    /// The transformation that can be applied by currently algorithm is limited.
    /// Specifically the algorithm assumes that the vertical and horizontal axes stay always perpendicular.
    /// We can use this constraint in order to do a stretch skew scale by computing the transformation needed
    /// for the X axis and the one needed for the Y axis. To validate the math, you can decompose
    /// the different matrices.
    /// </remarks>
    public static void ApplySkewScale(
        CompositeTransform transform, Vector basisX, Vector basisY, Point origin, Point fixedPoint, Vector newBasisX, Vector newBasisY)
    {
        Matrix oldMatrix = transform.Value;

        // Maps from the old transformed axes back to unit axes. Combined with the new axes, this
        // gives the change relative to the current frame. If the basis matrix is singular, Invert
        // throws.
        Matrix oldInverted = new Matrix(basisX.X, basisX.Y, basisY.X, basisY.Y, 0, 0);
        oldInverted.Invert();

        Matrix modifiedMatrix = new Matrix(newBasisX.X, newBasisX.Y, newBasisY.X, newBasisY.Y, 0, 0);
        Matrix appliedMatrix = oldInverted * modifiedMatrix;

        // Skew is read as a ratio against the scale on the same row. A zero scale with a nonzero
        // off-diagonal has no skew-plus-scale form, so the call throws here instead of dividing by
        // zero.
        if ((appliedMatrix.M22 == 0 && appliedMatrix.M21 != 0) || (appliedMatrix.M11 == 0 && appliedMatrix.M12 != 0))
        {
            throw new InvalidOperationException("Cannot apply transform.");
        }

        double appliedSkewX = 0, appliedSkewY = 0;

        if (appliedMatrix.M22 != 0)
        {
            appliedSkewX = appliedMatrix.M21 / appliedMatrix.M22;
        }

        if (appliedMatrix.M11 != 0)
        {
            appliedSkewY = appliedMatrix.M12 / appliedMatrix.M11;
        }

        Vector appliedSkew = new Vector(appliedSkewX, appliedSkewY);
        // The applied scale is taken as the diagonal only. Any rotation in appliedMatrix is not
        // carried over into the transform.
        Vector appliedScale = new Vector(appliedMatrix.M11, appliedMatrix.M22);

        AdjustSkewScaleTransformProperties(transform, appliedSkew, appliedScale);

        // After having adjusted the initial skew, scale and rotation angle, we can apply the given transformation,
        // making sure to keep the fixed point where it is.
        Vector scaledVector = fixedPoint - origin;
        Vector translate = (scaledVector - (scaledVector * appliedMatrix)) * oldMatrix;
        transform.TranslateX += translate.X;
        transform.TranslateY += translate.Y;
    }

    // The angle returned is in the range of -180 to 180
    private static double SignedAngleBetween(Vector a, Vector b)
    {
        // atan2 of cross and dot gives the counterclockwise angle from a to b in degrees, within
        // -180 to 180. Zero-length vectors give 0.
        return Math.Atan2((a.X * b.Y) - (a.Y * b.X), (a.X * b.X) + (a.Y * b.Y)) * 180 / Math.PI;
    }

    /// <summary>
    /// Combines the applied skew tangents with the current ones, composing the two skew matrices.
    /// appliedSkew is a copied struct, so the rescaling below stays local to this method.
    /// </summary>
    private static void AdjustSkewScaleTransformProperties(CompositeTransform transform, Vector appliedSkew, Vector appliedScale)
    {
        double currentSkewX = Math.Tan(transform.SkewX.ToRadians());
        double currentSkewY = Math.Tan(transform.SkewY.ToRadians());

        if (transform.ScaleX == 0)
        {
            appliedSkew.Y = 0;
        }
        else
        {
            // The applied skew is in local units. Converting it into this transform's frame means
            // scaling by the ratio of the two axis scales, and a zero denominator drops that skew.
            appliedSkew.Y *= transform.ScaleY / transform.ScaleX;
        }

        if (transform.ScaleY == 0)
        {
            appliedSkew.X = 0;
        }
        else
        {
            appliedSkew.X *= transform.ScaleX / transform.ScaleY;
        }

        // Composing the skews gives tan terms whose ratio of off-diagonal to diagonal is the new
        // skew. The diagonal factor (1 + a*b) is then folded into the scale on lines 656-657.
        transform.SkewX = Math.Atan2(appliedSkew.X + currentSkewX, 1 + (appliedSkew.X * currentSkewY)).ToDegrees();
        transform.SkewY = Math.Atan2(appliedSkew.Y + currentSkewY, 1 + (appliedSkew.Y * currentSkewX)).ToDegrees();
        transform.ScaleX *= appliedScale.X * (1 + (appliedSkew.Y * currentSkewX));
        transform.ScaleY *= appliedScale.Y * (1 + (appliedSkew.X * currentSkewY));
    }
}
