using System.Globalization;
using System.Runtime;
using System.Windows;

namespace System
{

public partial struct float3x3 : IFormattable
    {
        #region Constructors

        /// <summary>
        /// Constructs an affine matrix
        /// </summary>
        /// <param name="m11">Value of the first row and first column</param>
        /// <param name="m12">Value of the second row and first column</param>
        /// <param name="m21">Value of the first row and second column</param>
        /// <param name="m22">Value of the second row and second column</param>
        /// <param name="offsetX">Value of the first row translation</param>
        /// <param name="offsetY">Value of the second row translation</param>
        public float3x3(float m11, float m12, float m21, float m22, float offsetX, float offsetY)
        {
            _m11 = m11;
            _m12 = m12;
            _m13 = 0;

            _m21 = m21;
            _m22 = m22;
            _m23 = 0;

            _offsetX = offsetX;
            _offsetY = offsetY;
            _m33 = 1;

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }


        /// <summary>
        /// Constructs a 3x3 matrix
        /// </summary>
        /// <param name="m11">Value of the first row and first column</param>
        /// <param name="m12">Value of the second row and first column</param>
        /// <param name="m21">Value of the first row and second column</param>
        /// <param name="m22">Value of the second row and second column</param>
        /// <param name="offsetX">Value of the first row translation</param>
        /// <param name="offsetY">Value of the second row translation</param>
        public float3x3(float m11, float m12, float m13, float m21, float m22, float m23, float offsetX, float offsetY, float m33)
        {
            _m11 = m11;
            _m12 = m12;
            _m13 = m13;

            _m21 = m21;
            _m22 = m22;
            _m23 = m23;

            _offsetX = offsetX;
            _offsetY = offsetY;
            _m33 = m33;

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }


