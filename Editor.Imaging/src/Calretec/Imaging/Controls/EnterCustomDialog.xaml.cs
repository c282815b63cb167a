/*
 * Asks for a numerator and denominator. The constructor seeds both dependency properties and makes
 * the window its own DataContext so bindings can reach them. OK and Cancel set DialogResult to
 * true or false before closing, so callers read the two values after ShowDialog returns true.
 */
using System.Windows;

namespace Calretec.Imaging.Controls
{
	public partial class EnterCustomDialog : Window
	{
		public EnterCustomDialog(int numerator, int denominator)
		{
			this.InitializeComponent();
			this.Numerator = numerator;
			this.Denominator = denominator;
			base.DataContext = this;
		}

		public static readonly DependencyProperty NumeratorProperty = DependencyProperty.Register("Numerator", typeof(int), typeof(EnterCustomDialog), new PropertyMetadata(0));

		public static readonly DependencyProperty DenominatorProperty = DependencyProperty.Register("Denominator", typeof(int), typeof(EnterCustomDialog), new PropertyMetadata(0));

		public int Numerator
		{
			get
			{
				return (int)base.GetValue(EnterCustomDialog.NumeratorProperty);
			}
			set
			{
				base.SetValue(EnterCustomDialog.NumeratorProperty, value);
			}
		}

		public int Denominator
		{
			get
			{
				return (int)base.GetValue(EnterCustomDialog.DenominatorProperty);
			}
			set
			{
				base.SetValue(EnterCustomDialog.DenominatorProperty, value);
			}
		}

		private void CancelButton_Click(object b, RoutedEventArgs c)
		{
			base.DialogResult = new bool?(false);
			this.Close();
		}

		private void OkButton_Click(object b, RoutedEventArgs c)
		{
			base.DialogResult = new bool?(true);
			this.Close();
		}
	}
}
