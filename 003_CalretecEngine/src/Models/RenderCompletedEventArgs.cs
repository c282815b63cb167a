using System;

namespace Calretec.Engine.Models
{
	/// <summary>
	/// Carries the settings that a finished render used.
	/// </summary>
	public class RenderCompletedEventArgs : EventArgs
	{
		public RenderCompletedEventArgs(Settings settings)
		{
			Settings = settings;
		}

		private Settings settings;
		public Settings Settings
		{
			get { return this.settings; }
			private set { this.settings = value; }
		}
	}
}
