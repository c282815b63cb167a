using Microsoft.UI.Xaml;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;

using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using WinRT;

namespace SampleApplication
{
	/// <summary>
	/// Zagotavlja aplikacijsko specifično vedenje, ki dopolnjuje privzeti razred aplikacije
	/// </summary>
	public class App : Microsoft.UI.Xaml.Application
	{
		/// <summary>
		/// Keeps Application's default behavior; the constructor adds nothing.
		/// </summary>
		public App()
		{
		}
	}
}
