/*
 * Combines nine dependency properties (center, scale, skew, rotation and translation) into one
 * affine Matrix that is built lazily and cached. Every property shares one change callback, which
 * only marks the cache stale; the Value getter rebuilds the matrix on its next read. Inverse,
 * TransformBounds, TryTransform and Transform all go through Value, so they pick up property
 * changes without further calls. The typed Clone methods rely on Freezable cloning, which builds
 * the copy through CreateInstanceCore.
 */
using System.Windows;

namespace System.Windows.Media
{
	public class CompositeTransform : GeneralTransform
	{
		/// <summary>
		/// Cached result of Value, meaningful only while m_matrixValid is true.
		/// </summary>
		Matrix m_matrix = Matrix.Identity;
		/// <summary>
		/// Starts false, so the first read of Value builds the matrix; OnPropertyChanged clears it
		/// again after any property change.
		/// </summary>
		bool m_matrixValid;
		
		public CompositeTransform()
		{

		}
	
		//--------------------------------------------------------------------------

		// Registers the dependency property - CenterX
		public static readonly DependencyProperty CenterXProperty = 
			DependencyProperty.Register("CenterX", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - CenterY
		public static readonly DependencyProperty CenterYProperty = 
			DependencyProperty.Register("CenterY", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - ScaleX
		public static readonly DependencyProperty ScaleXProperty = 
			DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(1.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - ScaleY
		public static readonly DependencyProperty ScaleYProperty = 
			DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(1.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - TranslateX
		public static readonly DependencyProperty TranslateXProperty = 
			DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - TranslateY
		public static readonly DependencyProperty TranslateYProperty = 
			DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - SkewX
		public static readonly DependencyProperty SkewXProperty = 
			DependencyProperty.Register("SkewX", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - SkewY
		public static readonly DependencyProperty SkewYProperty = 
			DependencyProperty.Register("SkewY", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		// Registers the dependency property - Rotation
		public static readonly DependencyProperty RotationProperty = 
			DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), 
			new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
		
		/// <summary>
		/// Shared by all nine registrations; forwards to the instance method so the cached matrix
		/// gets invalidated.
		/// </summary>
		static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CompositeTransform)d).OnPropertyChanged(e.Property);
		}
		
		//--------------------------------------------------------------------------
		
		// Acces the value of the DependencyProperty - CenterX
		public double CenterX
		{
			get { return (double)GetValue(CenterXProperty); }
			set { SetValue(CenterXProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - CenterY
		public double CenterY
		{
			get { return (double)GetValue(CenterYProperty); }
			set { SetValue(CenterYProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - ScaleX
		public double ScaleX
		{
			get { return (double)GetValue(ScaleXProperty); }
			set { SetValue(ScaleXProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - ScaleY
		public double ScaleY
		{
			get { return (double)GetValue(ScaleYProperty); }
			set { SetValue(ScaleYProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - TranslateX
		public double TranslateX
		{
			get { return (double)GetValue(TranslateXProperty); }
			set { SetValue(TranslateXProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - TranslateY
		public double TranslateY
		{
			get { return (double)GetValue(TranslateYProperty); }
			set { SetValue(TranslateYProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - SkewX
		public double SkewX
		{
			get { return (double)GetValue(SkewXProperty); }
			set { SetValue(SkewXProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - SkewY
		public double SkewY
		{
			get { return (double)GetValue(SkewYProperty); }
			set { SetValue(SkewYProperty, value); }
		}
		
		// Acces the value of the DependencyProperty - Rotation
		public double Rotation
		{
			get { return (double)GetValue(RotationProperty); }
			set { SetValue(RotationProperty, value); }
		}

		
		/// <summary>
		/// Hides Freezable.Clone to return the typed copy; the cast holds because
		/// CreateInstanceCore creates a CompositeTransform.
		/// </summary>
		public new CompositeTransform Clone()
		{
			return (CompositeTransform)base.Clone();
		}

		public new CompositeTransform CloneCurrentValue()
		{
			return (CompositeTransform)base.CloneCurrentValue();
		}

		
		/// <summary>
		/// The changed property is not inspected: any change marks the whole matrix stale, and no
		/// rebuild happens until Value is read.
		/// </summary>
		internal void OnPropertyChanged(System.Windows.DependencyProperty dp)
		{
			m_matrixValid = false;
		}

		
		public Matrix Value
		{
			get 
			{
				// Freezable read check, done before the cache is read or rebuilt.
				ReadPreamble();

				if (!m_matrixValid)
				{
					m_matrix = Matrix.Identity;

					// Take care with the order of ops here - need to match MIL

					double scaleX   = ScaleX;
					double scaleY   = ScaleY;
					double skewX    = SkewX;
					double skewY    = SkewY;
					double rotation = Rotation;
					double offX     = TranslateX;
					double offY     = TranslateY;

					double cx       = CenterX;
					double cy       = CenterY;

					// A center of (0,0) skips both centering translations, since they would cancel
					// out anyway.
					bool hasCenter  = !(cx == 0 && cy == 0);

					// Each Matrix call appends its step, so a point is moved so the center sits at
					// the origin, scaled, skewed, rotated, moved back, then translated. Example:
					// CenterX=10, ScaleX=2 maps (10,0) to (0,0), still (0,0) after scaling, then
					// back to (10,0), so the center stays fixed. Skew and Rotate take degrees.
					if (hasCenter) m_matrix.Translate(-cx, -cy);

					m_matrix.Scale(scaleX, scaleY);
					m_matrix.Skew(skewX, skewY);
					m_matrix.Rotate(rotation);
					if (hasCenter) m_matrix.Translate(cx, cy);
					m_matrix.Translate(offX, offY);

					m_matrixValid = true;
				}

				return m_matrix;
			}
		}

		override protected Freezable CreateInstanceCore()
		{
			return new CompositeTransform();
		}

		
		public override GeneralTransform Inverse
		{
			get
			{
				ReadPreamble();

				Matrix matrix = Value;
				// A singular matrix, such as one with ScaleX = 0, yields null instead of an
				// exception.
				if (MatrixExtensions.HasInverse(matrix))
				{
					matrix.Invert();
					MatrixTransform invertedTransform = new MatrixTransform();
					invertedTransform.Matrix = matrix;

					return invertedTransform;
				}
				
				return null;
				
			}
		}

		
		public override Rect TransformBounds(Rect rect)
		{
			// Rect.Transform replaces rect with the axis-aligned bounds of its transformed
			// corners; rect is a struct copy, so the caller's value is untouched.
			rect.Transform(Value);
			return rect;
		}

		
		/// <summary>
		/// An affine matrix maps every point, so this never fails and always returns true.
		/// </summary>
		public override bool TryTransform(Point inPoint, out Point result)
		{
			result = Value.Transform(inPoint);
			return true;
		}

		
		/// <summary>
		/// Transforming a Vector ignores the translation part, so TranslateX/Y and the center have
		/// no effect here; only scale, skew and rotation apply.
		/// </summary>
		public Vector Transform(Vector v)
		{
			return Value.Transform(v);
		}
	}
}
