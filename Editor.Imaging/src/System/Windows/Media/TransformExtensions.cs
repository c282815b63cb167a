/*
 * Extensions over WPF transforms. IsIdentity checks each known transform type's own fields and
 * walks group children, while Value and CloneTransform wrap the matrix property and a Freezable
 * current-value copy.
 */
namespace System.Windows.Media;

public static partial class TransformExtensions
{
    /// <summary>
    /// Determines whether a transform is identity transformation.
    /// </summary>
    /// <param name="transform">The transform to be checked.</param>
    /// <returns>True if the transformation is identity, otherwise false.</returns>
    public static bool IsIdentity(this System.Windows.Media.GeneralTransform transform)
    {
        // Get the matrix of the transform
        if (transform is MatrixTransform)
        {
            // The MatrixTransform check comes first and relies on the matrix's own identity test
            // rather than on field values.
            return (transform as MatrixTransform).Matrix.IsIdentity;
        }

        // Check the transform manually
        if (transform is TranslateTransform)
        {
            TranslateTransform translateTransform = transform as TranslateTransform;
            // All checks use exact equality with no tolerance, so an offset of 1e-12 already
            // counts as non-identity.
            return (translateTransform.X == 0) && (translateTransform.Y == 0);
        }
        else if (transform is ScaleTransform)
        {
            ScaleTransform scaleTransform = transform as ScaleTransform;
            return (scaleTransform.ScaleX == 1) && (scaleTransform.ScaleY == 1);
        }
        else if (transform is RotateTransform)
        {
            // Only exactly 0 counts as identity, so an angle of 360 returns false even though it
            // turns nothing.
            return (transform as RotateTransform).Angle == 0;
        }
        else if (transform is SkewTransform)
        {
            SkewTransform skewTransform = transform as SkewTransform;
            return (skewTransform.AngleX == 0) && (skewTransform.AngleY == 0);
        }
        else if (transform is CompositeTransform)
        {
            CompositeTransform compositeTransform = transform as CompositeTransform;
            return 
                (compositeTransform.TranslateX == 0) && 
                (compositeTransform.TranslateY == 0) &&
                (compositeTransform.ScaleX == 1) &&
                (compositeTransform.ScaleY == 1) &&
                (compositeTransform.Rotation == 0) &&
                (compositeTransform.SkewX == 0) &&
                (compositeTransform.SkewY == 0);
        }
        else if (transform is GeneralTransformGroup)
        {
            GeneralTransformCollection transforms = (transform as GeneralTransformGroup).Children;
            // A null or empty child collection counts as identity, and so does a group whose
            // children are all identity.
            if (transforms != null && transforms.Count > 0)
            {
                for (int i = 0; i < transforms.Count; i++)
                {
                    // Recurses through this same method, so nested groups are checked to any
                    // depth.
                    if (!transforms[i].IsIdentity())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        else if (transform is TransformGroup)
        {
            TransformCollection transforms = (transform as TransformGroup).Children;
            if (transforms != null && transforms.Count > 0)
            {
                for (int i = 0; i < transforms.Count; i++)
                {
                    // This branch delegates each child to TransformHelper instead of recursing
                    // here.
                    if (!TransformHelper.IsIdentity(transforms[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        else
        {
            // A null transform also ends up here, because every `is` test is false for null.
            throw new NotSupportedException("The transform type is unknown.");
        }
    }
    
    public static Matrix Value(this Transform transform)
    {
        return transform.Value;
    }

    public static Transform CloneTransform(this Transform transform)
    {
        // A null transform returns null instead of throwing, and any other transform yields a copy
        // holding its current values.
        return transform?.CloneCurrentValue();
    }
}
