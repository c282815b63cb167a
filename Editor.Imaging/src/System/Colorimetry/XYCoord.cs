using System;
using System.Colorimetry;
using System.Extensions;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS1591
#pragma warning restore CS0168 // Variable is declared but never used
namespace System.Colorimetry
{
	/// <summary>
	/// CIE xy chromaticity coordinate.
	/// </summary>
	public struct XYCoord : System.IFormattable
	{
		/// <summary>
		/// XYChromaticity constructor
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public
		XYCoord(double x,double y){
			X=x;
			Y=y;
			return;
		}

		/// <summary>
		/// standard A
		/// </summary>
		static readonly XYCoord
		Standard_A=new XYCoord(0.4476,0.4074);

		/// <summary>
		/// CIE standard illuminant D50
		/// </summary>
		static readonly XYCoord
		Standard_D50=new XYCoord(0.3457,0.3585);

		/// <summary>
		/// standard illuminant D55
		/// </summary>
		static readonly XYCoord
		Standard_D55=new XYCoord(0.3324,0.3474);

		/// <summary>
		/// sRGB D65 ~6500k
		/// </summary>
		static readonly XYCoord
		Standard_D65=new XYCoord(0.3127,0.329);

		/// <summary>
		/// D75 ~7500k
		/// </summary>
		static readonly XYCoord
		Standard_D75=new XYCoord(0.299,0.3149);

		/// <summary>
		/// These return copies of the private readonly fields. A caller that sets X or Y on the
		/// result, or calls Negate on it, never alters the shared white point.
		/// </summary>
		public static XYCoord StdA=>Standard_A;
		public static XYCoord D50=>Standard_D50;
		public static XYCoord D55=>Standard_D55;
		public static XYCoord D65=>Standard_D65;
		public static XYCoord D75=>Standard_D75;

		public double X{get;set;}

		public double Y{get;set;}

		/// <summary>
		/// Returns true if value1 and value2 are numericallly equal.
		/// </summary>
		/// <param name="vector1">The first value to compare</param>
		/// <param name="vector2">The second value to compare</param>
		public static bool
		operator==(XYCoord vector1,XYCoord vector2){
			// == uses IEEE comparison, so a coordinate holding NaN is unequal to itself here.
			// Equals uses double.Equals and treats two NaNs as equal.
			return(vector1.X==vector2.X)&&(vector1.Y==vector2.Y);
		}

		/// <summary>
		/// Returns true if value1 and value2 are not numericallly equal.
		/// </summary>
		/// <param name="vector1">The first value to compare</param>
		/// <param name="vector2">The second value to compare</param>
		public static bool
		operator !=(XYCoord vector1,XYCoord vector2){
			return!(vector1==vector2);
		}

		/// <summary>
		/// Returns true if vector1 and vector2 are numericallly equal.
		/// </summary>
		/// <param name="vector1">The first value to compare</param>
		/// <param name="vector2">The second value to compare</param>
		public static bool
		Equals(XYCoord vector1,XYCoord vector2){
			// Both Equals overloads route through here, so NaN components compare equal, unlike
			// with ==.
			if(!vector1.X.Equals(vector2.X))
				return false;
			return vector1.Y.Equals(vector2.Y);
		}

		/// <summary>
		/// Returns true if o is a vector of with the same values.
		/// </summary>
		/// <param name="o">The object to compare 'this' to.</param>
		public override bool Equals(object o){
			if((null==o)||!(o is XYCoord))
				return false;
			return Equals(this,(XYCoord)o);
		}

		/// <summary>
		/// Returns true if value has the same values.
		/// </summary>
		/// <param name="value">The value to compare 'this' to</param>
		public bool Equals(XYCoord value){
			return Equals(this,value);
		}

		/// <summary>
		/// Get a hash code for this object.
		/// </summary>
		public override int GetHashCode(){
			return X.GetHashCode()^Y.GetHashCode();
		}

		/// <summary>
		/// Parse - returns an instance converted from the provided string using
		///   the invariant culture
		///  Valid syntax: "x,y"
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">
		///  source is null</exception>
		/// <exception cref="System.FormatException">
		///  source does not have the correct format.</exception>
		/// <exception cref="System.OverflowException">
		///  source is not in the range of System.Double.</exception>
		/// <param name="source">
		/// A string representation of a XYChromaticity object.</param>
		/// <returns></returns>
		public static XYCoord
		Parse(string source){
			// Parsing always uses the invariant culture, whatever culture produced the text. Text
			// written with a different list separator or decimal mark may not parse back.
			TokenizerHelper Helper
			=new TokenizerHelper(source,global::System.Globalization.CultureInfo.InvariantCulture);

			var ReturnValue
			=new XYCoord(Convert.ToDouble(Helper.NextTokenRequired(),global::System.Globalization.CultureInfo.InvariantCulture),
			Convert.ToDouble(Helper.NextTokenRequired(),global::System.Globalization.CultureInfo.InvariantCulture));

			// There should be no more tokens in this string.
			Helper.LastTokenRequired();
			return ReturnValue;
		}

		/// <summary>
		/// ToString - returns a string representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString(){
			return ConvertToString(null,null);
		}

		internal string ConvertToString(string format,IFormatProvider provider){
			char separator=TokenizerHelper.GetNumericListSeparator(provider);
			// Argument 0 is the separator and is placed between X (argument 1) and Y (argument 2).
			// The same format applies to both numbers.
			return string.Format(provider,$"{{1:{format}}}{{0}}{{2:{format}}}",separator,X,Y);
		}
		public string ToString(IFormatProvider provider) {
			return ConvertToString(null,provider);
		}
		/// <summary>
		/// ToString - returns a string representation of this object.
		/// - formatProvider defines how to convert numerical values into strings.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns></returns>
		string
		System.IFormattable.ToString(string format,IFormatProvider provider){
			return ConvertToString(format,provider);
		}

		/// <summary>
		/// Dot product of two XYChromaticity vectors
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static double
		DotProduct(XYCoord vector1,XYCoord vector2){
			return vector1.X*vector2.X+vector1.Y*vector2.Y;
		}

		/// <summary>
		/// Negates the given vector.
		/// </summary>
		/// <returns></returns>
		public static XYCoord
		operator -(XYCoord vector){
			return new XYCoord(-vector.X,-vector.Y);
		}

