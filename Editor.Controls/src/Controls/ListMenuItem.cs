using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	/// <summary>
	/// Меню списка
	/// </summary>
	public class ListMenuItem : MenuItem
	{
		/// <summary>
		/// Points the default style key at this type, so a theme style keyed on ListMenuItem is
		/// used.
		/// </summary>
		static ListMenuItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ListMenuItem), 
				new FrameworkPropertyMetadata(typeof(ListMenuItem)));
		}
		public ListMenuItem()
		{
		}

		/// <summary>
		/// Forwards to the inherited items source.
		/// </summary>
		public IEnumerable ItemsSource
		{
			get { return base.ItemsSource; }
			set { base.ItemsSource = value; }
		}
	}
}
