/// <summary>
/// Static holder that shares one Win2D canvas device and one composition graphics device across the
/// app.
/// </summary>
internal static class CompositionResources
{
	private static bool isInitialized;
	private static Microsoft.UI.Composition.Compositor compositor;
	public static Microsoft.Graphics.Canvas.CanvasDevice GraphicsDevice;
	public static Microsoft.UI.Composition.CompositionGraphicsDevice CompositionDevice;
}
