using System;

/// <summary>
/// The hidden crash handler the exception hooks call (its class is in none of the parts). Written with the
/// called signature only: it does nothing.
/// </summary>
internal static class UnusedPlaceholder3
{
	internal static void bs(Exception exception)
	{
	}
}