		/// <summary>
		/// Negates this vector in place.
		/// </summary>
		public void
		Negate(){
			X=-X;
			Y=-Y;
		}

		/// <summary>
		/// Adds vector1 to vector2
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static XYCoord
		operator +(XYCoord vector1,XYCoord vector2){
			return new XYCoord(vector1.X+vector2.X,vector1.Y+vector2.Y);
		}

		/// <summary>
		/// Returns a XYChromaticity vector that is the sum of the two given vectors.
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static XYCoord
		Add(XYCoord vector1,XYCoord vector2){
			return new XYCoord(vector1.X+vector2.X,vector1.Y+vector2.Y);
		}

		/// <summary>
		/// Subtracts vector2 from vector1 (vector1 - vector2)
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static XYCoord
		operator -(XYCoord vector1,XYCoord vector2){
			return new XYCoord(vector1.X-vector2.X,vector1.Y-vector2.Y);
		}

		/// <summary>
		/// Returns a XYChromaticity vector that is the given vector subtracted from the given vector.
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static XYCoord
		Subtract(XYCoord vector1,XYCoord vector2){
			return new XYCoord(vector1.X-vector2.X,vector1.Y-vector2.Y);
		}

		/// <summary>
		/// Multiplies vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		operator *(XYCoord vector,double scalar){
			return new XYCoord(vector.X*scalar,vector.Y*scalar);
		}

		/// <summary>
		/// Multiply vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		Multiply(XYCoord vector,double scalar){
			return new XYCoord(vector.X*scalar,vector.Y*scalar);
		}

		/// <summary>
		/// Multiply vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		operator *(double scalar,XYCoord vector){
			return new XYCoord(vector.X*scalar,vector.Y*scalar);
		}

		/// <summary>
		/// Multiply vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		Multiply(double scalar,XYCoord vector){
			return new XYCoord(vector.X*scalar,vector.Y*scalar);
		}

		/// <summary>
		/// Divides vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		operator /(XYCoord vector,double scalar){
			// This multiplies by the reciprocal. A zero scalar raises no exception; it gives
			// infinite components, or NaN where a component is 0.
			return vector*(1d/scalar);
		}

		/// <summary>
		/// Divide vector by scalar
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalar"></param>
		/// <returns></returns>
		public static XYCoord
		Divide(XYCoord vector,double scalar){
			return vector*(1d/scalar);
		}

		/// <summary>
		/// Multiply a Vector by another
		///  Linear Algebra dot product
		/// </summary>
		/// <param name="vector1">Vector to be multiplied with.</param>
		/// <param name="vector2">Vector to be multiplied with.</param>
		/// <returns>The dot product of the two vectors</returns>
		public static double
		operator *(XYCoord vector1,XYCoord vector2){
			// The * between two coordinates is the dot product and yields a double, not a
			// coordinate: (0.3, 0.4) * (0.5, 0.6) = 0.39.
			return vector1.X*vector2.X+vector1.Y*vector2.Y;
		}

		/// <summary>
		/// Multiplies vector1 by vector2
		/// </summary>
		/// <param name="vector1"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static double
		Multiply(XYCoord vector1,XYCoord vector2){
			return vector1.X*vector2.X+vector1.Y*vector2.Y;
		}

		/// <summary>
		/// relative XYZ to relative xy
		/// </summary>
		/// <param name="coord"></param>
		/// <returns></returns>
		public static XYCoord
		FromXYZ(Point3D coord){
			// x and y are the X and Y shares of this sum. A zero, negative or NaN total, such as
			// black (0, 0, 0), falls back to D50 instead of dividing. For example, (0.9505, 1,
			// 1.0891) sums to 3.0396 and maps back to (0.3127, 0.329).
			double Total=coord.X+coord.Y+coord.Z;
			return Total>0?new XYCoord(coord.X/Total,coord.Y/Total):Standard_D50;
		}

		/// <summary>
		/// Convert to normalized XYZ tristimulous
		/// </summary>
		/// <returns></returns>
		public Point3D
		ToXYZ(){
			// xy is a copy of this struct, so the clamping and scaling below never change the
			// instance itself.
			var xy=this;
			// Clamping both coordinates to [1e-06, 0.999999] keeps y positive for the divisions
			// below.
			xy.X=xy.X.Clamp(1e-06,0.999999);
			xy.Y=xy.Y.Clamp(1e-06,0.999999);

			// limit so z won't go under the minimum
			if(xy.X+xy.Y>0.999999){
				double scalar=0.999999/(xy.X+xy.Y);
				xy.X=xy.X*scalar;
				xy.Y=xy.Y*scalar;
			}

			// full XYZ triplet with Y normalized to 1
			double x=xy.X/xy.Y;
			double y=1d;
			double z=(1d-xy.X-xy.Y)/xy.Y;
			return new Point3D(x,y,z);
		}

		/// <summary>
		/// For the PCS reference white is CIE XY[D50] coordinate.
		/// PCS:- Profile Connection Space
		/// </summary>
		/// <returns></returns>
		public static XYCoord PCStoXY=>D50;

		/// <summary>
		/// For the PCS reference white is D50 XYZ coordinate.
		/// </summary>
		/// <returns></returns>
		public static Point3D PCStoXYZ=>D50.ToXYZ();
	}
}
namespace System
{
	/// <summary>
	/// Complex - a complex number with floating point (single precision) real and imaginary components.
	/// ALERT: Experimental
	/// </summary>
	public struct Complex:IEquatable<Complex>,IFormattable
	{
		private float m_real;
		private float m_imaginary;

		/// <summary>
		/// Constructs a new <code>Complex</code> instance.
		/// </summary>
		/// <param name="real">the real component.</param>
		/// <param name="imaginary">the imaginary component.</param>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public Complex(float real,float imaginary){
			m_real=real;
			m_imaginary=imaginary;
		}

