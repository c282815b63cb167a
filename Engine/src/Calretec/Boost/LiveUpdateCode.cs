namespace Calretec.Boost
{
	/// <summary>
	/// Exit codes of the updater hand-over; the application exits with ActivationFailed when its
	/// licence check fails.
	/// </summary>
	public enum LiveUpdateCode
	{
		None = 0,
		ActivationFailed = 1,
	}
}
