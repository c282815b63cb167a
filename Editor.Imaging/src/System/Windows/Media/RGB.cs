/*
 * Plain mutable value type holding three float colour components, stored in red, green, blue
 * order.
 */
namespace System.Windows.Media;

public struct RGB
{
    public float Red;
    public float Green;
    public float Blue;

    public RGB(float red, float green, float blue)
    {
        this.Red = red;
        this.Green = green;
        this.Blue = blue;
    }
}
