/*
 * Fills the adorned element with a tiled logo. The brush is built on first render from a pack URI
 * resolved against the entry assembly, frozen, and kept in a static field shared by every
 * instance; ClearCache drops it for all of them, and the next render rebuilds it.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Core.MVVM;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners
{
	public class LogoAdorner : AdornerBase
	{
		public static string LogoRelativePath = Path.Combine(Constants.EngineAssemblyName, "Assets", "Logo.png");

		private static ImageBrush m_background;

		public LogoAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			IsHitTestVisible = false;
		}

		private static ImageBrush GetBackground()
		{
			if (m_background != null)
				return m_background;

			var bitmap = new BitmapImage(UriHelper.MakePackUri(LogoRelativePath, Assembly.GetEntryAssembly()));
			
			// An absolute Viewport of PixelWidth by PixelHeight repeats the image every that many
			// units, every 64 by 32 for a 64 by 32 bitmap.
			m_background = new ImageBrush(bitmap)
			{
				TileMode = TileMode.Tile,
				ViewportUnits = BrushMappingMode.Absolute,
				Viewport = new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight)
			};

			m_background.Freeze();
			return m_background;
		}

		public void ClearCache()
		{
			m_background = null;
		}

		protected override void OnRender(DrawingContext dc)
		{
			var elementRect = new Rect(default, AdornedElement.RenderSize);
			dc.DrawRectangle(GetBackground(), null, elementRect);
		}
	}
}