		// Static Constants
		/// <summary>
		/// Represents the complex number zero (0 + 0i).
		/// </summary>
		public static readonly Complex Zero=new(0,0);
		/// <summary>
		/// Represents the complex number one (1 + 0i).
		/// </summary>
		public static readonly Complex One=new(1,0);
		/// <summary>
		/// Represents the complex number i (0 + 1i).
		/// </summary>
		public static readonly Complex ImaginaryOne=new(0,1);
		// Real part of this Complex.
		/// <summary>
		/// Gets the real part of the complex number.
		/// </summary>
		/// <value>
		/// This property returns the <code>float</code> that represents
		/// the real part of the current complex number.
		/// </value>
		public float Real{[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")] get{return m_real;}}
		// Imaginary part of this Complex.
		/// <summary>
		/// Gets the imaginary part of the complex number.
		/// </summary>
		/// <value>
		/// This property returns the <code>float</code> that represents
		/// the imaginary part of the current complex number.
		/// </value>
		public float Imaginary{[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")] get{return m_imaginary;}}

		/// <summary>
		/// Gets the magnitude (or absolute value) of a complex number.
		/// </summary>
		/// <value>
		/// This property returns the non-negative value <code>float</code> which
		/// represents the magnitude of the current complex number.
		/// </value>
		public float Magnitude{
			get{
				// |a+bi| = sqrt (a^2 + b^2)
				return Complex.Abs(this);
			}
		}

		/// <summary>
		/// Gets the squared value of the magnitude of a complex number.
		/// </summary>
		/// <value>
		/// This property returns the non-negative value <code>float</code> which
		/// represents the squared value of the magnitude of the current complex number.
		/// </value>
		public float MagnitudeSquared{
			// Squares are summed in double so that parts near float's limit do not overflow before
			// narrowing. 3 + 4i gives 25.
			get{
				// |a+bi|^2 = a^2 + b^2
				return(float)((double)m_real*m_real+(double)m_imaginary*m_imaginary);
			}
		}

		/// <summary>
		/// Gets the phase (or argument) of a complex number.
		/// </summary>
		/// <value>
		/// This property returns the <code>float</code> in the range of [-pi,pi].
		/// </value>
		public float Phase{
			get{
				// Atan2 returns the principal angle in [-pi, pi]. -1 + 0i gives pi, and 0 + 0i
				// gives 0.
				return(float)global::System.Math.Atan2(m_imaginary,m_real);
			}
		}

		/// <summary>
		/// Returns a complex number specified by its magnitude and phase.
		/// </summary>
		/// <param name="magnitude">magnitude of the complex number to be created.</param>
		/// <param name="phase">phase of the complex number to be created.</param>
		/// <returns>the complex by its magnitude and phase.</returns>
		public static Complex FromPolarCoordinates(float magnitude,float phase){
			// Cos and Sin are evaluated in double and narrowed. Magnitude 2 with phase pi/2 gives
			// roughly 0 + 2i; the real part is a tiny rounding remainder rather than exactly 0.
			return new Complex(magnitude*(float)global::System.Math.Cos(phase),
			magnitude*(float)global::System.Math.Sin(phase));
		}

		/// <summary>
		/// Returns the values of the negation operator on the current complex number instance.
		/// </summary>
		/// <param name="value">A complex value to negate  the values of.</param>
		/// <returns>
		/// Returns the values of the current complex number instance negated.
		/// </returns>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public static Complex Negate(Complex value){
			return -value;
		}

		/// <summary>
		/// Returns the sum of two complex number instances.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the addition of two complex number instances.</returns>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public static Complex Add(Complex left,Complex right){
			return left+right;
		}

		/// <summary>
		/// Subtracts one complex number from another.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the subtraction of two complex number instances.</returns>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public static Complex Subtract(Complex left,Complex right){
			return left-right;
		}

		/// <summary>
		/// Returns the product of two complex number instances.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the mutiplication of two complex number instances.</returns>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public static Complex Multiply(Complex left,Complex right){
			return left*right;
		}

