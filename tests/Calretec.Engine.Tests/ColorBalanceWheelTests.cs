using Calretec.Engine.Models;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The colour balance wheel sets Hue and Saturation; the render chain colours with them in the
/// Basic mode, once the group affects the render (RenderingEngineEditorV2, Color Balance).
/// </summary>
public class ColorBalanceWheelTests
{
    [Fact]
    public void TheWheelAffectsTheRenderInTheDefaultModeAndInTheResetsMode()
    {
        var balance = new ColorBalanceSettings { Hue = 200, Saturation = 0.5 };
        Assert.Equal(ColorBalanceMode.Basic, balance.Mode);
        Assert.True(balance.AffectsRender);

        // The palette's reset copies the colorize values into the wheel and sets All.
        balance.Mode = ColorBalanceMode.All;
        Assert.Equal(ColorBalanceMode.Basic, balance.Mode);
        Assert.True(balance.AffectsRender);
    }
}
