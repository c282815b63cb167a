/*
 * Defines WinUI font settings, navigation transition kinds, page navigation callbacks, a
 * thumbnails-host contract and an animation-completion delegate. WinUiFont pairs WinUI weight and
 * style with a System.Drawing.Font built in the constructor.
 */
namespace Calretec.WinUI
{
	public class WinUiFont
	{
		public System.Drawing.Font Font;

		private string family;
		public WinUiFont(string family, float size, Windows.UI.Text.FontWeight weight, Windows.UI.Text.FontStyle style)
		{
			this.Family = family;
			this.Size = size;
			this.Weight = weight;
			this.Style = style;

			// The font uses only family and size, so weight and style don't affect it, and later
			// property changes don't rebuild it.
			Font = new System.Drawing.Font(Family, Size);
		}
		
		public string Family { get => family; set => family = value; }

		private float size;




		public float Size { get => size; set => size = value; }
		
		private Windows.UI.Text.FontWeight weight;

		public Windows.UI.Text.FontWeight Weight { get => weight; set => weight = value; }

		private Windows.UI.Text.FontStyle style;

		public Windows.UI.Text.FontStyle Style { get => style; set => style = value; }
	}

	public enum NavigationTransition
	{
		Supress, 
		Fade,
		Slide,
		DrillIn,
		Entrance,
	}

	public interface INavigationCallbacks
	{
		void OnNavigatedFrom();
		void OnNavigatedTo();
		void OnNavigatingFrom();
		void OnNavigatingTo();
	}

	public interface IThumbnailsHostPage
	{
		ThumbsView ThumbnailsView { get; }
	}
	public delegate void CompletedAnimationFromTo(NavigationAction action);

}
