using Calretec.Core.MVVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Documents;
using System.IO;
using Calretec.Engine.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Calretec.Engine.Models {
	/// <summary>
	/// Represents a text that is able to be rendered to an image.
	/// </summary>
	public class TextInfo : NotificationObject {
		/// <summary>
		/// The default xaml text for <see cref="TextInfo.XamlText"/>.
		/// </summary>
		public static string s_defaultXamlText;
		/// <summary>
		/// The empty text in xaml for <see cref="TextInfo.XamlText"/>.
		/// </summary>
		public static string s_emptyXamlText;
		/// <summary>
		/// The background in xaml for <see cref="TextInfo.BackgroundXaml"/>.
		/// </summary>
		public static string s_BackgroundXaml;
		/// <summary>
		/// The border color in xaml for <see cref="TextInfo.BorderXaml"/>.
		/// </summary>
		public static string s_BorderXaml;
		private string xamlText = s_defaultXamlText;
		private VerticalAlignment verticalAlignment;
		private Thickness borderThickness = new Thickness(0);
		private Thickness padding = new Thickness(0);
		private double opacity = 1;
		private string backgroundXaml = s_BackgroundXaml;
		private string borderXaml = s_BorderXaml;
		/// <summary>
		/// Initializes itself should you want to create a new <see cref="TextInfo"/>.
		/// </summary>
		public static void Init() {
			// The first call builds all the shared defaults; later calls return at once. Instances
			// created before Init start with null text.
			if(s_defaultXamlText != null) return; // it is already done by any other instance
			// A RichTextBox needs a WPF thread, so Init must run on the UI thread.
			var tb = new RichTextBox();
			tb.FontSize = 5;
			tb.Foreground = Brushes.White;
			s_BackgroundXaml = null;
			// Borders default to black while backgrounds default to none.
			s_BorderXaml = XamlWriter.Save(Brushes.Black);
			using(var ms = new MemoryStream()) {
				// The empty document is saved in the exact format later compared against by
				// IsEmpty, so both must come from the same serializer.
				new TextRange(tb.Document.ContentStart, tb.Document.ContentEnd).Save(ms, DataFormats.Xaml);
				ms.Seek(0, SeekOrigin.Begin);
				using(var sr = new StreamReader(ms))
					s_emptyXamlText = sr.ReadToEnd();
			}
			// Clearing and re-filling the same box keeps the font size 5 and white foreground in
			// the default text.
			tb.SelectAll();
			EditingCommands.Delete.Execute(null, tb);
			tb.AppendText(StringTable.ClickToEditText);
			using(var ms = new MemoryStream()) {
				new TextRange(tb.Document.ContentStart, tb.Document.ContentEnd).Save(ms, DataFormats.Xaml);
				ms.Seek(0, SeekOrigin.Begin);
				using(var sr = new StreamReader(ms))
					s_defaultXamlText = sr.ReadToEnd();
			}
		}
		/// <summary>
		/// Gets or sets the text in XAML format (you can obtain this <see cref="string"/> by the RichTextBox).
		/// </summary>
		public string XamlText {
			get {
				return this.xamlText;
			}
			set {
				if(!this.SetAndRaisePropertyChanged(ref this.xamlText, value, nameof(XamlText)))
					return;
				// IsEmpty derives from the text, so it is raised only when the text actually
				// changed.
				this.RaisePropertyChanged("IsEmpty");
			}
		}
		/// <summary>
		/// Determines whether the XamlText is empty.
		/// </summary>
		[JsonIgnore]
		public bool IsEmpty {
			get {
				// This is an exact string match against the empty document Init produced; text
				// that is empty but serialized differently counts as not empty.
				return this.xamlText == s_emptyXamlText;
			}
		}
		/// <summary>
		/// Gets or sets vertically how the text is positioned in the textbox.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public VerticalAlignment VerticalAlignment {
			get {
				return this.verticalAlignment;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.verticalAlignment, value, nameof(VerticalAlignment));
			}
		}
		/// <summary>
		/// Gets or sets the <see cref="Thickness"/> of the border given by <see cref="BorderXaml"/>.
		/// </summary>
		public Thickness BorderThickness {
			get {
				return this.borderThickness;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.borderThickness, value, nameof(BorderThickness));
			}
		}
		/// <summary>
		/// Gets or sets the padding.
		/// </summary>
		public Thickness Padding {
			get {
				return this.padding;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.padding, value, nameof(Padding));
			}
		}
		/// <summary>
		/// Gets or sets the opacity of the text.
		/// </summary>
		public double Opacity {
			get {
				return this.opacity;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.opacity, value, nameof(Opacity));
			}
		}
		/// <summary>
		/// Gets or sets the XAML of the background. (you may only use SolidColorBrush).
		/// </summary>
		public string BackgroundXaml {
			get {
				return this.backgroundXaml;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.backgroundXaml, value, nameof(BackgroundXaml));
			}
		}
		/// <summary>
		/// Gets or sets the XAML of the border.
		/// </summary>
		public string BorderXaml {
			get {
				return this.borderXaml;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.borderXaml, value, nameof(BorderXaml));
			}
		}
	}
}
