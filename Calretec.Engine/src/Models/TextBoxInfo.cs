using System.Linq;
using System.Windows;
using System;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Windows.Markup;
using Newtonsoft.Json;
namespace Calretec.Engine.Models {
	/// <summary>
	/// Represents a textbox that can be positioned and imposed on an image.
	/// </summary>
	public class TextBoxInfo : TextInfo {
		private double angle;
		private double scaleX = 1;
		private double scaleY = 1;
		private double translateX;
		private double translateY;
		private double width;
		private double height;
		private string changingXamlTextPropertyName;
		private const string PresentationXmlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
		/// <summary>
		/// Parses brush XAML, accepting only freezable media elements and plain attribute values.
		/// </summary>
		/// <param name="xaml">The XAML describing the brush.</param>
		private static Brush ParseBrush(string xaml) {
			// DTDs and external resolution are off so the pre-scan reads only the given text and
			// never fetches or expands anything.
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using(var reader = XmlReader.Create(new StringReader(xaml), settings)) {
				while(reader.Read()) {
					if(reader.NodeType != XmlNodeType.Element) continue;
					// Property-element names such as "LinearGradientBrush.GradientStops" are cut
					// at the first dot, so only the owning type is looked up in the WPF media
					// assembly.
					var type = typeof(Brush).Assembly.GetType("System.Windows.Media." + reader.LocalName.Split('.')[0], false);
					// Every element must be in the WPF presentation namespace and name a Freezable
					// media type; anything else aborts before XamlReader ever sees the text.
					if(reader.NamespaceURI != PresentationXmlNamespace || type == null || !typeof(Freezable).IsAssignableFrom(type))
						throw new XamlParseException($"Unsupported element '{reader.Name}' in brush XAML.");
					while(reader.MoveToNextAttribute()) {
						// Namespace declarations are the only attributes allowed to carry a
						// namespace.
						if(reader.NamespaceURI == XmlnsNamespace) continue;
						var value = reader.Value.TrimStart();
						// Values starting with "{" would be markup extensions, so they are
						// refused; "{}" is the escape that makes the rest a literal and is
						// allowed.
						if(reader.NamespaceURI.Length != 0 || (value.StartsWith("{") && !value.StartsWith("{}")))
							throw new XamlParseException($"Unsupported attribute '{reader.Name}' in brush XAML.");
					}
				}
			}
			// Parsing happens only after the whole document passed the scan; a cast failure throws
			// if the root is a Freezable that is not a Brush.
			return (Brush)XamlReader.Parse(xaml);
		}
		/// <summary>
		/// Creates a new <see cref="TextBoxInfo"/> instance.
		/// </summary>
		public TextBoxInfo() {

		}
		/// <summary>
		/// Adjusts the <see cref="TextInfo.XamlText"/> to the factor.
		/// </summary>
		/// <param name="rtf">The rich text format representing the text.</param>
		/// <param name="f">The factor to multiply with.</param>
		public static string AdjustFontSize(string rtf, double f) {
			var sb = new System.Text.StringBuilder();
			int pos;
			// A leading "{" is taken as RTF, where sizes appear as "\fs24"; anything else is
			// treated as XAML with FontSize="..." attributes.
			if(rtf[0] == '{') {
				const string sizetag = "\\fs";
				var si = rtf.IndexOf(sizetag);
				if(si == -1) return rtf;
				pos = si + sizetag.Length;
				sb.Append(rtf, 0, pos);
				// Text is copied in slices up to each size value, the value is rewritten, and
				// copying resumes at its terminator, so everything else passes through unchanged.
				while(pos != -1) {
					var end = pos;
					while(end < rtf.Length && rtf[end] >= '0' && rtf[end] <= '9') end++;
					// RTF sizes are in half-points and end at the first non-digit; with f = 1.5,
					// "\fs24" becomes "\fs36".
					var size = rtf.Substring(pos, end - pos);
					int sz;
					if(int.TryParse(size, out sz)) {
						// RTF sizes must stay integers, so the scaled value is rounded.
						sz = (int)Math.Round(sz * f);
						sb.Append(sz.ToString());
					} else
						sb.Append(size);
					pos = rtf.IndexOf(sizetag, end);
					if(pos == -1) {
						sb.Append(rtf, end, rtf.Length - end);
						break;
					} else {
						pos += sizetag.Length;
						sb.Append(rtf, end, pos - end);
					}
				}
			} else {
				const string sizetag = "FontSize=\"";
				var si = rtf.IndexOf(sizetag);
				if(si == -1) return rtf;
				pos = si + sizetag.Length;
				sb.Append(rtf, 0, pos);
				while(pos != -1) {
					var end = rtf.IndexOf("\"", pos);
					var size = rtf.Substring(pos, end - pos);
					double sz;
					// Invariant culture keeps "12.5" readable and written the same whatever the
					// user's locale; a value that fails to parse is copied as it was.
					if(double.TryParse(size, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sz)) {
						sz *= f;
						sb.Append(sz.ToString(System.Globalization.CultureInfo.InvariantCulture));
					} else
						sb.Append(size);
					pos = rtf.IndexOf(sizetag, end + 1);
					if(pos == -1) {
						sb.Append(rtf, end, rtf.Length - end);
						break;
					} else {
						pos += sizetag.Length;
						sb.Append(rtf, end, pos - end);
					}
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Gets or sets the angle in radians to rotate the text around.
		/// </summary>
		public double Angle {
			get {
				return this.angle;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.angle, value, nameof(Angle));
			}
		}
		/// <summary>
		/// Gets or sets the horizontal scale factor.
		/// </summary>
		public double ScaleX {
			get {
				return this.scaleX;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.scaleX, value, nameof(ScaleX));
			}
		}
		/// <summary>
		/// Gets or sets the vertical scale factor.
		/// </summary>
		public double ScaleY {
			get {
				return this.scaleY;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.scaleY, value, nameof(ScaleY));
			}
		}
		/// <summary>
		/// Gets or sets the horizontal translation in relative coordinates (between 0 and 1);
		/// </summary>
		public double TranslateX {
			get {
				return this.translateX;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.translateX, value, nameof(TranslateX));
			}
		}
		/// <summary>
		/// Gets or sets the vertical translation in relative coordinates (between 0 and 1);
		/// </summary>
		public double TranslateY {
			get {
				return this.translateY;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.translateY, value, nameof(TranslateY));
			}
		}
		/// <summary>
		/// Gets or sets the width in relative coordinates (between 0 and 1);
		/// </summary>
		public double Width {
			get {
				return this.width;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.width, value, nameof(Width));
			}
		}
		/// <summary>
		/// Gets or sets the height in relative coordinates (between 0 and 1);
		/// </summary>
		public double Height {
			get {
				return this.height;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.height, value, nameof(Height));
			}
		}
		/// <summary>
		/// Gets or sets the name of the dependency property in the binding of our <see cref="TextInfo.XamlText"/>. This is used to obtain the smallest possible font-size.
		/// </summary>
		[JsonIgnore]
		public string ChangingXamlTextPropertyName {
			get {
				return this.changingXamlTextPropertyName;
			}
			set {
				this.changingXamlTextPropertyName = value;
			}
		}
		/// <summary>
		/// Clones this <see cref="TextBoxInfo"/> into a <see cref="TextData"/> with all properties scaled correctly.
		/// </summary>
		/// <param name="pixelWidth">The horizontal size of the image in pixels to render.</param>
		/// <param name="pixelHeight">The vertical size of the image in pixels to render.</param>
		/// <param name="scale">The scale factor to scale the text font size with when not in relative mode, not concerning the <paramref name="pixelWidth"/> and <paramref name="pixelHeight"/>.</param>
		/// <param name="angle">The angle in radians that is being rendered.</param>
		public TextData Clone(int pixelWidth, int pixelHeight, double scale, double angle) {
			var td = new TextData();
			// Border and padding are stored as fractions of a tenth of the shorter image side; on
			// 2000×1000 pixels f is 100, so a thickness of 0.02 becomes 2 pixels.
			var f = Math.Min(pixelWidth, pixelHeight) * 0.1;
			// Font size follows only the caller's scale, not the image size.
			td.XamlText = AdjustFontSize(this.XamlText, scale);
			td.Opacity = this.Opacity;
			td.VerticalAlignment = this.VerticalAlignment;
			td.BorderThickness = new Thickness(this.BorderThickness.Left * f, this.BorderThickness.Top * f, this.BorderThickness.Right * f, this.BorderThickness.Bottom * f);
			td.Padding = new Thickness(this.Padding.Left * f, this.Padding.Top * f, this.Padding.Right * f, this.Padding.Bottom * f);
			td.Width = this.Width * pixelWidth;
			td.Height = this.Height * pixelHeight;
			td.TranslateX = this.TranslateX * pixelWidth;
			td.TranslateY = this.TranslateY * pixelHeight;
			td.ScaleX = this.ScaleX;
			td.ScaleY = this.ScaleY;
			if(!string.IsNullOrEmpty(this.BackgroundXaml)) {
				td.Background = ParseBrush(this.BackgroundXaml);
				// Freezing makes the brushes immutable and usable from the render thread.
				if(td.Background != null) td.Background.Freeze();
			}
			if(!string.IsNullOrEmpty(this.BorderXaml)) {
				td.Border = ParseBrush(this.BorderXaml);
				if(td.Border != null) td.Border.Freeze();
			}
			// A missing or fully transparent border draws nothing, so its thickness is zeroed to
			// keep it from shrinking the text area.
			if(td.Border == null)
				td.BorderThickness = new Thickness(0);
			else if(td.Border is SolidColorBrush) { 
				if(((SolidColorBrush)td.Border).Color.A == 0)
					td.BorderThickness = new Thickness(0);
			} else if(td.Border is GradientBrush) {
				if(((GradientBrush)td.Border).GradientStops.All(a => a.Color.A == 0))
					td.BorderThickness = new Thickness(0);
			}
			td.Angle = this.Angle;
			return td;
		}
	}
}
