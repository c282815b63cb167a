/*
 * Pairs a WPF Brush with a display name. When no name is given, the colour's text form is used,
 * such as #FFFF0000 for opaque red.
 */
using System.Windows.Media;

namespace Calretec.Controls;

public class BoxedBrush
{
	private readonly Brush _brush;
	private readonly string _name;

	public BoxedBrush(Color color)
	{
		_brush = new SolidColorBrush(color);
		_name = color.ToString();
	}

	public BoxedBrush(Color color, string name)
	{
		_brush = new SolidColorBrush(color);
		_name = name;
	}

	/// <summary>
	/// Keeps the given brush as it is instead of building a SolidColorBrush.
	/// </summary>
	public BoxedBrush(Brush brush, string name)
	{
		_brush = brush;
		_name = name;
	}

	public Brush Brush => _brush;

	public string Name => _name;
}
