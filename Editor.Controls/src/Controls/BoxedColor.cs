/*
 * Pairs a WPF Color with a display name. When no name is given, the colour's #AARRGGBB text is
 * used.
 */
using System.Windows.Media;

namespace Calretec.Controls;

public class BoxedColor
{
	private readonly Color _color;
	private readonly string _name;

	public BoxedColor(Color color)
	{
		_color = color;
		_name = _color.ToString();
	}

	public BoxedColor(Color color, string name)
	{
		_color = color;
		_name = name;
	}

	public Color Color => _color;

	public string Name => _name;
}