        /// <summary>
        /// Constructs a matrix from a 6- or 9-element array
        /// </summary>
        public float3x3(float[] m)
        {
            // Six values follow the WPF Matrix order m11, m12, m21, m22, offsetX, offsetY. Nine
            // values are row-major, with the offsets in the third row. A null array throws
            // NullReferenceException at m.Length.
            if (m.Length is not 6 and not 9)
            {
                throw new ArgumentException("m");
            }
            if (m.Length == 9)
            {
                _m11 = m[0]; _m12 = m[1]; _m13 = m[2];
                _m21 = m[3]; _m22 = m[4]; _m23 = m[5];

                _offsetX = m[6];
                _offsetY = m[7];
                _m33 = m[8];
            }
            else
            {
                _m11 = m[0]; _m12 = m[1]; _m13 = 0;
                _m21 = m[2]; _m22 = m[3]; _m23 = 0;

                _offsetX = m[4];
                _offsetY = m[5];
                _m33 = 1;
            }

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        public float3x3(float[,] m)
        {
            // Indexed as m[row, column], with row 2 holding offsetX, offsetY and m33. This is the
            // same layout ToArray2D writes without transpose.
            if (m.GetLength(0) is not 3 || m.GetLength(1) is not 3)
            {
                throw new ArgumentException("m");
            }

            _m11 = m[0, 0]; _m12 = m[0, 1]; _m13 = m[0, 2];
            _m21 = m[1, 0]; _m22 = m[1, 1]; _m23 = m[1, 2];

            _offsetX = m[2, 0];
            _offsetY = m[2, 1];
            _m33 = m[2, 2];

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Constructs a matrix from a WPF matrix
        /// </summary>
        public float3x3(System.Windows.Media.Matrix m)
        {
            // WPF Matrix uses the same row-vector layout, so the fields map one to one. The
            // doubles are narrowed to float.
            _m11 = (float)m.M11;
            _m12 = (float)m.M12;
            _m13 = 0;

            _m21 = (float)m.M21;
            _m22 = (float)m.M22;
            _m23 = 0;

            _offsetX = (float)m.OffsetX;
            _offsetY = (float)m.OffsetY;
            _m33 = 1;

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        #endregion


        #region matrix operations

        /// <summary>
        /// Built through Init, so unlike new float3x3() its raw fields hold real identity values.
        /// Identity returns a copy of this struct, so callers cannot alter it.
        /// </summary>
        private static float3x3 s_identity = Init();

        /// <summary>
        /// Classifies the matrix from its linear part and offsets. Any nonzero off-diagonal term
        /// makes it Unknown, which sends later operations down the general path. Unknown is never
        /// combined with the other flags.
        /// </summary>
        private void CalculateMatrixTypes()
        {
            // Detection of user-set identity matrix
            _type = MatrixTypes.None;
            if (_m21 != 0 || _m12 != 0 || _m13 != 0 || _m23 != 0 || _m33 != 1)
            {
                _type = MatrixTypes.Unknown;
                return;
            }

            // Either axis being off 1 sets Scaling. For example (2, 0, 0, 1, 5, 0) ends up as
            // Scaling | Translate.
            if (_m11 != 1 || _m22 != 1)
            {
                _type = MatrixTypes.Scaling;
            }

            if (_offsetX != 0 || _offsetY != 0)
            {
                _type |= MatrixTypes.Translate;
            }

            // Means the matrix is the "default" or "unset" matrix
            if ((_type & (MatrixTypes.Translate | MatrixTypes.Scaling)) == 0)
            {
                _type = MatrixTypes.None;
            }
        }

        /// <summary>
        /// Returns true if the matrix is the identity matrix
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                if (_type == MatrixTypes.None)
                {
                    return true;
                }
                if (_m11 == 1 && _m12 == 0 && _m13 == 0 &&
                    _m21 == 0 && _m22 == 1 && _m23 == 0 &&
                    _offsetX == 0 && _offsetY == 0 && _m33 == 1)
                {
                    // Caches the result so later calls and transforms take the identity fast path.
                    // The getter writes to this struct; through a readonly field or an in
                    // parameter, that write lands on a defensive copy and is lost.
                    _type = MatrixTypes.None;
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Sets the matrix to identity
        /// </summary>
        public void SetIdentity()
        {
            _m11 = 1; _m12 = 0; _m13 = 0;
            _m21 = 0; _m22 = 1; _m23 = 0;

            _offsetX = 0; _offsetY = 0;
            _m33 = 1;

            _type = MatrixTypes.None;
        }

        /// <summary>
        /// Sets the value of the matrix
        /// </summary>
        public void Set(float m11, float m12, float m21, float m22, float offsetX, float offsetY)
        {
            _m11 = m11; _m12 = m12; _m13 = 0;
            _m21 = m21; _m22 = m22; _m23 = 0;
            _offsetX = offsetX; _offsetY = offsetY; _m33 = 1;
            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Sets the value of the matrix
        /// </summary>
        public void Set(float m11, float m12, float m13, float m21, float m22, float m23, float offsetX, float offsetY, float m33)
        {
            _m11 = m11; _m12 = m12; _m13 = m13;
            _m21 = m21; _m22 = m22; _m23 = m23;
            _offsetX = offsetX; _offsetY = offsetY; _m33 = m33;
            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Sets the value of the matrix from a 6- or 9-element array
        /// </summary>
        public void Set(float[] m)
        {
            if (m.Length is not 6 and not 9)
            {
                throw new ArgumentException("m");
            }
            if (m.Length == 9)
            {
                _m11 = m[0]; _m12 = m[1]; _m13 = m[2];
                _m21 = m[3]; _m22 = m[4]; _m23 = m[5];
                _offsetX = m[6]; _offsetY = m[7]; _m33 = m[8];
            }
            else
            {
                _m11 = m[0]; _m12 = m[1]; _m13 = 0;
                _m21 = m[2]; _m22 = m[3]; _m23 = 0;
                _offsetX = m[4]; _offsetY = m[5]; _m33 = 1;
            }

            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Sets the value of the matrix from a 3x3 array
        /// </summary>
        public void Set(float[,] m)
        {
            if (m.GetLength(0) is not 3 || m.GetLength(1) is not 3)
            {
                throw new ArgumentException("m");
            }

            _m11 = m[0, 0]; _m12 = m[0, 1]; _m13 = m[0, 2];
            _m21 = m[1, 0]; _m22 = m[1, 1]; _m23 = m[1, 2];
            _offsetX = m[2, 0]; _offsetY = m[2, 1]; _m33 = m[2, 2];
            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Sets the value of the matrix from a WPF matrix
        /// </summary>
        public void Set(System.Windows.Media.Matrix m)
        {
            _m11 = (float)m.M11; _m12 = (float)m.M12; _m13 = 0;
            _m21 = (float)m.M21; _m22 = (float)m.M22; _m23 = 0;
            _offsetX = (float)m.OffsetX; _offsetY = (float)m.OffsetY; _m33 = 1;
            _type = MatrixTypes.Unknown;

            CalculateMatrixTypes();
        }

        /// <summary>
        /// Multiplies two matricies
        /// </summary>
        public static float3x3 operator *(float3x3 matrix1, float3x3 matrix2)
        {
            // matrix1 is a copy, so Multiply's in-place update never reaches the caller. Points
            // are row vectors, so the left operand acts first. A translation by (10, 0) times a
            // scale by 2 maps (1, 0) to (11, 0) and then to (22, 0); the reverse order gives (12,
            // 0).
            Multiply(ref matrix1, matrix2);
            return matrix1;
        }


        /// <summary>
        /// Multiplies (combines) this matrix with another (in place)
        /// </summary>
        public void Append(float3x3 matrix)
        {
            this *= matrix;
        }

        /// <summary>
        /// Multiplies (combines) this matrix with another (in place)
        /// but in reverse order
        /// </summary>
        public void Prepend(float3x3 matrix)
        {
            // matrix acts on points before the current transform, the opposite of Append.
            this = matrix * this;
        }

        /// <summary>
        /// Rotates this matrix about the origin by the specified rotation angle in degrees,
        /// and appends that transformation to this Matrix. 
        /// </summary>
        public void Rotate(float angle)
        {
            // The C# remainder keeps the sign of the dividend, so -450 becomes -90 and 725 becomes
            // 5. Reducing before the conversion to radians keeps the argument to Sin and Cos
            // small.
            angle %= 360;
            this *= CreateRotationRadians(angle * ((float)Math.PI / 180f));
        }

        /// <summary>
        /// Rotates this matrix about the origin by the specified rotation angle in degrees,
        /// and appends that transformation to this Matrix - but in reverse order
        /// </summary>
        public void RotatePrepend(float angle)
        {
            angle %= 360;
            this = CreateRotationRadians(angle * ((float)Math.PI / 180f)) * this;
        }

        /// <summary>
        /// Applies a clockwise rotation to a specified Matrix about a
        /// specified point and appends it to this matrix
        /// </summary>
        public void RotateAt(float angle, float centerX, float centerY)
        {
            angle %= 360;
            this *= CreateRotationRadians(angle * ((float)Math.PI / 180f), centerX, centerY);
        }


        /// <summary>
        /// Applies a clockwise rotation to a specified Matrix about a
        /// specified point and appends it to this matrix, but in reverse order
        /// </summary>
        public void RotateAtPrepend(float angle, float centerX, float centerY)
        {
            angle %= 360;
            this = CreateRotationRadians(angle * ((float)Math.PI / 180f), centerX, centerY) * this;
        }


        /// <summary>
        /// Scales this matrix by the specified x and y values and 
        /// appends the result to this matrix
        /// </summary>
        public void Scale(float scaleX, float scaleY)
        {
            this *= CreateScaling(scaleX, scaleY);
        }


        /// <summary>
        /// Scales this matrix by the specified x and y values and 
        /// appends the result to this matrix, but in reverse order
        /// </summary>
        public void ScalePrepend(float scaleX, float scaleY)
        {
            this = CreateScaling(scaleX, scaleY) * this;
        }

        /// <summary>
        /// Scales this matrix by the specified x and y values and 
        /// about the specified point and appends the result to this matrix
        /// </summary>
        public void ScaleAt(float scaleX, float scaleY, float centerX, float centerY)
        {
            this *= CreateScaling(scaleX, scaleY, centerX, centerY);
        }


        /// <summary>
        /// Scales this matrix by the specified x and y values and 
        /// about the specified point and appends the result to this matrix,
        /// but in reverse order
        /// </summary>
        public void ScaleAtPrepend(float scaleX, float scaleY, float centerX, float centerY)
        {
            this = CreateScaling(scaleX, scaleY, centerX, centerY) * this;
        }

        /// <summary>
        /// Skews the matrix by the specified X and Y angles in degrees, 
        /// and appends the result to this matrix 
        /// </summary>
        public void Skew(float skewX, float skewY)
        {
            skewX %= 360;
            skewY %= 360;
            this *= CreateSkewRadians(skewX * ((float)Math.PI / 180f), skewY * ((float)Math.PI / 180f));
        }


        /// <summary>
        /// Skews the matrix by the specified X and Y angles in degrees,
        /// and appends the result to this matrix, but in reverse order 
        /// </summary>
        public void SkewPrepend(float skewX, float skewY)
        {
            skewX %= 360;
            skewY %= 360;
            this = CreateSkewRadians(skewX * ((float)Math.PI / 180f), skewY * ((float)Math.PI / 180f)) * this;
        }

        /// <summary>
        /// Skews the matrix by the specified X and Y angles in degrees, 
        /// about the specified point and appends the result to this matrix
        /// </summary>
        public void SkewAt(float skewX, float skewY, float centerX, float centerY)
        {
            skewX %= 360;
            skewY %= 360;

            Translate(-centerX, -centerY);
            Skew(skewX, skewY);
            Translate(centerX, centerY);
        }

        /// <summary>
        /// Skews the matrix by the specified X and Y angles in degrees, 
        /// about the specified point and appends the result to this matrix, 
        /// but in reverse order
        /// </summary>
        public void SkewAtPrepend(float skewX, float skewY, float centerX, float centerY)
        {
            skewX %= 360;
            skewY %= 360;

            float3x3 skewMatrix = new float3x3();

            skewMatrix.Translate(-centerX, -centerY);
            skewMatrix.Skew(skewX, skewY);
            skewMatrix.Translate(centerX, centerY);
            this = skewMatrix * this;
        }


        /// <summary>
        /// Translates this matrix by the specified x and y values, and
        /// appends the result to this matrix
        /// </summary>
        public void Translate(float offsetX, float offsetY)
        {
            // Appending a translation to an affine matrix only shifts the offset row, so no
            // product is formed. On a None matrix the OffsetX setter first installs identity
            // values.
            OffsetX += offsetX;
            OffsetY += offsetY;
        }

        /// <summary>
        /// Translates this matrix by the specified x and y values, and
        /// appends the result to this matrix, but in reverse order
        /// </summary>
        public void TranslatePrepend(float offsetX, float offsetY)
        {
            this = CreateTranslation(offsetX, offsetY) * this;
        }

        /// <summary>
        /// Appends the specified vertical perspective transform to the current transform.
        /// </summary>
        public void PerspectiveVertical(float scale, float sizeX, float sizeY)
        {
            this *= CreatePerspectiveVertical(scale, sizeX, sizeY);
        }

        /// <summary>
        /// Prepends the specified vertical perspective transform to the current transform.
        /// </summary>
        public void PerspectiveVerticalPrepend(float scale, float sizeX, float sizeY)
        {
            this = CreatePerspectiveVertical(scale, sizeX, sizeY) * this;
        }

        /// <summary>
        /// Appends the specified horizontal perspective transform to the current transform.
        /// </summary>
        public void PerspectiveHorizontal(float scale, float sizeX, float sizeY)
        {
            this *= CreatePerspectiveHorizontal(scale, sizeX, sizeY);
        }

        /// <summary>
        /// Prepends the specified horizontal perspective transform to the current transform.
        /// </summary>
        public void PerspectiveHorizontalPrepend(float scale, float sizeX, float sizeY)
        {
            this = CreatePerspectiveHorizontal(scale, sizeX, sizeY) * this;
        }

        /// <summary>
        /// Appends the specified perspective transform to the current transform.
        /// </summary>
        public void Perspective(float vertical, float horizontal, float rotation, float shear, float aspect, float scale, float x, float y, float width, float height)
        {
            this *= CreatePerspective(vertical, horizontal, rotation, shear, aspect, scale, x, y, width, height);
        }

        /// <summary>
        /// Prepends the specified perspective transform to the current transform.
        /// </summary>
        public void PerspectivePrepend(float vertical, float horizontal, float rotation, float shear, float aspect, float scale, float x, float y, float width, float height)
        {
            this = CreatePerspective(vertical, horizontal, rotation, shear, aspect, scale, x, y, width, height) * this;
        }

        private static void Multiply(ref float3x3 trans1, float3x3 trans2)
        {
            MatrixTypes type1 = trans1._type;
            MatrixTypes type2 = trans2._type;

            // Is trans2 the identity? If so, done
            if (type2 == MatrixTypes.None)
            {
                return;
            }

            // Is this the identity? If so, just return other
            if (type1 == MatrixTypes.None)
            {
                // Copying trans2 also copies its type flags, so no reclassification is needed.
                trans1 = trans2;
                return;
            }

            // trans2 is a pure translation? Just add the offsets and return
            if (type2 == MatrixTypes.Translate)
            {
                // Appending a translation to an affine trans1 only adds to the offset row. The
                // setters keep the Translate flag in step.
                trans1.OffsetX += trans2.OffsetX;
                trans1.OffsetY += trans2.OffsetY;
                return;
            }

            // Full product [x y 1] * trans1 * trans2. The nine-value constructor reclassifies the
            // result.
            trans1 = new float3x3(trans1._m11 * trans2._m11 + trans1._m12 * trans2._m21 + trans1._m13 * trans2._offsetX,
                                  trans1._m11 * trans2._m12 + trans1._m12 * trans2._m22 + trans1._m13 * trans2._offsetY,
                                  trans1._m11 * trans2._m13 + trans1._m12 * trans2._m23 + trans1._m13 * trans2._m33,
                                  trans1._m21 * trans2._m11 + trans1._m22 * trans2._m21 + trans1._m23 * trans2._offsetX,
                                  trans1._m21 * trans2._m12 + trans1._m22 * trans2._m22 + trans1._m23 * trans2._offsetY,
                                  trans1._m21 * trans2._m13 + trans1._m22 * trans2._m23 + trans1._m23 * trans2._m33,
                                  trans1._offsetX * trans2._m11 + trans1._offsetY * trans2._m21 + trans1._m33 * trans2._offsetX,
                                  trans1._offsetX * trans2._m12 + trans1._offsetY * trans2._m22 + trans1._m33 * trans2._offsetY,
                                  trans1._offsetX * trans2._m13 + trans1._offsetY * trans2._m23 + trans1._m33 * trans2._m33);
        }

        /// <summary>
        /// Identity - A read-only identity matrix
        /// </summary>
        public static float3x3 Identity => s_identity;

        private static float3x3 Init()
        {
            float3x3 mat = new float3x3();
            mat.Init(1, 0, 0, 1, 0, 0, MatrixTypes.None);

            return mat;
        }

        public static float3x3 CreateScaling(float scaleX, float scaleY)
        {
            float3x3 mat = new float3x3();

            mat.Init(scaleX, 0, 0, scaleY, 0, 0, MatrixTypes.Scaling);

            return mat;
        }

        /// <summary>
        /// Creates a scale matrix.
        /// </summary>
        /// <param name="scaleX">Scale factor in the x dimension.</param>
        /// <param name="scaleY">Scale factor in the y dimension.</param>
        /// <param name="centerX">Center point for the scaling operation (x-coordinate).</param>
        /// <param name="centerY">Center point for the scaling operation (y-coordinate).</param>
        /// <returns>
        ///Matrix object representing the scale.
        /// </returns>
        public static float3x3 CreateScaling(float scaleX, float scaleY, float centerX, float centerY)
        {
            float3x3 mat = new float3x3();

            // The offset c - s * c keeps the center fixed. Scaling by 2 about (10, 10) gives
            // offset -10, and 10 * 2 - 10 = 10. The Translate flag is set even when the offset
            // comes out zero, and the fast paths handle that the same way.
            mat.Init(scaleX, 0, 0, scaleY, centerX - scaleX * centerX, centerY - scaleY * centerY, MatrixTypes.Scaling | MatrixTypes.Translate);

            return mat;
        }

        /// <summary>
        /// Creates a rotation matrix, using radians.
        /// </summary>
        /// <param name="angle">Size of the rotation, in radians.</param>
        /// <returns>Matrix object representing the rotation.</returns>
        public static float3x3 CreateRotationRadians(float angle)
        {
            return CreateRotationRadians(angle, 0, 0);
        }


        public static float3x3 CreateRotationRadians(float angle, float centerX, float centerY)
        {
            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);
            // dx and dy keep the center fixed. For 90 degrees about (10, 0): sin is 1, cos about
            // 0, dx 10 and dy -10. So (10, 0) stays put and (20, 0) goes to (10, 10).
            float dx = (float)(centerX * (1.0 - cos) + centerY * sin);
            float dy = (float)(centerY * (1.0 - cos) - centerX * sin);

            float3x3 mat = new float3x3();

            mat.Init(cos, sin, -sin, cos, dx, dy, MatrixTypes.Unknown);

            return mat;
        }


        /// <summary>
        /// Creates a skew matrix, using radians.
        /// </summary>
        /// <param name="skewX">Skew factor in the x dimension.</param>
        /// <param name="skewY">Skew factor in the y dimension.</param>
        public static float3x3 CreateSkewRadians(float skewX, float skewY)
        {
            float3x3 mat = new float3x3();

            // m12 takes tan(skewY) and m21 takes tan(skewX), giving x' = x + y tan(skewX) and y' =
            // x tan(skewY) + y.
            mat.Init(1, (float)Math.Tan(skewY), (float)Math.Tan(skewX), 1, 0, 0, MatrixTypes.Unknown);

            return mat;
        }


        // A std m.SkewAt is just a Skew with a Translate sandwiched between. 
        // To optimize the sizeable cost of calling Skew, Translate, Translate we can simply inline the Translates.
        public static float3x3 CreateSkewRadians(float skewX, float skewY, float centerX, float centerY)
        {
            float3x3 mat = new float3x3();

            mat.Init(1, (float)Math.Tan(skewY), (float)Math.Tan(skewX), 1, 0, 0, MatrixTypes.Unknown);
            // Prepending T(-center) and then appending T(center) gives T(-c) * skew * T(c): points
            // move to the origin, are skewed, and move back. mat is Unknown, so the prepend takes
            // the full product in Multiply.
            mat.TranslatePrepend(-centerX, -centerY);
            mat.Translate(centerX, centerY);

            return mat;
        }


        /// <summary>
        /// Creates a translation matrix.
        /// </summary>
        /// <param name="offsetX">Translation factor in the x dimension.</param>
        /// <param name="offsetY">Translation factor in the y dimension.</param>
        /// <returns>Matrix object representing the translation.</returns>
        public static float3x3 CreateTranslation(float offsetX, float offsetY)
        {
            float3x3 mat = new float3x3();

            mat.Init(1, 0, 0, 1, offsetX, offsetY, MatrixTypes.Translate);

            return mat;
        }

        /// <summary>
        /// Creates a vertical perspective transform matrix.
        /// </summary>
        /// <param name="scale">Scale factor for this transformation.</param>
        /// <param name="sizeX">The horizontal size of the transformation.</param>
        /// <param name="sizeY">The vertical size of the transformation.</param>
        /// <returns>Matrix object representing the transformation.</returns>
        public static float3x3 CreatePerspectiveVertical(float scale, float sizeX, float sizeY)
        {
            // For scale 3 on a 100 by 100 area, the top edge maps to x -25..125 and the bottom
            // edge to x 25..75. y still spans 0..100 and the center line stays at x 50.
            float3x3 perspective = new float3x3();

            // The arguments follow the ten-value Init order m11, m12, m13, m21, m22, m23, offsetX,
            // offsetY, m33; the line breaks do not follow matrix rows. A scale of 1 yields
            // identity values. sizeY must be nonzero and scale must not be -1, or the float
            // divisions give infinity or NaN.
            perspective.Init((float)(2.0 * scale / (scale + 1.0)), 0,
                             0, (float)(0.5 * ((scale - 1.0) * sizeX)) / sizeY,
                             scale, (scale - 1) / sizeY,
                             (float)(-0.5 * ((scale - 1.0) * sizeX) / (scale + 1.0)), 0,
                             1, MatrixTypes.Unknown);

            return perspective;
        }

        /// <summary>
        /// Creates a horizontal perspective transform matrix.
        /// </summary>
        /// <param name="exppa_h">Scale factor for this transformation.</param>
        /// <param name="sizeX">The horizontal size of the transformation.</param>
        /// <param name="sizeY">The vertical size of the transformation.</param>
        /// <returns>Matrix object representing the transformation.</returns>
        public static float3x3 CreatePerspectiveHorizontal(float exppa_h, float sizeX, float sizeY)
        {
            float3x3 temp = new float3x3();

            // temp holds the horizontal terms in transposed positions. After the transpose,
            // (exppa_h - 1) / sizeX sits in M13, where w grows with x. For 3 on 100 by 100, the
            // left edge maps to y -25..125 and the right edge to y 25..75.
            temp.Init(exppa_h, 0,
                      0, (float)(0.5 * ((exppa_h - 1.0) * sizeY)) / sizeX,
                      (float)(2.0 * exppa_h / (exppa_h + 1.0)), (float)(-0.5 * ((exppa_h - 1.0) * sizeY) / (exppa_h + 1.0)),
                      (exppa_h - 1) / sizeX, 0, 1, MatrixTypes.Unknown);

            return Transpose(temp);
        }

        /// <summary>
        /// Creates a perspective transform matrix.
        /// </summary>
        /// <param name="vertical">Vertical perspective factor for this transformation.</param>
        /// <param name="horizontal">Horizontal perspective factor for this transformation.</param>
        /// <param name="rotation">Rotation factor for this transformation.</param>
        /// <param name="shear">Shear factor for this transformation.</param>
        /// <param name="aspect">Aspect factor for this transformation.</param>
        /// <param name="scale">Scale factor for this transformation.</param>
        /// <param name="x">Single unit x-translation for this transformation.</param>
        /// <param name="y">Single unit y-translation for this transformation.</param>
        /// <param name="width">Width of the rectangle to which the matrix will be applied.</param>
        /// <param name="height">Height of the rectangle to which the matrix will be applied.</param>
        /// <returns>Matrix object representing the transformation.</returns>
        public static float3x3 CreatePerspective(float vertical, float horizontal, float rotation, float shear, float aspect, float scale, float x, float y, float width, float height)
        {
            // Starts as a default identity, and each step is appended. Points therefore pass
            // through rotation, vertical, horizontal, shear, scale and translation in that order.
            // Every step except the last is centered on (width / 2, height / 2). Angles are in
            // degrees because RotateAt and SkewAt convert them.
            float3x3 perspective = new float3x3();

            if (!IsZero(rotation))
            {
                perspective.RotateAt(rotation, width * 0.5f, height * 0.5f);
            }

            // A factor within the IsZero threshold of 1 is skipped, because 1 gives identity
            // values for this step.
            if (!IsZero(vertical - 1))
            {
                perspective.PerspectiveVertical(vertical, width, height);
            }

            if (!IsZero(horizontal - 1))
            {
                perspective.PerspectiveHorizontal(horizontal, width, height);
            }

            if (!IsZero(shear))
            {
                perspective.SkewAt(shear, shear, width * 0.5f, height * 0.5f);
            }

            if (!IsZero(aspect - 1) || !IsZero(scale - 1))
            {
                // x scales by scale * aspect and y by scale / aspect, so scale 2 with aspect 2
                // gives 4 and 1. An aspect of 0 makes the y factor infinite.
                perspective.ScaleAt(scale * aspect, scale / aspect, width * 0.5f, height * 0.5f);
            }

            if (!IsZero(x) || !IsZero(y))
            {
                perspective.Translate(x, y);
            }

            return perspective;
        }

        public static float3x3 Transpose(float3x3 source)
        {
            // Built with property setters on a default struct. The M11 setter leaves None through
            // Init, so the later writes are kept. The M12 setter always forces Unknown, so the
            // result is always Unknown.
            return new float3x3()
            {
                M11 = source.M11,
                M12 = source.M21,
                M13 = source.OffsetX,
                M21 = source.M12,
                M22 = source.M22,
                M23 = source.OffsetY,
                OffsetX = source.M13,
                OffsetY = source.M23,
                M33 = source.M33
            };
        }


        public float2 TransformPoint(float2 point)
        {
            float2 p = point;
            TransformPoint(ref p.x, ref p.y);
            return p;
        }

        public System.Windows.Point Transform(System.Windows.Point point)
        {
            // Coordinates are narrowed to float, so large values lose precision: 16777217 becomes
            // 16777216.
            float x = (float)point.X;
            float y = (float)point.Y;
            TransformPoint(ref x, ref y);
            return new System.Windows.Point(x, y);
        }

        public System.Windows.Rect Transform(System.Windows.Rect rect)
        {
            System.Windows.Rect result = rect;
            TransformRect(ref result);
            return result;
        }

        public void TransformPoints(float2[] points)
        {
            // A null array is ignored, and an empty one does nothing.
            if (points == null)
            {
                return;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                TransformPoint(ref points[i].x, ref points[i].y);
            }
        }

        public void Transform(System.Windows.Point[] points)
        {
            if (points == null)
            {
                return;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                float x = (float)points[i].X;
                float y = (float)points[i].Y;
                TransformPoint(ref x, ref y);
                points[i] = new System.Windows.Point(x, y);
            }
        }

        public float2 TransformVector(float2 point)
        {
            float2 p = point;
            TransformVector(ref p.x, ref p.y);
            return p;
        }

        public System.Windows.Vector Transform(System.Windows.Vector vector)
        {
            float x = (float)vector.X;
            float y = (float)vector.Y;
            TransformVector(ref x, ref y);
            return new System.Windows.Vector(x, y);
        }

        public void TransformVectors(float2[] points)
        {
            if (points == null)
            {
                return;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                TransformVector(ref points[i].x, ref points[i].y);
            }
        }


        public void TransformPoint(ref float x, ref float y)
        {
            // Dispatch on the cached type. None, Translate and Scaling read only the diagonal and
            // the offsets, and everything else takes the full product. Every writer must keep
            // _type in step with the fields for these shortcuts to hold.
            switch (_type)
            {
                // Identity matrix?  If so, do nothing
                case MatrixTypes.None:
                    break;

                case MatrixTypes.Translate:
                    x = x + OffsetX;
                    y = y + OffsetY;
                    break;

                case MatrixTypes.Scaling:
                    x = x * M11;
                    y = y * M22;
                    break;

                case MatrixTypes.Scaling | MatrixTypes.Translate:
                    x = x * M11;
                    x = x + OffsetX;
                    y = y * M22;
                    y = y + OffsetY;
                    break;

                default:
                    {
                        // x and y are copied first, because x is overwritten before y is computed
                        // from the original x.
                        float xn = x;
                        float yn = y;
                        x = (float)(xn * _m11 + yn * _m21) + _offsetX;
                        y = (float)(xn * _m12 + yn * _m22) + _offsetY;

                        // Apply perspective factors if not an affine transform
                        if (!IsAffine)
                        {
                            // w comes from the perspective column. When it is zero, the float
                            // division gives infinity or NaN rather than throwing.
                            float w = (float)(xn * _m13 + yn * _m23) + _m33;
                            x = x / w;
                            y = y / w;
                        }
                        break;
                    }
            }
        }

        public void TransformPoint(ref float x, ref float y, ref float z)
        {
            // Identity matrix?  If so, do nothing
            if (_type == MatrixTypes.None)
            {
                return;
            }

            float xn = x;
            float yn = y;
            float zn = z;
            // No division by z: the caller gets the homogeneous result, with w left in z.
            x = (float)(xn * _m11 + yn * _m21 + zn * _offsetX);
            y = (float)(xn * _m12 + yn * _m22 + zn * _offsetY);
            z = (float)(xn * _m13 + yn * _m23 + zn * _m33);
        }


        internal void TransformPoint(ref float3 point)
        {
            // Identity matrix?  If so, do nothing
            if (_type == MatrixTypes.None)
            {
                return;
            }

            float xn = point.X;
            float yn = point.Y;
            float zn = point.Z;
            point.X = (float)(xn * _m11 + yn * _m21 + zn * _offsetX);
            point.Y = (float)(xn * _m12 + yn * _m22 + zn * _offsetY);
            point.Z = (float)(xn * _m13 + yn * _m23 + zn * _m33);
        }


        /// <summary>
        /// Vectors ignore the offsets and the perspective column, so a pure translation leaves them
        /// unchanged.
        /// </summary>
        internal void TransformVector(ref float x, ref float y)
        {
            switch (_type)
            {
                // Identity or pure translation?  If so, do nothing
                case MatrixTypes.None:
                case MatrixTypes.Translate:
                    break;

                case MatrixTypes.Scaling:
                case MatrixTypes.Scaling | MatrixTypes.Translate:
                    x = x * M11;
                    y = y * M22;
                    break;

                default:
                    {
                        float xn = x;
                        float yn = y;
                        x = (float)(xn * _m11 + yn * _m21);
                        y = (float)(xn * _m12 + yn * _m22);
                        break;
                    }
            }
        }

        internal void TransformVector(ref float2 point)
        {
            // Identity matrix?  If so, do nothing
            if (_type == MatrixTypes.None)
            {
                return;
            }

            float xn = point.X;
            float yn = point.Y;
            point.X = (float)(xn * _m11 + yn * _m21);
            point.Y = (float)(xn * _m12 + yn * _m22);
        }

        private void Init(float m11, float m12, float m21, float m22, float offsetX, float offsetY, MatrixTypes type)
        {
            _m11 = m11; _m12 = m12; _m13 = 0;
            _m21 = m21; _m22 = m22; _m23 = 0;
            _offsetX = offsetX; _offsetY = offsetY; _m33 = 1;
            _type = type;
        }

        private void Init(float m11, float m12, float m13, float m21, float m22, float m23, float offsetX, float offsetY, float m33, MatrixTypes type)
        {
            _m11 = m11; _m12 = m12; _m13 = m13;
            _m21 = m21; _m22 = m22; _m23 = m23;
            _offsetX = offsetX; _offsetY = offsetY; _m33 = m33;
            _type = type;
        }

        public float M11
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                // A default float3x3 has every field zero and _type None, so each getter returns
                // the identity value while _type is None. new float3x3() therefore reads as the
                // identity, not as a zero matrix.
                return _type != MatrixTypes.None ? _m11 : 1;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                // The raw fields of a None matrix may all be zero, so the setter writes a full
                // identity through Init before storing the value. Changing only the type would
                // leave zeros on the diagonal. Scaling is exact here because only the diagonal
                // differs from the identity.
                if (_type == MatrixTypes.None)
                {
                    Init(value, 0, 0, 1, 0, 0, MatrixTypes.Scaling);
                }
                else
                {
                    _m11 = value;
                    if (_type != MatrixTypes.Unknown)
                    {
                        _type |= MatrixTypes.Scaling;
                    }
                }
            }
        }


        public float M12
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m12 : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    // M12 leaves the diagonal form, so the result is Unknown in both branches.
                    Init(1, value, 0, 1, 0, 0, MatrixTypes.Unknown);
                }
                else
                {
                    _m12 = value;
                    _type = MatrixTypes.Unknown;
                }
            }
        }


        public float M13
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m13 : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    // Any perspective entry forces Unknown, which sends transforms through the
                    // division by w.
                    Init(1, 0, value, 0, 1, 0, 0, 0, 1, MatrixTypes.Unknown);
                }
                else
                {
                    _m13 = value;
                    _type = MatrixTypes.Unknown;
                }
            }
        }