		/// <summary>
		/// Divide one complex number by another.
		/// </summary>
		/// <param name="dividend">the complex number instance as divident.</param>
		/// <param name="divisor">the complex number instance as divisor.</param>
		/// <returns>this method returns the division of two complex number instances.</returns>
		[System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public static Complex Divide(Complex dividend,Complex divisor){
			return dividend / divisor;
		}

		// Unary negation	
		/// <summary>
		/// Returns the values of the negation operator on the current complex number instance.
		/// </summary>
		/// <param name="value">A complex value to negate  the values of.</param>
		/// <returns>
		/// Returns the values of the current complex number instance negated.
		/// </returns>
		public static Complex operator - (Complex value){
			return new Complex(-value.m_real,-value.m_imaginary);
		}

		// Binary Addition	
		/// <summary>
		/// Returns the sum of two complex number instances.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the addition of two complex number instances.</returns>
		public static Complex operator + (Complex left,Complex right){
			return new Complex(left.m_real+right.m_real,left.m_imaginary+right.m_imaginary);
		}

		// Binary Subtraction
		/// <summary>
		/// Subtracts one complex number from another.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the subtraction of two complex number instances.</returns>
		public static Complex operator - (Complex left,Complex right){
			return new Complex(left.m_real-right.m_real,left.m_imaginary-right.m_imaginary);
		}

		// Binary multiply
		/// <summary>
		/// Returns the product of two complex number instances.
		/// </summary>
		/// <param name="left">complex number instance.</param>
		/// <param name="right">floating-point number instance.</param>
		/// <returns>this method returns the mutiplication of two complex number instances.</returns>
		public static Complex operator * (Complex left,Complex right){
			// Products are formed in double, so only the final sums are rounded to float. (1 +
			// 2i)(3 + 4i) = (3 - 8) + (6 + 4)i = -5 + 10i.
			return new Complex((float)((double)left.m_real*right.m_real-(double)left.m_imaginary*right.m_imaginary),(float)
			((double)left.m_imaginary*right.m_real+(double)left.m_real*right.m_imaginary));
		}

		// Binary divide	
		/// <summary>
		/// Divide one complex number by another.
		/// </summary>
		/// <param name="left">the complex number instance as divident.</param>
		/// <param name="right">the complex number instance as divisor.</param>
		/// <returns>this method returns the division of two complex number instances.</returns>
		public static Complex operator / (Complex left,Complex right){
			//The Smith formula is used because it gives better results for larger numerator and/or divisors.
			float a=left.m_real;
			float b=left.m_imaginary;
			float c=right.m_real;
			float d=right.m_imaginary;
			float real,imaginary,t;
			// Branching on the larger divisor part keeps t within [-1, 1], so c * c and d * d are
			// never formed and cannot overflow. For (1 + 2i) / (3 + 4i) the else branch runs with
			// t 0.75 and denominator 6.25, giving 0.44 + 0.08i. A zero divisor makes t 0/0, so
			// both parts come out NaN.
			if(global::System.Math.Abs(d)<global::System.Math.Abs(c)){
				t=d/c;
				real=(float)((a+(double)b*t)/(c+(double)d*t));
				imaginary=(float)((b-(double)a*t)/(c+(double)d*t));
			} else{
				t=c/d;
				real=(float)((b+(double)a*t)/(d+(double)c*t));
				imaginary=(float)((-(double)a+(double)b*t)/(d+(double)c*t));
			}
			return new Complex(real,imaginary);
		}

		/// <summary>
		/// Returns the absolute value (magnitude) of a complex number.
		/// </summary>
		/// <param name="value">a complex number</param>
		/// <returns>the absolute value of a complex number</returns>
		public static float Abs(Complex value){
			// |a + bi| = Sqrt(a^2 + b^2)
			// Want an implementation which is numerically stable.
			// Let's assume both a and b are >0; we can do this because |xi| = |x|
			// If a > b, then we have
			// sqrt(a^2 + b^2) = sqrt(a^2(1 + b^2 / a^2)) = sqrt(1 + b^2/a^2)a
			// and then we can factor out the a and general the formula
			//  |a+bi| = |a| * sqrt(1 + b^2/a^2)
			// where a > b.
			// When a <= b, the argument to sqrt will go to infinity as a --> 0;
			// however in this case we can factor out the b instead and get
			//  |a+bi| = |b| * sqrt(a^2/b^2 + 1)
			// where b != 0.  If b == 0 the number is completely real.

			// Special case
			// If either the real or imaginary component is Infinity, then the result of abs value
			// is infinity even if the other component is NaN.
			if(float.IsInfinity(value.m_real)||float.IsInfinity(value.m_imaginary)){
				// This test runs before any arithmetic, so an infinite part yields infinity even
				// when the other part is NaN.
				return float.PositiveInfinity;
			}
			float a=global::System.Math.Abs(value.m_real);
			float b=global::System.Math.Abs(value.m_imaginary);
			// Dividing by the larger magnitude keeps the ratio at most 1, so its square cannot
			// overflow. For 3 + 4i: a 3, b 4, t2 0.75, and 4 * sqrt(1.5625) = 5.
			if(a>b){
				float t=b/a;
				return a*(float)global::System.Math.Sqrt(1.0d+(double)t*t);
			}
			// This is reached only when a <= b, so b == 0 means both parts are 0. The result is
			// then 0 without computing 0 / 0.
			if(b==0){
				return a;
			} // completely real number
			float t2=a/b;
			return b*(float)global::System.Math.Sqrt(1.0d+(double)t2*t2);
		}

		// Returns conjugation of a complex number.
		/// <summary>
		/// Returns the complex conjugation of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the complex conjugation of complex number.</returns>
		public static Complex Conjugate(Complex value){
			// Conjugate of a Complex number: the conjugate of x+i*y is x-i*y
			return new Complex(value.m_real,-value.m_imaginary);
		}

		/// <summary>
		/// Returns the multiplicative inverse of a complex number.
		/// </summary>
		/// <param name="value">a complex number, non zero.</param>
		/// <returns></returns>
		public static Complex Reciprocal(Complex value){
			// Reciprocal of a Complex number : the reciprocal of x+i*y is 1/(x+i*y)
			if((value.m_real==0)&&(value.m_imaginary==0)){
				// A zero input returns Zero directly instead of going through the division.
				return Zero;
			}
			return One/value;
		}

		/// <summary>
		/// Returns true if both complex number are equal.
		/// </summary>
		/// <param name="left">a complex number.</param>
		/// <param name="right">a complex number.</param>
		/// <returns>true if both complex number are equal, otherwise return false.</returns>
		public static bool operator == (Complex left,Complex right){
			// Since we don't define Equals as (this - value) <= Epsilon, then we should follow the
			// Double.==(Double left, Double right) synax instead of using the AreClose method which
			// is reserved for the Equals method
			return(left.m_real==right.m_real)&&(left.m_imaginary==right.m_imaginary);
		}

		/// <summary>
		/// Returns true if both complex number are not equal.
		/// </summary>
		/// <param name="left">a complex number.</param>
		/// <param name="right">a complex number.</param>
		/// <returns>true if both complex number are not equal, otherwise return false.</returns>
		public static bool operator != (Complex left,Complex right){
			// Since we don't define Equals as (this - value) <= Epsilon, then we should follow the
			// Double.==(Double left, Double right) synax instead of using the AreClose method which
			// is reserved for the Equals method
			return(left.m_real!=right.m_real)||(left.m_imaginary!=right.m_imaginary);
		}

		/// <summary>
		/// Return true if the current instance is equals to the supplied object.
		/// </summary>
		/// <param name="obj">the object to compare to.</param>
		/// <returns>true if the current instance is equals to the supplied object, otherwise return false.</returns>
		public override bool Equals(object obj){
			// This goes through ==, so a value with a NaN part is not equal to itself here.
			// Equals(Complex) uses float.Equals and treats NaN as equal.
			return obj is Complex&&this==(Complex)obj;
		}

		/// <summary>
		/// Returns true if the current instance is equals to the supplied value
		/// </summary>
		/// <param name="value">the complex number to compare to.</param>
		/// <returns>true if the current instance is equals to the supplied object, otherwise return false.</returns>
		public bool Equals(Complex value){
			// Since we don't define Equals as (this - value) <= Epsilon, then we should follow the
			// Double.==(Double left, Double right) synax instead of using the AreClose method which
			// is resvered for the Equals method
			return m_real.Equals(value.m_real)&&m_imaginary.Equals(value.m_imaginary);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given short.
		/// user-defined conversion from short to Complex
		/// </summary>
		/// <param name="value">a short value represented a real number.</param>
		/// <returns>a new instance equals to specified short value.</returns>
		public static implicit operator Complex(short value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given int.
		/// user-defined conversion from int to Complex
		/// </summary>
		/// <param name="value">an int value represented a real number.</param>
		/// <returns>a new instance equals to specified int value.</returns>
		public static implicit operator Complex(int value){
			// Float keeps 24 bits of mantissa, so int, uint, long and ulong values beyond
			// 16,777,216 are rounded: 16,777,217 becomes 16,777,216.
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given long.
		/// user-defined conversion from long to Complex
		/// </summary>
		/// <param name="value">a long value represented a real number.</param>
		/// <returns>a new instance equals to specified long value.</returns>
		public static implicit operator Complex(long value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given ushort.
		/// user-defined conversion from ushort to Complex
		/// </summary>
		/// <param name="value">a ushort value represented a real number.</param>
		/// <returns>a new instance equals to specified ushort value.</returns>
		[CLSCompliantAttribute(false)]
		public static implicit operator Complex(ushort value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given uint.
		/// user-defined conversion from uint to Complex
		/// </summary>
		/// <param name="value">a uint value represented a real number.</param>
		/// <returns>a new instance equals to specified uint value.</returns>
		[CLSCompliantAttribute(false)]
		public static implicit operator Complex(uint value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given ulong.
		/// user-defined conversion from ulong to Complex
		/// </summary>
		/// <param name="value">a ulong value represented a real number.</param>
		/// <returns>a new instance equals to specified ulong value.</returns>
		[CLSCompliantAttribute(false)]
		public static implicit operator Complex(ulong value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given sbyte.
		/// user-defined conversion from sbyte to Complex
		/// </summary>
		/// <param name="value">a sbyte value represented a real number.</param>
		/// <returns>a new instance equals to specified sbyte value.</returns>
		[CLSCompliantAttribute(false)]
		public static implicit operator Complex(sbyte value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given byte.
		/// user-defined conversion from byte to Complex
		/// </summary>
		/// <param name="value">a byte value represented a real number.</param>
		/// <returns>a new instance equals to specified byte value.</returns>
		public static implicit operator Complex(byte value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given double.
		/// user-defined conversion from double to Complex
		/// </summary>
		/// <param name="value">a double value represented a real number.</param>
		/// <returns>a new instance equals to specified double value.</returns>
		public static implicit operator Complex(double value){
			// This conversion is implicit even though it narrows. Doubles beyond float's range
			// become infinity, and other values keep about 7 significant digits.
			return new Complex((float)value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given float.
		/// user-defined conversion from float to Complex
		/// </summary>
		/// <param name="value">a float value represented a real number.</param>
		/// <returns>a new instance equals to specified float value.</returns>
		public static implicit operator Complex(float value){
			return new Complex(value,0);
		}

		/// <summary>
		/// Create a new instance of Complex whose value is a given decimal.
		/// user-defined conversion from decimal to Complex
		/// </summary>
		/// <param name="value">a decimal value represented a real number.</param>
		/// <returns>a new instance equals to specified decimal value.</returns>
		public static explicit operator Complex(decimal value){
			return new Complex((float)value,0);
		}

		/// <summary>
		/// Returns the string representation of the current complex number instance in the
		/// form of [real,imaginary].
		/// </summary>
		/// <returns></returns>
		public override string ToString(){
			return string.Format(global::System.Globalization.CultureInfo.CurrentCulture,"({0}, {1})",m_real,m_imaginary);
		}

		/// <summary>
		/// Returns the string representation of the current complex number instance in the
		/// form of [real,imaginary].
		/// using the specified culture-specific
		///   format information.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public string ToString(string format){
			return string.Format(global::System.Globalization.CultureInfo.CurrentCulture,"({0}, {1})",
			m_real.ToString(format,global::System.Globalization.CultureInfo.CurrentCulture),m_imaginary.ToString(format,global::System.Globalization.CultureInfo.CurrentCulture));
		}

		/// <summary>
		/// Returns the string representation of the current complex number instance in the
		/// form of [real,imaginary] using the specified culture-specific or custom formatting information.
		///
		/// </summary>
		/// <param name="provider"></param>
		/// <returns></returns>
		public string ToString(IFormatProvider provider){
			return string.Format(provider,"({0}, {1})",m_real,m_imaginary);
		}

		/// <summary>
		/// Returns the string representation of the current complex number instance in the
		/// form of [real,imaginary] with specified format and culture-specific format information.
		/// </summary>
		/// <param name="format"></param>
		/// <param name="provider"></param>
		/// <returns></returns>
		public string ToString(string format,IFormatProvider provider){
			return string.Format(provider,"({0}, {1})",m_real.ToString(format,provider),m_imaginary.ToString(format,provider));
		}

		/// <summary>
		/// Returns the hashcode for this complex number.
		/// </summary>
		/// <returns>the hashcode.</returns>
		public override int GetHashCode(){
			// % binds tighter than ^, so the real hash is reduced first and then XORed with the
			// imaginary hash.
			return m_real.GetHashCode()%99999997^m_imaginary.GetHashCode();
		}

		/// <summary>
		/// Returns the sine of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the sine of complex number.</returns>
		public static Complex Sin(Complex value){
			// sin(a+bi) = sin(a)cosh(b) + cos(a)sinh(b)i
			float x=value.m_real;
			float y=value.m_imaginary;
			return new Complex((float)global::System.Math.Sin(x)*(float)global::System.Math.Cosh(y),
			(float)global::System.Math.Cos(x)*(float)global::System.Math.Sinh(y));
		}

		/// <summary>
		/// Returns the hyperbolic sine of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the hyperbolic sine of complex number.</returns>
		public static Complex Sinh(Complex value){
			// Real part: sinh(real(x))*cos(imaginary(x))
			// Imaginary part: cosh(real(x))*sin(imaginary(x))
			float x=value.m_real;
			float y=value.m_imaginary;
			return new Complex((float)global::System.Math.Sinh(x)*(float)global::System.Math.Cos(y),
			(float)global::System.Math.Cosh(x)*(float)global::System.Math.Sin(y));
		}

		/// <summary>
		/// Returns the arcsine of complex number.
		/// The arc sine is the value whose sine is number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the arcsine of complex number.</returns>
		public static Complex Asin(Complex value){
			// asin(x) = -i * log( i * x + sqrt(1 - x*x))
			return -ImaginaryOne*Log(ImaginaryOne*value+Sqrt(One-value*value));
		}

		/// <summary>
		/// Returns the cosine of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the cosine of complex number.</returns>
		public static Complex Cos(Complex value){
			// cos(a+bi) = cos(a)cosh(b) - sin(a)sinh(b)i
			float x=value.m_real;
			float y=value.m_imaginary;
			return new Complex((float)global::System.Math.Cos(x)*(float)global::System.Math.Cosh(y),
			(float)-(global::System.Math.Sin(x)*global::System.Math.Sinh(y)));
		}

		/// <summary>
		/// Returns the hyperbolic cosine of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the hyperbolic cosine of complex number.</returns>
		public static Complex Cosh(Complex value){
			// cosh(a+bi) = cosh(a)cos(b) + sinh(a)sin(b)i
			float x=value.m_real;
			float y=value.m_imaginary;
			return new Complex((float)global::System.Math.Cosh(x)*(float)global::System.Math.Cos(y),
			(float)global::System.Math.Sinh(x)*(float)global::System.Math.Sin(y));
		}

		/// <summary>
		/// Returns the arccosine of complex number.
		/// The arc cosine is the value whose cosine is number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the arccosine of complex number.</returns>
		public static Complex Acos(Complex value){
			// acos(x) = -i * Ln(x + Sqrt(1 - x * x) * i)
			return-ImaginaryOne*Log(value+ImaginaryOne*Sqrt(One-value*value));
		}

		/// <summary>
		/// Returns the tangent of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the tangent of complex number.</returns>
		public static Complex Tan(Complex value){
			return Complex.Sin(value) / Complex.Cos(value);
		}

		/// <summary>
		/// Returns the hyperbolic tangent of complex number.
		/// </summary>
		/// <param name="value">a complex number.</param>
		/// <returns>the hyperbolic tangent of complex number.</returns>
		public static Complex Tanh(Complex value){
			return Complex.Sinh(value) / Complex.Cosh(value);
		}

		/// <summary>
		/// Returns the arctangent of complex number.
		/// The arc tangent is the value whose tangent is number.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Complex Atan(Complex value){
			//atan(x) = 0.5i * (log(1-ix) - log(1+ix))
			var Two=new Complex(2,0);
			// ImaginaryOne / Two is 0.5i, the leading factor in the formula above.
			return ImaginaryOne/Two*(Log(One-ImaginaryOne*value)-Log(One+ImaginaryOne*value));
		}

		// Calculate the natural log of a Complex num
		/// <summary>
		/// Returns the natural(base e) logarithm of a specified complex number.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Complex Log(Complex value){
			// Log of zero gives (-infinity, 0), because Math.Log(0) is negative infinity and
			// Atan2(0, 0) is 0.
			return new Complex((float)global::System.Math.Log(Complex.Abs(value)),
			(float)global::System.Math.Atan2(value.m_imaginary,value.m_real));
		}

		/// <summary>
		/// Returns the logarithm of a specified complex number in a specified base.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="baseValue"></param>
		/// <returns></returns>
		public static Complex Log(Complex value,float baseValue){
			// baseValue converts through the implicit float operator, so this is a complex
			// division by Log(baseValue + 0i).
			return Complex.Log(value) / System.Complex.Log(baseValue);
		}

		/// <summary>
		/// Returns the base 10 logarithm of a specified complex number.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Complex Log10(Complex value){
			// Multiplying by the pre-calculated 1/Ln(10) scale is slightly faster than
			// dividing by Ln(10)
			return System.Complex.Scale(System.Complex.Log(value),(float)0.43429448190325d);
		}

		/// <summary>
		/// Returns e raised to the power of specified complex number.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Complex Exp(Complex value){
			//Exp(a + bi) = Exp(a) * (cos(b) + sin(b)i)
			double temp=global::System.Math.Exp(value.m_real);
			// temp is a double. A real part above about 88.7 pushes it past float's range, and the
			// cast turns it into infinity.
			return new Complex((float)temp*(float)global::System.Math.Cos(value.m_imaginary),
			(float)temp*(float)global::System.Math.Sin(value.m_imaginary));
		}

		/// <summary>
		/// Returns the square root of a specified complex number.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Complex Sqrt(Complex value){
			// Halving a phase in [-pi, pi] puts the root in the right half-plane, which is the
			// principal root. Sqrt(-4 + 0i): magnitude 4, phase pi, so 2 at pi/2, about 0 + 2i.
			return Complex.FromPolarCoordinates((float)global::System.Math.Sqrt(value.Magnitude),
			value.Phase / 2);
		}

		/// <summary>
		/// Returns a specified complex number raised to a power specified by a
		///   complex number
		/// </summary>
		/// <param name="value"></param>
		/// <param name="power"></param>
		/// <returns></returns>
		public static Complex Pow(Complex value,Complex power){
			// The power test runs first, so Pow(0, 0) returns One. A zero base with any other
			// power returns Zero.
			if(power == System.Complex.Zero){
				return System.Complex.One;
			}

			if(value == System.Complex.Zero){
				return System.Complex.Zero;
			}
			float a=value.m_real;
			double b=value.m_imaginary;
			//c + di = (a + bi) ^ (e + fi)
			// =exp((e+fi)* Ln(a+bi))
			//let Ln(a+bi) = s + ti
			//then (e+fi) *(s+ti) = (es-tf) + (et+fs)i
			//finally exp((es-tf) + (et+fs)i) = exp(es-tf)*(cos(et+fs) + sin(et+fs)i)
			float e=power.m_real;
			float f=power.m_imaginary;
			float x=Complex.Abs(value);
			float y=(float)global::System.Math.Atan2(b,a);
			// For value i and power 2: x 1, y pi/2, u = pi, v = 1, giving about -1 + 0i.
			float u=(float)(e*y+f*global::System.Math.Log((double)x));
			float v=(float)global::System.Math.Pow((double)x,(double)e)
			* (float)global::System.Math.Pow(global::System.Math.E,-f*(double)y);
			return new Complex((float)(v*(float)global::System.Math.Cos((double)u)),
			(float)(v*(float)global::System.Math.Sin((double)u)));
		}

		/// <summary>
		/// Returns a specified complex number raised to a power specified by a
		///   floating-point number
		/// </summary>
		/// <param name="value"></param>
		/// <param name="power"></param>
		/// <returns></returns>
		public static Complex Pow(Complex value,float power){
			return Complex.Pow(value,new Complex(power,0));
		}

		/// <summary>
		/// Scales both components of a complex number by a factor.
		/// </summary>
		public static Complex Scale(Complex value,float factor){
			return new Complex(factor*value.m_real,factor*value.m_imaginary);
		}
	}
}
namespace System.Extensions
{
	public static class IntPtrExtensions
	{
		/// <summary>
		/// Returns true if the pointer is aligned to
		///   <paramref name="bytes"/> (an address is aligned on If its value is a
		///   multiple of an alignment).
		/// If the address is aligned, it can be accessed much more easily by the
		/// system's memory management system.
		/// </summary>
		/// <param name="p">Pointer to inspect for alignment.</param>
		/// <param name="bytes">Number of bytes, must be a power of 2.</param>
		/// <returns>
		/// True if the pointer is aligned to <paramref name="bytes"/>.
		/// </returns>
		public static bool IsAligned(this nint p, int bytes)
		{
			// bytes - 1 masks the low bits, which works only when bytes is a power of two. With 8:
			// 4104 & 7 = 0, so true; 4108 & 7 = 4, so false.
			return (p.ToInt64() & (bytes - 1)) == 0;
		}
	}
}
namespace System
{
	public static class FloatExtensions
	{
		internal static float Expsilon = 1.192093E-07f;
		internal static float
		SinglePrecisonMaxFractionalValue=1.677722E+07f;
		internal static float FastDivideByPrecisionValue=1f/SinglePrecisonMaxFractionalValue;
		public static bool IsClose(this float a,float b)
		{
			if (a == b)
			{
				return true;
			}
			// This has the same shape as the double IsClose but uses a full Expsilon factor. Near
			// zero the band is about 1.19e-6 on each side. The sum is formed in double and
			// narrowed to float before multiplying.
			float tolerance = (float)(global::System.Math.Abs(a) + global::System.Math.Abs(b) + 10.0) * Expsilon;
			float difference = a - b;
			return (0f - tolerance) < difference && tolerance > difference;
		}
		public static bool IsOne(this float a)
		{
			// This is a fixed absolute band of 10 * Expsilon, about 1.19e-6, unlike IsClose, which
			// widens with magnitude.
			return global::System.Math.Abs(a - 1f) < 10d * Expsilon;
		}
		public static bool IsZero(this float a)
		{
			return global::System.Math.Abs(a) < 10d * Expsilon;
		}
		public static bool
		IsCloseToDivideByZero(this float numerator,float denominator){
			// True when numerator / denominator would exceed about 1.68e7 in size: numerator 1
			// over denominator 5e-8 gives true. Zero over zero also gives true.
			return global::System.Math.Abs(denominator) <= (double)global::System.Math.Abs(numerator) * FastDivideByPrecisionValue;
		}

		public static float Abs(this float value)
		{
			// Written as !(value >= 0), so NaN takes this branch; negating it still gives NaN.
			if (!(value >= 0.0))
			{
				return 0f - value;
			}
			return value;
		}
		public static float Square(this float value)
		{
			return value * value;
		}
		public static float Clamp(this float value, float min, float max)
		{
			// NaN fails both tests and returns max; Saturate likewise maps NaN to 1.
			return (value < min) ? min : ((value <= max) ? value : max);
		}
		public static float Saturate(this float value)
		{
			return (value < 0.0) ? 0f : ((value <= 1.0) ? value : 1f);
		}
		public static float Min(this float value, float value2)
		{
			// When either argument is NaN the comparison fails and the first argument comes back.
			// Min(NaN, 1) is NaN while Min(1, NaN) is 1, and Max behaves the same way.
			return (value >= value2) ? value2 : value;
		}
		public static float Max(this float value, float value2)
		{
			return (value <= value2) ? value2 : value;
		}
		public static float ToDegrees(this float x)
		{
			return x * 57.29578f;
		}
		public static float ToRadians(this float x)
		{
			return x * 0.017453292f;
		}
	}
	public class GaussianHelper
	{
		private int m_sampleCount;
		private double m_sigma;
		private int m_kernelSize;
		private float[] m_kernel1D;
		private float[] m_kernel2D;
		private float[] m_kernelLaplacian1D;
		private float[] m_kernelLaplacian2D;

		/// <summary>
		/// sampleCount is the sample budget spread across all taps, not a per-tap count.
		/// </summary>
		public GaussianHelper(double sigma, int sampleCount = 1000)
		{
			this.m_sigma = sigma;
			this.m_sampleCount = sampleCount;
			// The size is always odd, so one tap sits exactly at the centre with KernelRadius taps
			// on each side. Sigma 1 gives ceil(2.22) = 3, so 3 * 2 + 1 = 7 taps. Sigma 2 gives
			// ceil(4.44) = 5, so 11 taps.
			m_kernelSize = (int)Math.Ceiling(m_sigma / .45) * 2 + 1;
			// Only the 1D kernel is built here. The 2D and Laplacian tables are derived from it on
			// first access.
			m_kernel1D = CalculateKernel(m_sigma, m_kernelSize, m_sampleCount);
		}

		public int KernelSize => m_kernelSize;

		/// <summary>
		/// Shifting halves the odd size, dropping the centre: 7 &gt;&gt; 1 = 3.
		/// </summary>
		public int KernelRadius => m_kernelSize >> 1;

		public float[] GaussianKernel1D => m_kernel1D;

		public float[] GaussianKernel2D
		{
			get
			{
				// The table is built on first access and cached. The cached array itself is
				// returned, so a caller that writes into it changes what every later caller
				// receives. GaussianKernel1D and the Laplacian tables behave the same way.
				if (m_kernel2D == null)
				{
					m_kernel2D = new float[m_kernelSize * m_kernelSize];
					// Entry i * size + j holds kernel1D[i] * kernel1D[j]. The table is therefore
					// symmetric, and its total is the square of the 1D sum, about 1.
					for (int i = 0, n=0; i < m_kernelSize; i++)
						for (int j = 0; j < m_kernelSize; j++)
							m_kernel2D[n++] = m_kernel1D[j] * m_kernel1D[i];
				}
				return m_kernel2D;
			}
		}

		public float[] GetUnsharpMask1D(float s)
		{
			float[] r = new float[KernelSize];
			// Each Gaussian tap is paired in Lerp with an impulse that is 1 only at the centre
			// index r.Length >> 1, so s weighs the Gaussian against the identity kernel. Normalize
			// then rescales the result to sum to 1.
			for (int i = 0; i < KernelSize; i++)
				r[i] = (float)MathHelper.Lerp(m_kernel1D[i], i==r.Length>>1 ? 1 : 0, s);
			Normalize(r);
			return r;
		}

		public float[] GetUnsharpMask2D(float s)
		{
			float[] r = new float[KernelSize * KernelSize];
			// n runs row by row, so the centre of a k by k table is (k * k) >> 1. For k 7 that is
			// 24, row 3 column 3, which is where the impulse is placed.
			for (int i = 0, n=0; i < KernelSize; i++)
				for (int j = 0; j < KernelSize; j++, n++)
					r[n] = (float)MathHelper.Lerp(m_kernel1D[j] * m_kernel1D[i], n==r.Length>>1 ? 1 : 0, s);
			Normalize(r);
			return r;
		}

		public void Normalize(float[] tab)
		{
			// The table is rescaled in place to sum to 1. A table summing to 0, including an empty
			// one, makes the factor infinite.
			float x = 1 / tab.Sum();
			for (int i = 0; i < tab.Length; i++)
				tab[i] *= x;
		}

		public float[] LaplacianKernel1D
		{
			get
			{
				if (m_kernelLaplacian1D == null)
				{
					// The taps are the identity minus the Gaussian: every tap is negated and 1 is
					// added at the centre. Because the Gaussian sums to 1, the kernel sums to
					// about 0 and a flat region convolves to 0.
					m_kernelLaplacian1D = new float[m_kernelSize];
					for (int i = 0; i < m_kernelLaplacian1D.Length; i++)
						m_kernelLaplacian1D[i] = -m_kernel1D[i];
					m_kernelLaplacian1D[m_kernelLaplacian1D.Length >> 1]++;
				}
				return m_kernelLaplacian1D;
			}
		}

		public float[] LaplacianKernel2D
		{
			get
			{
				if (m_kernelLaplacian2D == null)
				{
					m_kernelLaplacian2D = new float[m_kernelSize * m_kernelSize];
					// The product is formed in double, negated, then narrowed to float.
					for (int i = 0, n=0; i < m_kernelSize; i++)
						for (int j = 0; j < m_kernelSize; j++)
							m_kernelLaplacian2D[n++] = (float)-((double)m_kernel1D[j] * m_kernel1D[i]);
					// The same centre rule as in the 1D case applies here. For a 7 by 7 table the
					// increment lands on index 24.
					m_kernelLaplacian2D[m_kernelLaplacian2D.Length >> 1]++;
				}
				return m_kernelLaplacian2D;
			}
		}

		/// <summary>
		/// This is the normal probability density. With x at the given mean and sigma 1 it returns
		/// 1 / sqrt(2 * pi), about 0.3989.
		/// </summary>
		private double DensityFunction(double x, double media, double sigma)
		{
			var t = (x - media);
			var mf = 1 / (Math.Sqrt(2 * Math.PI) * sigma);
			double g = Math.Exp((-t * t) / (2.0 * sigma * sigma));
			return g * mf;
		}

		private Point[] DiscreteApproximation(double left,
		double right, int n,double media,double sigma)
		{
			Point[] res = new Point[n];
			// The n points include both endpoints, so there are n - 1 intervals. With left -0.5,
			// right 0.5 and n 143 the step is 1/142.
			double step = (Convert.ToDouble(right) - Convert.ToDouble(left)) / Convert.ToDouble(n - 1);
			for (int i = 0; i < n; i++)
			{
				var loc_x = Convert.ToDouble(left) + i * step;
				var loc_y = DensityFunction(loc_x,media,sigma);
				res[i] = new Point(loc_x, loc_y);
			}
			return res;
		}

		private Point[] SampleDensity(double left,
			double right,
			int n,
			double media,
			double sigma)
		{
			return DiscreteApproximation(left, right, n, media, sigma);
		}

		/// <summary>
		/// These are composite Simpson weights: 1 at both ends, then 4 and 2 alternating, all
		/// multiplied by step / 3. The result is only valid for an odd point count. The step is
		/// recovered from the first and last X, so the points must be evenly spaced, as
		/// DiscreteApproximation makes them.
		/// </summary>
		private double NewtonKotesFunc(Point[] an)
		{
			double res = an[0].Y + an[an.Length - 1].Y;
			for (int i = 1; i < an.Length - 1; i++)
			{
				double weight = (i % 2 == 0) ? 2.0 : 4.0;
				res += weight * an[i].Y;
			}
			double stepX = (an[an.Length - 1].X - an[0].X) / (an.Length - 1.0);
			return (res * stepX / 3.0);
		}

		/// <summary>
		/// Calculates discrete tab suitable for convolution.
		/// </summary>
		/// <param name="sigma">Gaussian function standard deviation.</param>
		/// <param name="sampleCount">Sample count used for Newton-Kotes numeric intergration</param>
		/// <returns>float[] suitable for convolution.</returns>
		private float[] CalculateKernel(double sigma,
			int kernelSize,
			int sampleCount)
		{
			// Initialize some local variables
			int i, j;
			// Simpson's rule in NewtonKotesFunc needs an odd number of sample points so that the
			// intervals pair up. Adding one to an even count guarantees this. For sigma 1 the size
			// is 7, and the default 1000 samples give ceil(1000 / 7) = 143 points per tap, which
			// is already odd.
			int divisions = (int)Math.Ceiling((sampleCount / Convert.ToDouble(kernelSize)));
			if ((divisions % 2) == 0)
			{
				// make sure we have an odd number of divisions
				++divisions;
			}

			float[] kernelTemp = null;
			double weightsSum = 0.0;
			var scale = -(kernelSize >> 1);

			kernelTemp = new float[kernelSize];

			for (i = 0; i < kernelSize; ++i)
			{
				// Each tap integrates the density over a unit cell centred on its integer offset
				// from the middle. For size 7, scale is -3, so tap 0 covers [-3.5, -2.5] and the
				// centre tap covers [-0.5, 0.5].
				double loc_x = scale - 0.5 + i;
				// 'locX' and '(locX + 1.0)' are integral bounds for calculating kernel's factor.
				// In general method calculates weighted area laying between left and right Junction
				// by using Gaussian function with mean equal to 0.0 and standard deviation equals to sigma
				double kernelj = NewtonKotesFunc(SampleDensity(loc_x,
				loc_x + 1.0, divisions, 0.0, sigma));
				kernelTemp[i] = (float)kernelj;
				weightsSum += kernelj;
			}
			// The cells stop at plus or minus (radius + 0.5), so the tails are dropped and the raw
			// areas sum to less than 1. Dividing by their total makes the taps sum to 1. For sigma
			// 1 and radius 3 the raw sum is about 0.9995.
			for (j = 0; j < kernelSize; ++j)
			{
				kernelTemp[j] = kernelTemp[j] / (float)weightsSum;
			}
			return kernelTemp;
		}
	}
}
