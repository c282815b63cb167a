/*
 * Modal dialog that lists the decoders passed in and lets the user pick one. OK stays disabled
 * until SelectedDecoder is set. Accepting sets DialogResult, and the caller then reads
 * SelectedDecoder.
 */
using System.Collections.Generic;
using System.Windows;
using Calretec.Controls.Commands;
using Calretec.Imaging.WIC;

namespace Calretec.Engine.Controls {
	/// <summary>
	/// Interaction logic for ChooseDecoderDialog.xaml
	/// </summary>
	public partial class ChooseDecoderDialog : Window {
		RelayCommandOld okCommand;
		public ChooseDecoderDialog(IEnumerable<WICBitmapDecoderInfo> decoders) {
			InitializeComponent();
			OkCommand = new RelayCommandOld(OnOk, CanOk);
			// The window is its own DataContext, so bindings in its markup reach OkCommand and
			// SelectedDecoder.
			DataContext = this;
			decoderListBox.ItemsSource = decoders;
		}

		public static readonly DependencyProperty SelectedDecoderProperty = DependencyProperty.Register("SelectedDecoder", typeof(WICBitmapDecoderInfo), typeof(ChooseDecoderDialog), new PropertyMetadata(null, OnSelectedDecoderChanged));

		public RelayCommandOld OkCommand {
			get { return okCommand; }
			set { okCommand = value; }
		}
		void OnOk(object parameter) {
			// Setting DialogResult on a window shown with ShowDialog closes it and returns true to
			// the caller.
			DialogResult = true;
		}
		/// <summary>
		/// With no decoder chosen, OK is disabled.
		/// </summary>
		public bool CanOk(object parameter) {
			return SelectedDecoder != null;
		}
		

		public WICBitmapDecoderInfo SelectedDecoder {
			get { return (WICBitmapDecoderInfo)GetValue(SelectedDecoderProperty); }
			set { SetValue(SelectedDecoderProperty, value); }
		}

		private static void OnSelectedDecoderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((ChooseDecoderDialog)d).OnSelectedDecoderChanged((WICBitmapDecoderInfo)e.OldValue, (WICBitmapDecoderInfo)e.NewValue);
		}
		protected virtual void OnSelectedDecoderChanged(WICBitmapDecoderInfo oldValue, WICBitmapDecoderInfo newValue) {
		}
	}
}
