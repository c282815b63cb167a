using System.Windows;
using System.Windows.Media;
namespace Calretec.Engine.Models {
	/// <summary>
	/// Holds a textbox with all values in absolute pixel dimensions, ready to be rendered.
	/// </summary>
	public class TextData {
		/// <summary>
		/// Creates a new <see cref="TextData"/> instance.
		/// </summary>
		public TextData() {

		}
		/// <summary>
		/// Gets or sets the background brush.
		/// </summary>
		public Brush Background { get; set; }
		/// <summary>
		/// Gets or sets the border brush.
		/// </summary>
		public Brush Border { get; set; }
		/// <summary>
		/// Gets or sets the <see cref="Thickness"/> of <see cref="Border"/>.
		/// </summary>
		public Thickness BorderThickness { get; set; }
		/// <summary>
		/// Gets or sets the padding.
		/// </summary>
		public Thickness Padding { get; set; }
		/// <summary>
		/// Gets or sets vertically how the text is positioned in the textbox.
		/// </summary>
		public VerticalAlignment VerticalAlignment { get; set; }
		/// <summary>
		/// Gets or sets the opacity of the text.
		/// </summary>
		public double Opacity { get; set; }
		/// <summary>
		/// Gets or sets the width in pixels.
		/// </summary>
		public double Width { get; set; }
		/// <summary>
		/// Gets or sets the height in pixels.
		/// </summary>
		public double Height { get; set; }
		/// <summary>
		/// Gets or sets the horizontal translation in pixels.
		/// </summary>
		public double TranslateX { get; set; }
		/// <summary>
		/// Gets or sets the vertical translation in pixels.
		/// </summary>
		public double TranslateY { get; set; }
		/// <summary>
		/// Gets or sets the horizontal scale factor.
		/// </summary>
		public double ScaleX { get; set; }
		/// <summary>
		/// Gets or sets the vertical scale factor.
		/// </summary>
		public double ScaleY { get; set; }
		/// <summary>
		/// Gets or sets the angle in radians to rotate the text around.
		/// </summary>
		public double Angle { get; set; }
		/// <summary>
		/// Gets or sets the text in XAML format.
		/// </summary>
		public string XamlText { get; set; }
	}
}
