namespace Calretec.Boost
{
	/// <summary>
	/// Event categories passed to <see cref="AppHelper.TryTrackEvent"/>.
	/// </summary>
	public static class TrackerCategory
	{
		public const string Purchase = "Purchase";
	}

	/// <summary>
	/// Event actions and labels passed to <see cref="AppHelper.TryTrackEvent"/>.
	/// </summary>
	public static class TrackerAction
	{
		public const string Show = "Show";
		public const string Pro_Buy = "Pro_Buy";
		public const string Trial_Buy = "Trial_Buy";
	}
}