        public float M21
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m21 : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, value, 1, 0, 0, MatrixTypes.Unknown);
                }
                else
                {
                    _m21 = value;
                    _type = MatrixTypes.Unknown;
                }
            }
        }


        public float M22
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m22 : 1;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, 0, value, 0, 0, MatrixTypes.Scaling);
                }
                else
                {
                    _m22 = value;
                    // Unknown must stay on its own. TransformRect runs the Scaling and Translate
                    // branches whenever those bits are set, and they would then run on top of its
                    // corner pass for general matrices.
                    if (_type != MatrixTypes.Unknown)
                    {
                        _type |= MatrixTypes.Scaling;
                    }
                }
            }
        }

        public float M23
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m23 : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, 0, 0, 1, value, 0, 0, 1, MatrixTypes.Unknown);
                }
                else
                {
                    _m23 = value;
                    _type = MatrixTypes.Unknown;
                }
            }
        }


        public float OffsetX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _offsetX : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, 0, 1, value, 0, MatrixTypes.Translate);
                }
                else
                {
                    _offsetX = value;
                    // Same rule as for M22: a matrix that is already Unknown keeps that flag
                    // alone.
                    if (_type != MatrixTypes.Unknown)
                    {
                        _type |= MatrixTypes.Translate;
                    }
                }
            }
        }

        public float OffsetY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _offsetY : 0;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, 0, 1, 0, value, MatrixTypes.Translate);
                }
                else
                {
                    _offsetY = value;
                    if (_type != MatrixTypes.Unknown)
                    {
                        _type |= MatrixTypes.Translate;
                    }
                }
            }
        }


        public float M33
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _type != MatrixTypes.None ? _m33 : 1;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                if (_type == MatrixTypes.None)
                {
                    Init(1, 0, 0, 0, 1, 0, 0, 0, value, MatrixTypes.Unknown);
                }
                else
                {
                    _m33 = value;
                    _type = MatrixTypes.Unknown;
                }
            }
        }

        #endregion


        #region operator overloads

        private bool NotDefault { get => _type != MatrixTypes.None; }

        /// <summary>
        /// operator ==
        /// </summary>
        public static bool operator ==(float3x3 matrix1, float3x3 matrix2)
        {
            if (matrix1.NotDefault && matrix2.NotDefault)
            {
                // Float == makes a matrix that holds NaN unequal to itself, unlike Equals.
                return (matrix1.M11 == matrix2.M11 &&
                        matrix1.M12 == matrix2.M12 &&
                        matrix1.M13 == matrix2.M13 &&
                        matrix1.M21 == matrix2.M21 &&
                        matrix1.M22 == matrix2.M22 &&
                        matrix1.M23 == matrix2.M23 &&
                        matrix1.OffsetX == matrix2.OffsetX &&
                        matrix1.OffsetY == matrix2.OffsetY &&
                        matrix1.M33 == matrix2.M33);
            }

            // If either side is None, equality reduces to both being the identity, judged by value
            // on the other side. IsIdentity caches only on these parameter copies.
            return matrix1.IsIdentity == matrix2.IsIdentity;
        }


        /// <summary>
        /// operator !=
        /// </summary>
        public static bool operator !=(float3x3 matrix1, float3x3 matrix2)
        {
            return !(matrix1 == matrix2);
        }


        /// <summary>
        /// Equals - compares this Matrix with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// Furthermore, using equals to compare a double which is not NaN to Double.NaN will
        /// be very expensive in the current implementation 
        /// </summary>
        public static bool Equals(float3x3 matrix1, float3x3 matrix2)
        {
            // Going through the getters makes a default matrix, whose fields are all zero with
            // type None, equal to one that stores identity values.
            if (matrix1.M11.Equals(matrix2.M11) &&
                matrix1.M12.Equals(matrix2.M12) &&
                matrix1.M13.Equals(matrix2.M13) &&
                matrix1.M21.Equals(matrix2.M21) &&
                matrix1.M22.Equals(matrix2.M22) &&
                matrix1.M23.Equals(matrix2.M23) &&
                matrix1.OffsetX.Equals(matrix2.OffsetX) &&
                matrix1.OffsetY.Equals(matrix2.OffsetY) &&
                matrix1.M33.Equals(matrix2.M33))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Equals - compares this Matrix with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// Furthermore, using equals to compare a double which is not NaN to Double.NaN will
        /// be very expensive in the current implementation 
        /// </summary>
        public override bool Equals(object o)
        {
            if ((o == null) || !(o is float3x3))
            {
                return false;
            }

            return Equals(this, (float3x3)o);
        }


        /// <summary>
        /// Equals - compares this Matrix with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// Furthermore, using equals to compare a double which is not NaN to Double.NaN will
        /// be very expensive in the current implementation 
        /// </summary>
        public bool Equals(float3x3 value)
        {
            return Equals(this, value);
        }


        /// <summary>
        /// Returns the HashCode for this Matrix
        /// </summary>
        public override int GetHashCode()
        {
            // Perform field-by-field XOR of HashCodes
            return M11.GetHashCode() ^
                M12.GetHashCode() ^
                M13.GetHashCode() ^
                M21.GetHashCode() ^
                M22.GetHashCode() ^
                M23.GetHashCode() ^
                OffsetX.GetHashCode() ^
                OffsetY.GetHashCode(
                ) ^ M33.GetHashCode();
        }


        /// <summary>
        /// Parse - returns an instance converted from the provided string using
        /// the invariant culture
        /// <param name="source"> string with Matrix data </param>
        /// </summary>
        public static float3x3 Parse(string source)
        {
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;

            TokenizerHelper helper = new TokenizerHelper(source, cultureInfo);
            // Reads nine values in the nine-value constructor's order, row by row: m11 m12 m13 m21
            // m22 m23 offsetX offsetY m33. They are parsed with the invariant culture, so '.' is
            // the decimal separator.
            float3x3 matrix = new float3x3(Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo));

            helper.LastTokenRequired();
            return matrix;
        }

        #endregion


        #region public properties

        /// <summary>
        /// IsAffine - check to see if all of the float3x3s have no perspective component
        /// </summary>
        public bool IsAffine
        {
            get
            {
                if (_type == MatrixTypes.None)
                {
                    return true;
                }
                else
                {
                    // A None matrix is affine even though its raw _m33 may be 0, which is why the
                    // type check comes first.
                    return (_m13 == 0 &&
                            _m23 == 0 &&
                            _m33 == 1);
                }
            }
        }


        /// <summary>
        /// Determinant - returns the determinant of the Matrix
        /// </summary>
        public float Determinant
        {
            get
            {
                // The None check comes first because a default matrix has raw fields of zero,
                // which would give 0.
                if (_type == MatrixTypes.None)
                {
                    return 1;
                }
                else if (IsAffine)
                {
                    return affineDeterminant;
                }
                else
                {
                    return (float)(_offsetX * (_m12 * _m23 - _m22 * _m13) +
                        _m21 * (_offsetY * _m13 - _m12 * _m33) +
                        _m11 * (_m22 * _m33 - _offsetY * _m23));
                }
            }
        }

        internal float affineDeterminant
        {
            get
            {
                switch (_type)
                {
                    case MatrixTypes.None:
                    case MatrixTypes.Translate:
                        return 1;

                    case MatrixTypes.Scaling:
                    case MatrixTypes.Scaling | MatrixTypes.Translate:
                        // Scaling types have zero off-diagonal terms, so the product of the
                        // diagonal is the determinant.
                        return _m11 * _m22;

                    default:
                        return (float)(_m11 * _m22 - _m12 * _m21);
                }
            }
        }

        /// <summary>
        /// Invert - invert this float3x3
        /// An Exception is thrown if this float3x3 is not invertible
        /// </summary>
        public void Invert()
        {
            // InvertCore returns false only before writing any field, so a failed Invert leaves
            // the matrix as it was.
            if (!InvertCore())
            {
                throw new InvalidOperationException("Matrix Not Invertible");
            }
        }

        // returns true iff inversion is successful
        internal bool InvertCore()
        {
            if (_type == MatrixTypes.None)
            {
                // A default matrix has zero raw fields, so it must return before a determinant is
                // formed.
                return true;
            }

            if (IsAffine)
            {
                return InvertAffine();
            }
            else
            {
                float det = (float)(_offsetX * (_m12 * _m23 - _m22 * _m13) +
                                    _m21 * (_offsetY * _m13 - _m12 * _m33) +
                                    _m11 * (_m22 * _m33 - _offsetY * _m23));

                if (IsZero(det))
                {
                    return false;
                }

                // Every cofactor goes into a local before any field is written, because each one
                // reads the original fields. Writing in place would mix old and new values. Each
                // im value is an entry of the adjugate, which is then scaled by 1 / det.
                float im11 = (_m22 * _m33 - _m23 * _offsetY);
                float im12 = (_m13 * _offsetY - _m12 * _m33);
                float im13 = (_m12 * _m23 - _m13 * _m22);

                float im21 = (_m23 * _offsetX - _m21 * _m33);
                float im22 = (_m11 * _m33 - _m13 * _offsetX);
                float im23 = (_m13 * _m21 - _m11 * _m23);

                float im31 = (_m21 * _offsetY - _m22 * _offsetX);
                float im32 = (_m12 * _offsetX - _m11 * _offsetY);
                float im33 = (_m11 * _m22 - _m12 * _m21);

                float inv = 1f / det;
                _m11 = im11 * inv;
                _m12 = im12 * inv;
                _m13 = im13 * inv;

                _m21 = im21 * inv;
                _m22 = im22 * inv;
                _m23 = im23 * inv;

                _offsetX = im31 * inv;
                _offsetY = im32 * inv;
                _m33 = im33 * inv;
            }

            return true;
        }

        /// <summary>
        /// InvertAffine - invert this float3x3 assuming it has no perspective component
        /// </summary>
        internal bool InvertAffine()
        {
            switch (_type)
            {
                case MatrixTypes.None:
                    return true;

                case MatrixTypes.Translate:
                    {
                        _offsetX = -_offsetX;
                        _offsetY = -_offsetY;
                        break;
                    }

                case MatrixTypes.Scaling:
                    {
                        if (_m11 == 0 || _m22 == 0)
                        {
                            return false;
                        }
                        _m11 = 1.0f / _m11;
                        _m22 = 1.0f / _m22;
                        break;
                    }

                case MatrixTypes.Scaling | MatrixTypes.Translate:
                    {
                        if (_m11 == 0 || _m22 == 0)
                        {
                            return false;
                        }
                        _m11 = 1.0f / _m11;
                        _m22 = 1.0f / _m22;
                        // _m11 and _m22 are already inverted at this point, so the offsets use the
                        // new values. x' = 2x + 10 inverts to m11 0.5 and offset -10 * 0.5 = -5.
                        _offsetX = -_offsetX * _m11;
                        _offsetY = -_offsetY * _m22;
                        break;
                    }

                default:
                    {
                        float det = Determinant;
                        if (IsZero(det))
                        {
                            return false;
                        }

                        float invdet = 1f / det;
                        // The arguments read the old fields and are all evaluated before Init
                        // overwrites them. Example: x' = x + y + 5, y' = y (m21 1, offsetX 5, det
                        // 1) inverts to m21 -1 and offsetX -5, which gives x = x' - y' - 5.
                        Init((float)(_m22 * invdet),
                             (float)(-_m12 * invdet),
                             (float)(-_m21 * invdet),
                             (float)(_m11 * invdet),
                             (float)((_m21 * _offsetY - _m22 * _offsetX) * invdet),
                             (float)((_offsetX * _m12 - _m11 * _offsetY) * invdet),
                             MatrixTypes.Unknown);

                        break;
                    }
            }

            return true;
        }


        /// <summary>
        /// HasInverse - returns true iff the float3x3 is invertible
        /// </summary>
        public bool HasInverse
        {
            get
            {
                // Uses the same absolute threshold as InvertCore.
                return !IsZero(Determinant);
            }
        }

        #endregion


        #region ToString

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }


        private static bool IsZero(float a)
        {
            // The threshold is absolute, not relative to the entries. A uniform scale of 0.001 has
            // determinant 1e-6 and counts as zero, while a scale of 0.002 (determinant 4e-6) does
            // not.
            return Math.Abs(a) < 1.19209289550781e-06;
        }

        #endregion

        /// <summary>
        /// Converts the "this" float3x3 to an array type.
        /// </summary>
        /// <returns>Array type</returns>
        public float[] ToArray(bool transpose = false)
        {
            if (transpose)
            {
                // The getters are used so that a default matrix exports identity values rather
                // than zeros. transpose gives column order, starting with M11, M21, OffsetX.
                return new float[] { M11, M21, OffsetX, M12, M22, OffsetY, M13, M23, M33 };
            }
            else
            {
                return new float[] { M11, M12, M13, M21, M22, M23, OffsetX, OffsetY, M33 };
            }
        }

        /// <summary>
        /// Converts the "this" float3x3 to an array type.
        /// </summary>
        /// <returns>Array type</returns>
        public double[] ToDoubleArray(bool transpose = false)
        {
            if (transpose)
            {
                // Values are widened from float, so 0.1f comes out as 0.100000001490116.
                return new double[] { M11, M21, OffsetX, M12, M22, OffsetY, M13, M23, M33 };
            }
            else
            {
                return new double[] { M11, M12, M13, M21, M22, M23, OffsetX, OffsetY, M33 };
            }
        }

        /// <summary>
        /// Converts the "this" float3x3 to a 2D array type.
        /// </summary>
        /// <returns>Array type</returns>
        public float[,] ToArray2D(bool transpose = false)
        {
            if (transpose)
            {
                return new float[,]
                {
                    { M11, M21, OffsetX },
                    { M12, M22, OffsetY },
                    { M13, M23, M33 }
                };
            }
            else
            {
                return new float[,]
                {
                    { M11, M12, M13     },
                    { M21, M22, M23     },
                    { OffsetX, OffsetY, M33 }
                };
            }
        }

        /// <summary>
        /// Converts the "this" float3x3 to a 2D array type.
        /// </summary>
        /// <returns>Array type</returns>
        public double[,] ToDoubleArray2D(bool transpose = false)
        {
            if (transpose)
            {
                return new double[,]
                {
                    { M11, M21, OffsetX },
                    { M12, M22, OffsetY },
                    { M13, M23, M33 }
                };
            }
            else
            {
                return new double[,]
                {
                    { M11, M12, M13     },
                    { M21, M22, M23     },
                    { OffsetX, OffsetY, M33 }
                };
            }
        }

        /// <summary>
        /// Applies the correct float3x3 transformation to the Rect.
        /// Protects against the Rect.Empty scenario.
        /// </summary>
        public void TransformRect(ref System.Windows.Rect rect)
        {
            // Setting X or Width on Rect.Empty throws in WPF, so an empty rect is returned
            // untouched.
            if (rect.IsEmpty || _type == MatrixTypes.None)
            {
                return;
            }

            if ((_type & MatrixTypes.Scaling) != 0)
            {
                rect.X *= M11;
                rect.Y *= M22;

                double w = rect.Width * M11;
                double h = rect.Height * M22;

                // A negative scale flips the rect, and moving X by w keeps Width non-negative. X
                // 10, Width 5 scaled by -2 gives X -30, Width 10, which covers the image of
                // 10..15.
                if (w < 0)
                {
                    rect.X += w;
                    rect.Width = -w;
                }
                else
                {
                    rect.Width = w;
                }

                if (h < 0)
                {
                    rect.Y += h;
                    rect.Height = -h;
                }
                else
                {
                    rect.Height = h;
                }
            }

            // Translation follows scaling, matching x * M11 + OffsetX in TransformPoint.
            if ((_type & MatrixTypes.Translate) != 0)
            {
                rect.X += OffsetX;
                rect.Y += OffsetY;
            }

            // Only this branch runs for Unknown matrices. It takes the bounding box of the four
            // transformed corners, which is larger than the shape itself under rotation.
            if (_type == MatrixTypes.Unknown)
            {
                System.Windows.Point point = Transform(rect.TopLeft);
                System.Windows.Point point2 = Transform(rect.TopRight);
                System.Windows.Point point3 = Transform(rect.BottomRight);
                System.Windows.Point point4 = Transform(rect.BottomLeft);
                rect.X = Math.Min(Math.Min(point.X, point2.X), Math.Min(point3.X, point4.X));
                rect.Y = Math.Min(Math.Min(point.Y, point2.Y), Math.Min(point3.Y, point4.Y));
                rect.Width = Math.Max(0, Math.Max(Math.Max(point.X, point2.X), Math.Max(point3.X, point4.X)) - rect.X);
                rect.Height = Math.Max(0, Math.Max(Math.Max(point.Y, point2.Y), Math.Max(point3.Y, point4.Y)) - rect.Y);
            }
        }

        #region data

        [Flags]
        internal enum MatrixTypes
        {
            None = 0,
            Translate = 1,
            Scaling = 2,
            Unknown = 4
        }

        internal float _m11;
        internal float _m12;
        internal float _m13;

        internal float _m21;
        internal float _m22;
        internal float _m23;

        internal float _offsetX;
        internal float _offsetY;
        internal float _m33;
        internal MatrixTypes _type;
        #endregion
    }
}
