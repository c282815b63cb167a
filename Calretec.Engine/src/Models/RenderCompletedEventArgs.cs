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

		/// <summary>
		/// The form the rendering engine raises: the rendered image and whether it is the final
		/// result come along, but listeners only read the settings.
		/// </summary>
		public RenderCompletedEventArgs(System.Windows.Media.Imaging.BitmapSource image, bool isFinal, Settings settings)
			: this(settings)
		{
		}

		private Settings settings;
		public Settings Settings
		{
			get { return this.settings; }
			private set { this.settings = value; }
		}
	}

	public delegate void RenderCompletedEventHandler(object sender, RenderCompletedEventArgs e);
}
