/*
 * Defines real functions of one variable on [0, 1] that can be chained and inverted. The base
 * class supplies a numeric inverse by secant search. Concatenation applies two functions in turn,
 * clamping between them. The identity is shared through a single static instance. The inverse
 * wrapper swaps Evaluate and EvaluateInverse. IsIdentity propagates through the wrappers, so a
 * chain made only of identities reports itself as one.
 */
using System;

namespace Calretec.Imaging;

/*****************************************************************************/

/// Abstract interface for a real valued function of one real variable.

public abstract class dng_1d_function
{
    protected dng_1d_function()
	{
	}

	public virtual bool IsIdentity()
		{
		return false;
		}

	public abstract double Evaluate (double x);

	/// <summary>
	/// Finds x by secant steps from x0 = 0 and x1 = 1, clamping each guess to [0, 1], for at most
	/// 30 iterations. It stops early when two successive outputs differ by less than 1e-10. For
	/// f(x) = x*x and y = 0.25, the guesses are 0.25 and then 0.4, converging toward 0.5.
	/// </summary>
	public virtual double EvaluateInverse (double y)
		{
		
		const int maxIterations = 30;
		
		const double solutionTolerance = 1.0e-10;
		
		double x0 = 0.0;
		double y0 = Evaluate (x0);
				
		double x1 = 1.0;
		double y1 = Evaluate (x1);
		
		for (uint iteration = 0; iteration < maxIterations; iteration++)
			{
			
			double deltaY = y1 - y0;
			
			if (System.Math.Abs (deltaY) < solutionTolerance)
				{
				break;
				}
			
			double x2 = x1 + (y - y1) * (x1 - x0) / deltaY;

			x2 = DoubleExtensions.Clamp (x2, 0.0, 1.0);
				
			double y2 = Evaluate (x2);
			
			// Move over for the next iteration.
			
			x0 = x1;
			y0 = y1;
			
			x1 = x2;
			y1 = y2;
			
			}
		
		return x1;
		}
		
	}

/*****************************************************************************/

public class dng_1d_concatenate : dng_1d_function
{
    protected dng_1d_function fFunction1;
    protected dng_1d_function fFunction2;
	public dng_1d_concatenate (dng_1d_function function1, dng_1d_function function2)
		{
		fFunction1 = function1;
		fFunction2 = function2;
		}

	public override bool IsIdentity ()
		{
		return fFunction1.IsIdentity() && fFunction2.IsIdentity();
		}

	public override double Evaluate (double x)
		{
		double y1 = fFunction1.Evaluate (x);
		
		// Clamping keeps the second function's input inside [0, 1].
		y1 = DoubleExtensions.Clamp (y1, 0.0, 1.0);
		
		return fFunction2.Evaluate (y1);
		}
		
	/// <summary>
	/// The inverse of f2 after f1 is f1's inverse after f2's inverse, hence the reversed order; no
	/// clamp is applied between them.
	/// </summary>
	public override double EvaluateInverse (double x)
		{
		double y = fFunction2.EvaluateInverse (x);
		
		return fFunction1.EvaluateInverse (y);
		}
		
	}
	
/*****************************************************************************/

public class dng_1d_identity : dng_1d_function
{
	public dng_1d_identity ()
		{
		}

	public override bool IsIdentity ()
		{
		return true;
		}

	public override double Evaluate (double x)
		{
		return x;
		}
		
	public override double EvaluateInverse (double y)
		{
		return y;
		}

	static readonly dng_1d_identity sInstance = new ();

	public static dng_1d_function Instance => sInstance;
}

/*****************************************************************************/

public class dng_1d_inverse : dng_1d_function
{
    protected readonly dng_1d_function fFunction;

	public dng_1d_inverse (dng_1d_function f)
		{
		fFunction = f;
		}

	public override bool IsIdentity ()
		{
		return fFunction.IsIdentity();
		}

	public override double Evaluate (double x)
		{
		// For a wrapped function that does not override EvaluateInverse, this runs the base-class
		// secant search on every call.
		return fFunction.EvaluateInverse (x);
		}
		
	public override double EvaluateInverse (double y)
		{
		return fFunction.Evaluate (y);
		}
		
	}

/*****************************************************************************/
